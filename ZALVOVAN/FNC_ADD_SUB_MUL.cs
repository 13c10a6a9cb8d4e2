/*
 * Checks the three operands of a block-register arithmetic instruction and sets its step count.
 * The constructor registers BlockX_Register as the accepted instruction type and passes the words
 * to initialize. It then picks 13 steps for a double-word form and 7 otherwise.
 * validate_operand_types walks the operands in ascending order, stores each operand's name and
 * hands its parsed type, with the flag set allowed for that position, to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_ADD_SUB_MUL : ApplicationInstructionInfo
	{
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		private const int doubleWordSteps = 13;

		public FNC_ADD_SUB_MUL(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(PLCEnums.InstructionType.BlockX_Register);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
		}

		protected override void validate_operand_types()
		{
			// Operand words start at index 1 of _instruction_words, while _io_name_words is
			// zero-based, so operand n is stored and reported at slot n - 1.
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType current_type = ioInfo.GetIOType();
				int index = current_operand - 1;

				_io_name_words[index] = ioInfo.GetIOName();
				switch (current_operand)
				{
					case 1: //(S1) head address of word device which calculates the multiplicand
					case 2: //(S2) head address of word device which calculates the multiplier
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput
							| PLCEnums.IOType.VariableConstant;
						break;

					case 3: //(D) storage of the 4-digit BCD result
						// The destination set is the source set without DigitInputX and
						// VariableConstant, so a constant or an input-digit operand is accepted
						// only in the first two places.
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
	}
}
