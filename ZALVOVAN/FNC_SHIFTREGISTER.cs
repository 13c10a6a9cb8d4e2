/*
 * Validates a shift instruction's three operands under BasicStepFunction, with a fixed 7 steps.
 * The source may be a word-type device, a digit operand or a constant. The destination is
 * narrower. The count must be a constant. Each operand is parsed, named at slot n - 1 and handed
 * with its allowed set to validate_io_type.
 */
namespace ZALVOVAN
{
	internal class FNC_SHIFTREGISTER : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;

		public FNC_SHIFTREGISTER(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = wordSteps;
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
					case 1:	//(S) target to shift
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput
							| PLCEnums.IOType.VariableConstant;
						break;
					case 2:	//(D) head address of device series to be shifted
						// Compared with the source, the destination drops IndexRegister,
						// DigitInputX and VariableConstant.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.DigitOutput;
						break;
					case 3:	//(n) no of device to be shifted
						// Only the type is checked; the constant's value is not bounded in this
						// method.
						valid_type = PLCEnums.IOType.VariableConstant;
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	} //class
} //namespace
