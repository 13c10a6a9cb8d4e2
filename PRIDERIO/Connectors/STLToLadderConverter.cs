using System;
using System.Collections.Generic;
using PLCEnums;
using PRIDERIO.DeviceMap;
using PRIDERIO.OpenSave;
using PRIDERIO.Others;
using PRIDERIO.Utilities;
using ZALVOVAN;

namespace PRIDERIO.Connectors
{
    /// <summary>
    /// Builds ladder rows from an instruction list, one instruction per line. It walks the
    /// statements as the PLC runs them: a load starts a block, a series or parallel contact joins
    /// its block to the current one, ANB and ORB join the two blocks on top of the stack, outputs
    /// hang at the right of their condition, and each MPS/MRD/MPP branch joins at the cell where
    /// MPS took the condition. Devices come from DeviceMaker, joins from the row-list connectors.
    /// </summary>
    internal class STLToLadderConverter
    {
        private readonly List<int> _line_numbers = new List<int>();
        private readonly List<string> _statements = new List<string>();
        private int _next;

        public STLToLadderConverter(IEnumerable<string> lines)
        {
            int lineNumber = 0;
            foreach (string line in lines)
            {
                lineNumber++;
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                try
                {
                    _statements.Add(new Instruction(line).InstructionString);
                }
                catch (Exception e)
                {
                    throw new InvalidPLCInstruction(string.Format("Line {0}: {1}", lineNumber, e.Message), e);
                }
                _line_numbers.Add(lineNumber);
            }
        }

        /// <summary>
        /// The whole ladder: rungs, end rows and pointer labels in the order of the list.
        /// </summary>
        public CellMap Convert()
        {
            var ladder = new SaveLadderObject();
            string label = string.Empty;
            while (_next < _statements.Count)
            {
                string statement = _statements[_next];
                DeviceType deviceType = PLCUtilities.GetDeviceType(statement);
                List<RowInfo> rows;
                if (deviceType == DeviceType.End || deviceType == DeviceType.FastEnd || deviceType == DeviceType.RETIRET)
                {
                    rows = block_of(statement);
                    _next++;
                }
                else if (deviceType == DeviceType.Null && PLCUtilities.GetInstructionWords(statement).Length == 1)
                {
                    label = statement;
                    _next++;
                    continue;
                }
                else
                {
                    rows = build_rung();
                }
                rows[0].LeftLabel = label;
                label = string.Empty;
                foreach (RowInfo row in rows)
                {
                    ladder.SaveCellMap.Add(new SaveRowInfo(row));
                }
            }
            ladder.SaveCellMap.Add(new SaveRowInfo(new RowInfo()));
            return ladder.GetCellMap();
        }

        private List<RowInfo> build_rung()
        {
            int first = _next;
            List<RowInfo> rows = build_condition();
            if (rows == null)
            {
                throw error(first, "A rung starts with a load instruction. ");
            }
            if (!build_outputs(rows, new CellMapPosition(0, rows.GetRowListRange().Right)))
            {
                throw error(Math.Min(_next, _statements.Count - 1), "The rung has no output. ");
            }
            return rows;
        }

        /// <summary>
        /// Loads, series and parallel contacts, ANB and ORB, up to the first statement that is
        /// none of them. Null when there is no contact at all.
        /// </summary>
        private List<RowInfo> build_condition()
        {
            var blocks = new Stack<List<RowInfo>>();
            for (; _next < _statements.Count; _next++)
            {
                string statement = _statements[_next];
                string name = PLCUtilities.GetFunctionName(statement);
                if (name == "ANB" || name == "ORB")
                {
                    if (blocks.Count < 2)
                    {
                        throw error(_next, name + " needs two blocks. ");
                    }
                    List<RowInfo> extend = blocks.Pop();
                    List<RowInfo> source = blocks.Pop();
                    blocks.Push(name == "ANB" ? new InlineSerialRowListConnector(source, extend).Connect() : new ParallelRowListConnector(source, extend).Connect());
                    continue;
                }
                if (!is_contact(statement))
                {
                    break;
                }
                if (name.StartsWith("LD") || name.StartsWith("DLD") || blocks.Count == 0)
                {
                    if (blocks.Count == 0 && (name.StartsWith("OR") || name.StartsWith("DOR")))
                    {
                        throw error(_next, "A parallel contact needs a block. ");
                    }
                    blocks.Push(block_of(statement));
                }
                else if (name.StartsWith("AN") || name.StartsWith("DAND"))
                {
                    blocks.Push(new InlineSerialRowListConnector(blocks.Pop(), block_of(statement)).Connect());
                }
                else
                {
                    blocks.Push(new ParallelRowListConnector(blocks.Pop(), block_of(statement)).Connect());
                }
            }
            if (blocks.Count > 1)
            {
                throw error(Math.Min(_next, _statements.Count - 1), "The block stack does not close. ");
            }
            return blocks.Count == 1 ? blocks.Pop() : null;
        }

        /// <summary>
        /// Outputs and branches hanging from the condition that ends at point. Returns whether any
        /// output was placed.
        /// </summary>
        private bool build_outputs(List<RowInfo> rows, CellMapPosition point)
        {
            bool placed = false;
            while (_next < _statements.Count)
            {
                string statement = _statements[_next];
                string name = PLCUtilities.GetFunctionName(statement);
                if (PLCUtilities.IsOutput(statement))
                {
                    new OutputConnector(rows, DeviceMaker.CreateDeviceMaker(statement).CreateDevice(), point).Connect();
                    _next++;
                }
                else if (name == "MPS")
                {
                    int mps = _next++;
                    while (true)
                    {
                        build_branch(rows, point);
                        if (_next >= _statements.Count || (_statements[_next] != "MRD" && _statements[_next] != "MPP"))
                        {
                            throw error(mps, "MPS is not closed by MPP. ");
                        }
                        if (_statements[_next++] == "MPP")
                        {
                            build_branch(rows, point);
                            break;
                        }
                    }
                }
                else if (is_contact(statement) && (name.StartsWith("AN") || name.StartsWith("DAND")))
                {
                    build_branch(rows, point);
                }
                else
                {
                    break;
                }
                placed = true;
            }
            return placed;
        }

        /// <summary>
        /// A branch from point: its own contacts, joined where there is room at or below point,
        /// then its outputs.
        /// </summary>
        private void build_branch(List<RowInfo> rows, CellMapPosition point)
        {
            int first = Math.Min(_next, _statements.Count - 1);
            List<RowInfo> condition = build_condition();
            CellMapPosition branchPoint = point;
            if (condition != null)
            {
                var connector = new PositionSerialRowListConnector(rows, condition, point);
                connector.Connect();
                branchPoint = new CellMapPosition(connector.ConnectedPosition.Row,
                    connector.ConnectedPosition.Column + 1 + condition.GetRowListRange().Right);
            }
            if (!build_outputs(rows, branchPoint))
            {
                throw error(first, "The branch has no output. ");
            }
        }

        private static bool is_contact(string statement)
        {
            switch (PLCUtilities.GetDeviceType(statement))
            {
                case DeviceType.Contact:
                case DeviceType.Negation:
                case DeviceType.RisingInput:
                case DeviceType.FallingInput:
                case DeviceType.InlineOperation:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// One row holding the device the statement makes, in its load form.
        /// </summary>
        private static List<RowInfo> block_of(string statement)
        {
            var row = new RowInfo(0);
            row.Insert(DeviceMaker.CreateDeviceMaker(statement).CreateDevice(0, 0), 0);
            return new List<RowInfo> { row };
        }

        private Exception error(int statementIndex, string message)
        {
            return new InvalidPLCInstruction(string.Format("Line {0}: {1}", _line_numbers[statementIndex], message));
        }
    }
}
