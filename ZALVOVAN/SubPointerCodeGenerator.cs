/*
 * Operand code generator for P operands, placing 8 after the first 8 prefix and 0 after the
 * second.
 */
namespace ZALVOVAN
{
    class SubPointerCodeGenerator : IOCodeGenerator
    {
        public SubPointerCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 8;
            n = 0;
        }
    }
}
