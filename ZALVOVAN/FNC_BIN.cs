/*
 * Validates the source and destination of a word conversion instruction registered as
 * BlockX_Register, choosing 9 steps for a double-word form and 5 otherwise. Its allowed sets match
 * FNC_BCD's exactly: no constants, and DigitInputX only as the source. Each operand's name goes to
 * slot n - 1 before its type is handed to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_BIN : ApplicationInstructionInfo
	{
		private const int NUM_OF_OPERANDS = 2;
		private const int wordSteps = 5;
		private const int doubleWordSteps = 9;

		public FNC_BIN(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(PLCEnums.InstructionType.BlockX_Register);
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
					case 1: //(S) head address of word device from which BCD data is read
						// The source accepts one flag more than the destination below, namely
						// DigitInputX.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput;
						break;

					case 2: //(D) storage location of converted BCD data
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitOutput;
						break;
				}
				validate_io_type(current_type, valid_type, index);
			}
		}
	} //class
} //namespace
