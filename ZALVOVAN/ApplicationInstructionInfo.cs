/*
 * Turns one application-instruction line into an object, then into a hex code string.
 * CreateInstructionInfo upper-cases and splits the line, looks up the API index of the first word
 * and builds the matching subclass. That subclass validates itself through initialize. GetCode
 * then emits the function code for the first word, followed by one operand code for each remaining
 * word. Operand codes use the double-word form when the instruction type is Double or PulseDouble.
 * GetString and the exception messages read the same word array that initialize rewrites.
 */
using System;

namespace ZALVOVAN
{
    public abstract class ApplicationInstructionInfo : IGetInstructionInfo
    {
        /// <summary>
        /// Word 0 is the function name and words 1 onward are operands; rewrite_instruction
        /// replaces the operand words with the entries of _io_name_words.
        /// </summary>
        protected string[] _instruction_words;
        protected int _steps;
        protected int _number_of_operands;
        /// <summary>
        /// Private, so subclasses can set it only through set_valid_instruction_type, and that call
        /// has to come before initialize runs the type check.
        /// </summary>
        private PLCEnums.InstructionType _valid_type;
        protected string[] _io_name_words;

        public string GetCode()
        {
            IGenerateCode codeGenerator;

            codeGenerator = new FunctionCodeGenerator(_instruction_words[0]);
            string code = codeGenerator.GenerateCode();

            // The type is read again from the function name rather than taken from the value given
            // at construction; it decides whether each operand is coded as a double word.
            PLCEnums.InstructionType insType = PLCUtilities.GetInstructionType(_instruction_words[0]);

            // Starts at 1 to skip the function name; operand codes are appended in word order
            // after the function code.
            for (int i = 1; i < _instruction_words.Length; i++)
            {
                codeGenerator = IOCodeGenerator.CreateIOCodeGenerator(_instruction_words[i], is_double_word(insType));
                code += codeGenerator.GenerateCode();
            }

            return code;
        }

        public string GetString()
        {
            // Exception messages raised during validation show the words as typed, because
            // rewrite_instruction runs last in initialize.
            return string.Join("\t", _instruction_words);
        }

        public int GetSteps()
        {
            return _steps;
        }

        public static ApplicationInstructionInfo CreateInstructionInfo(string instruction)
        {
            // Null, empty, or input made only of spaces, CR and LF throws
            // InvalidApplicationInstructionException before any splitting.
            if (instruction.IsNullOrWhite())
            {
                throw new InvalidApplicationInstructionException("Instruction is empty. ");
            }

            // Upper-casing first means "mov" and "MOV" reach the lookup the same way. The
            // resulting array is handed to the subclass, which rewrites its operand entries in
            // place.
            string[] words = PLCUtilities.SplitStringByWhiteSpace(instruction.ToUpper());

            string functionName = words[0];
            int index = PLCUtilities.GetAPIIndex(functionName);
            PLCEnums.InstructionType insType = PLCUtilities.GetInstructionType(functionName);

            // Indices not listed fall to default and throw. These include 45 to 88, 98, 100 to
            // 214, 227, 231, 235, 239, 243, anything above 256 and any negative index.
            switch (index)
            {
                case 0:
                    return new FNC_CJ(words, insType);
                case 1:
                    return new FNC_CALL(words, insType);
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 9:
                    return new FNC_ONEWORDFUNCTION(words, insType);
                case 8:
                    return new FNC_FOR(words, insType);
                case 10:
                    return new FNC_CMP(words, insType);
                case 11:
                    return new FNC_ZCP(words, insType);
                case 12:
                    return new FNC_MOV(words, insType);
                case 13:
                    return new FNC_SMOV(words, insType);
                case 14:
                    return new FNC_CML(words, insType);
                case 15:
                    return new FNC_BMOV(words, insType);
                case 16:
                    return new FNC_FMOV(words, insType);
                case 17:
                    return new FNC_XCH(words, insType);
                case 18:
                    return new FNC_BCD(words, insType);
                case 19:
                    return new FNC_BIN(words, insType);
                case 20:
                case 21:
                case 22:
                    return new FNC_ADD_SUB_MUL(words, insType);
                case 23:
                    return new FNC_DIV(words, insType);
                case 24:
                case 25:
                    return new FNC_INC_DEC(words, insType);
                case 26:
                case 27:
                case 28:
                    return new FNC_LOGICAL_WORD(words, insType);
                case 29:
                    return new FNC_NEG(words, insType);
                case 30:
                case 31:
                case 32:
                case 33:
                    return new FNC_ROTATE(words, insType);
                case 34:
                case 35:
                    return new FNC_BITSHIFT(words, insType);
                case 36:
                case 37:
                    return new FNC_WORDSHIFT(words, insType);
                case 38:
                case 39:
                    return new FNC_SHIFTREGISTER(words, insType);
                case 40:
                    return new FNC_ZRST(words, insType);
                case 41:
                    return new FNC_DECO(words, insType);
                case 42:
                    return new FNC_ENCO(words, insType);
                case 43:
                    return new FNC_SUM(words, insType);
                case 44:
                    return new FNC_BON(words, insType);
                case 89:
                case 99:
                    return new FNC_PLS_PLF(words, insType);
                case 90:
                case 91:
                case 92:
                case 93:
                case 94:
                case 95:
                    return new FNC_RISING_FALLING_DETECTION(words, insType);
                case 96:
                    return new FNC_TIMER(words, insType);
                case 97:
                    return new FNC_COUNTER(words, insType);
                case 215:
                case 216:
                case 217:
                case 218:
                case 219:
                case 220:
                case 221:
                case 222:
                case 223:
                    return new FNC_LOGIC_OPERATION_CONTACT(words, insType);
                case 224:
                case 225:
                case 226:
                case 228:
                case 229:
                case 230:
                case 232:
                case 233:
                case 234:
                case 236:
                case 237:
                case 238:
                case 240:
                case 241:
                case 242:
                case 244:
                case 245:
                case 246:
                    return new FNC_COMPARISON_CONTACT(words, insType);
                case 247:
                    return new FNC_SETD(words, insType);
                case 248:
                    return new FNC_GETD(words, insType);
                case 249:
                    return new FNC_SETB(words, insType);
                case 250:
                    return new FNC_GETB(words, insType);
                case 251:
                    return new FNC_CLRB(words, insType);
                case 252:
                    return new FNC_AXM(words, insType);
                case 253:
                    return new FNC_ROT(words, insType);
                case 254:
                    return new FNC_CSUB(words, insType);
                case 255:
                    return new FNC_AXMA(words, insType);
                case 256:
                    return new FNC_AXMI(words, insType);
                default:
                {
                    throw new InvalidApplicationInstructionException(string.Format("Not an application instruction: {0}. ",
                        instruction));
                }
            }
        }



        /// <summary>
        /// Order matters: the type check and operand checks each throw before rewrite_instruction
        /// runs, so a failure leaves the words unrewritten. insWords is stored by reference, so the
        /// rewrite also changes the caller's array.
        /// </summary>
        protected void initialize(string[] insWords, PLCEnums.InstructionType insType, int numOfOperands)
		{
			_instruction_words = insWords;

            _number_of_operands = numOfOperands;
            // Starts as an array of nulls sized to the operand count. Any entry still null when
            // rewrite_instruction runs replaces its operand word with null.
            _io_name_words = new string[numOfOperands];

            validate_instruction_type(insType);
			validate_operands();
		    rewrite_instruction();
		}

        protected void validate_operands()
        {
            validate_number_of_operands();
            validate_operand_types();
        }

        protected void validate_number_of_operands()
        {
            // Word 0 is the function name, so "MOV K10 D0" gives 2 operands; any count other than
            // the subclass's expected number throws.
            int op_num = _instruction_words.Length - 1;

            if (op_num != _number_of_operands)
            {
                throw new InvalidApplicationInstructionException(string.Format("Bad value: {0}. Number of operands is: {1}", op_num, _number_of_operands));
            }
        }

        /// <summary>
        /// Hook for subclasses; the base accepts any operand types.
        /// </summary>
        protected virtual void validate_operand_types()
	    {
	        return;
	    }

        protected void set_valid_instruction_type(PLCEnums.InstructionType validType)
        {
            _valid_type = validType;
        }

        protected void validate_instruction_type(PLCEnums.InstructionType insType)
        {
            // Passes when the bitwise AND of insType and _valid_type is anything other than
            // Undefined, so _valid_type can combine several allowed types.
            if ((insType & _valid_type) == PLCEnums.InstructionType.Undefined)
            {
                throw invalid_app_function_exception();
            }
        }

        protected void validate_io_type(PLCEnums.IOType currentIOType, PLCEnums.IOType operandIOType, int ioNameIndex)
        {
            // Same AND test for operand types; the message shows _io_name_words[ioNameIndex],
            // which is null if that entry has not been set yet.
            if ((currentIOType & operandIOType) == PLCEnums.IOType.Undefined)
            {
                throw invalid_app_function_arguments_exception(_io_name_words[ioNameIndex]);
            }
        }

        protected static bool is_double_word(PLCEnums.InstructionType insType)
        {
            // Exact match only, so Single and Pulse give false.
            return insType == PLCEnums.InstructionType.Double || insType == PLCEnums.InstructionType.PulseDouble;
        }

        protected void rewrite_instruction()
        {
            // Copies entry i into word i+1, leaving word 0, the function name, untouched.
            for (int i = 0; i < _number_of_operands; i++)
            {
                _instruction_words[i+1] = _io_name_words[i];
            }
        }

        protected Exception invalid_app_function_exception()
        {
            return new InvalidApplicationFunctionNameException(
                string.Format("Invalid function name: {0}. Instruction: {1}",
                _instruction_words[0], GetString()));
        }

        protected Exception invalid_app_function_arguments_exception(string operandName)
        {
            return new InvalidApplicationInstructionException(
                string.Format("Invalid argument: {0}. Instruction: {1}",
                operandName, GetString()));
        }
    }
}
