/*
 * Operand code generator for K constants with both digits 0, so a value of 10 codes as "800A8000".
 */
namespace ZALVOVAN
{
    class KCodeGenerator : IOCodeGenerator
    {
        public KCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 0;
            n = 0;
        }
    }
}
