/*
 * Validates an encode instruction's three operands, with a fixed 7 steps under BasicStepFunction.
 * The source type recorded for operand 1 sets the bound for operand 3: up to 7 when the source is
 * a bit device, TimerT or CounterC, and up to 3 otherwise. The destination must be a word device.
 * The count must be a constant within 1 and that bound.
 */
namespace ZALVOVAN
{
	internal class FNC_ENCO : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		public FNC_ENCO(string[] instructionWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(instructionWords, insType, NUM_OF_OPERANDS);
			_steps = wordSteps;
		}

		protected override void validate_operand_types()
		{
			int operand_number = 0, max = 0;
			// code_type keeps the source's type from the first iteration until operand 3 needs it.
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
					case 1: //(S) head address of data to be converted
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
							| PLCEnums.IOType.IndexRegister;
						// Recorded before any type check, so operand 3's bound follows this parsed
						// type.
						code_type = current_type;
						break;

					case 2: //(D) head address of storage
						// No bit devices are allowed as the destination, unlike the source.
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister;
						break;

					case 3: //(n) no of data word to be converted (-> refer to table 9-b)
						valid_type = PLCEnums.IOType.VariableConstant;
						operand_number = ioInfo.GetIONumber()[0];
						max = 7;
						// A Word or IndexRegister source shares no flag with this set, so its
						// bound is 3. For example, a Word source with n = 5 throws, while a TimerT
						// source with n = 5 passes.
						if ((code_type & (PLCEnums.IOType.DirectInputX
							| PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit
							| PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC))
							== 0)
						{
							max = 3;
						}
						// Values below 1 or above max throw before the type check for this
						// operand.
						if ((operand_number > max) || (operand_number < 1))
						{
							throw invalid_app_function_arguments_exception(_io_name_words[current_operand - 1]);
						}
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	}
}
