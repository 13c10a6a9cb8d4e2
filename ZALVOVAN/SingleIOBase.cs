namespace ZALVOVAN
{
    public abstract class SingleIOBase
    {
        protected PLCEnums.IOType ioType;
        /// <summary>
        /// Stays 0 unless a subclass sets it, in which case the address equals the number.
        /// </summary>
        protected int addressOffset;
        protected IONameValidator ioNameValidator;

        public static SingleIOBase CreateIOInfo(string IOName)
        {
            // Null, empty or blank names throw here, which also keeps the [0] index below in
            // range.
            if (IOName.IsNullOrWhite())
            {
                throw new InvalidIOException("Empty IO name");
            }

            // Only the first letter is checked, upper-cased; the name is passed on to the subclass
            // unchanged.
            char firstChar = IOName.ToUpper()[0];
            SingleIOBase ioInfo;

            switch (firstChar)
            {
                case 'S':
                    ioInfo = new S_IOType(IOName);
                    break;
                case 'X':
                    ioInfo = new X_IOType(IOName);
                    break;
                case 'Y':
                    ioInfo = new Y_IOType(IOName);
                    break;
                case 'T':
                    ioInfo = new T_IOType(IOName);
                    break;
                case 'C':
                    ioInfo = new C_IOType(IOName);
                    break;
                case 'M':
                    ioInfo = new M_IOType(IOName);
                    break;
                case 'D':
                    ioInfo = new D_IOType(IOName);
                    break;
                case 'F':
                    ioInfo = new F_IOType(IOName);
                    break;
                case 'G':
                    ioInfo = new G_IOType(IOName);
                    break;
                case 'A':
                    ioInfo = new A_IOType(IOName);
                    break;
                case 'I':
                    ioInfo = new I_IOType(IOName);
                    break;
                case 'P':
                    ioInfo = new P_IOType(IOName);
                    break;
                case 'V':
                    ioInfo = new VIOType(IOName);
                    break;
                case 'Z':
                    ioInfo = new ZIOType(IOName);
                    break;
                case 'N':
                    ioInfo = new N_IOType(IOName);
                    break;
                case 'K':
                    ioInfo = new KConstantType(IOName);
                    break;
                case 'H':
                    ioInfo = new HexConstantType(IOName);
                    break;
                default:
                {
                    // Any other first letter, or a digit, throws InvalidIOException.
                    throw new InvalidIOException(string.Format("Invalid IO '{0}'", IOName.ToUpper()));
                }
            }

            return ioInfo;
        }

        public int GetIONumber()
        {
            return ioNameValidator.GetIONumber();
        }

        public virtual int GetActualAddress()
        {
            // For C5 this is 5 + 5632 = 5637.
            return GetIONumber() + addressOffset;
        }

        public PLCEnums.IOType GetIOType()
        {
            return ioType;
        }

        public string GetIOName()
        {
            return ioNameValidator.GetIOName();
        }
    }
}
