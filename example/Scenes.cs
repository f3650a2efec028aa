// Does what loading the game's scenes and prefabs would do in the Unity player: registers the
// three scenes in build order, builds each scene's root object with its script, wires the few
// serialized references that a blank child cannot stand for, and gives the prefabs that the game
// loads by path their components and animation events.
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using EasyMotion2D;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("GameLogo", () => new GameObject("GameLogo").AddComponent<GameLogo>());
        Engine.RegisterScene("GameMain", BuildLobby);
        Engine.RegisterScene("GamePlay", BuildBattle);

        Resources.RegisterPrefab("Prefabs/Enemy/", enemy =>
        {
            int idnr = int.Parse(Regex.Match(enemy.name, @"\d+").Value);
            enemy.AddComponent<GEnemy>().m_idnr = idnr;
            string clip = string.Format("Enemy{0:00}", idnr);
            enemy.GetComponent<SpriteAnimation>().clipEvents = new[] { clip + "attack=EndAttack", clip + "damage=EndDamage" };
        });
        Resources.RegisterPrefab("Prefabs/Effect/DropStone", stone => stone.AddComponent<GDropObject>());
        Resources.RegisterPrefab("Prefabs/Effect/", effect =>
        {
            AddOnceAnimation(effect);
            effect.GetComponent<SpriteAnimation>().endEvent = "EndAnimation";
        });
        // The battle's popups: the tutorial has two pictures and the result three record marks.
        Resources.RegisterPrefab("Prefabs/UI/PanelTutorial", panel =>
        {
            UIPanelTutorial tutorial = panel.AddComponent<UIPanelTutorial>();
            Set(tutorial, "m_land", Get<GameObject[]>(tutorial, "m_land")[0..2]);
        });
        // The mode select's start-stage row holds its three stage buttons, their labels, the page
        // arrows and the focus; the special world's lock sits on its button.
        Resources.RegisterPrefab("Prefabs/UI/PanelModeSelect", panel =>
        {
            UIPanelModeSelect select = panel.AddComponent<UIPanelModeSelect>();
            GameObject row = Get<GameObject>(select, "m_obSkip");
            GameObject[] buttons = Get<GameObject[]>(select, "m_btnSkip")[0..3];
            UILabel[] labels = Get<UILabel[]>(select, "m_strSkip")[0..3];
            Set(select, "m_btnSkip", buttons);
            Set(select, "m_strSkip", labels);
            for (int i = 0; i < 3; i++)
            {
                Nest(buttons[i].transform, row);
                Nest(labels[i], buttons[i]);
            }
            Nest(Get<GameObject>(select, "m_btnLeft").transform, row);
            Nest(Get<GameObject>(select, "m_btnRight").transform, row);
            Nest(Get<Transform>(select, "m_focus"), row);
            Nest(Get<GameObject>(select, "m_obSpecialLock").transform, Get<GameObject>(select, "m_btnSpecialWorld"));
        });
        Resources.RegisterPrefab("Prefabs/UI/PanelPuzzleResult", panel =>
        {
            UIPanelPuzzleResult result = panel.AddComponent<UIPanelPuzzleResult>();
            Set(result, "m_obNewRecord", Get<GameObject[]>(result, "m_obNewRecord")[0..3]);
        });
        // The more-games entry template is off until the list is filled.
        Resources.RegisterPrefab("Prefabs/UI/PanelMoreGame", panel => panel.AddComponent<UIPanelMoreGame>().m_contents.gameObject.SetActive(false));
    }

    static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>Sets a serialized field, destroying the blank children that stood in for it.</summary>
    static void Set(object target, string field, System.Array value)
    {
        FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (Object blank in (System.Array)info.GetValue(target))
            if (System.Array.IndexOf(value, blank) < 0) Object.DestroyImmediate(blank is Component ? ((Component)blank).gameObject : blank);
        info.SetValue(target, value);
    }

    /// <summary>A one-shot effect as its prefab has it: following nothing, and in no pool until a
    /// pool hands it out.</summary>
    static void AddOnceAnimation(GameObject go)
    {
        OnceAnimation once = go.AddComponent<OnceAnimation>();
        Object.DestroyImmediate(once.m_obFollowObject);
        Object.DestroyImmediate(once.m_useMemPool.gameObject);
        once.m_obFollowObject = null;
        once.m_useMemPool = null;
    }

    static void Nest(Component child, GameObject parent)
    {
        child.transform.parent = parent.transform;
    }

    /// <summary>Nests the owner's widgets named by fields under its group object.</summary>
    static void Nest(object owner, string group, params string[] fields)
    {
        foreach (string field in fields)
            Nest(Get<Component>(owner, field), Get<GameObject>(owner, group));
    }

    /// <summary>The lobby's five tab objects are its five tab panels, in eMainTaps order; the
    /// stamina meter has five pieces and the buff slots two; in the shop, a slot's gem price sits in a group of its own
    /// and each label of the detail sits on the button or panel it belongs to; in the staff and hire
    /// panels each label sits in the group or on the button that hides it; the slot selection marker
    /// is named "Chose".</summary>
    static void BuildLobby()
    {
        UIPanelMain panel = new GameObject("GameMain").AddComponent<GameMain>().panelMain;
        Set(panel, "m_obMenu", new[] { panel.panelStaff.gameObject, panel.panelRelic.gameObject, panel.m_panelShop.gameObject, panel.panelStaffBuy.gameObject, panel.panelMission.gameObject });
        Set(panel, "m_obBuff", Get<GameObject[]>(panel, "m_obBuff")[0..2]);
        UISprite[] meter = Get<UISprite[]>(panel, "m_obStamina")[0..5];
        Set(panel, "m_obStamina", meter);
        foreach (UISprite piece in meter)
            piece.spriteName = "stamina";
        UIPanelShop shop = panel.m_panelShop;
        GameObject shopSlot = Get<GameObject>(shop, "m_obContent");
        GameObject price = new GameObject("m_obPrice");
        Nest(price.transform, shopSlot);
        Nest(Get<UILabel>(shopSlot.GetComponent<UIPanelShopContent>(), "m_strCost"), price);
        Nest(shop, "m_obHaveItem", "m_strHaveNum");
        Nest(shop, "m_btnVideo", "m_strRemainVideoTime");
        Nest(shop, "m_btnBuy", "m_strCost");
        Nest(shop, "m_btnBuyStone", "m_strBuyCost");
        Get<GameObject>(panel, "m_obSlotChoose").name = "Chose";
        UIPanelStaffContent staffSlot = Get<GameObject>(panel.panelStaff, "m_obContent").GetComponent<UIPanelStaffContent>();
        Nest(staffSlot, "m_obGrade", "m_strLv", "m_strTranscendLv", "m_strGrade");
        Nest(staffSlot, "m_obAdd", "m_strSlotBuyCost");
        UIPanelStaffBuyContent hireSlot = Get<GameObject>(panel.panelStaffBuy, "m_obContent").GetComponent<UIPanelStaffBuyContent>();
        Nest(hireSlot, "m_obGrade", "m_strGrade");
        Nest(hireSlot, "m_obBuy", "m_strCost", "m_sprCost");
        Nest(panel.panelStaffBuy, "m_btnBuy", "m_strBuyCost", "m_sprBuyCost");
    }

    /// <summary>The damage-number pools hand out copies of the damage-number prefabs; the time and
    /// fever gauges have their art; the shop buff marks are two; the lanes carry their one-shot
    /// animation.</summary>
    static void BuildBattle()
    {
        GamePlay play = new GameObject("GamePlay").AddComponent<GamePlay>();
        Set(play.panelMain, "m_obBuff", Get<GameObject[]>(play.panelMain, "m_obBuff")[0..2]);
        AddOnceAnimation(Get<Animation>(play.panelMain, "m_animLeft").gameObject);
        AddOnceAnimation(Get<Animation>(play.panelMain, "m_animRight").gameObject);
        Get<UISprite>(play.panelMain, "m_sprTime").spriteName = "time_bar";
        Get<UISprite>(play.panelMain, "m_progressFever").spriteName = "fever_bar";
        foreach (MemoryPoolPrefabs pool in play.panelMain.GetComponentsInChildren<MemoryPoolPrefabs>())
        {
            Object.Destroy(pool.m_prefab);
            pool.m_prefab = (GameObject)Resources.Load("Prefabs/Effect/" + pool.name.Replace("m_pool", ""));
        }
    }
}
