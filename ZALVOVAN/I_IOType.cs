namespace ZALVOVAN
{
    /// <summary>
    /// Interrupt pointer numbers 0 to 255. The address is the number itself, with no offset.
    /// </summary>
    class I_IOType : SingleIOBase
    {
        private const int upperBound = 255;

        public I_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);

            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Interrupt {0} is out of range 0~{1}",
                    GetIOName(), upperBound));
            }

            ioType = PLCEnums.IOType.I;
        }

        public override int GetActualAddress()
        {
            return GetIONumber();
        }
    }
}
