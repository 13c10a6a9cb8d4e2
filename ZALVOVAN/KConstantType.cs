/*
 * Reads a K constant, typed K, whose address is the number itself with no offset added.
 */
namespace ZALVOVAN
{
    class KConstantType : SingleIOBase
    {
        public KConstantType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            ioType = PLCEnums.IOType.K;
        }

        public override int GetActualAddress()
        {
            return GetIONumber();
        }
    }
}
