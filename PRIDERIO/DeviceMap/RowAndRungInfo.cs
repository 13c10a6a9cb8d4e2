/*
 * Models one row of a fixed-width ladder-style grid and groups consecutive rows into rungs.
 * RowInfo holds a cell per column, a vertical-link flag per column, and an optional left label or
 * comment. A device wider than one cell fills several adjacent cells, and an output-type device is
 * right-aligned, with horizontal links filling the gap from its insert column. RungInfo.GetRungs
 * reads the static map supplied by SetCellMap and walks rows top to bottom. It classifies each
 * stretch as an end-type, comment, empty or connected device rung, and vertical links decide where
 * a device rung ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVOVAN;

namespace PRIDERIO.DeviceMap
{
    [Serializable]
    public class RowInfo
    {
        /// <summary>
        /// Fixed grid width; the final column (index 9) is where outputs go and is forced to have
        /// no vertical link.
        /// </summary>
        public static readonly int NUMBER_OF_COLUMN = 10;

        public RowInfo()
        {
            Clear();
        }

        public RowInfo(int row)
        {
            Clear();
            // Clear runs while RowIndex is still 0, so SetRowIndex then restamps every cell with
            // the real row.
            SetRowIndex(row);
        }

        public RowInfo(RowInfo rowInfo)
        {
            CopyFrom(rowInfo);
        }

        public string Comment
        {
            get
            {
                // Words are rejoined with single spaces, so runs of whitespace and line breaks in
                // the original text collapse.
                return _comment_words == null ? 
                            string.Empty : 
                            string.Join(" ", _comment_words);
            }
            set
            {                
                // A comment is accepted only on an empty or already-comment row, and empty here
                // also means no left label. Blank text on a device row is ignored rather than
                // rejected. Blank text on a comment row stores zero words, which turns it back
                // into a non-comment row.
                if (IsComment() || IsEmpty())
                    // store the words do not include spaces, '\n', and '\r'
                    _comment_words = get_string_words(value);
                else
                {
                    if (!string.IsNullOrWhiteSpace(value))
                        throw new Exception(
                            string.Format(
                                "Attempt to insert comment in devices row '{0}'", 
                                RowIndex));
                }
            }
        }

        private static string[] get_string_words(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return value.Split(
                    new char[] { ' ', '\t', '\r', '\n' }, 
                    StringSplitOptions.RemoveEmptyEntries);

            return new string[0];
        }

        public string LeftLabel
        {
            get
            {
                return _left_label;
            }
            set
            {
                // Blank labels are always accepted, so a comment row can still have its label
                // cleared.
                if (!string.IsNullOrWhiteSpace(value) && IsComment())
                    throw new Exception(
                        string.Format("Attempt to insert left label in a comment row '{0}'", RowIndex));
                _left_label = value;
            }
        }

        public int RowIndex { get; set; }

        // Row index should be updated in devices as well.
        public void SetRowIndex(int row)
        {
            RowIndex = row;
            update_row_index_of_cells();
        }

        private void update_row_index_of_cells()
        {
            // Negative indexes are clamped to 0 before being pushed to the cells.
            if (RowIndex < 0)
                RowIndex = 0;
            foreach (var dev in _cells)
                dev.Row = RowIndex;
        }

        public bool IsEmpty()
        {
            // A row holding only a comment or only a left label does not count as empty.
            return string.IsNullOrWhiteSpace(LeftLabel) &&
                   !IsComment() &&
                   NoDevice() &&
                   NoVerticalLinks();
        }

        public bool IsComment()
        {
            return _comment_words == null ? false : _comment_words.Length != 0;
        }

        private void validate_column(int col)
        {
            if(col < 0 || col >= NUMBER_OF_COLUMN)
                throw new System.ArgumentOutOfRangeException(
                        string.Format("Column index is out of range 0~{0}. Row: {1} Col: {2}",
                                       NUMBER_OF_COLUMN - 1,
                                       RowIndex,
                                       col));
        }

        public DeviceInfo DeviceAt(int col)
        {
            validate_column(col);
            // Returns a copy, so callers cannot change the row's cells through the result.
            return new DeviceInfo(_cells[col]);
        }

        public bool VerticalLinkAt(int col)
        {
            validate_column(col);
            _vertical_links[NUMBER_OF_COLUMN - 1] = false; // last cell does not have vertical link. It's for the aligment.
            return _vertical_links[col];
        }

        public bool NoDevice()
        {
            return _cells.All((c) => c.IsNull());
        }

        public bool NoVerticalLinks()
        {
            _vertical_links[NUMBER_OF_COLUMN - 1] = false; // last cell does not have vertical link. It's for the aligment.
            return _vertical_links.All((link) => link == false);
        }

        public void Clear()
        {
            for (int i = 0; i < NUMBER_OF_COLUMN; ++i)
            {
                // Each cell gets its own placeholder device carrying its row and column.
                _cells[i] = new DeviceInfo(RowIndex, i);
                _vertical_links[i] = false;
            }
        }

        public List<DeviceInfo> Insert(DeviceInfo device, int column)
        {
            var insertedDevices = new List<DeviceInfo>();
            // Outputs and the listed end-style types are placed at the right edge, and column only
            // marks where the filling links start. Every other device is placed at column itself.
            if (device.IsOutput || device.GetDeviceType() == PLCEnums.DeviceType.RIGHTCURLY || device.GetDeviceType() == PLCEnums.DeviceType.JMPEND || device.GetDeviceType() == PLCEnums.DeviceType.END)
            {
                insertedDevices = insert_output(device, column);
            }
            else // boolean device
            {
                if (device.IsNull() == false)
                {
                    // A non-output device must end before the last column: a width-1 device at
                    // column 8 passes (8+1 < 10), but at column 9 it throws.
                    if (column + device.GetDeviceWidth() >= NUMBER_OF_COLUMN)
                        throw new InvalidDeviceInsertException(
                            "Last columns are for output devices");
                }

                insertedDevices.Add(insert_device(device, column));
            }
            return insertedDevices;
        }

        private List<DeviceInfo> insert_output(DeviceInfo outputDevice, int col)
        {
            // output device insert position = RowTotalCol - OutputDeviceWidth
            int output_col = NUMBER_OF_COLUMN - outputDevice.GetDeviceWidth();

            // insert the output device first, so a clash adds no links; then the horizontal links
            // from the col to output device
            DeviceInfo insertedOutput = insert_device(outputDevice, output_col);
            // Only null cells between col and the output become links, so devices already in that
            // span are kept. E.g. a width-1 output lands at column 9, and links fill the free
            // cells from col to 8.
            List<DeviceInfo> insertedDevices = add_horizontal_links(col, output_col - 1);
            insertedDevices.Add(insertedOutput);

            return insertedDevices;
        }

        private List<DeviceInfo> add_horizontal_links(int fromCol, int toCol)
        {
            var addedLinks = new List<DeviceInfo>();
            for (int i = fromCol; i <= toCol; ++i)
            {
                if (_cells[i].IsNull())
                {
                    insert_horizontal_link(i);
                    // The returned list holds copies of the new link cells.
                    addedLinks.Add(new DeviceInfo(_cells[i]));
                }
            }
            return addedLinks;
        }

        private DeviceInfo insert_device(DeviceInfo device, int col)
        {
            // A null argument or a null device is returned unchanged, and nothing is placed.
            if (device == null || device.IsNull())
                return device;

            // Row and Column are overwritten with this row and the target column, whatever the
            // argument held.
            var devCopyForInsert = new DeviceInfo(device) { Row = this.RowIndex, Column = col };

            int width = devCopyForInsert.GetDeviceWidth();
            // Every cell is checked before any is filled, so a clash leaves the row unchanged.
            for (int i = 0; i < width; ++i)
            {
                if (_cells[col + i].IsNull() == false)
                    throw new InvalidDeviceInsertException(
                        string.Format(
                            "Cannot insert device. There's a device at {0}", _cells[col + i].Position));
            }
            for (int i = 0; i < width; ++i)
            {
                // Every cell of a wide device references the same instance, so changes made
                // through any of those cells reach all of them.
                _cells[col + i] = devCopyForInsert;
            }

            return new DeviceInfo(devCopyForInsert);
        }

        [System.Serializable]
        public class InvalidDeviceInsertException : System.Exception
        {
            public InvalidDeviceInsertException() { }
            public InvalidDeviceInsertException(string message) : base(message) { }
        }

        public DeviceInfo DeleteDevice(int col)
        {
            validate_column(col);
            DeviceInfo devToDelete = DeviceAt(col);
            // Clears from the device's own start Column, so passing any column inside a wide
            // device removes the whole device.
            for (int i = 0; i < devToDelete.GetDeviceWidth(); ++i)
            {
                int index = devToDelete.Column + i;
                _cells[index] = new DeviceInfo(this.RowIndex, index);
            }

            return new DeviceInfo(devToDelete);
        }

        public void CopyFrom(RowInfo rowInfo)
        {
            for (int i = 0; i < NUMBER_OF_COLUMN; ++i)
            {
                _cells[i] = rowInfo.DeviceAt(i);
                _vertical_links[i] = rowInfo.VerticalLinkAt(i);
            }
            // RowIndex is assigned directly, so the copied cells keep the Row values the source
            // cells had.
            RowIndex = rowInfo.RowIndex;
            // The old comment is dropped first, so the label check does not see it.
            _comment_words = null;
            LeftLabel = rowInfo.LeftLabel;
            Comment = rowInfo.Comment;
        }

        private void insert_horizontal_link(int col)
        {
            _cells[col] = DeviceInfo.CreateHorizontalLink(RowIndex, col);
        }

        public bool InsertVerticalLink(int col)
        {
            _vertical_links[col] = true;
            // Reading back through VerticalLinkAt means a link set at the last column reports
            // false, because that flag is forced off.
            return VerticalLinkAt(col);
        }

        public bool DeleteVerticalLink(int col)
        {
            _vertical_links[col] = false;
            return !VerticalLinkAt(col);
        }

        public bool HaveOutput()
        {
            // Checks only the last column, because insert_output right-aligns every output so that
            // it ends there.
            return _cells[NUMBER_OF_COLUMN - 1].IsOutput;
        }

        public DeviceInfo DeleteDeviceAt(int col)
        {
            // Unlike DeleteDevice, clearing starts at col itself and spans the device's width from
            // there.
            DeviceInfo deviceToDelete = new DeviceInfo(_cells[col]);
            if (deviceToDelete.IsNull())
                return deviceToDelete;

            for (int i = 0; i < deviceToDelete.GetDeviceWidth(); ++i)
            {
                int deviceCol = col + i;
                _cells[deviceCol] = new DeviceInfo(this.RowIndex, deviceCol);
            }

            return deviceToDelete;
        }

        public void UpdateDeviceState(int col, bool value)
        {
            // Acts on the stored instance, not on a copy.
            _cells[col].SetDeviceState(value);
        }

        public bool IsEndTypeRow()
        {
            // True when columns 0 to 8 are all horizontal links, the last cell holds an end-type
            // device, and there are no vertical links.
            return last_device_is_end_type() &&
                   all_horizontal_links_not_break() &&
                   NoVerticalLinks();
        }

        public bool IsEndProgramRow()
        {
            return last_device_is_end_program() &&
                   all_horizontal_links_not_break() &&
                   NoVerticalLinks();
        }

        public bool IsHorizontalLinksNotNull()
        {
            return horizontal_links_not_null();
        }

        private bool horizontal_links_not_null()
        {
            // Ignores the last column; true when every other cell holds some device, not
            // necessarily a link.
            for (int i = 0; i < NUMBER_OF_COLUMN - 1; ++i)
                if (_cells[i].IsNull())
                    return false;

            return true;
        }

        private bool all_horizontal_links_not_break()
        {
            for (int i = 0; i < NUMBER_OF_COLUMN - 1; ++i)
                if (!_cells[i].IsHorizontalLink())
                    return false;

            return true;
        }

        private bool last_device_is_end_type()
        {
            return _cells.Last().GetDeviceType().IsEndType();
        }

        private bool last_device_is_end_program()
        {
            return _cells.Last().GetDeviceType().IsEndProgram();
        }

        public String findVerLink()
        {
            // Builds a decimal number whose digits are 0 or 1, one per column, then parses that
            // digit string as binary and formats it as four hex digits. E.g. links at columns 0
            // and 2 give 101, read as binary 5 and returned as 0005.
            ulong binVal = 0;
            for (int i = 0; i < NUMBER_OF_COLUMN; ++i)
            {
                if (_vertical_links[i])
                {
                    binVal += (ulong)System.Math.Pow(10, i);
                }
            }
            return Convert.ToInt32(binVal.ToString("D16"), 2).ToString("X4");
        }

        private string _left_label = string.Empty;
        private string[] _comment_words;

        public DeviceInfo[] _cells = new DeviceInfo[NUMBER_OF_COLUMN];
        public bool[] _vertical_links = new bool[NUMBER_OF_COLUMN];


    }

    public abstract class RungInfo
    {
        private int _steps = 0;
        public PRIDERIO.Others.NBlockNode ParseTree;
        public static List<RungInfo> GetRungs(int fromRow, int toRow)
        {
            // The shared map must be set through SetCellMap before any call.
            if (_cell_map == null) throw new System.NullReferenceException("Null cellmap");
            var rungs = new List<RungInfo>();
            var rg = new RowRange(fromRow, toRow);
            for (int row = fromRow; row <= rg.Bottom;)
            {
                var rowInfo = _cell_map.RowAt(row);
                // Order matters: an end-type row is classified before the comment and empty tests,
                // and a comment row never merges into another rung.
                if (rowInfo.IsEndTypeRow())
                {
                    var endRow = new EndTypeRung(row);
                    // The end statement is the instruction of the device in this row's last
                    // column.
                    endRow.EndStatement = _cell_map.DeviceAt(new CellMapPosition(row, RowInfo.NUMBER_OF_COLUMN - 1)).Instruction;
                    rungs.Add(endRow);
                    row++;
                }
                else if (rowInfo.IsComment())
                {
                    rungs.Add(new CommentRung(row));
                    row++;
                }
                else if (rowInfo.NoDevice() && rowInfo.NoVerticalLinks())
                {
                    // Consecutive rows with no devices, no links and no comment merge into one
                    // empty rung, and the loop resumes after it.
                    var emptyRowRange = find_empty_range_from_row(row, rg.Bottom);
                    var empty = new EmptyRung(emptyRowRange);
                    // An empty rung takes the first non-blank label found in its rows.
                    empty.LeftLabel = get_first_left_label_in_row_range(emptyRowRange);
                    rungs.Add(empty);

                    row = emptyRowRange.Bottom + 1;
                }
                else
                {
                    bool have_output = false;
                    // A device rung spans from this row down to the first row without vertical
                    // links, since those links tie a row to the next.
                    RowRange con = find_connected_devices_range(row, rg.Bottom, out have_output);
                    RungInfo rung =
                        have_output ?
                            (RungInfo)(new OutputDeviceRung(con)) :
                            (RungInfo)(new NoOutputDeviceRung(con));

                    // Only the first row's label is used for a device rung.
                    rung.LeftLabel = _cell_map.RowAt(row).LeftLabel;
                    rungs.Add(rung);
                    row = con.Bottom + 1;
                }
            }

            return rungs;
        }

        private static string get_first_left_label_in_row_range(RowRange emptyRowRange)
        {
            for (int i = emptyRowRange.Top, end = emptyRowRange.Bottom; i <= end; ++i)
            {
                var leftLabel = _cell_map.RowAt(i).LeftLabel;
                if (!string.IsNullOrWhiteSpace(leftLabel))
                    return leftLabel;
            }
            return string.Empty;
        }

        private static RowRange find_connected_devices_range(int fromRow, int maxRow, out bool haveOutput)
        {
            haveOutput = false;
            for (int r = fromRow; r <= maxRow; ++r)
            {
                // Set once any row in the range has an output, and it stays true from then on.
                if (haveOutput == false)
                    if (_cell_map.RowAt(r).HaveOutput())
                        haveOutput = true;
                // E.g. if rows 5 and 6 have vertical links and row 7 has none, the range is 5 to
                // 7.
                if (_cell_map.RowAt(r).NoVerticalLinks())
                    return new RowRange(fromRow, r);
            }
            // If every row to maxRow has links, the rung runs to maxRow.
            return new RowRange(fromRow, maxRow);
        }

        private static RowRange find_empty_range_from_row(int fromRow, int maxRow)
        {
            // Row fromRow is assumed empty already, so scanning starts below it and stops at the
            // first comment, device or link.
            int r = fromRow + 1;
            for (; r <= maxRow; r++)
            {
                if (_cell_map.RowAt(r).IsComment() ||
                    !_cell_map.RowAt(r).NoDevice() ||
                    !_cell_map.RowAt(r).NoVerticalLinks())
                {
                    break;
                }
            }
            // If the next row breaks the run, the range is just fromRow.
            return new RowRange(fromRow, r - 1);
        }

        public static void SetCellMap(CellMap cellMap)
        {
            _cell_map = cellMap;
        }

        public int Steps { get { return _steps; } set { _steps = value; } }

        public RungType GetRungType()
        {
            return _rung_type;
        }

        public int Top { get { return this.RowRange.Top; } }
        public int Bottom { get { return this.RowRange.Bottom; } }
        /// <summary>
        /// Clamped so an inverted range reports zero rows.
        /// </summary>
        public int NumberOfRows { get { return System.Math.Max(0, Bottom - Top + 1); } }

        public bool HaveOutput()
        {
            // True only for a rung classified as devices with an output.
            return _rung_type == RungType.DEVICES_AND_OUTPUT;
        }

        protected RungInfo()
        {
        }

        private static CellMap _cell_map;
        protected RungType _rung_type;
        public RowRange RowRange;
        public string LeftLabel;
        public string EndStatement;
    }

    class CommentRung : RungInfo
    {
        public CommentRung(int row)
        {
            _rung_type = RungType.COMMENT;
            this.RowRange = new RowRange(row, row);
        }
    }

    class EmptyRung : RungInfo
    {
        public EmptyRung(RowRange emptyRowRange)
        {
            _rung_type = RungType.EMPTY;
            this.RowRange = emptyRowRange;
        }
    }

    class OutputDeviceRung : RungInfo
    {
        public OutputDeviceRung(RowRange rowRangeWithOutput)
        {
            _rung_type = RungType.DEVICES_AND_OUTPUT;
            this.RowRange = rowRangeWithOutput;
        }
    }

    class NoOutputDeviceRung : RungInfo
    {
        public NoOutputDeviceRung(RowRange rowRangeWithoutOutput)
        {
            _rung_type = RungType.DEVICES_WITHOUT_OUTPUT;
            this.RowRange = rowRangeWithoutOutput;
        }
    }

    class EndTypeRung : RungInfo
    {
        public EndTypeRung(int row)
        {
            _rung_type = RungType.END_TYPE;
            this.RowRange = new RowRange(row, row);
        }
    }

}
