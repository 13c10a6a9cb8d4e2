/*
 * Operand code generator that CreateIOCodeGenerator uses for X, Y, S, A, M, F and G operands, with
 * digits 4 and 0.
 */
namespace ZALVOVAN
{
    class ContactIOCodeGenerator : IOCodeGenerator
    {
        public ContactIOCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 4;
            n = 0;
        }
    }
}
