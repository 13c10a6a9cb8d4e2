/*
 * Categorizes a name as input, output or register, with NULL, value 0, as the default.
 */
namespace PRIDERIO.Others
{
    public enum NameType
    {
        NULL,
        INPUT,
        OUTPUT,
        REGISTER
    }
}
