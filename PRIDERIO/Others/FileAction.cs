/*
 * Names four file actions; SAVE has value 0, so it is the default.
 */
namespace PRIDERIO.Others
{
    public enum FileAction
    {
        SAVE,
        LOAD,
        NEW,
        CLOSE_PROJECT
    }
}
