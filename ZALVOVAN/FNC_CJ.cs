/*
 * Validates the single operand of a jump instruction registered as BasicStepFunction, with a fixed
 * 3 steps. That operand must be of type Ptr.
 */
namespace ZALVOVAN
{
	internal class FNC_CJ : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BasicStepFunction;
		private const int NUM_OF_OPERANDS = 1;
		private const int STEPS = 3;
		public FNC_CJ(string[] insWords, PLCEnums.InstructionType insType)
		{
			set_valid_instruction_type(validType);
			initialize(insWords, insType, NUM_OF_OPERANDS);
			_steps = STEPS;
		}
		protected override void validate_operand_types()
		{
			// With one operand there is no loop; word 1 is the operand, and its name goes to slot
			// 0.
			GeneralIOInfo ioInfo = new GeneralIOInfo(_instruction_words[1]);
			PLCEnums.IOType current_type = ioInfo.GetIOType();

			_io_name_words[0] = ioInfo.GetIOName();
			validate_io_type(current_type, PLCEnums.IOType.Ptr, 0);
		}
	}
}
