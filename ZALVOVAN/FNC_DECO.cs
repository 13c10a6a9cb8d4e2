/*
 * Validates a decode instruction's three operands, with a fixed 7 steps under BasicStepFunction.
 * The loop carries state between iterations. The destination type saved while handling operand 2
 * sets the upper bound for operand 3's constant, so the operands must be processed in ascending
 * order. The check then accepts operand 3 only in the range 1 to that bound, 7 or 3.
 */
namespace ZALVOVAN
{
	internal class FNC_DECO : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;

		public FNC_DECO(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = wordSteps;
		}
		protected override void validate_operand_types()
		{
			// operand_number and max are used only for operand 3; code_type stays Undefined until
			// operand 2 is seen.
			int operand_number = 0, max = 0;
			PLCEnums.IOType code_type = PLCEnums.IOType.Undefined;
			for (int current_operand = 1; current_operand <= _number_of_operands; current_operand++)
			{
				GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[current_operand]);
				PLCEnums.IOType valid_type = PLCEnums.IOType.Undefined;
				PLCEnums.IOType current_type = ioInfo.GetIOType();
				int index = current_operand - 1;

				_io_name_words[index] = ioInfo.GetIOName();
				switch (current_operand)
				{
					case 1:	//(S) head address of 7-segment code data to be decoded
						valid_type = PLCEnums.IOType.DirectInputX
							| PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit
							| PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.VariableConstant;
						break;
					case 2:	//(D) head address of storage where the decode data is retrieved in
						valid_type = PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit
							| PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister;
						// Saved for the bound on operand 3. This relies on the loop reaching
						// operand 2 before operand 3.
						code_type = current_type;
						break;
					case 3:	//(n) mode type flag
						valid_type = PLCEnums.IOType.VariableConstant;
						operand_number = ioInfo.GetIONumber()[0];
						max = 7;

						// If the destination shares no flag with these bit devices, the bound
						// drops to 3. For example, a Word destination with n = 4 throws, while an
						// IntermediateR destination with n = 4 passes.
						if ((code_type & (PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit))
							== 0)
						{
							max = 3;
						}
						// The accepted range is 1 to max inclusive, so 0 always throws.
						if ((operand_number > max) || (operand_number < 1))
						{
							// Thrown before validate_io_type for operand 3, so a range error is
							// reported ahead of a type error.
							throw invalid_app_function_arguments_exception(_io_name_words[current_operand - 1]);
						}
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
