/*
 * Operand code generator for T operands, placing 6 and 2 after the prefixes.
 */
namespace ZALVOVAN
{
    class TimerCodeGenerator : IOCodeGenerator
    {
        public TimerCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 6;
            n = 2;
        }
    }
}
