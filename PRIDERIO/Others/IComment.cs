/*
 * Read-only view of a comment's text together with the row number it belongs to.
 */
namespace PRIDERIO.Others
{
    public interface IComment
    {
        string Comment{get;}
        int Row{get;}
    }
}
