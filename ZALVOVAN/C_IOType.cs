/*
 * Reads a counter operand whose address is its number plus 5632, allowing numbers up to 255.
 * Numbers 0 to 199 are typed C and 200 to 255 are typed CDword.
 */
namespace ZALVOVAN
{
    class C_IOType : SingleIOBase
    {
        private const int wordCounterLimit = 199;
        private const int upperBound = 255;

        public C_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            addressOffset = 5632;

            int ioNumber = GetIONumber();

            if (ioNumber > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Counter {0} is out of range 0~{1}",
                    GetIOName(), upperBound));
            }

            // C199 stays C, while C200 becomes CDword at address 5632 + 200 = 5832.
            ioType = ioNumber <= wordCounterLimit ? PLCEnums.IOType.C : PLCEnums.IOType.CDword;
        }
    }
}
