/*
 * Validates a range reset's two operands under BasicStepFunction, with a fixed 5 steps. Both
 * places list the same device set. The second place's set is then narrowed to the flags of the
 * first operand's parsed type, which is carried across iterations. Because of this, operand 1 must
 * be handled before operand 2.
 */
namespace ZALVOVAN
{
	internal class FNC_ZRST : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 2;
		private const int wordSteps = 5;
		public FNC_ZRST(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = wordSteps;
		}
		protected override void validate_operand_types()
		{
			// Holds operand 1's parsed type for the second iteration.
			PLCEnums.IOType first_type = PLCEnums.IOType.Undefined;
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType current_type = ioInfo.GetIOType();

				_io_name_words[current_operand - 1] = ioInfo.GetIOName();
				switch (current_operand)
				{
					case 1:	//(d1) head address of device to be reset
						valid_type = PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit
							| PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word;
						// Recorded whether or not this operand passes its own type check.
						first_type = current_type;
						break;
					case 2:	//(d2) no of device to be reset
						// After the intersection below, only flags shared with operand 1 remain.
						// For example, if the first operand is IntermediateR and the second is
						// Word, the set keeps only IntermediateR and the Word operand is refused;
						// if both are Word, the second passes.
						valid_type = PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit
							| PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word;
						// Both ends of the range must be of the same device kind.
						valid_type &= first_type;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
