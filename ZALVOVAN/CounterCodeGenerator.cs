/*
 * Operand code generator for C and CDword operands, placing 6 after the first 8 prefix and 4 after
 * the second.
 */
namespace ZALVOVAN
{
    class CounterCodeGenerator : IOCodeGenerator
    {
        public CounterCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 6;
            n = 4;
        }
    }
}
