namespace ZALVOVAN
{
    class InterruptPointerCodeGenerator : IOCodeGenerator
    {
        public InterruptPointerCodeGenerator(IGetIOInfo ioInfo, bool isDoubleWord)
        {
            this.ioInfo = ioInfo;
            is_double_word = isDoubleWord;
            // Interrupt pointer operand: m=8, n=2, and the value is the interrupt number.
            m = 8;
            n = 2;
        }
    }
}
