/*
 * Operand code generator for V and Z operands that changes the first prefix to "9", with digits 6
 * and 0.
 */
namespace ZALVOVAN
{
    class VZCodeGenerator : IOCodeGenerator
    {
        public VZCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 6;
            n = 0;
            F_cmd = "9";
        }
    }
}
