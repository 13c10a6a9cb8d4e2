/*
 * Validates a word shift's four operands under BasicStepFunction, with a fixed 9 steps. The source
 * and destination are word devices, and only the source may be a DigitInputX operand. The last two
 * places must be constants. Each operand is parsed, named at slot n - 1 and checked through
 * validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_WORDSHIFT : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 4;
		private const int wordSteps = 9;

		public FNC_WORDSHIFT(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			// The step count is fixed, because is_double_word is not consulted here.
			_steps = wordSteps;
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
					case 1:	//(S) head address type
						// Unlike the shift register's source, neither IndexRegister nor a constant
						// is accepted.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput;
						break;
					case 2:	//(D) head address of word device series to be shifted
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.DigitOutput;
						break;
					case 3:	//(n1) unit for number of shift points
						// For n1 and n2 only the type is checked; neither value is bounded in this
						// method.
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
					case 4: //(n2) number of shift points
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	} //class
} //namespace
