using System.Drawing;

namespace MenuVALMETRA
{
    /// <summary>
    /// The mark at the right of a row: Next opens a panel, Exec runs the row, None has no mark.
    /// </summary>
    public enum ItemTypeEnum
    {
        None,
        Next,
        Exec
    }

    /// <summary>
    /// What a row shows at its right while drawn: its type mark, or the scroll mark of a page edge.
    /// </summary>
    public enum ItemCurViewEnum
    {
        None,
        Up,
        Down
    }

    /// <summary>
    /// Where a sub-panel opens: right of its row (Paging) or over the parent's items (Intersect).
    /// </summary>
    public enum SubMenuPositionEnum
    {
        Paging,
        Intersect
    }

    public delegate bool Menu_ExecuteItem_Handler(MenuItemClass Item);
    public delegate void Menu_SetVal_Handler();
    public delegate string Menu_GetStrVal_Handler();
    public delegate Color Menu_GetColorVal_Handler();
    public delegate void Menu_BeforeRedraw_Handler(SubMenuPanel Panel);
    public delegate void Menu_SetListVal_Handler(byte Val);
}
