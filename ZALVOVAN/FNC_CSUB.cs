/*
 * Validates three operands of an instruction registered as BasicInstruction, with a fixed 7 steps.
 * The first two must be constants, and their values must fall in 0 to 2 and 0 to 9999 inclusive.
 * The third must be a Word device or a constant.
 */
namespace ZALVOVAN
{
	internal class FNC_CSUB : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicInstruction;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		public FNC_CSUB(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = wordSteps;
		}
		protected override void validate_operand_types()
		{
			// argument is shared across iterations, but each case assigns it before reading it.
			int argument = 0;
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType current_type = ioInfo.GetIOType();

				int index = current_operand - 1;
				_io_name_words[index] = ioInfo.GetIOName();

				switch (current_operand)
				{
					case 1: //data lock end signal channel
						// The value is read and compared before validate_io_type runs, so an
						// out-of-range value throws before any type mismatch is reported. For
						// example, 2 passes and 3 throws.
						argument = ioInfo.GetIONumber()[0];
						if (argument < 0 || argument > 2)
						{
							throw invalid_app_function_arguments_exception(_io_name_words[current_operand - 1]);
						}

						valid_type = PLCEnums.IOType.VariableConstant;
						break;

					case 2: //max number of data storage at a time
						// The bound is inclusive: 9999 passes, while 10000 or any negative value
						// throws.
						argument = ioInfo.GetIONumber()[0];
						if (argument < 0 || argument > 9999)
						{
							throw invalid_app_function_arguments_exception(_io_name_words[current_operand - 1]);
						}

						valid_type = PLCEnums.IOType.VariableConstant;
						break;

					case 3: //data box head register
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						// The third place only has its type checked.
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
