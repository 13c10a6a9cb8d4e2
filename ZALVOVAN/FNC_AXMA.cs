/*
 * Validates three operands of an instruction registered as BlockX_Register. It uses 13 steps for a
 * double-word form and 7 otherwise. Each operand word is parsed, its name is stored at slot n - 1,
 * and its type goes with an allowed flag set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_AXMA : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		private const int doubleWordSteps = 13;
		public FNC_AXMA(string[] instructionWords, PLCEnums.InstructionType insType)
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
						// The first two places accept a Word device or a constant.
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;

					case 2: //(s2) block head position of data box
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;

					case 3: //(s1) no of records
						// The third place takes only a constant, so a Word device is refused here
						// even though the first two places accept one.
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
