/*
 * Builds machine code for basic instructions that take one device operand or none. Each BSC_ class
 * passes its words and operand count to initialize. Its validate_operand_types override reads the
 * operand word, keeps the device's actual address and name, and checks the device type against an
 * OperandIOTypes set. It then fixes a command value and, for most classes, a step count of 2.
 * GetCode adds the command value to the address and prints the sum in hex, so it relies on those
 * fields having been set. BSC_ONEWORD maps its mnemonic to a fixed code, and BSC_POINTER treats
 * the whole instruction as a label device.
 */
namespace ZALVOVAN
{
    /// <summary>
    /// Takes a bit-contact operand; the code is the command value plus the device address, printed
    /// as eight hex digits.
    /// </summary>
    internal class BSC_AND : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_AND(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        /// <summary>
        /// _code_value is overwritten on each call, not accumulated, from fields that
        /// validate_operand_types sets.
        /// </summary>
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            // X8 pads to eight upper-case hex digits, so a value of 10 prints as "0000000A".
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            // Word 1 is the single operand after the mnemonic in word 0.
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            // Only the first entry of the address array is used.
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitContact;
            // LD, LDI, ANI, OR and ORI use the same operand set, so only the command value, and
            // therefore the code, tells them apart.
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 570425344;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Follows the same path as BSC_AND, differing only in its command value.
    /// </summary>
    internal class BSC_ANI : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_ANI(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitContact;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 587202560;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Uses the same bit-contact path with its own command value; it is the first name in
    /// PLCBasicInstructionList.
    /// </summary>
    internal class BSC_LD : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_LD(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitContact;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 536870912;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Follows the same path as BSC_LD, differing only in its command value.
    /// </summary>
    internal class BSC_LDI : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_LDI(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitContact;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 553648128;
            // Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Takes its operand from the Nesting set instead of a bit contact; the code is the command
    /// value plus that entry's address.
    /// </summary>
    internal class BSC_MC : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_MC(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.Nesting;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code
            this._command_value = 688128;
        }
    }

    /// <summary>
    /// Has the same operand rule as BSC_MC, with a different command value.
    /// </summary>
    internal class BSC_MCR : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_MCR(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.Nesting;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code Number
            this._command_value = 753664;
        }
    }

    /// <summary>
    /// Serves the eight operand-free mnemonics from END to NOP in PLCBasicInstructionList. There is
    /// no validate_operand_types override here, and the code is a fixed four-digit string rather
    /// than a sum.
    /// </summary>
    internal class BSC_ONEWORD : BasicInstructionInfo
    {
        private readonly int numOfOperands = 0;
        public BSC_ONEWORD(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            // The step count is assigned before the switch, so it is 1 even when the default case
            // throws.
            _steps = 1;
            // The match against word 0 is exact and case-sensitive; any other text, including
            // lower case, reaches the default and throws InvalidBasicInstructionException.
            switch (this._instruction_words[0])
            {
                case "END":
                    return "000F";
                case "ANB":
                    return "FFF8";
                case "ORB":
                    return "FFF9";
                case "MPS":
                    return "FFFA";
                case "MRD":
                    return "FFFB";
                case "MPP":
                    return "FFFC";
                case "FASTEND":
                    return "FFFD";
                case "NOP":
                    return "FFFF";
                default:
                    throw new InvalidBasicInstructionException("Not a basic instruction. ");
            }
        }
    }

    /// <summary>
    /// Takes a bit-contact operand, with the same path as BSC_AND and its own command value.
    /// </summary>
    internal class BSC_OR : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_OR(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + _actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitContact;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 603979776;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Follows the same path as BSC_OR, differing only in its command value.
    /// </summary>
    internal class BSC_ORI : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;

        public BSC_ORI(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + this._actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitContact;
            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 620756992;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Takes its operand from BitOutput, a different set from the one the contact instructions
    /// accept.
    /// </summary>
    internal class BSC_OUT : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_OUT(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + this._actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            // As in the other classes, only the first entry of the address array feeds into the
            // code.
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitOutput;

            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 637534208;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Handles a label line whose only word is itself the device, so the operand count is 0 and the
    /// code is one step long.
    /// </summary>
    internal class BSC_POINTER : BasicInstructionInfo
    {
        private const int numOfOperands = 0;
        public BSC_POINTER(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + this._actual_address;
            // X4 gives at least four hex digits, half the width of the other basic codes. A value
            // of 10 prints as "000A", and larger sums print more digits.
            return this._code_value.ToString("X4");
        }

        protected override void validate_operand_types()
        {
            // Reads word 0 rather than word 1, since the label is the whole instruction.
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[0]);
            this._actual_address = giInfo.GetActualAddress()[0];
            // Replaces the raw label text with the parsed name, so later reads of the words see
            // that form.
            this._instruction_words[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            // Accepts either Input or Output.
            PLCEnums.IOType validIOType = PLCEnums.IOType.Input | PLCEnums.IOType.Output;

            this.validate_io_type(ioType, validIOType, 0);
            //Set Steps
            this._steps = 1;

            // Basic Instruction Code 
            switch (ioType)
            {
                // Only these two exact types choose a command value.
                case PLCEnums.IOType.Input:
                    this._command_value = 12288;
                    break;
                case PLCEnums.IOType.Output:
                    this._command_value = 16384;
                    break;
            }
        }
    }

    /// <summary>
    /// Takes its operand from BitReset, a set that no other class here uses.
    /// </summary>
    internal class BSC_RST : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_RST(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + this._actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitReset;

            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 671088640;
            //Set Steps
            this._steps = 2;
        }
    }

    /// <summary>
    /// Uses the same operand set as BSC_OUT with a different command value.
    /// </summary>
    internal class BSC_SET : BasicInstructionInfo
    {
        private readonly int numOfOperands = 1;
        public BSC_SET(string[] instructionWords)
        {
            this.initialize(instructionWords, numOfOperands);
        }
        public override string GetCode()
        {
            _code_value = _command_value + this._actual_address;
            return this._code_value.ToString("X8");
        }

        protected override void validate_operand_types()
        {
            GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[1]);
            this._actual_address = giInfo.GetActualAddress()[0];
            base.ioName[0] = giInfo.GetIOName();
            PLCEnums.IOType ioType = giInfo.GetIOType();
            PLCEnums.IOType validIOType = OperandIOTypes.BitOutput;

            this.validate_io_type(ioType, validIOType, 0);

            // Basic Instruction Code 
            this._command_value = 654311424;
            //Set Steps
            this._steps = 2;
        }
    }
}
