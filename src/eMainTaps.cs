/// <summary>The lobby's five tabs, in the order of UIPanelMain's menus and tab buttons.</summary>
public enum eMainTaps
{
    Staff,
    Relic,
    Shop,
    StaffBuy,
    Mission,
}
