/*
 * Operand code generator for Kn operands; it takes n from the first number and codes the second
 * address.
 */
namespace ZALVOVAN
{
    class KnIOCodeGenerator : IOCodeGenerator
    {
        public KnIOCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            m = 4;
            // A first number of 4 gives n 8; a first number of 8 would give 16, so S_cmd becomes
            // "9" and n becomes 0.
            n = ioInfo.GetIONumber()[0] * 2;

            if (n == 16)
            {
                S_cmd = "9";
                n = 0;
            }
        }

        public override int GetNumberToGenerateCode()
        {
            return ioInfo.GetActualAddress()[1];
        }
    }
}
