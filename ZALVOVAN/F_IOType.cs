/*
 * Reads an F operand numbered 0 to 2047 at address number + 47104, so F addresses end at 49151,
 * just below the G offset of 49152.
 */
namespace ZALVOVAN
{
    class F_IOType : SingleIOBase
    {
        private const int upperBound = 2047;

        public F_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            addressOffset = 47104;

            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}",
                    GetIOName(), upperBound));
            }

            ioType = PLCEnums.IOType.F;
        }
    }
}
