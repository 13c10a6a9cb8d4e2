/*
 * Models PLC operands. A base Operand carries a name, an I/O type, a short comment, a description
 * and a usage counter. CreateOperand picks the value-holding kind from the I/O type flags.
 * Contacts hold one on/off state and registers hold 16 bits. Any type outside both areas gets a
 * NullOperand, whose value is always 0 and whose SetValue does nothing.
 */
using System;

namespace PRIDERIO.Operands
{
    public class ContactOperand : Operand
    {
        private bool _contact_state;
        public ContactOperand(string name, PLCEnums.IOType ioType)
        {
            Name = name;
            OPType = ioType;
        }
        /// <summary>
        /// Reports the contact state as 0 or 1.
        /// </summary>
        public override int GetValue()
        {
            if (_contact_state == false)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Any nonzero value, including a negative one, turns the contact on; only 0 turns it off.
        /// </summary>
        public override void SetValue(int value)
        {
            _contact_state = value != 0;
        }
    }

    public abstract class Operand
    {
        
        /// <summary>
        /// The register test runs first, so a type with both area flags set becomes a
        /// RegisterOperand.
        /// </summary>
        public static Operand CreateOperand(string name, PLCEnums.IOType ioType)
        {
            if (is_register(ioType))
            {
                return new RegisterOperand(name, ioType);
            }
            if (is_bit_input(ioType))
            {
                return new ContactOperand(name, ioType);
            }
            return new NullOperand();
        }


        private static bool is_bit_input(PLCEnums.IOType ioType)
        {
            return ((ioType & PLCEnums.IOType.ContactArea) != 0);
        }
        private static bool is_register(PLCEnums.IOType ioType)
        {
            return ((ioType & PLCEnums.IOType.RegisterArea) != 0);
        }



        /// <summary>
        /// Operand name
        /// </summary>
        public string Name { get; protected set; }
        public PLCEnums.IOType OPType { get; protected set; }

        public string _comment = string.Empty;
        /// <summary>
        /// Usage counter. ClearComments resets it together with both texts.
        /// </summary>
        public int _numUsed = 0;
        protected string _description = string.Empty;

        public int GetNumUsed()
        {
            return _numUsed;
        }
        public void IncrNumUsed()
        {
            _numUsed += 1;
        }
        public void SetNumUsed(int val)
        {
            _numUsed = val;
        }
        public string GetShortComment()
        {
            return _comment;
        }
        /// <summary>
        /// Blank or whitespace-only input is stored as an empty string, so IsCommented treats it as
        /// no comment.
        /// </summary>
        public void SetShortComment(string newComment)
        {
            if (string.IsNullOrWhiteSpace(newComment))
            {
                _comment = string.Empty;
                return;
            }
            _comment = newComment;
        }
        public string GetDescription()
        {
            return _description;
        }
        public void SetDescription(string description)
        {
            if (string.IsNullOrWhiteSpace(description))
            {
                _description = string.Empty;
                return;
            }
            _description = description;
        }
        public virtual int GetValue()
        {
            return 0;
        }
        public virtual void SetValue(int value)
        {

        }
        //#################### End of Basic methods and members ####################

        public void ClearComments()
        {
            _comment = string.Empty;
            _description = string.Empty;
            _numUsed = 0;
        }
        /// <summary>
        /// Returns true when either the short comment or the description holds non-blank text.
        /// </summary>
        public bool IsCommented()
        {
            if (string.IsNullOrWhiteSpace(_comment) && string.IsNullOrWhiteSpace(_description))
            {
                return false;
            }
            return true;
        }

    }

    public class NullOperand : Operand
    {
        public NullOperand()
        {
            Name = string.Empty;
            OPType = PLCEnums.IOType.None;
        }
    }


    public class RegisterOperand : Operand
    {
        private int _register_value;
        public const int NUMBER_OF_BITS = 16;
        /// <summary>
        /// Bit i holds the 2^i place, so bit 0 is the least significant.
        /// </summary>
        private System.Collections.BitArray _bits = new System.Collections.BitArray(NUMBER_OF_BITS);//16
        public RegisterOperand(string registerName, PLCEnums.IOType regType)
        {
            Name = registerName;
            OPType = regType;
        }

        /// <summary>
        /// BitArray.CopyTo packs the bits into the int with bit 0 as the lowest. Bits 0 and 2 set
        /// give 5.
        /// </summary>
        private int to_numeral()
        {
            if (_bits == null)
            {
                throw new ArgumentNullException(string.Format("Register {0} is null.", Name));
            }
            int[] numeral = new int[1];
            _bits.CopyTo(numeral, 0);
            return numeral[0];
        }
        public string ToDecimal()
        {
            return to_numeral().ToString();
        }
        public string ToHex()
        {
            // NUMBER_OF_BITS is 16, so this produces a base-16 string: 255 gives "0xFF".
            return "0x" + Convert.ToString(to_numeral(), NUMBER_OF_BITS).ToUpper();
        }
        public string ToBinary()
        {
            return "0b" + Convert.ToString(to_numeral(), 2);
        }
        /// <summary>
        /// Updates one bit and recomputes the cached RegisterValue so both views agree. The index
        /// must be 0 to 15, or BitArray throws.
        /// </summary>
        public void SetBit(int index, bool value)
        {
            _bits.Set(index, value);
            _register_value = this.to_numeral();
        }

        public override int GetValue()
        {
            return to_numeral();
        }
        /// <summary>
        /// Accepts only values from 0 to 65535. The value is split into 16 booleans and a new
        /// BitArray replaces the old one. A BitArray obtained earlier from Bits is therefore no
        /// longer updated.
        /// </summary>
        public override void SetValue(int value)
        {
            if (value < 0 || value > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException(string.Format("Register value range ({0}~{1})", 0, ushort.MaxValue));
            }
            _bits = new System.Collections.BitArray(convert_bits(value));
            if (_bits.Length != NUMBER_OF_BITS)
            {
                throw new ArgumentOutOfRangeException(string.Format("Number of bits {0} is out of range {1}", _bits.Length, NUMBER_OF_BITS));
            }
            _register_value = value;
        }

        /// <summary>
        /// Tests each of the low 16 bits with a mask that shifts left each time. For 6 (binary 110)
        /// this gives false, true, true, and then false for bits 3 to 15.
        /// </summary>
        private static Boolean[] convert_bits(int value)
        {
            Boolean[] bits = new Boolean[NUMBER_OF_BITS];
            int _base = 1;
            for (int i = 0; i < NUMBER_OF_BITS; i++)
            {
                bits[i] = (_base & value) == _base;
                _base = _base << 1;
            }
            return bits;
        }

        //INTERFACES
        public bool GetBit(int index)
        {
            return _bits.Get(index);
        }

        public int RegisterValue
        {
            get
            {
                return _register_value;
            }
            set
            {
                SetValue(value);
            }
        }
        public System.Collections.BitArray Bits { get { return _bits; } }//16 bits
    }
}
