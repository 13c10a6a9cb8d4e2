/*
 * Validates two operands of an instruction registered as BlockX_Register, with 9 steps for a
 * double-word form and 5 otherwise. The first operand must be a word-type device. The second must
 * be a constant. Each operand is parsed, its name is stored at slot n - 1, and its type is handed
 * to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_ROTATE : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 2;
		private const int wordSteps = 5;
		private const int doubleWordSteps = 9;
		public FNC_ROTATE(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
		}

		protected override void validate_operand_types()
		{
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType current_type = ioInfo.GetIOType();

				_io_name_words[current_operand - 1] = ioInfo.GetIOName();
				switch (current_operand)
				{
					case 1: //(S) head address of word device that stores the switch information (32-bit)
						// Neither DigitInputX nor VariableConstant is accepted for this operand.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitOutput;
						break;

					case 2: // (n) no of bits to be rotated
						// Only the type is checked; the constant's value is not bounded in this
						// method.
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	} //class
} //namespace
