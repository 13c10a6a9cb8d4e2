/*
 * Enumerates three routine kinds, MAIN, SUB and INTERRUPT, valued 0 to 2, with MAIN as the
 * default.
 */
namespace PRIDERIO.Compiler
{
    public enum SubFuncType
    {
        MAIN,
        SUB,
        INTERRUPT
    }
}
