/*
 * Validates three operands of an instruction registered as BlockX_Register, with 13 steps for a
 * double-word form and 7 otherwise. The operand checks match FNC_AXMI's sibling FNC_AXMA place for
 * place. Each operand is parsed, named at slot n - 1 and handed with its allowed set to
 * validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_AXMI : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		private const int doubleWordSteps = 13;
		public FNC_AXMI(string[] instructionWords, PLCEnums.InstructionType insType)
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
					case 1: //(s1) block head number of data box
						// Word or constant is accepted in either of the first two places.
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;

					case 2: //(s2) block head position of data box
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;

					case 3: //(s1) no of records
						// Only a constant passes in the third place, and its value is not
						// range-checked in this method.
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}

	} //class

} //namespace
