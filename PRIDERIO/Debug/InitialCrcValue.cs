/*
 * Names three CRC starting values; Zeros, value 0, is also the enum's default.
 */
namespace PRIDERIO.Debug
{ 
    public enum InitialCrcValue
    {
        Zeros = 0,
        NonZero1 = 0xffff,
        NonZero2 = 0x1D0F,
    }
}
