/*
 * Finds and rewrites operand names in a cell map of devices, testing each cell with a
 * StringInDeviceFinder. DownwardFinder and UpwardFinder return one match per Find call and
 * remember it, so repeated calls step through the matches and wrap around the map. AllFinder
 * collects every match in a single pass. DeviceModifier rebuilds one device's instruction through
 * a WordReplacer. CellMapModifier joins AllFinder and DeviceModifier to rename an operand across
 * the whole map: it deletes each matched device and inserts the rewritten copy at the same
 * position.
 */
using PRIDERIO.DeviceMap;
using FindReplaceInterface;
using System;
using System.Collections.Generic;
using ZALVOVAN;
using OperandFinder;

namespace PRIDERIO.FindReplace
{
    public static class CellMapModifier
    {
        /// <summary>
        /// Renames every operand that ends with oldName. All positions are collected before any
        /// edit, so the scan sees the map as it was before the rename. Each matched device then has
        /// the old text replaced in every matching operand.
        /// </summary>
        public static void ModifyAll(string oldName, string newName, CellMap cellMap)
        {
            AllFinder finder = new AllFinder(oldName, cellMap);
            var foundDevicePositions = finder.Find();
            foreach (var foundDevicePosition in foundDevicePositions)
            {
                var position = new CellMapPosition(foundDevicePosition.Row, foundDevicePosition.Column);
                DeviceModifier deviceModifier = new DeviceModifier(cellMap.DeviceAt(position), oldName, newName);
                // If rebuilding fails, ModifyAll returns the original device object, so that
                // device is deleted and then inserted back unchanged.
                DeviceInfo modifiedDevice = deviceModifier.ModifyAll();
                // Delete then insert, the same way the replace tasks store a rewritten device.
                cellMap.DeleteDevice(position);
                cellMap.Insert(modifiedDevice, position);
            }

        }

    }

    /// <summary>
    /// Builds a renamed copy of one device. The instruction is split into words only once, in the
    /// constructor, and the same WordReplacer is reused. Calling Modify and then ModifyAll on one
    /// instance therefore works on words that were already edited.
    /// </summary>
    public class DeviceModifier: IModify<DeviceInfo>
    {
        DeviceInfo _device;
        string _new_operand_name;

        WordReplacer _word_replacer;

        public DeviceModifier(DeviceInfo device, string originalOperandName, string newOperandName)
        {
            // The check runs before anything else because the device's instruction is read
            // straight away in the constructor.
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            _device = device;
            _new_operand_name = newOperandName;
            string[] instructionWords = PLCUtilities.GetInstructionWords(device.Instruction);
            _word_replacer = new WordReplacer(instructionWords, originalOperandName);
        }
        /// <summary>
        /// Replaces only the first matching operand, which is the one with the lowest index after
        /// word 0. Any exception while rebuilding is swallowed and the same input device object is
        /// returned. A rebuilt device keeps the old Row and Column.
        /// </summary>
        public DeviceInfo Modify()
        {
            try
            {
                var newInstruction = _word_replacer.Replace(_new_operand_name);
                // The new device is built from the text that Instruction exposes as
                // InstructionString, not directly from the tab-joined words.
                Instruction alteredDevice = new Instruction(newInstruction);
                return new DeviceInfo(alteredDevice.InstructionString) { Column = _device.Column, Row = _device.Row };
            }
            catch
            {

            }
            return _device;
        }

        /// <summary>
        /// Works like Modify but rewrites every matching operand. A failure falls back to the
        /// original device in the same way.
        /// </summary>
        public DeviceInfo ModifyAll()
        {
            try
            {
                var newInstruction = _word_replacer.ReplaceAll(_new_operand_name);
                Instruction alteredDevice = new Instruction(newInstruction);
                return new DeviceInfo(alteredDevice.InstructionString) { Column = _device.Column, Row = _device.Row };
            }
            catch
            {

            }
            return _device;
        }
    }

    /// <summary>
    /// Searches forward from a start cell, moving right and then down, and wraps around the map.
    /// Each successful Find moves the start cell to the match, so the next call continues from
    /// there.
    /// </summary>
    public class DownwardFinder : IFind<CellMapPosition>
    {
        /// <summary>
        /// Holds the start cell of the next search, and after a match it holds the position that
        /// was found. PreviousFind exposes this value.
        /// </summary>
        CellMapPosition _current_position;
        readonly CellMap _cell_map;
        /// <summary>
        /// Stays true until the first match after a reset. It lets a match exactly at the start
        /// cell be returned once, on the first search only.
        /// </summary>
        bool _first_find = true;
        /// <summary>
        /// Index of the last column. The column scans treat it as inclusive.
        /// </summary>
        private static int _most_right_column = RowInfo.NUMBER_OF_COLUMN - 1;

        public CellMapPosition PreviousFind
        {
            get
            {
                return _current_position;
            }
        }
        /// <summary>
        /// This property is static, so one value is shared by every DownwardFinder instance.
        /// Setting the name on one finder changes what all of them look for. UpwardFinder keeps its
        /// own separate static value.
        /// </summary>
        public static string StringToFind { get; private set; }

        public DownwardFinder(string stringToFind, CellMap cellMap, CellMapPosition fromPosition)
        {
            if (cellMap == null)
            {
                throw new ArgumentNullException("cellMap");
            }
            _cell_map = cellMap;
            SetNameToFind(stringToFind, fromPosition);
        }
        /// <summary>
        /// Resets the search. A null fromPosition keeps the current start cell, so the name can
        /// change without moving. Otherwise a new CellMapPosition is made from the given one.
        /// </summary>
        public void SetNameToFind(string deviceNameToFind, CellMapPosition fromPosition)
        {
            if (fromPosition != null)
            {
                _current_position = new CellMapPosition(fromPosition);
            }
            StringToFind = deviceNameToFind;
            _first_find = true;
        }
        
        /// <summary>
        /// Returns the next matching cell, or null when none is found. It needs a start position:
        /// if none was ever given, reading its Row throws. In a 10-row map starting at row 3,
        /// column 2, the search order is row 3 columns 2 to last, then rows 4 to 9, then rows 0 to
        /// 2, then row 3 columns 0 to 1. Every row is scanned left to right.
        /// </summary>
        public CellMapPosition Find()
        {
            // Blank text returns null before any cell is read.
            if (string.IsNullOrWhiteSpace(StringToFind))
            {
                return null;
            }

            int currentRow = _current_position.Row;
            int currentCol = _current_position.Column;

            CellMapPosition foundPosition = new CellMapPosition();

            // 1. Search current row from column
            if (search_row_from_column_to_right(currentRow, currentCol, ref foundPosition))
            {
                return foundPosition;
            }

            // 2. Search from current row to bottom
            if (search_from_row_to_bottom(currentRow + 1, ref foundPosition))
            {
                return foundPosition;
            }
            // 3. Search from top to current row
            if (search_from_top_to_row(currentRow - 1, ref foundPosition))
            {
                return foundPosition;
            }

            // 4. Search current row from start row to column
            if (search_row_from_left_to_column(currentRow, currentCol - 1, ref foundPosition))
            {
                return foundPosition;
            }
            return null;
        }

        private bool search_row_from_left_to_column(int currentRow, int currentCol, ref CellMapPosition foundPosition)
        {
            int fromCol = 0;    // Always start from 0
            int toCol = currentCol;
            return search_row_from_left_col_to_right_col(currentRow, fromCol, toCol, ref foundPosition);
        }

        /// <summary>
        /// Scans one row from fromCol to toCol inclusive. An empty range, such as toCol of -1 when
        /// the start column is 0, scans nothing and returns false. The found position is read from
        /// the device's own Row and Column, not from the loop counter.
        /// </summary>
        private bool search_row_from_left_col_to_right_col(int row, int fromCol, int toCol, ref CellMapPosition foundPosition)
        {
            for (int currCol = fromCol; currCol <= toCol; currCol++)
            {
                var device = _cell_map.DeviceAt(new CellMapPosition(row, currCol));
                StringInDeviceFinder finder = new StringInDeviceFinder(StringToFind, device);
                if (finder.Find())
                {
                    foundPosition = new CellMapPosition(device.Row, device.Column);
                    _current_position = new CellMapPosition(foundPosition);
                    _first_find = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This is step 1 of Find. Unlike the other scans, its matches pass through
        /// validate_found_position_for_first_search. On a repeated Find, the cell found last time
        /// is therefore skipped and the search moves past it.
        /// </summary>
        private bool search_row_from_column_to_right(int currentRow, int currentCol, ref CellMapPosition foundPosition)
        {
            for (int currCol = currentCol; currCol < RowInfo.NUMBER_OF_COLUMN; currCol++)
            {
                var device = _cell_map.DeviceAt(new CellMapPosition(currentRow, currCol));
                StringInDeviceFinder finder = new StringInDeviceFinder(StringToFind, device);
                if (finder.Find())
                {
                    foundPosition = new CellMapPosition(device.Row, device.Column);
                    if (validate_found_position_for_first_search(foundPosition))
                    {
                        _current_position = new CellMapPosition(foundPosition);
                        _first_find = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts any match away from the current position. A match at the current position is
        /// accepted only while _first_find is set. Example: after a match at (3,2), the next Find
        /// starts at (3,2) and finds (3,2) again. It rejects that match and carries on with column
        /// 3.
        /// </summary>
        private bool validate_found_position_for_first_search(CellMapPosition foundPosition)
        {
            bool positionChanged = !foundPosition.Equals(_current_position);
            bool positionUnchangedButFirstSearch = foundPosition.Equals(_current_position) && _first_find;
            return positionChanged || positionUnchangedButFirstSearch;
        }
        private bool search_from_top_to_row(int toRow, ref CellMapPosition foundPosition)
        {
            bool found = search_left_to_right_downward(0, toRow, ref foundPosition);
            return found;
        }
        private bool search_from_row_to_bottom(int fromRow, ref CellMapPosition foundPosition)
        {
            bool found = search_left_to_right_downward(fromRow, _cell_map.NumberOfRows - 1, ref foundPosition);
            return found;
        }

        /// <summary>
        /// Scans whole rows from fromRow to toRow inclusive. If fromRow is past toRow, nothing is
        /// scanned; this happens when the start row is the last row, or row 0 for the top-to-row
        /// call.
        /// </summary>
        private bool search_left_to_right_downward(int fromRow, int toRow, ref CellMapPosition foundPosition)
        {
            for (int currRow = fromRow; currRow <= toRow; currRow++)
            {
                if (search_row_from_left_col_to_right_col(currRow, 0, _most_right_column, ref foundPosition))
                {
                    _current_position = new CellMapPosition(foundPosition);
                    _first_find = false;
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Collects every matching cell in row-major order in one pass. It keeps no position state
    /// between calls.
    /// </summary>
    public class AllFinder
    {
        readonly CellMap _cell_map;
        static int _most_right_column = RowInfo.NUMBER_OF_COLUMN - 1;
        private string _string_to_find;
        public AllFinder(string stringToFind, CellMap cellMap)
        {
            if (cellMap == null)
            {
                throw new ArgumentNullException("cellMap");
            }
            SetNameToFind(stringToFind);
            _cell_map = cellMap;
        }
        public void SetNameToFind(string deviceNameToFind)
        {
            _string_to_find = deviceNameToFind;
        }

        public List<CellMapPosition> Find()
        {
            List<CellMapPosition> foundPositions = new List<CellMapPosition>();

            for (int row = 0; row < _cell_map.NumberOfRows; row++)
            {
                // The column advances by the device's width instead of by one. A device covering
                // several columns is therefore tested once, at its starting column, and appears
                // once in the result.
                for (int col = 0; col <= _most_right_column; )
                {

                    var device = _cell_map.DeviceAt(new CellMapPosition(row, col));
                    StringInDeviceFinder finder = new StringInDeviceFinder(_string_to_find, device);
                    if (finder.Find())
                    {
                        // Stores the device's own coordinates, the same way the position-based
                        // finders report matches.
                        foundPositions.Add(new CellMapPosition(device.Row, device.Column));
                    }
                    col += device.GetDeviceWidth();
                }
            }

            return foundPositions;
        }
    }
    /// <summary>
    /// Mirrors DownwardFinder: it moves left and then up, and wraps from the top row to the bottom.
    /// In a 10-row map starting at row 3, column 2, the order is row 3 columns 2 down to 0, then
    /// rows 2 to 0, then rows 9 to 4, then row 3 from the last column down to column 3. Each row is
    /// scanned right to left.
    /// </summary>
    public class UpwardFinder : IFind<CellMapPosition>
    {
        private static int _most_right_column = RowInfo.NUMBER_OF_COLUMN - 1;
        CellMapPosition _current_position;
        readonly CellMap _cell_map;
        bool _first_find = true;

        public UpwardFinder(string stringToFind, CellMap cellMap, CellMapPosition fromPosition)
        {
            if (cellMap == null)
            {
                throw new ArgumentNullException("cellMap");
            }
            // SetNameToFind runs before _cell_map is assigned. It only sets the position, the name
            // and the first-find flag.
            SetNameToFind(stringToFind, fromPosition);
            _cell_map = cellMap;
        }

        public void SetNameToFind(string deviceNameToFind, CellMapPosition fromPosition)
        {
            if (fromPosition != null)
            {
                _current_position = new CellMapPosition(fromPosition);
            }
            StringToFind = deviceNameToFind;
            _first_find = true;
        }
        public CellMapPosition PreviousFind
        {
            get
            {
                return _current_position;
            }
        }

        /// <summary>
        /// This property is static and shared by all UpwardFinder instances. It is independent of
        /// DownwardFinder.StringToFind.
        /// </summary>
        public static string StringToFind { get; private set; }
        public CellMapPosition Find()
        {
            if (string.IsNullOrWhiteSpace(StringToFind))
            {
                return null;
            }

            int currentRow = _current_position.Row;
            int currentCol = _current_position.Column;

            CellMapPosition foundPosition = new CellMapPosition();

            // 1. Search current row from column
            if (search_row_from_column_to_left(currentRow, currentCol, ref foundPosition))
            {
                return foundPosition;
            }

            // 2. Search from row to top
            if (search_from_row_to_top(currentRow-1, ref foundPosition))
            {
                return foundPosition;
            }

            // 3. Search from bottom to rowc
            if (search_from_bottom_to_row(currentRow + 1, ref foundPosition))
            {
                return foundPosition;
            }

            // 4. Search current row from start row to column
            if (search_row_from_right_to_column(currentRow, currentCol + 1, ref foundPosition))
            {
                return foundPosition;
            }

            return null;
        }

        private bool search_row_from_right_to_column(int currentRow, int currentCol, ref CellMapPosition foundPosition)
        {
            int fromCol = _most_right_column;    // Always start from
            int toCol = currentCol;
            return search_row_right_to_left(currentRow, fromCol, toCol, ref foundPosition);
        }

        /// <summary>
        /// Scans from fromCol down to toCol inclusive. When the start is the last column, toCol is
        /// one past it, so nothing is scanned.
        /// </summary>
        private bool search_row_right_to_left(int row, int fromCol, int toCol, ref CellMapPosition foundPosition)
        {
            for (int currCol = fromCol; currCol >= toCol; currCol--)
            {
                var device = _cell_map.DeviceAt(new CellMapPosition(row, currCol));
                StringInDeviceFinder finder = new StringInDeviceFinder(StringToFind, device);
                if (finder.Find())
                {
                    foundPosition = new CellMapPosition(device.Row, device.Column);
                    _current_position = new CellMapPosition(foundPosition);
                    _first_find = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This is step 1 of Find. As in the downward finder, once the first search is done, a
        /// match at the cell found last time is rejected so the finder moves on.
        /// </summary>
        private bool search_row_from_column_to_left(int currentRow, int currentCol, ref CellMapPosition foundPosition)
        {
            for (int currCol = currentCol; currCol >= 0; currCol--)
            {
                var device = _cell_map.DeviceAt(new CellMapPosition(currentRow, currCol));
                StringInDeviceFinder finder = new StringInDeviceFinder(StringToFind, device);
                if (finder.Find())
                {
                    foundPosition = new CellMapPosition(device.Row, device.Column);

                    if (validate_found_position_for_first_search(foundPosition))
                    {
                        _current_position = new CellMapPosition(foundPosition);
                        _first_find = false;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool validate_found_position_for_first_search(CellMapPosition foundPosition)
        {
            bool positionChanged = !foundPosition.Equals(_current_position);
            bool positionUnchangedButFirstSearch = foundPosition.Equals(_current_position) && _first_find;
            return positionChanged || positionUnchangedButFirstSearch;
        }
        private bool search_from_row_to_top(int fromRow, ref CellMapPosition foundPosition)
        {
            bool found = search_from_right_to_left_upward(fromRow, 0, ref foundPosition);
            return found;
        }
        private bool search_from_bottom_to_row(int toRow, ref CellMapPosition foundPosition)
        {
            bool found = search_from_right_to_left_upward(_cell_map.NumberOfRows - 1, toRow, ref foundPosition);
            return found;
        }

        /// <summary>
        /// Scans rows from fromRow down to toRow inclusive. A start row of 0 makes the row-to-top
        /// call scan nothing, and a start on the last row does the same for the bottom-to-row call.
        /// </summary>
        private bool search_from_right_to_left_upward(int fromRow, int toRow, ref CellMapPosition foundPosition)
        {
            for (int currRow = fromRow; currRow >= toRow; currRow--)
            {
                if (search_row_right_to_left(currRow, _most_right_column, 0, ref foundPosition))
                {
                    _current_position = new CellMapPosition(foundPosition);
                    _first_find = false;
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Replaces text inside instruction words. Only operands match, and only those that end with
    /// the text, as StringInDeviceFinder matches them; the first word is never changed. The array
    /// is edited in place, so successive calls accumulate.
    /// </summary>
    public class WordReplacer : IReplace<string, string>
    {
        string[] _instruction_words;
        private string _original_word;
        public WordReplacer(string[] words, string wordToReplace)
        {
            _instruction_words = words;
            _original_word = wordToReplace;
        }
        /// <summary>
        /// Edits the first operand that ends with the original text and returns all the words
        /// joined by tabs, word 0 included. string.Replace changes every occurrence inside that
        /// word, not only the suffix: with original "A1" and new "B2", the word "A1A1" becomes
        /// "B2B2". With no match, the words are returned joined and unchanged.
        /// </summary>
        public string Replace(string newWord)
        {

            var wordIndices = find_original_word_indices();
            if (wordIndices.Count != 0)
            {
                var firstIndex = wordIndices[0];
                _instruction_words[firstIndex] = _instruction_words[firstIndex].Replace(_original_word, newWord);
            }
            return string.Join("\t", _instruction_words);
        }

        /// <summary>
        /// Same as Replace, but only operands at index or later are considered. An index of 0 still
        /// starts the search at 1.
        /// </summary>
        public string Replace(string newWord, int index)
        {

            var wordIndices = find_original_word_indices(index);
            if (wordIndices.Count != 0)
            {
                var firstIndex = wordIndices[0];
                _instruction_words[firstIndex] = _instruction_words[firstIndex].Replace(_original_word, newWord);
            }
            return string.Join("\t", _instruction_words);
        }

        /// <summary>
        /// Rewrites every matching operand in one pass, applying the same whole-word replacement to
        /// each.
        /// </summary>
        public string ReplaceAll(string replaceElement)
        {
            var wordIndices = find_original_word_indices();
            if (wordIndices.Count != 0)
            {
                foreach (var key in wordIndices)
                {
                    _instruction_words[key] = _instruction_words[key].Replace(_original_word, replaceElement);
                }
            }
            return string.Join("\t", _instruction_words);
        }

        /// <summary>
        /// Returns the indices of operands ending with the original text, in ascending order.
        /// Math.Max keeps word 0 out even when fromIndex is 0 or negative.
        /// </summary>
        private List<int> find_original_word_indices(int fromIndex = 0)
        {
            List<int> foundIndicies = new List<int>();
            for (int i = Math.Max(fromIndex, 1); i < _instruction_words.Length; i++)
            {
                if (_instruction_words[i].EndsWith(_original_word))
                {
                    foundIndicies.Add(i);
                }
            }
            return foundIndicies;
        }
    }
}
