/*
 * Checks that a ladder program's rows form properly closed functions by walking them top to
 * bottom. MAIN opens at row 0, and each left label starting with 'I' or 'P' opens an interrupt or
 * a subroutine. Each function is closed by an end-type row whose last cell holds its return
 * instruction: END for MAIN, IRET for interrupts, SRET for subroutines. A function counts as
 * complete once End is greater than Start, and after MAIN's END only empty rows or labelled
 * functions may follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Compiler
{
    public class LadderStructureValidater
    {
        /// <summary>
        /// Instructions that may sit in the last column of an end-type row; anything else there
        /// makes ValidateEndTypeRow false.
        /// </summary>
        private static readonly List<string> endTypeInstruction = new List<string>{
					"IRET",
					"SRET",
					"END",
					"FASTEND"};

        private CellMap _cell_map;

        public LadderStructureValidater(CellMap cellMap)
        {
            _cell_map = cellMap;
        }

        /// <summary>
        /// Per row the order is membership check, then label, then end instruction, so a label or
        /// return on a row takes effect only after the row is checked against the function still
        /// open. Trace: row 0 a contact, row 1 END, row 2 label P1, row 3 a contact, row 4 SRET.
        /// END closes MAIN at 1, and row 2 passes because it carries a label, which opens P1. Row 3
        /// belongs to the open P1, SRET closes it at 4, and the final check passes.
        /// </summary>
        public void ValidateStructure()
        {
            if (_cell_map == null)
                throw new NullReferenceException("Null cellmap");
            if (_cell_map.IsEmpty())
                return;
            // Becomes true at the first valid END; from then on every remaining row outside a
            // labelled function must be empty.
            var program_completed = false;
            var function_infos = new List<SubFunctionInfo>();
            var main_func = new SubFunctionInfo("MAIN", 0);
            function_infos.Add(main_func);
            for (int row = 0; row <= _cell_map.LastRow; row++)
            {
                // The empty-row rule applies only while MAIN is the last function and the row has
                // no label; rows inside a later function go to the membership check.
                if (program_completed && function_infos.Last() == main_func && string.IsNullOrWhiteSpace(_cell_map.RowAt(row).LeftLabel))
                {
                    validate_empty_row(row);
                }
                else
                {
                    validate_if_row_belong_to_valid_function(row, function_infos);
                }

                check_left_label(row, ref function_infos);
                check_end_type_instruction(row, ref main_func, ref program_completed, ref function_infos);
            }
            // MAIN must end with END, and the last function with its return instruction.
            var last_function = function_infos.Last();
            if (!last_function.Validate())
                throw_invalid_function_declaration_exception(string.Format("Function '{0}' at row {1} is not completed.", last_function.FunctionName, last_function.Start));
        }

        private void validate_empty_row(int row)
        {
            if (_cell_map.RowAt(row).IsEmpty())
                return;
            throw_invalid_function_declaration_exception(string.Format("The program is completed. Invalid row {0}.", row));
        }

        /// <summary>
        /// Only rows that pass ValidateEndTypeRow are considered; the instruction is read from the
        /// last column and matched against the most recently opened function.
        /// </summary>
        private void check_end_type_instruction(int row, ref SubFunctionInfo mainFunc,
            ref bool programCompleted, ref List<SubFunctionInfo> subFuncList)
        {
            if (!ValidateEndTypeRow(row))
                return;
            var current_function = subFuncList.Last();
            var device_info = _cell_map.DeviceAt(new CellMapPosition(row, _cell_map.LastColumn));
            switch (device_info.Instruction)
            {
                case "IRET":
                    // The message suggests SRET for a subroutine and END for MAIN.
                    if (current_function.FunctionType != SubFuncType.INTERRUPT)
                    {
                        var right_return_instruction = "SRET";
                        if (current_function.FunctionType == SubFuncType.MAIN)
                            right_return_instruction = "END";
                        throw_invalid_function_declaration_exception(string.Format("'{0}' is not the return instruction for function '{1}' at row {2}. Use '{3}' instead.", device_info.Instruction, current_function.FunctionName, current_function.Start, right_return_instruction));
                    }
                    current_function.End = row;
                    break;
                case "SRET":
                    if (current_function.FunctionType != SubFuncType.SUB)
                    {
                        var right_return_instruction = "IRET";
                        if (current_function.FunctionType == SubFuncType.MAIN)
                            right_return_instruction = "END";
                        throw_invalid_function_declaration_exception(string.Format("'{0}' is not the return instruction for function '{1}' at row {2}. Use '{3}' instead.", device_info.Instruction, current_function.FunctionName, current_function.Start, right_return_instruction));
                    }
                    current_function.End = row;
                    break;
                case "END":
                    if (current_function.FunctionType == SubFuncType.MAIN && (!current_function.Validate()))
                    {
                        mainFunc.End = row;
                        programCompleted = true;
                    }
                    else
                    {
                        throw_invalid_function_declaration_exception(string.Format("Invalid 'END' at row {0}", row));
                    }
                    break;
                case "FASTEND":
                    // FASTEND closes nothing: it only has to appear while MAIN is the current,
                    // still open function, and may occur more than once.
                    if (current_function.FunctionType != SubFuncType.MAIN || current_function.Validate())
                    {
                        throw_invalid_function_declaration_exception("'FASTEND' should be in function 'MAIN'");
                    }
                    break;
                default:
                    break;
            }
        }

        private static void throw_invalid_function_declaration_exception(string message)
        {
            throw new InvalidFunctionDeclarationException(message);
        }

        /// <summary>
        /// Once the current function is complete, a later row must be empty, an end-type row, a
        /// comment, or carry a left label; anything else throws.
        /// </summary>
        private void validate_if_row_belong_to_valid_function(int row, List<SubFunctionInfo> functionList)
        {
            var current_row = _cell_map.RowAt(row);
            if ((functionList.Last().Validate()) && (not_an_empty_row(current_row)) && (!ValidateEndTypeRow(row)) && (not_comment_and_left_label(current_row)))
                throw_invalid_function_declaration_exception(string.Format("Invalid row {0}.", row));
        }

        private static bool not_comment_and_left_label(RowInfo currentRow)
        {
            return !currentRow.IsComment() && string.IsNullOrWhiteSpace(currentRow.LeftLabel);
        }

        private bool not_an_empty_row(RowInfo currentRow)
        {
            return !currentRow.IsEmpty();
        }

        /// <summary>
        /// Rejects a label already present among the collected names, which SubFunctionInfo stores
        /// upper-cased; only labels beginning with upper-case 'I' or 'P' are accepted, and only
        /// when the previous function is complete.
        /// </summary>
        private void check_left_label(int row, ref List<SubFunctionInfo> subFuncList)
        {
            var left_label = _cell_map.RowAt(row).LeftLabel;
            if (string.IsNullOrWhiteSpace(left_label))
                return;
            var function_info = subFuncList.FirstOrDefault(sub => sub.FunctionName == left_label);
            if (function_info != null)
            {
                throw new DuplicateFunctionException(string.Format("The function '{0}' has already been declared at row {1}", left_label, function_info.Start));
            }
            if ((left_label[0] == 'I') || (left_label[0] == 'P'))
            {
                if (subFuncList.Count > 0)
                {
                    var previous_func = subFuncList.Last();
                    if (!previous_func.Validate())
                    {
                        throw new InvalidFunctionDeclarationException(string.Format("Attempt to declare function '{0}' at row {1} while function '{2}' at row {3} is not completed", left_label, row, previous_func.FunctionName, previous_func.Start));
                    }
                }
                subFuncList.Add(new SubFunctionInfo(left_label, row));
            }
            else
            {
                throw new InvalidFunctionDeclarationException(string.Format("Unrecognized sub function '{0}' at row {1}", left_label, row));
            }
        }

        /// <summary>
        /// An end-type row has horizontal links in every column but the last, one of the end-type
        /// instructions in the last, and no vertical links on this row or, except at row 0, the row
        /// above.
        /// </summary>
        public bool ValidateEndTypeRow(int row)
        {
            for (int col = 0; col <= _cell_map.LastColumn; col++)
            {
                var position = new CellMapPosition(row, col);
                var device_info = _cell_map.DeviceAt(position);
                if (col == _cell_map.LastColumn)
                {
                    if (!endTypeInstruction.Contains(device_info.Instruction))
                        return false;
                }
                else
                {
                    if (!device_info.IsHorizontalLink())
                        return false;
                }
            }
            return no_up_down_vertical_links(row);
        }

        private bool no_up_down_vertical_links(int row)
        {
            return ((row == 0 || _cell_map.RowAt(row - 1).NoVerticalLinks()) && _cell_map.RowAt(row).NoVerticalLinks());
        }

        /// <summary>
        /// Lists MAIN (the constructor upper-cases the name) at row 0 plus one entry per labelled
        /// row, without any validation and with every End left at -1.
        /// </summary>
        public List<SubFunctionInfo> GetFunctionInfos()
        {
            var function_infos = new List<SubFunctionInfo> {new SubFunctionInfo("Main", 0)};
            for (int row = 0; row <= _cell_map.LastRow; row++)
            {
                var left_label = _cell_map.RowAt(row).LeftLabel;
                if (!string.IsNullOrWhiteSpace(left_label))
                    function_infos.Add(new SubFunctionInfo(left_label, row));
            }
            return function_infos;
        }

        public void SetCellMap(CellMap cellMap)
        {
            _cell_map = cellMap;
        }
    }

    /// <summary>
    /// One function's span: Start is the row it opens on, and End stays -1 until its return is
    /// found. Validate is End &gt; Start, so a function opened at row 2 and closed at row 5 is
    /// complete, while one never closed (End -1) is not.
    /// </summary>
    public class SubFunctionInfo
    {
        public int End = -1;
        public string FunctionName { get; private set; }

        public SubFuncType FunctionType { get; private set; }
        public int Start { get; private set; }

        public SubFunctionInfo(string Name, int startRow)
        {
            FunctionName = Name.ToUpper();
            if (FunctionName == "MAIN")
            {
                FunctionType = SubFuncType.MAIN;
            }
            else
            {
                // Names starting with neither 'I' nor 'P' leave FunctionType at its default.
                switch (FunctionName[0])
                {
                    case 'I':
                        FunctionType = SubFuncType.INTERRUPT;
                        break;
                    case 'P':
                        FunctionType = SubFuncType.SUB;
                        break;
                }
            }
            Start = startRow;
        }

        public bool Validate()
        {
            return End > Start;
        }
    }

    public class DuplicateFunctionException : Exception
    {
        public DuplicateFunctionException()
        {
        }

        public DuplicateFunctionException(string message)
            : base(message)
        {
        }
    }

    public class InvalidFunctionDeclarationException : Exception
    {
        public InvalidFunctionDeclarationException()
        {
        }

        public InvalidFunctionDeclarationException(string message)
            : base(message)
        {
        }
    }

    public class ProgramCompleteException : Exception
    {
        public ProgramCompleteException()
        {
        }

        public ProgramCompleteException(string message)
            : base(message)
        {
        }
    }
}
