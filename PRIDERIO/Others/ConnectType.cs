/*
 * Marks a connection as serial or parallel; NULL, value 0, is the default.
 */
namespace PRIDERIO.Others
{
    public enum ConnectType
    {
        NULL,
        SERIAL,
        PARALLEL
    }
}
