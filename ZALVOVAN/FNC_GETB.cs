/*
 * Validates three operands of an instruction registered as BlockX_Register, with 13 steps for a
 * double-word form and 7 otherwise. The first and third places share one set of bit devices plus
 * TimerT and CounterC. The middle place takes a Word device or a constant. Each operand is parsed,
 * named at slot n - 1 and handed with its allowed set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_GETB : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		private const int doubleWordSteps = 13;
		public FNC_GETB(string[] instructionWords, PLCEnums.InstructionType insType)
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
					case 1: //(S) head address of operand from which data is to be read (32-bit access)
						// Word is not accepted here, although the middle place accepts it.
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

					case 2: //(n) no to use for reading fetched data (1-16 or 1-32)
						// Only the type is checked; a constant's value is not bounded in this
						// method.
						valid_type = PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						break;

					case 3: //(D) storage head address (32-bit access)
						// Identical to the first operand's set, DirectInputX included.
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
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
