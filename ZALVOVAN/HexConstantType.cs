/*
 * Reads an H constant, typed H, whose address is the number itself with no offset added.
 */
namespace ZALVOVAN
{
    class HexConstantType : SingleIOBase
    {
        public HexConstantType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            ioType = PLCEnums.IOType.H;
        }

        public override int GetActualAddress()
        {
            return GetIONumber();
        }
    }
}
