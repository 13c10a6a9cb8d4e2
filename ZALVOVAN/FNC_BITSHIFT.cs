/*
 * Validates the four operands of a bit shift registered as BasicStepFunction, with a fixed 9
 * steps. The source may be a bit device, TimerT or CounterC. The destination is limited to
 * writable bit devices. The two counts must be constants. Each operand is parsed, its name is
 * stored at slot n - 1, and its type is handed with the allowed set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_BITSHIFT : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 4;
		private const int wordSteps = 9;

		public FNC_BITSHIFT(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			// The step count is fixed, because this class does not consult is_double_word.
			_steps = wordSteps;
		}

		protected override void validate_operand_types()
		{
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType actual_type = ioInfo.GetIOType();

				_io_name_words[current_operand - 1] = ioInfo.GetIOName();
				switch (current_operand)
				{
					case 1: //(S) head address type of word device from which shift is done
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
					case 2: // (D) head address of word device along which bitshift is done
						// Compared with the source, the destination drops DirectInputX, TimerT and
						// CounterC.
						valid_type = PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit;
						break;

					case 3: //(n1) shift size
						// For n1 and n2 only the type is checked; neither constant's value is
						// bounded in this method.
						valid_type = PLCEnums.IOType.VariableConstant;
						break;

					case 4: //(n2) no of bitshifts
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(actual_type, valid_type, current_operand - 1);
			}
		}
	} //class
} //namespace
