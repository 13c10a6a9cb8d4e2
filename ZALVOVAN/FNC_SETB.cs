/*
 * Validates two operands of an instruction registered as BlockX_Register, with 9 steps for a
 * double-word form and 5 otherwise. The first operand is a bit device, TimerT or CounterC. The
 * second is a Word device or a constant. Each operand is parsed, its name is stored at slot n - 1,
 * and its type is handed with the allowed set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_SETB : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 2;
		private const int wordSteps = 5;
		private const int doubleWordSteps = 9;
		public FNC_SETB(string[] instructionWords, PLCEnums.InstructionType insType)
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
					case 1: //(D) no specified address (32-bit access)
						// Word is not in this set, although the second place accepts it.
						valid_type = PLCEnums.IOType.DirectInputX
							| PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit
							| PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC;
						break;

					case 2: //(S) no to use for turning ON the bit (1-16 or 1-32)
						// Only the type is checked here; this method puts no bound on a constant's
						// value.
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	} //class
} //namespace
