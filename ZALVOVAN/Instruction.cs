/*
 * Defines the operand rules for PLC application functions and the Instruction class, which picks a
 * parser for one line of text. Each FNC_ class records its allowed instruction type and passes the
 * words and operand count to initialize. It then sets its step count, using a larger one when
 * is_double_word reports a double-word form. Its validate_operand_types override walks operand
 * words from 1 upward, stores each operand's name one slot lower, and runs any value checks. It
 * then hands an allowed-type set from OperandIOTypes to validate_io_type. Instruction keeps the
 * chosen info object, forwards text, steps and code requests to it, and builds the API-numbered
 * function name table.
 */
using System.Collections.Generic;

namespace ZALVOVAN
{
    /// <summary>
    /// Named allowed-type sets shared by the application classes here and the basic classes in
    /// InstructionBasic.cs, so changing one value changes every instruction that uses it. IOType is
    /// handled as a bit set: FNC_DIV and FNC_FMOV test bits with &amp;, and BSC_POINTER ORs two
    /// members together. The values cast from integers are therefore passed whole to
    /// validate_io_type as allowed-type sets.
    /// </summary>
    internal static class OperandIOTypes
    {
        public const PLCEnums.IOType Timer = PLCEnums.IOType.T;
        public const PLCEnums.IOType Counter = PLCEnums.IOType.CounterC;
        public const PLCEnums.IOType Nesting = PLCEnums.IOType.N;
        public const PLCEnums.IOType KConstant = PLCEnums.IOType.K;
        /// <summary>
        /// The allowed set for timer and counter set values. Of these, only an operand whose type
        /// equals KConstant gets a range check; any other member of this set goes straight to
        /// validate_io_type.
        /// </summary>
        public const PLCEnums.IOType SetValue = (PLCEnums.IOType)1536;
        /// <summary>
        /// Plays two roles: the allowed set for the FMOV and SMOV count operands, and the mask in
        /// the constant_operand helpers, where sharing any bit with it counts as a constant.
        /// </summary>
        public const PLCEnums.IOType Constant = PLCEnums.IOType.VariableConstant;
        public const PLCEnums.IOType WordSource = (PLCEnums.IOType)118464056;
        /// <summary>
        /// Used only for the first SMOV operand; every other word-source rule uses WordSource.
        /// </summary>
        public const PLCEnums.IOType WordSourceNoConstant = (PLCEnums.IOType)118430776;
        public const PLCEnums.IOType WordDestination = (PLCEnums.IOType)101588024;
        /// <summary>
        /// Used only for the second FMOV operand; plain word destinations use WordDestination.
        /// </summary>
        public const PLCEnums.IOType FillDestination = (PLCEnums.IOType)101581880;
        public const PLCEnums.IOType BitContact = PLCEnums.IOType.ContactArea;
        /// <summary>
        /// BitReset is used only by BSC_RST. BitOutput is used by BSC_OUT, BSC_SET and the last
        /// operand of CMP and ZCP. PulseOutput is used only by PLS and PLF.
        /// </summary>
        public const PLCEnums.IOType BitReset = (PLCEnums.IOType)14681343;
        public const PLCEnums.IOType BitOutput = (PLCEnums.IOType)10485957;
        public const PLCEnums.IOType PulseOutput = (PLCEnums.IOType)10485828;
    }

    /// <summary>
    /// Takes three operands, two from the word-source set and one from the bit-output set. The step
    /// counts follow the pattern of every class here: 1 plus 2 per operand in word form (1 + 2×3 =
    /// 7) and 1 plus 4 per operand in double-word form (1 + 4×3 = 13).
    /// </summary>
    internal class FNC_CMP : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command;
        private const int NUM_OF_OPERANDS = 3;
        private const int wordSteps = 7;
        private const int doubleWordSteps = 13;

        public FNC_CMP(string[] insWords, PLCEnums.InstructionType insType)
        {
            // Every class records its allowed instruction type before calling initialize, so that
            // type is already stored when initialize receives insType and the words.
            this.set_valid_instruction_type(validType);
            this.initialize(insWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            // Word 0 of _instruction_words is the mnemonic (BSC_ONEWORD switches on it), so
            // operands run from word 1 to _number_of_operands and land one slot lower, at i - 1,
            // in _io_name_words.
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(this._instruction_words[i]);
                // The switch covers every i the loop can reach, so this 0 is always replaced
                // before validate_io_type sees it.
                PLCEnums.IOType validIOTypes = 0;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                this._io_name_words[i - 1] = giInfo.GetIOName();

                switch (i)
                {
                    case 1:
                    case 2:
                        validIOTypes = OperandIOTypes.WordSource;
                        break;
                    case 3:
                        validIOTypes = OperandIOTypes.BitOutput;
                        break;
                }

                // The index passed is the zero-based operand slot, the same one that holds this
                // operand's name in _io_name_words.
                this.validate_io_type(currentIOType, validIOTypes, i - 1);
            }
        }
    }

    /// <summary>
    /// Takes two operands, both from the word-source set, with no value checks. Steps 5 and 9
    /// follow the 1 + 2n and 1 + 4n pattern for n = 2.
    /// </summary>
    internal class FNC_COMPARISON_CONTACT : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 2;
        private const int wordSteps = 5;
        private const int doubleWordSteps = 9;
        public FNC_COMPARISON_CONTACT(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Wordcontact);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = OperandIOTypes.WordSource;

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Checks a counter number and its set value, and both limits depend on the instruction type it
    /// was built with. Normal_Counter admits counters up to 199 and K set values from 0 to 32767.
    /// Any other type admits counters from 200 upward and any K value.
    /// </summary>
    internal class FNC_COUNTER : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 2;
        private const int wordSteps = 5;
        private const int doubleWordSteps = 9;
        /// <summary>
        /// Kept because validate_counter_number and validate_constant_value branch on it. It is
        /// readonly, so the constructor is the only place it is assigned.
        /// </summary>
        private readonly PLCEnums.InstructionType currentInstructionType;

        public FNC_COUNTER(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Wordcontact);
            this.currentInstructionType = insType;
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                // Stored before the value checks in the switch, because the exceptions they throw
                // read the name back from _io_name_words[word].
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = 0;
                switch (i)
                {
                    case 1:
                        validIOType = OperandIOTypes.Counter;
                        // This number check runs before validate_io_type, so a number outside the
                        // range throws the argument exception even when the type is also wrong.
                        // For example, counter number 150 passes under Normal_Counter; 200 fails
                        // there but passes under any other type.
                        if (!validate_counter_number(giInfo.GetIONumber()[0]))
                        {
                            throw invalid_app_function_arguments_exception(_io_name_words[word]);
                        }
                        break;
                    case 2:
                        validIOType = OperandIOTypes.SetValue;
                        // The test is equality with KConstant, so only that exact type is
                        // range-checked; any other SetValue type skips to validate_io_type.
                        if (k_constant_value(giInfo.GetIOType()))
                        {
                            if (!validate_constant_value(giInfo.GetIONumber()[0]))
                            {
                                throw invalid_app_function_arguments_exception(_io_name_words[word]);
                            }
                        }
                        break;
                }
                validate_io_type(currentIOType, validIOType, word);
            }
        }

        /// <summary>
        /// Under Normal_Counter, 0 and 32767 (short.MaxValue) pass, while -1 and 32768 fail. Under
        /// any other type every value passes.
        /// </summary>
        private bool validate_constant_value(int constantValue)
        {
            if (currentInstructionType == PLCEnums.InstructionType.Normal_Counter)
            {
                return !(constantValue < 0 || constantValue > short.MaxValue);
            }
            return true;
        }

        private static bool k_constant_value(PLCEnums.IOType currentIOType)
        {
            return currentIOType == OperandIOTypes.KConstant;
        }

        /// <summary>
        /// At the boundary, 199 passes and 200 fails for Normal_Counter. For other types 199 fails
        /// and 200 passes, and no upper limit is checked here.
        /// </summary>
        private bool validate_counter_number(int counterNumber)
        {
            if (currentInstructionType == PLCEnums.InstructionType.Normal_Counter)
            {
                return counterNumber <= 199;
            }
            return counterNumber >= 200;
        }
    }

    /// <summary>
    /// Takes three operands: two word sources and a word destination. A constant second operand
    /// must be nonzero; operands that are not constants get no value check.
    /// </summary>
    internal class FNC_DIV : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 3;
        private const int wordSteps = 7;
        private const int doubleWordSteps = 13;
        public FNC_DIV(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Wd_command);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                PLCEnums.IOType validIOType = 0;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();

                switch (i)
                {
                    case 1:
                        validIOType = OperandIOTypes.WordSource;
                        break;
                    case 2:
                        validIOType = OperandIOTypes.WordSource;
                        // Uses the bit test rather than equality, so any type sharing a bit with
                        // Constant gets the value check. The check runs before validate_io_type.
                        if (constant_operand(currentIOType))
                        {
                            if (!validate_constant_value(giInfo.GetIONumber()[0]))
                            {
                                throw invalid_app_function_arguments_exception(_io_name_words[word]);
                            }
                        }
                        break;
                    case 3:
                        validIOType = OperandIOTypes.WordDestination;
                        break;
                }

                this.validate_io_type(currentIOType, validIOType, word);
            }
        }

        /// <summary>
        /// Zero is the only rejected value; negative constants pass.
        /// </summary>
        private static bool validate_constant_value(int constantValue)
        {
            return constantValue != 0;
        }

        /// <summary>
        /// Returns true when at least one bit of the operand's type is also set in Constant.
        /// </summary>
        private static bool constant_operand(PLCEnums.IOType currentIOType)
        {
            return (currentIOType & OperandIOTypes.Constant) != 0;
        }
    }

    /// <summary>
    /// Takes three operands: a word source, a fill destination, and a count that must be a constant
    /// from 1 to 512.
    /// </summary>
    internal class FNC_FMOV : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command;
        private const int NUM_OF_OPERANDS = 3;
        private const int wordSteps = 7;
        private const int doubleWordSteps = 13;

        public FNC_FMOV(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(validType);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                PLCEnums.IOType validIOType = 0;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                switch (i)
                {
                    case 1:
                        validIOType = OperandIOTypes.WordSource;
                        break;
                    case 2:
                        validIOType = OperandIOTypes.FillDestination;
                        break;
                    case 3:
                        validIOType = OperandIOTypes.Constant;
                        // Unlike the other classes, this check also rejects a non-constant type
                        // itself. A wrong third-operand type therefore throws the argument
                        // exception here and never reaches validate_io_type. GetIONumber()[0] is
                        // read before the type is known.
                        if (!validate_constant_operand(currentIOType, giInfo.GetIONumber()[0]))
                        {
                            throw this.invalid_app_function_arguments_exception(this._io_name_words[word]);
                        }
                        break;
                }
                this.validate_io_type(currentIOType, validIOType, word);
            }
        }

        /// <summary>
        /// Both conditions must hold: 1 and 512 pass, while 0, 513 and any non-constant operand
        /// fail.
        /// </summary>
        private static bool validate_constant_operand(PLCEnums.IOType ioType, int constantValue)
        {
            return constant_operand(ioType) && (1 <= constantValue && constantValue <= 512);

        }

        /// <summary>
        /// The same bit test as FNC_DIV.constant_operand, repeated in this class.
        /// </summary>
        private static bool constant_operand(PLCEnums.IOType currentIOType)
        {
            return (currentIOType & OperandIOTypes.Constant) != 0;
        }
    }

    /// <summary>
    /// Takes one word-source operand, read directly without a loop. The step count is fixed at 3,
    /// with no double-word form.
    /// </summary>
    internal class FNC_FOR : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 1;
        private const int STEPS = 3;

        public FNC_FOR(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Application);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = STEPS;
        }

        protected override void validate_operand_types()
        {
            // NUM_OF_OPERANDS is 1, so this indexes the single operand word right after the
            // mnemonic.
            GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[NUM_OF_OPERANDS]);
            PLCEnums.IOType validIOType = OperandIOTypes.WordSource;
            PLCEnums.IOType currentIOType = giInfo.GetIOType();
            this._io_name_words[0] = giInfo.GetIOName();

            validate_io_type(currentIOType, validIOType, 0);
        }
    }

    /// <summary>
    /// Takes one operand from the word-destination set, with 3 steps in word form and 5 in
    /// double-word form (1 + 2×1 and 1 + 4×1).
    /// </summary>
    internal class FNC_INC_DEC : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 1;
        private const int wordSteps = 3;
        private const int doubleWordSteps = 5;
        public FNC_INC_DEC(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Wd_command);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = OperandIOTypes.WordDestination;

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes three operands: two word sources and a word destination, with no value checks, and
    /// uses 7 or 13 steps.
    /// </summary>
    internal class FNC_LOGICAL_WORD : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command;
        private const int NUM_OF_OPERANDS = 3;
        private const int wordSteps = 7;
        private const int doubleWordSteps = 13;

        public FNC_LOGICAL_WORD(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(validType);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = 0;
                switch (i)
                {
                    case 1:
                    case 2:
                        validIOType = OperandIOTypes.WordSource;
                        break;
                    case 3:
                        validIOType = OperandIOTypes.WordDestination;
                        break;
                }

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes two word-source operands with the same steps as FNC_COMPARISON_CONTACT; the two differ
    /// only in class name.
    /// </summary>
    internal class FNC_LOGIC_OPERATION_CONTACT : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 2;
        private const int wordSteps = 5;
        private const int doubleWordSteps = 9;
        public FNC_LOGIC_OPERATION_CONTACT(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Wordcontact);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {

            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = OperandIOTypes.WordSource;
                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes two operands, a word source then a word destination, and uses 5 or 9 steps.
    /// </summary>
    internal class FNC_MOV : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command;
        private const int NUM_OF_OPERANDS = 2;
        private const int wordSteps = 5;
        private const int doubleWordSteps = 9;

        public FNC_MOV(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(validType);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }
        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                PLCEnums.IOType validIOType = 0;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                this._io_name_words[i - 1] = giInfo.GetIOName();
                switch (i)
                {
                    case 1:
                        validIOType = OperandIOTypes.WordSource;
                        break;
                    case 2:
                        validIOType = OperandIOTypes.WordDestination;
                        break;
                }

                this.validate_io_type(currentIOType, validIOType, i - 1);
            }
        }
    }

    /// <summary>
    /// Takes one word-destination operand with the same rule and steps as FNC_INC_DEC.
    /// </summary>
    internal class FNC_NEG : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 1;
        private const int wordSteps = 3;
        private const int doubleWordSteps = 5;
        public FNC_NEG(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Wd_command);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = OperandIOTypes.WordDestination;

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes no operands and uses a single step. With no override here, validate_operand_types is
    /// whatever ApplicationInstructionInfo provides.
    /// </summary>
    internal class FNC_ONEWORDFUNCTION : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 0;
        private const int STEPS = 1;
        public FNC_ONEWORDFUNCTION(string[] insWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Application);
            this.initialize(insWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = STEPS;
        }
    }

    /// <summary>
    /// Takes one operand from the PulseOutput set; the step count is fixed at 3, with no
    /// double-word form.
    /// </summary>
    internal class FNC_PLS_PLF : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 1;
        private const int wordSteps = 3;
        public FNC_PLS_PLF(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Application);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = OperandIOTypes.PulseOutput;

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes one operand from the bit-contact set, the same set the basic contact instructions use;
    /// the step count is fixed at 3.
    /// </summary>
    internal class FNC_RISING_FALLING_DETECTION : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 1;
        private const int wordSteps = 3;

        public FNC_RISING_FALLING_DETECTION(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Application);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = OperandIOTypes.BitContact;

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes five operands with a fixed 11 steps. Only Wd_command_16bit is allowed, so there is no
    /// double-word count. Operands 2, 3 and 5 are constants whose values must be ordered against
    /// each other.
    /// </summary>
    internal class FNC_SMOV : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command_16bit;
        private const int NUM_OF_OPERANDS = 5;
        private const int wordSteps = 11;
        public FNC_SMOV(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(validType);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            this._steps = wordSteps;
        }

        protected override void validate_operand_types()
        {
            // These carry values from earlier loop passes into later ones, so the operands must be
            // processed in order from 1 to 5.
            int firstNibble = 0;
            int secondNibble = 0;

            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                PLCEnums.IOType validIOType = 0;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                this._io_name_words[i - 1] = giInfo.GetIOName();

                switch (i)
                {
                    case 1:
                        validIOType = OperandIOTypes.WordSourceNoConstant;
                        break;
                    case 2:
                        validIOType = OperandIOTypes.Constant;
                        firstNibble = giInfo.GetIONumber()[0];
                        // The allowed range for operand 2 is 1 to 4.
                        if (firstNibble > 4 || firstNibble < 1)
                        {
                            throw invalid_app_function_arguments_exception(this._io_name_words[i - 1]);
                        }
                        break;
                    case 3:
                        validIOType = OperandIOTypes.Constant;
                        secondNibble = giInfo.GetIONumber()[0];
                        // Must lie between 1 and the value from operand 2. For example, operand 2
                        // = 3 allows 1, 2 or 3 here, and 4 fails.
                        if (secondNibble > firstNibble || secondNibble < 1)
                        {
                            throw invalid_app_function_arguments_exception(this._io_name_words[i - 1]);
                        }
                        break;
                    case 4:
                        validIOType = OperandIOTypes.WordDestination;
                        break;
                    case 5:
                        validIOType = OperandIOTypes.Constant;
                        int thirdNibble = giInfo.GetIONumber()[0];
                        // Must lie between the value from operand 3 and 4. Traced: values 4, 2, 3
                        // for operands 2, 3, 5 pass all three checks; values 2, 3 fail at operand
                        // 3 because 3 exceeds 2.
                        if (thirdNibble < secondNibble || thirdNibble > 4)
                        {
                            throw invalid_app_function_arguments_exception(this._io_name_words[i - 1]);
                        }
                        break;

                }
                // The value checks above run first, so a bad number throws before the type is
                // checked.
                validate_io_type(currentIOType, validIOType, i - 1);
            }
        }
    }

    /// <summary>
    /// Takes two operands: a timer and a set value. A K constant set value must lie from 0 to
    /// 32767; other set-value types get no range check.
    /// </summary>
    internal class FNC_TIMER : ApplicationInstructionInfo
    {
        private const int NUM_OF_OPERANDS = 2;
        private const int wordSteps = 5;
        public FNC_TIMER(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(PLCEnums.InstructionType.Application);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                PLCEnums.IOType validIOType = 0;
                switch (i)
                {
                    case 1:
                        validIOType = OperandIOTypes.Timer;
                        break;
                    case 2:
                        validIOType = OperandIOTypes.SetValue;
                        // Uses an equality test, not the bit test used by FNC_DIV, so only the
                        // exact KConstant type is range-checked.
                        if (k_constant_operand(currentIOType))
                        {
                            if (!validate_constant_value(giInfo.GetIONumber()[0]))
                            {
                                throw invalid_app_function_arguments_exception(this._io_name_words[word]);
                            }
                        }
                        break;
                }
                validate_io_type(currentIOType, validIOType, word);
            }
        }

        /// <summary>
        /// short.MaxValue is 32767, so 0 and 32767 pass while -1 and 32768 fail.
        /// </summary>
        private static bool validate_constant_value(int constantValue)
        {
            return !(constantValue < 0 || constantValue > short.MaxValue);
        }

        private static bool k_constant_operand(PLCEnums.IOType currentIOType)
        {
            return currentIOType == OperandIOTypes.KConstant;
        }
    }

    /// <summary>
    /// Takes two operands, both from the word-destination set, with 5 or 9 steps.
    /// </summary>
    internal class FNC_XCH : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command;
        private const int NUM_OF_OPERANDS = 2;
        private const int wordSteps = 5;
        private const int doubleWordSteps = 9;

        public FNC_XCH(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(validType);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                int word = i - 1;
                this._io_name_words[word] = giInfo.GetIOName();
                PLCEnums.IOType validIOType = OperandIOTypes.WordDestination;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();

                validate_io_type(currentIOType, validIOType, word);
            }
        }
    }

    /// <summary>
    /// Takes four operands: three word sources and a bit output, with 9 or 17 steps (1 + 2×4 and 1
    /// + 4×4).
    /// </summary>
    internal class FNC_ZCP : ApplicationInstructionInfo
    {
        private const PLCEnums.InstructionType validType = PLCEnums.InstructionType.Wd_command;
        private const int NUM_OF_OPERANDS = 4;
        private const int wordSteps = 9;
        private const int doubleWordSteps = 17;

        public FNC_ZCP(string[] instructionWords, PLCEnums.InstructionType insType)
        {
            this.set_valid_instruction_type(validType);
            this.initialize(instructionWords, insType, NUM_OF_OPERANDS);
            // Set instruction's steps
            this._steps = is_double_word(insType) ? doubleWordSteps : wordSteps;
        }

        protected override void validate_operand_types()
        {
            for (int i = 1; i <= _number_of_operands; i++)
            {
                GeneralIOInfo giInfo = new GeneralIOInfo(_instruction_words[i]);
                PLCEnums.IOType validIOType = 0;
                PLCEnums.IOType currentIOType = giInfo.GetIOType();
                this._io_name_words[i - 1] = giInfo.GetIOName();
                switch (i)
                {
                    case 1:
                    case 2:
                    case 3:
                        validIOType = OperandIOTypes.WordSource;
                        break;
                    case 4:
                        validIOType = OperandIOTypes.BitOutput;
                        break;
                }

                this.validate_io_type(currentIOType, validIOType, i - 1);
            }
        }
    }

    /// <summary>
    /// One PLC instruction, parsed and checked. Basic instructions and pointer labels are built by
    /// BasicInstructionInfo, the others by ApplicationInstructionInfo; an invalid instruction
    /// throws from there with a message that names what is wrong.
    /// </summary>
    public class Instruction
    {
        /// <summary>
        /// "BSC_" plus the mnemonic. The position of the first eleven decides the device kind
        /// (PLCUtilities.InstructionInfoGetter); the rest take no operand (BSC_ONEWORD).
        /// </summary>
        public static List<string> PLCBasicInstructionList = new List<string>()
        {
            "BSC_LD", "BSC_LDI", "BSC_AND", "BSC_ANI", "BSC_OR", "BSC_ORI",
            "BSC_OUT", "BSC_SET", "BSC_RST", "BSC_MC", "BSC_MCR",
            "BSC_END", "BSC_ANB", "BSC_ORB", "BSC_MPS", "BSC_MRD", "BSC_MPP", "BSC_FASTEND", "BSC_NOP"
        };

        /// <summary>
        /// "FNC_" plus the mnemonic, at its API number. Numbers with no function hold null, which
        /// no name matches.
        /// </summary>
        public static List<string> PLCApplicationFunctionList = create_application_function_list();

        /// <summary>
        /// Set once in the constructor; InstructionString, Steps, Words and GetCode all read from
        /// it.
        /// </summary>
        private readonly IGetInstructionInfo _instruction_info;

        /// <summary>
        /// Throws InvalidPLCInstruction for empty or whitespace input before any parsing.
        /// </summary>
        public Instruction(string instruction)
        {
            if (instruction.IsNullOrWhite())
            {
                throw new InvalidPLCInstruction("Instruction is empty. ");
            }

            // Only the name lookup uses the upper-cased text; whichever CreateInstructionInfo is
            // chosen receives the original string.
            string functionName = PLCUtilities.GetFunctionName(instruction.ToUpper());
            // A name is treated as an application function only when it fails is_basic_instruction
            // and passes is_app_instruction. Everything else, including a name matching neither,
            // takes the basic path.
            if (!PLCUtilities.is_basic_instruction(functionName) && PLCUtilities.is_app_instruction(functionName))
            {
                _instruction_info = ApplicationInstructionInfo.CreateInstructionInfo(instruction);
            }
            else
            {
                _instruction_info = BasicInstructionInfo.CreateInstructionInfo(instruction);
            }
        }

        /// <summary>
        /// The text comes back from the info object, not from the constructor argument.
        /// </summary>
        public string InstructionString => _instruction_info.GetString();

        public int Steps => _instruction_info.GetSteps();

        /// <summary>
        /// Recomputed from InstructionString on every read; nothing is cached.
        /// </summary>
        public string[] Words => PLCUtilities.GetInstructionWords(InstructionString);

        /// <summary>
        /// The machine code in hex words, e.g. "20000400" for LD X0.
        /// </summary>
        public string GetCode() => _instruction_info.GetCode();

        /// <summary>
        /// Builds a 257-slot list indexed by API number, 0 to 256. The first 45 names fill 0 to 44,
        /// and PLS to CNT fill 89 to 97. Slots 45 to 88, 98 and 100 to 214 stay null. For example,
        /// "FNC_ZCP" lands at 11 and "FNC_CNT" at 97.
        /// </summary>
        private static List<string> create_application_function_list()
        {
            // Filling from a 257-element array gives Count 257 with every slot null, so later
            // writes can use the indexer. A list created with only a capacity would have Count 0,
            // and the indexer would throw.
            var list = new List<string>(new string[257]);
            string[] first = { "CJ", "CALL", "SRET", "IRET", "EI", "DI", "FEND", "WDT", "FOR", "NEXT",
                "CMP", "ZCP", "MOV", "SMOV", "CML", "BMOV", "FMOV", "XCH", "BCD", "BIN",
                "ADD", "SUB", "MUL", "DIV", "INC", "DEC", "WAND", "WOR", "WXOR", "NEG",
                "ROR", "ROL", "RCR", "RCL", "SFTR", "SFTL", "WSFR", "WSFL", "SFWR", "SFRD",
                "ZRST", "DECO", "ENCO", "SUM", "BON" };
            add_functions(list, 0, first);
            add_functions(list, 89, "PLS", "LDP", "LDF", "ANDP", "ANDF", "ORP", "ORF", "TMR", "CNT");
            // Set on its own because slot 98 stays null between CNT and PLF.
            list[99] = "FNC_PLF";
            // 215 to 223 are logic contacts, 224 to 246 comparison contacts; 227, 231, 235, 239
            // and 243 stay empty.
            string[] heads = { "LD", "AND", "OR" };
            // Each head takes three logic slots in steps of 3, plus two runs of three comparison
            // slots in steps of 8. For i = 1 (AND), & | ^ go to 218 to 220, = > < to 232 to 234,
            // and <> <= >= to 236 to 238.
            for (int i = 0; i < heads.Length; i++)
            {
                add_functions(list, 215 + i * 3, heads[i] + "&", heads[i] + "|", heads[i] + "^");
                add_functions(list, 224 + i * 8, heads[i] + "=", heads[i] + ">", heads[i] + "<");
                add_functions(list, 228 + i * 8, heads[i] + "<>", heads[i] + "<=", heads[i] + ">=");
            }
            // SETD to AXMI fill 247 to 256, the last slot, so any further name needs a larger
            // list.
            add_functions(list, 247, "SETD", "GETD", "SETB", "GETB", "CLRB", "AXM", "ROT", "CSUB", "AXMA", "AXMI");
            return list;
        }

        /// <summary>
        /// Writes "FNC_" plus each name into consecutive slots from apiIndex, overwriting what was
        /// there. An index at or past Count (257) makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void add_functions(List<string> list, int apiIndex, params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                list[apiIndex + i] = "FNC_" + names[i];
            }
        }
    }
}
