using System;

namespace ZALVOVAN
{
    public abstract class BasicInstructionInfo : IGetInstructionInfo
    {
        protected int _steps = 1;
        protected int _actual_address;
        protected int _code_value;
        protected int _command_value;
        protected string[] _instruction_words;
        protected int _number_of_operands;
        protected string[] ioName;

        public virtual string GetCode()
        {
            return string.Empty;
        }

        public virtual string GetString()
        {
            return string.Join("\t", _instruction_words);
        }

        public virtual int GetSteps()
        {
            return _steps;
        }

        public static BasicInstructionInfo CreateInstructionInfo(string instruction)
        {
            // Null, empty, or input made only of spaces, CR and LF throws here, before the split.
            if (instruction.IsNullOrWhite())
            {
                throw new InvalidBasicInstructionException("Instruction is empty. ");
            }

            string[] words = PLCUtilities.SplitStringByWhiteSpace(instruction.ToUpper());

            // The index is the position of "BSC_" plus the word in
            // Instruction.PLCBasicInstructionList, so the case numbers below must follow that
            // list's order.
            int index = get_basic_instruction_index(words[0]);
            // A pointer label alone on its line (P0, I001) is its own instruction.
            if (index < 0 && words.Length == 1 && is_pointer_label(words[0]))
            {
                return new BSC_POINTER(words);
            }
            // Reached by any unknown word, and also by a pointer label followed by more words,
            // such as "P0 X0".
            if (index < 0)
            {
                throw new InvalidBasicInstructionException(string.Format("Not a basic instruction: {0}", instruction));
            }

            // Indices 11 through 18 all map to BSC_ONEWORD; any higher index still found in the
            // list reaches default and throws.
            switch (index)
            {
                case 0:
                    return new BSC_LD(words);
                case 1:
                    return new BSC_LDI(words);
                case 2:
                    return new BSC_AND(words);
                case 3:
                    return new BSC_ANI(words);
                case 4:
                    return new BSC_OR(words);
                case 5:
                    return new BSC_ORI(words);
                case 6:
                    return new BSC_OUT(words);
                case 7:
                    return new BSC_SET(words);
                case 8:
                    return new BSC_RST(words);
                case 9:
                    return new BSC_MC(words);
                case 10:
                    return new BSC_MCR(words);
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    return new BSC_ONEWORD(words);
                default:
                {
                    throw new InvalidBasicInstructionException(string.Format("Not a basic instruction: {0}",
                        instruction));
                }
            }
        }

        private static bool is_pointer(PLCEnums.IOType ioType)
        {
            return ioType == PLCEnums.IOType.I || ioType == PLCEnums.IOType.P;
        }

        /// <summary>
        /// GeneralIOInfo reports every rejected name as InvalidIOException, so a word that is not a
        /// readable operand gives false rather than an error.
        /// </summary>
        private static bool is_pointer_label(string word)
        {
            try
            {
                return is_pointer(new GeneralIOInfo(word).GetIOType());
            }
            catch (InvalidIOException)
            {
                return false;
            }
        }

        private static int get_basic_instruction_index(string commandName)
        {
            return Instruction.PLCBasicInstructionList.IndexOf("BSC_" + commandName);
        }

		/// <summary>
		/// Checks run before rewriting, so a failed check leaves the words as typed. insWords is
		/// kept by reference and changed in place.
		/// </summary>
		protected void initialize(string[] insWords, int numOfOperands)
		{
			_instruction_words = insWords;
            _number_of_operands = numOfOperands;
            ioName = new string[numOfOperands];

			validate_operands();
            rewrite_instruction();
		}

        protected void validate_operands()
        {
            validate_number_of_operands();
            validate_operand_types();
        }

		protected virtual void validate_operand_types()
		{
			return;
		}

        protected void validate_number_of_operands()
        {
            // Word 0 is the command, so "OUT Y0" gives 1 operand.
            int op_num = _instruction_words.Length - 1;
            if ( op_num != _number_of_operands)
            {
                throw new InvalidBasicInstructionException(string.Format("Bad value: {0}. ", op_num) +
                                                          string.Format("Number of operands is: {0}", _number_of_operands));
            }
        }

        protected void validate_io_type(PLCEnums.IOType currentIOType, PLCEnums.IOType operandIOType, int ioNameIndex)
        {
            if ((currentIOType & operandIOType) == PLCEnums.IOType.Undefined)
            {
                // The message shows ioName[ioNameIndex], which is null if that entry has not been
                // filled yet.
                throw invalid_argument_exception(ioName[ioNameIndex]);
            }
        }

		protected void rewrite_instruction()
        {
			// Copies entry i into word i+1; word 0, the command, stays as typed.
			for(int i = 0; i < _number_of_operands; i++)
			{
				_instruction_words [i+1] = ioName[i];
			}
        }

        protected Exception invalid_basic_instruction_exception()
        {
            return new InvalidBasicInstructionException(
                string.Format("Invalid function name: {0}. Instruction: {1}",
                _instruction_words[0], GetString()));
        }

        protected Exception invalid_argument_exception(string operandName)
        {
            return new InvalidBasicInstructionException(
                string.Format("Invalid argument: {0}. Instruction: {1}",
                operandName, GetString()));
        }
    }
}
