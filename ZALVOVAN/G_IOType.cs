/*
 * Reads a G operand numbered 0 to 2047 at address number + 49152, so G3 is 49155; larger numbers
 * throw InvalidIONumberException.
 */
namespace ZALVOVAN
{
    class G_IOType : SingleIOBase
    {
        private const int upperBound = 2047;

        public G_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            addressOffset = 49152;

            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}",
                    GetIOName(), upperBound));
            }

            ioType = PLCEnums.IOType.G;
        }
    }
}
