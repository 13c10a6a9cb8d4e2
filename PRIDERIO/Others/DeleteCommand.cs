/*
 * Selects what to delete: nothing, a vertical link, a horizontal item, or both; DEL_NONE is the
 * default.
 */
namespace PRIDERIO.Others
{
    public enum DeleteCommand
    {
       DEL_NONE,
       DEL_VERTICAL_LINK,
       DEL_HORIZONTAL_ITEM,
       DEL_BOTH,
    }
}
