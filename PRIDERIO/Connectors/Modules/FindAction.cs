/*
 * Lists four search actions: two find directions and two replace scopes, with FIND_NEXT as the
 * default.
 */
namespace PRIDERIO.Connectors.Modules
{
    public enum FindAction
    {
        FIND_NEXT, FIND_UPWARD, REPLACE_ONCE, REPLACE_ALL
    }
}
