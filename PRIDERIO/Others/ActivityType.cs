/*
 * Tags an activity as modify, undo or redo, with NULL, value 0, as the default.
 */
namespace PRIDERIO.Others
{
    public enum ActivityType
    {
        NULL,
        MODIFY,
        UNDO,
        REDO
    }
}
