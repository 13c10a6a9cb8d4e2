namespace ZALVOVAN
{
	/// <summary>
	/// Bit-on check whose third operand is a bit number limited by the data width.
	/// </summary>
	internal class FNC_BON : ApplicationInstructionInfo
	{
		private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.BlockX_Register;
		private const int NUM_OF_OPERANDS = 3;
		private const int wordSteps = 7;
		private const int doubleWordSteps = 13;
		private int MaxN;
		public FNC_BON(string[] insWords, PLCEnums.InstructionType insType)
		{
			// Set before initialize in case initialize runs the operand checks that read MaxN:
			// highest bit index 15 for 16-bit or 31 for 32-bit.
			MaxN = is_double_word(insType) ? 31 : 15;
			set_valid_instruction_type(validType);
			initialize(insWords, insType, NUM_OF_OPERANDS);
			_steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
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
					case 1: //(S1) head address of operand in which the search target is stored (16-bit); or the target to search for itself (BIN 16/32 bit)
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.DigitInputX
							| PLCEnums.IOType.DigitOutput
							| PLCEnums.IOType.VariableConstant;
						break;

					case 2: //(S2) head address of operand from which data is read for search (16-bit); or data table to search for (BIN 16/32 bit)
						// Direct input X is left out of this set although many other instructions
						// in this file accept it.
						valid_type = PLCEnums.IOType.DirectOutputY
							| PLCEnums.IOType.IntermediateR
							| PLCEnums.IOType.SpecialAuxM
							| PLCEnums.IOType.LatchL
							| PLCEnums.IOType.StepS
							| PLCEnums.IOType.WordBit;
						break;

					case 3: //(d) head address of place where the bit number is stored
						// Only a constant's value is a bit number here; a device holds its bit
						// number at run time, so its address is not compared with MaxN.
						int argument = ioInfo.GetIONumber()[0];
						valid_type = PLCEnums.IOType.TimerT
							| PLCEnums.IOType.CounterC
							| PLCEnums.IOType.Word
							| PLCEnums.IOType.IndexRegister
							| PLCEnums.IOType.VariableConstant;
						// Only an upper bound is checked; for example 16 fails in word form but
						// passes in double-word form, and negatives are not rejected here.
						if ((current_type & PLCEnums.IOType.VariableConstant) != 0 && argument > MaxN)
						{
							throw invalid_app_function_arguments_exception(_io_name_words[current_operand - 1]);
						}
						break;
				}
				validate_io_type(current_type, valid_type, current_operand - 1);
			}
		}
	} //class
} //namespace
