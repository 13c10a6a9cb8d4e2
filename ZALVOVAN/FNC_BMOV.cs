/*
 * Validates a block move's source, destination and count, with a fixed 7 steps under
 * BasicStepFunction. Beyond the per-place type sets, a constant count must lie between 1 and 512
 * inclusive. That check uses the two static helpers and runs before the type check for that
 * operand.
 */
namespace ZALVOVAN
{
	internal class FNC_BMOV : ApplicationInstructionInfo
	{
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;

		public FNC_BMOV(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(PLCEnums.InstructionType.BasicStepFunction);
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
				int index = current_operand - 1;

				_io_name_words[index] = ioInfo.GetIOName();
				switch (current_operand)
				{
					// Only the source may be a DigitInputX operand; neither end may be an
					// IndexRegister.
					case 1: //(S) head source address type
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput;
						break;
					case 2: //(D) head destination address type
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.DigitOutput;
						break;
					case 3:	//(n) number of addresses to be moved
						// A device count (TimerT, CounterC or Word) is only type-checked, since
						// its value is not available here.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.VariableConstant;
						if (constant_operand(current_type))
						{
							// The first element of GetIONumber() is the constant's value that is
							// tested.
							int constantValue = ioInfo.GetIONumber()[0];

							if (!validate_constant_value(constantValue))
							{
								// This throw happens before validate_io_type runs for the count,
								// so an out-of-range constant is reported through this exception
								// first.
								throw invalid_app_function_arguments_exception(_io_name_words[index]);
							}
						}
						break;
				} //switch (current_operand)
				validate_io_type(current_type, valid_type, index);
			}
		}
		private static bool validate_constant_value(int constantValue)
		{
			// Worked values: 0 gives false, 1 gives true, 512 gives true, 513 gives false.
			return !(constantValue < 1 || constantValue > 512);
		}
		private static bool constant_operand(PLCEnums.IOType currentIOType)
		{
			// IOType is a flag set, so any overlap with VariableConstant counts as a constant even
			// when other bits are also set.
			return (currentIOType & PLCEnums.IOType.VariableConstant) != 0;
		}
	} //class
} //namespace
