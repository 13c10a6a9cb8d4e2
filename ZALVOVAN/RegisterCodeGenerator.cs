/*
 * Operand code generator for D operands, placing 6 after both 8 prefixes.
 */
namespace ZALVOVAN
{
    class RegisterCodeGenerator : IOCodeGenerator
    {
        public RegisterCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 6;
            n = 6;
        }
    }
}
