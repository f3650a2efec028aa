namespace StaticData
{
    /// <summary>
    /// Skill numbers stored in iStaff.SkillType1/2, 0 meaning none; the six attribute skills map to
    /// attributes 0..5 by subtracting 13.
    /// </summary>
    public enum eSkillType
    {
        PuzzleTimeUp = 1,
        MultipleAttack,
        FeverUp,
        EnemyHpDown,
        CriticalPerUp,
        CriticalDamageUp,
        RandomSkill,
        No1MonsterAtt,
        AttFailIgnore,
        SkillPerUp,
        AttackUp,
        AttackUpSelf,
        AttUpType1,
        AttUpType2,
        AttUpType3,
        AttUpType4,
        AttUpType5,
        AttUpType6,
    }
}
