/*
 * Operand code generator for H constants, with digits 2 and 0 after the two 8 prefixes.
 */
namespace ZALVOVAN
{
    class HexCodeGenerator : IOCodeGenerator
    {
        public HexCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 2;
            n = 0;
        }
    }
}
