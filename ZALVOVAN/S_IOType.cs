/*
 * Reads an S operand numbered 0 to 1023 with an offset of 0, so its address equals its number;
 * S1024 and above throw.
 */
namespace ZALVOVAN
{
    class S_IOType : SingleIOBase
    {
        private const int upperBound = 1023;

        public S_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);

            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}",
                    GetIOName(), upperBound));
            }

            addressOffset = 0;
            ioType = PLCEnums.IOType.S;
        }
    }
}
