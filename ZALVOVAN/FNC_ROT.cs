/*
 * Validates four operands of an instruction registered as BlockX_Register, with 17 steps for a
 * double-word form and 9 otherwise. The first three places share one set, Word or constant, and
 * the fourth accepts only WordBit. Each operand is parsed, named at slot n - 1 and handed with its
 * allowed set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_ROT : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 4;
		private const int wordSteps = 9;
		private const int doubleWordSteps = 17;
		public FNC_ROT(string[] instructionWords, PLCEnums.InstructionType insType)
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
				int index = current_operand - 1;

				_io_name_words[index] = ioInfo.GetIOName();
				switch (current_operand)
				{
					// Cases 1 to 3 fall through to one shared assignment.
					case 1: //(S) starting channel number
					case 2: //(d) data register
					case 3: //(S2) no of data registers
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;

					case 4: //(n) no of bits to be rotated
						// A constant is not accepted in this place.
						valid_type = PLCEnums.IOType.WordBit;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
