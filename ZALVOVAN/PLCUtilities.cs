/*
 * Classifies PLC instruction text by its first word. It looks names up in
 * Instruction.PLCBasicInstructionList with a "BSC_" prefix and in
 * Instruction.PLCApplicationFunctionList with an "FNC_" prefix. An application name is recognised
 * as listed, with a leading D, with a trailing P, or with both, and six special logical names are
 * mapped onto their word versions. Device types come from the nested InstructionInfoGetter, which
 * turns list positions into categories, and operands are parsed word by word with GeneralIOInfo.
 * Public entry points reduce the instruction to its first tab- or space-separated word, and blank
 * input throws InvalidPLCInstruction.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace ZALVOVAN
{
    public static class PLCUtilities
    {

        /// <summary>
        /// Accepts any application form, special logical name or basic instruction; for example
        /// "DMOVP" passes when "FNC_MOV" is listed.
        /// </summary>
        public static bool ValidateFunctionName(string functionNameOrInstructionString)
        {
            functionNameOrInstructionString = GetFunctionName(functionNameOrInstructionString);
            return is_word(functionNameOrInstructionString) ||
                is_double_word(functionNameOrInstructionString) ||
                is_word_pulse(functionNameOrInstructionString) ||
                is_double_word_pulse(functionNameOrInstructionString) ||
                special_functions.Contains(functionNameOrInstructionString) ||
                Instruction.PLCBasicInstructionList.Contains("BSC_" + functionNameOrInstructionString);
        }

        public static PLCEnums.InstructionType GetInstructionType(string functionNameOrInstructionString)
        {
            functionNameOrInstructionString = GetFunctionName(functionNameOrInstructionString);
            // The plain lookup runs first, so a listed name that happens to start with D or end
            // with P is classed as Word, not as a double-word or pulse form. Basic instructions
            // are classed as Word too.
            if (is_word(functionNameOrInstructionString) ||
                Instruction.PLCBasicInstructionList.Contains("BSC_" + functionNameOrInstructionString))
            {
                return PLCEnums.InstructionType.Word;
            }
            else if(is_double_word(functionNameOrInstructionString))
            {
                return PLCEnums.InstructionType.DWord;
            }
            else if(is_word_pulse(functionNameOrInstructionString))
            {
                return PLCEnums.InstructionType.WordPulse;
            }
            else if(is_double_word_pulse(functionNameOrInstructionString))
            {
                return PLCEnums.InstructionType.DWordPulse;
            }
            else if(!special_functions.Contains(functionNameOrInstructionString))
            {
                return PLCEnums.InstructionType.None;
            }
            else
            {
                // The special list holds the three double-word names first and their pulse forms
                // from index 3 on, so "DORP" at index 4 is DWordPulse and "DOR" at index 1 is
                // DWord.
                if(special_functions.IndexOf(functionNameOrInstructionString) >= 3)
                {
                    return PLCEnums.InstructionType.DWordPulse;
                }
                else
                {
                    return PLCEnums.InstructionType.DWord;
                }
            }
        }


        /// <summary>
        /// Returns the application-list index of the base function after removing the D prefix and
        /// the P suffix, so "MOV", "DMOV", "MOVP" and "DMOVP" all give the index of "FNC_MOV".
        /// Returns -1 when no form matches, which includes names found only in the basic list.
        /// </summary>
        public static int GetAPIIndex(string functionNameOrInstructionString)
        {
            functionNameOrInstructionString = GetFunctionName(functionNameOrInstructionString);
            if(is_word(functionNameOrInstructionString))
            {
                return get_app_function_index(functionNameOrInstructionString);
            }

			if (is_double_word(functionNameOrInstructionString))
            {
                return get_app_function_index(functionNameOrInstructionString.Substring(1));
            }
            if (is_word_pulse(functionNameOrInstructionString))
            {
                return get_app_function_index(functionNameOrInstructionString.Substring(0, functionNameOrInstructionString.Length - 1));
            }
            if (is_double_word_pulse(functionNameOrInstructionString))
            {
                return get_app_function_index(functionNameOrInstructionString.Substring(1, functionNameOrInstructionString.Length - 2));
            }
            if(!special_functions.Contains(functionNameOrInstructionString))
            {
                return -1;
            }

            var functionIndex = special_functions.IndexOf(functionNameOrInstructionString);
 

            // The two special lists are parallel, so "DANDP" at index 3 is looked up as "WAND".
            return get_app_function_index(original_special_functions[functionIndex]);
        }

        public static PLCEnums.DeviceType GetDeviceType(string functionNameOrInstructionString)
        {
            functionNameOrInstructionString = GetFunctionName(functionNameOrInstructionString);
            // The name is passed on with any D or P still attached; InstructionInfoGetter resolves
            // those forms through GetAPIIndex.
            return (new InstructionInfoGetter(functionNameOrInstructionString))
                .GetDeviceType();
        }


        public static bool IsOutput(string functionNameOrInstructionString)
        {
            var operation = GetDeviceType(functionNameOrInstructionString);
            // Only the Coil and Functions device types count as outputs, and GetEffectedOutput
            // relies on this check.
            if (operation == PLCEnums.DeviceType.Coil || operation == PLCEnums.DeviceType.Functions)
            {
                return true;
            }
            return false;
        }


        public static string ExtractSignFromInlineComparison(string InlineCMP)
        {
            // Two-character signs come first, so "<>" and ">=" are found before the "<", ">" or
            // "=" inside them. The first sign found anywhere in the text is returned, or an empty
            // string when there is none.
            var signs = new string[]{"<>", ">=", "<=", "=", "<", ">", "&", "|", "^" };
            foreach(var s in signs)
            {
                if(InlineCMP.Contains(s))
                {
                    return s;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The letters are checked before the function name is, so a one-character name never
        /// reaches Substring with a negative length.
        /// </summary>
        static bool is_double_word_pulse(string functionName)
        {
            return (functionName.First() == 'D') && (functionName.Last() == 'P')
                && get_app_function_index(functionName.Substring(1, functionName.Length - 2)) >= 0;
        }

        static bool is_word_pulse(string functionName)
        {
            // The lookup runs before the letter test here, but names returned by GetFunctionName
            // are never empty, so the Substring length never goes below zero for them.
            return get_app_function_index(functionName.Substring(0, functionName.Length - 1)) >= 0
                && (functionName.Last() == 'P');
        }

        static bool is_double_word(string functionName)
        {
            // For a one-character name Substring(1) is the empty string, so no exception occurs
            // and the lookup uses "FNC_" alone.
            return (get_app_function_index(functionName.Substring(1)) >= 0)
                && (functionName.First() == 'D');
        }

        static bool is_word(string functionName)
        {
            return get_app_function_index(functionName) >= 0;
        }

        /// <summary>
        /// Entry i here is the word function used for entry i of special_functions, which is why
        /// the three names repeat for the pulse forms.
        /// </summary>
        static List<string> original_special_functions = new List<string>() {
                "WAND", "WOR", "WXOR",
                "WAND", "WOR", "WXOR"}; 
             
        static List<string> special_functions = new List<string>() {
                "DAND", "DOR", "DXOR", 
                "DANDP", "DORP", "DXORP"};

        public static bool Negated(this PLCEnums.DeviceType deviceType)
        {
            return deviceType == PLCEnums.DeviceType.Negation;
        }

        static int get_app_function_index(string functionName)
        {
            return Instruction.PLCApplicationFunctionList.IndexOf("FNC_" + functionName);
        }

        public static string ModifyInstructionWithFunctionName(string instruction, string newFuncName)
        {
            // Only the first word is replaced, and all the words are joined back with single tabs:
            // "LD  X0" with "LDI" becomes "LDI" and "X0" separated by one tab, whatever the
            // original spacing.
            var instructionWords = GetInstructionWords(instruction);
            instructionWords[0] = newFuncName;

            string modifiedInstruction = string.Join("\t", instructionWords);
            try
            {
                // The Instruction is built only to check the new text; any exception it throws is
                // wrapped together with that text and kept as the inner exception.
                new Instruction(modifiedInstruction);
            } catch (Exception e)
            {
                throw new InvalidPLCInstruction($"Invalid modified instruction: {modifiedInstruction}. ", e);
            }
            return modifiedInstruction;
        }

        public static bool is_basic_instruction(string commandName)
        {
            var bcmdName = "BSC_" + commandName;
            if (Instruction.PLCBasicInstructionList.IndexOf(bcmdName) < 0)
            {
                return false;
            }
            return true;
        }

        public static bool is_app_instruction(string commandName)
        {
            // These three names are accepted without consulting the application list.
            if (commandName == "FASTEND" ||
                commandName == "IRET" || commandName == "SRET")
            {
                return true;
            }
            if (GetAPIIndex(commandName) < 0)
            {
                return false;
            }
            return true;
        }

        private static void verify_non_empty_instruction(string instruction)
        {
            if(instruction.IsNullOrWhite())
            {
                throw new InvalidPLCInstruction("Empty instruction");
            }
        }
        public static string[] GetInstructionWords(string instruction)
        {
            verify_non_empty_instruction(instruction);
            // Only tabs and spaces separate words here, unlike SplitStringByWhiteSpace, which also
            // splits on line breaks.
            return instruction.Split(new char[] { '\t', ' ' },
                StringSplitOptions.RemoveEmptyEntries);
        } 
        public static string GetFunctionName(string instruction)
        {
            verify_non_empty_instruction(instruction);
            return GetInstructionWords(instruction)[0];
        }
        public static List<OperandInfo> GetOperands(string instruction)
        {
            verify_non_empty_instruction(instruction);
            var output = new List<OperandInfo>();
            var words = GetInstructionWords(instruction);
            try
            {
				if (words.Length <= 1)
				{
					return output;
				}
				for (var i = 1; i < words.Length; i ++)
				{
                    // Each operand, such as "K4Y10" or "D0" in "MOV K4Y10 D0", is parsed by
                    // GeneralIOInfo. If any one fails, the catch returns an empty list rather than
                    // the operands already parsed.
                    var kn = new GeneralIOInfo(words[i]);
                    output.Add(new OperandInfo(kn.GetIOType(),
                                    kn.GetIOName()));
				}
				return output;
            } catch(Exception)
            {
                return new List<OperandInfo>();
            }
        }

        public static OperandInfo GetEffectedOutput(string instruction)
        {
            // Blank text and instructions whose device type is not Coil or Functions give an empty
            // OperandInfo.
            if(instruction.IsNullOrWhite() || !PLCUtilities.IsOutput(instruction))
            {
                return new OperandInfo();
            }
            var functionName = PLCUtilities.GetFunctionName(instruction);
            var operands = GetOperands(instruction);
            // For TMR and for any name containing "CNT" the first operand is returned; every other
            // output returns its last operand, for example D0 in "MOV K1 D0".
            if(functionName == "TMR" || functionName.Contains("CNT"))
            {
                return operands.FirstOrDefault();
            }
            // FirstOrDefault and LastOrDefault return null when the operand list is empty, for
            // example after a parse failure.
            return operands.LastOrDefault();
        }

        public static string[] SplitStringByWhiteSpace(string str)
        {
            return str.Split(new char[]{' ', '\t', '\r', '\n'}).RemoveEmptyString();
        }

        /// <summary>
        /// Raw lookups return the list index, or -1 when the name is absent, and do not resolve D
        /// or P forms as GetAPIIndex does.
        /// </summary>
        public static int get_basic_instruction(string commandName)
        {
            var bcmdName = "BSC_" + commandName;
            return Instruction.PLCBasicInstructionList.IndexOf(bcmdName);
        }

        public static int get_app_instruction(string commandName)
        {
            var fcmdName = "FNC_" + commandName;
            return Instruction
            .PLCApplicationFunctionList.IndexOf(fcmdName);
        }

        /// <summary>
        /// Works out a device type for one function name. The basic list is tried first, and the
        /// application checks run only when the name is not found there. If neither matches,
        /// _device_type keeps the enum's default value.
        /// </summary>
        class InstructionInfoGetter
        {
            PLCEnums.DeviceType _device_type;
            public InstructionInfoGetter(string commandName)
            {
                if (!verify_basic_instruction(commandName))
                {
                    verify_app_instruction(commandName);
                }
            }

            public PLCEnums.DeviceType GetDeviceType() => _device_type;

            bool verify_basic_instruction(string commandName)
            {
                var bcmdName = "BSC_" + commandName;
                var cmdIndex = Instruction.PLCBasicInstructionList.IndexOf(bcmdName);

                // END and FASTEND are matched by name before the index ranges are consulted.
                if (commandName == "END")
                {
                    _device_type = PLCEnums.DeviceType.End;
                    return true;
                }
                else if (commandName == "FASTEND")
                {
                    _device_type = PLCEnums.DeviceType.FastEnd;
                    return true;
                }

                // Basic-list indexes map as follows: 0, 2 and 4 are contacts, 1, 3 and 5
                // negations, 6 a coil, 7 to 10 functions, and any other found index is
                // BlockOrPulse. A missing name gives -1, which matches none of the ranges and
                // returns false.
                if (is_normally_opened(cmdIndex))
                {
                    _device_type = PLCEnums.DeviceType.Contact;
                    return true;
                }
                else if (is_normally_closed(cmdIndex))
                {
                    _device_type = PLCEnums.DeviceType.Negation;
                    return true;
                }
                else if (is_output_coil(cmdIndex))
                {
                    _device_type = PLCEnums.DeviceType.Coil;
                    return true;
                }
                else if (is_operation_output(cmdIndex))
                {
                    _device_type = PLCEnums.DeviceType.Functions;
                    return true;
                }
                else if(cmdIndex < 0)
                {
                    return false;
                }
                _device_type = PLCEnums.DeviceType.BlockOrPulse;
                return true;
            }

            static bool is_normally_opened(int cmdIndex)
            {
                return (cmdIndex == 0) || (cmdIndex == 2) || (cmdIndex == 4);
            }

            static bool is_normally_closed(int cmdIndex)
            {
                return (cmdIndex == 1) || (cmdIndex == 3) || (cmdIndex == 5);
            }

            static bool is_output_coil(int cmdIndex)
            {
                return (cmdIndex == 6);
            }
            static bool is_operation_output(int cmdIndex)
            {
                return (cmdIndex <= 10) && (cmdIndex >= 7);
            }

            void verify_app_instruction(string commandName)
            {
                try
                {
                    switch (commandName)
                    {
                        case "FASTEND":
                            _device_type = PLCEnums.DeviceType.FastEnd;
                            return;
                        case "IRET":
                        case "SRET":
                            _device_type = PLCEnums.DeviceType.RETIRET;
                            return;
                        default:
                            {
                                // GetAPIIndex strips D and P, so "DMOVP" gets the same category as
                                // "MOV". Indexes 90, 92 and 94 are rising inputs, 91, 93 and 95
                                // falling inputs, 215 to 246 inline operations, and any other
                                // found index is Functions.
                                var cmdIndex = PLCUtilities.GetAPIIndex(commandName);
                                if (is_rising_input(cmdIndex))
                                {
                                    _device_type = PLCEnums.DeviceType.RisingInput;
                                    return;
                                }
                                else if (is_falling_input(cmdIndex))
                                {
                                    _device_type = PLCEnums.DeviceType.FallingInput;
                                    return;
                                }
                                else if (is_inline_operation(cmdIndex))
                                {
                                    _device_type = PLCEnums.DeviceType.InlineOperation;
                                    return;
                                }
                                else if (cmdIndex < 0)
                                {
                                    // An unknown name returns here without setting _device_type.
                                    return;
                                }
                                _device_type = PLCEnums.DeviceType.Functions;
                                break;
                            }
                    }

                }
                catch (Exception e)
                {
                    // Any exception is rethrown as InvalidApplicationInstructionException, with
                    // the command name placed before the original message.
                    throw new InvalidApplicationInstructionException(commandName +
                                                                 " " + e.Message);
                }
            }

            static bool is_rising_input(int cmdIndex)
            {
                return (cmdIndex == 90) || (cmdIndex == 92) || (cmdIndex == 94);
            }

            static bool is_falling_input(int cmdIndex)
            {
                return (cmdIndex == 91) || (cmdIndex == 93) || (cmdIndex == 95);
            }

            static bool is_inline_operation(int cmdIndex)
            {
                return (cmdIndex <= 246) && (cmdIndex >= 215);
            }

        }

    }
}
