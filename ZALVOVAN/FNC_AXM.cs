/*
 * Validates the two operands of an instruction registered as BlockX_Register. It uses 9 steps for
 * a double-word form and 5 otherwise. For each operand, validate_operand_types parses the word,
 * stores the operand's name at its zero-based slot and passes the parsed type with an allowed flag
 * set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_AXM : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 2;
		private const int wordSteps = 5;
		private const int doubleWordSteps = 9;

		public FNC_AXM(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);

			_steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
		}

		protected override void validate_operand_types()
		{
			// The loop runs from 1 because operand words follow index 0 in _instruction_words.
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType current_type = ioInfo.GetIOType();

				_io_name_words[current_operand - 1] = ioInfo.GetIOName();

				switch (current_operand)
				{
					case 1: //(d1) Machine code of the corresponding axis
						// d1 and d2 accept the same set, which includes constants and input
						// digits, so the two cases differ only in their comments.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput
							| PLCEnums.IOType.VariableConstant;
						break;

					case 2: //(d2) Axis motion parameter to be modified to use less digits
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput
							| PLCEnums.IOType.VariableConstant;
						break;
				}
				// current_operand - 1 matches the slot where the name was stored above, so any
				// report names the right operand.
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
