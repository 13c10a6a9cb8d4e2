/*
 * Device classes, one per letter, that read a name through IONameValidator and refuse any number
 * above the class's upper bound with InvalidIONumberException. Each then sets the inherited ioType
 * and, in most classes, addressOffset. IONameValidator already refuses negative numbers for M, N,
 * P, D, A, T, V and Z, so only the upper bound is checked here. V and Z keep their number in a
 * field and override GetActualAddress, while the other classes use the inherited calculation.
 */
namespace ZALVOVAN
{
    class M_IOType : SingleIOBase
    {
        /// <summary>
        /// M accepts 0 to 8191, so "M8192" throws.
        /// </summary>
        const int upperBound = 8191;
        public M_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            // The check uses the number the validator parsed, so "M007" is checked as 7, and the
            // message shows the normalised name.
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}",
                       GetIOName(), upperBound));
            }
            ioType = PLCEnums.IOType.M;
            addressOffset = 0x1800;
        }

    }

    class N_IOType : SingleIOBase
    {
        const int upperBound = 7;
        public N_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            ioType = PLCEnums.IOType.N;
        }
    }

    class P_IOType : SingleIOBase
    {
        const int upperBound = 255;
        public P_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            ioType = PLCEnums.IOType.P;
        }
    }
    class D_IOType : SingleIOBase
    {
        /// <summary>
        /// 0x7fff is 32767, the highest D number accepted.
        /// </summary>
        const int upperBound = 0x7fff;
        public D_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            addressOffset = 0x3800;
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Register {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            ioType = PLCEnums.IOType.D;
        }
    }
    class A_IOType : SingleIOBase
    {
        const int upperBound = 8191;
        public A_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            addressOffset = 0xC800;
            ioType = PLCEnums.IOType.A;
        }
    }
    class T_IOType : SingleIOBase
    {
        const int upperBound = 511;
        public T_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Timer {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            addressOffset = 5120;
            ioType = PLCEnums.IOType.T;
        }
    }
    class VIOType : SingleIOBase
    {
        /// <summary>
        /// The number is kept in a field so the GetActualAddress override can use it after
        /// construction.
        /// </summary>
        readonly int ioNumber;
        const int upperBound = 7;
        public VIOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);

            ioNumber = GetIONumber();
            if (ioNumber > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Index register {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            // 5346 * 8 is 42768, so V3 maps to 3 * 2 + 42768 + 1 = 42775.
            addressOffset = 5346 * 8;
            ioType = PLCEnums.IOType.V;
        }
        public override int GetActualAddress()
        {
            return ioNumber * 2 + addressOffset + 1;
        }
  
    }

    class X_IOType : SingleIOBase
    {
        /// <summary>
        /// 0b111_1111_1111 is 2047, which is 3777 in octal. The number is compared after octal
        /// parsing, so "X3777" passes and "X4000", which is 2048, is refused.
        /// </summary>
        const int upperBound = 0b111_1111_1111;
        public X_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~377 octal", 
                     GetIOName()));
            }
            addressOffset = (0x400);
            ioType = PLCEnums.IOType.X;
        }

    }

    class Y_IOType : SingleIOBase
    {
        const int upperBound = 0b111_1111_1111;
        public Y_IOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);
            if (GetIONumber() > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Contact {0} is out of range 0~377 octal", 
                     GetIOName()));
            }
            addressOffset = (0xC00);
            ioType = PLCEnums.IOType.Y;
        }
    }

    class ZIOType : SingleIOBase
    {
        readonly int ioNumber;
        const int upperBound = 7;
        public ZIOType(string IOName)
        {
            ioNameValidator = new IONameValidator(IOName);

            ioNumber = GetIONumber();
            if (ioNumber > upperBound)
            {
                throw new InvalidIONumberException(string.Format("Index register {0} is out of range 0~{1}", 
                    GetIOName(), upperBound));
            }
            // Z shares V's base, so Z3 maps to 3 * 2 + 42768 = 42774. Each index therefore takes
            // two addresses, with Z at the even one and V at the odd one after it.
            addressOffset = 5346 * 8;
            ioType = PLCEnums.IOType.Z;
        }
        public override int GetActualAddress()
        {
            return ioNumber * 2 + addressOffset;
        }
    }
}
