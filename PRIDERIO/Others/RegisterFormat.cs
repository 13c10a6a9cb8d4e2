/*
 * Selects a register number format, decimal, hexadecimal or binary, with NULL, value 0, as the
 * default.
 */
namespace PRIDERIO.Others
{
    public enum RegisterFormat
    {
        NULL,
        DECIMAL,
        HEXIMAL,
        BINARY
    }
}
