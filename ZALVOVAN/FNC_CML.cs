/*
 * Validates the source and destination of a word instruction registered as BlockX_Register. It
 * uses 9 steps for a double-word form and 5 otherwise. The source may be a constant or a
 * DigitInputX operand; the destination may be neither. Each operand is parsed, named at slot n - 1
 * and checked through validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_CML : ApplicationInstructionInfo
	{
		private const int NUM_OF_OPERANDS = 2;
		private const int wordSteps = 5;
		private const int doubleWordSteps = 9;

		public FNC_CML(string[] instructionWords, PLCEnums.InstructionType insType)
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
				PLCEnums.IOType current_type = ioInfo.GetIOType();
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				int index = current_operand - 1;

				_io_name_words[index] = ioInfo.GetIOName();
				switch(current_operand)
				{
					case 1:	//(S) storage start address
						// This set matches the destination set below plus DigitInputX and
						// VariableConstant.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput
							| PLCEnums.IOType.VariableConstant;
						break;

					case 2:	//(D) destination start address
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitOutput;
						break;
				} //switch (current_operand)
				// index equals current_operand - 1, the slot of the stored name.
				validate_io_type(current_type, valid_type, index);
			}
		}
	}
}
