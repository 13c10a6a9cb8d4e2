/*
 * Runs an editor for a ladder diagram in a Windows Forms window, and defines the compiled-listing
 * types it returns. Menu items, keys and prompts hand their work to run_job, which turns any
 * exception into a logged message box and then redraws. Every change to the ladder goes through
 * do_task, which points EditTask at the current CellMap and pushes the task on the undo stack.
 * Replacing the ladder (new, open, instruction list) passes through set_ladder, which rewires the
 * change event and clears undo history, finders and cursor. Compile walks the rungs into a
 * CompileResult, which parses each line, numbers its steps and packs its hex code into bytes;
 * monitoring polls the PLC through MonitorDebug on a timer and recolours bit devices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PLCEnums;
using OperandFinder;
using PRIDERIO.Clipboard;
using PRIDERIO.Compiler;
using PRIDERIO.Connectors.Modules;
using PRIDERIO.Debug;
using PRIDERIO.DeviceMap;
using PRIDERIO.Drawing;
using PRIDERIO.Editing;
using PRIDERIO.FindReplace;
using PRIDERIO.OpenSave;
using PRIDERIO.Others;
using PRIDERIO.Utilities;
using ReplaceInformation;
using ZALVOVAN;

namespace PRIDERIO.Connectors
{
    /// <summary>
    /// The editor window. It owns the ladder (CellMap), the device comments (DeviceRepository),
    /// the cursor, the selection, the scroll window and the undo history, and joins every job of
    /// the program to a menu item or a key. The public methods are the jobs; the menu handlers
    /// ask for their input and show their errors.
    /// </summary>
    public class LadderDiagramEditor : Form
    {
        /// <summary>
        /// The log and the recent-file list are both kept beside the executable
        /// (Application.StartupPath); see the constructor and config_path.
        /// </summary>
        private const string LOG_FILENAME = "GarriRo.log";
        private const string CONFIG_FILENAME = "GarriRo.recent.json";
        /// <summary>
        /// Cap of the recent-files list: add_recent_file moves the newest path to the front and
        /// then drops entries past this count.
        /// </summary>
        private const int MAX_RECENT_FILES = 8;

        /// <summary>
        /// Replaced, not changed in place, when a ladder is created or loaded. set_ladder first
        /// detaches the handlers of the old map, so the old map no longer triggers redraws.
        /// </summary>
        private CellMap _cell_map;
        private readonly DeviceRepository _device_repository = new DeviceRepository();
        private readonly EditorPosition _cursor = new EditorPosition();
        /// <summary>
        /// Cell where the Shift-extended selection began. Null means there is no selection, and
        /// Selection then returns null. Any plain cursor move or scroll sets it back to null.
        /// </summary>
        private CellMapPosition _selection_anchor;
        /// <summary>
        /// Scroll window over the rows. update_display_range recomputes its sizes from the panel
        /// height on every paint, scroll and cursor move.
        /// </summary>
        private readonly DisplayRange _display_range = new DisplayRange(1, 1);
        /// <summary>
        /// A new edit clears the redo stack; replacing the ladder clears both stacks.
        /// </summary>
        private readonly Stack<IDoTask> _undo_tasks = new Stack<IDoTask>();
        private readonly Stack<IDoTask> _redo_tasks = new Stack<IDoTask>();
        private readonly ErrorLogger _error_logger;
        /// <summary>
        /// Serial settings used until the Port prompt changes them through SetPort.
        /// </summary>
        private readonly MonitorDebug _monitor = new MonitorDebug { PortName = "COM1", Baudrate = 9600 };
        /// <summary>
        /// Its Enabled flag is what IsMonitoring reports. Each tick, every 500 ms, checks that the
        /// PLC still answers.
        /// </summary>
        private readonly Timer _monitor_timer = new Timer { Interval = 500 };
        private List<RecentOpenFileInfo> _recent_files = new List<RecentOpenFileInfo>();
        /// <summary>
        /// The finders are kept between calls so that a repeated Find continues from the last hit.
        /// set_ladder drops them because they were built on the old CellMap.
        /// </summary>
        private DownwardFinder _downward_finder;
        private UpwardFinder _upward_finder;
        private readonly LadderPanel _ladder_panel = new LadderPanel();
        private readonly ToolStripMenuItem _recent_menu = new ToolStripMenuItem("Recent files");

        public LadderDiagramEditor(string filePath)
        {
            // Created first, because everything below may report through run_job and show_error,
            // which write to this logger.
            _error_logger = new ErrorLogger(Application.StartupPath + "\\" + LOG_FILENAME);
            Text = "GarriRo";
            // The window is sized in cells: 12 cells wide and 14 tall, at
            // CellMapPainter.CellEdgeLength each.
            ClientSize = new Size(12 * CellMapPainter.CellEdgeLength, 14 * CellMapPainter.CellEdgeLength);
            // KeyPreview lets the form see arrow and page keys before the focused panel does;
            // ProcessCmdKey handles them.
            KeyPreview = true;
            // new_ladder must run before the panel events and the file load, because MoveCursor
            // and painting read _cell_map.
            new_ladder();
            build_menu();
            _ladder_panel.Dock = DockStyle.Fill;
            _ladder_panel.BackColor = Color.White;
            _ladder_panel.Paint += (s, e) => PaintLadder(e.Graphics);
            _ladder_panel.Resize += (s, e) => refresh_view();
            Controls.Add(_ladder_panel);
            // Bringing the panel to the front makes it dock last, so its Fill takes only the space
            // the menu strip leaves.
            _ladder_panel.BringToFront();
            _device_repository.CommentChangedEvent += (s, e) => _ladder_panel.Invalidate();
            _monitor.UpdateMonitor += (s, e) => show_monitored_states();
            _monitor_timer.Tick += (s, e) => monitor_tick();
            // Polling stops when the window closes.
            FormClosed += (s, e) => _monitor_timer.Stop();
            // Recent files are read before a file passed at startup is opened, so opening it moves
            // it to the top of the existing list.
            load_recent_files();
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // The startup file goes through run_job, so a missing or unreadable file shows a
                // message and leaves the empty ladder from new_ladder.
                run_job(() => OnFileAction(new FileActionInfo(FileAction.LOAD, filePath)));
            }
        }

        #region State seen by the user

        public CellMap CellMap
        {
            get { return _cell_map; }
        }

        public DeviceRepository Devices
        {
            get { return _device_repository; }
        }

        public string FilePath { get; private set; }

        public ActivityType LastActivity { get; private set; }

        public CellMapPosition CursorPosition
        {
            // A new position is built on each call, so changing the returned object does not move
            // the cursor.
            get { return new CellMapPosition(_cursor.RowIndex, _cursor.ColumnIndex); }
        }

        public BlockRange Selection
        {
            get
            {
                // Anchor and cursor may lie in either order. Callers read the corners through
                // GetTop, GetLeft, GetBottom and GetRight.
                return _selection_anchor == null ? null : new BlockRange(new CellMapPosition(_selection_anchor), CursorPosition);
            }
        }

        /// <summary>
        /// Returns the live list, which add_recent_file edits in place.
        /// </summary>
        public List<RecentOpenFileInfo> RecentFiles
        {
            get { return _recent_files; }
        }

        public MonitorDebug Monitor
        {
            get { return _monitor; }
        }

        public bool IsMonitoring
        {
            get { return _monitor_timer.Enabled; }
        }

        public static string ClipboardPath
        {
            get { return Program.clipboardPath; }
        }

        #endregion

        #region Cursor and selection

        /// <summary>
        /// Moves the cursor, clamped to the ladder, and keeps the selection only when extending it.
        /// Rows run up to NumberOfRows, one past the last row, so the cursor can sit on the empty
        /// line below the ladder. Columns run up to LastColumn. Example: with 5 rows, MoveCursor(9,
        /// -3) lands on row 5, column 0.
        /// </summary>
        public void MoveCursor(int row, int column, bool extendSelection = false)
        {
            // The anchor is taken before the move, so the first Shift+arrow selects from the old
            // cell to the new one.
            if (extendSelection && _selection_anchor == null)
            {
                _selection_anchor = CursorPosition;
            }
            else if (!extendSelection)
            {
                _selection_anchor = null;
            }
            _cursor.RowIndex = Math.Max(0, Math.Min(row, _cell_map.NumberOfRows));
            _cursor.ColumnIndex = Math.Max(0, Math.Min(column, _cell_map.LastColumn));
            // Scrolls before the redraw so that the cursor is inside the painted rows.
            scroll_to_cursor();
            _ladder_panel.Invalidate();
        }

        /// <summary>
        /// Scrolls the window by the least amount that brings the cursor row into view. The last
        /// visible row is FirstDisplayRow + NumberOfDisplayRows - 1. Example: with first row 0 and
        /// 10 visible rows, row 9 is the last one shown, so a cursor on row 10 scrolls the window
        /// down.
        /// </summary>
        private void scroll_to_cursor()
        {
            // The sizes must be current before comparing, since the panel may have been resized.
            update_display_range();
            if (_cursor.RowIndex < _display_range.FirstDisplayRow)
            {
                _display_range.SetFirstDisplayRow(_cursor.RowIndex);
            }
            else if (_cursor.RowIndex > _display_range.FirstDisplayRow + _display_range.NumberOfDisplayRows - 1)
            {
                _display_range.SetLastDisplayRow(_cursor.RowIndex);
            }
        }

        private void update_display_range()
        {
            // The +1 counts the empty line below the last row, where the cursor may stand.
            _display_range.NumberOfAllRows = _cell_map.NumberOfRows + 1;
            // Counts whole cells only, with a minimum of one, so even a tiny panel shows a row.
            // Example: a 290-pixel panel with 40-pixel cells shows 7 rows.
            _display_range.NumberOfDisplayRows = Math.Max(1, _ladder_panel.ClientSize.Height / CellMapPainter.CellEdgeLength);
            // After rows are deleted or a smaller ladder is loaded, the first visible row can lie
            // past the end; End pulls the window back.
            if (_display_range.FirstDisplayRow >= _display_range.NumberOfAllRows)
            {
                _display_range.End();
            }
        }

        /// <summary>
        /// Page, Home and End move the window rather than the cursor. The cursor then follows to
        /// the first visible row, keeping its column, and the selection is dropped.
        /// </summary>
        private void scroll(Action<DisplayRange> move)
        {
            update_display_range();
            move(_display_range);
            _selection_anchor = null;
            _cursor.RowIndex = _display_range.FirstDisplayRow;
            _ladder_panel.Invalidate();
        }

        /// <summary>
        /// Arrow keys move the cursor, and with Shift they extend the selection; page keys scroll;
        /// a plain Enter opens the insert prompt. Returning true ends handling of the key. Every
        /// other key goes to the base class, so menu shortcuts still fire.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Shift is tested as a flag while the switch looks only at the key code, so
            // Shift+arrow reaches the same cases as a bare arrow.
            bool shift = (keyData & Keys.Shift) == Keys.Shift;
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                    MoveCursor(_cursor.RowIndex - 1, _cursor.ColumnIndex, shift);
                    return true;
                case Keys.Down:
                    MoveCursor(_cursor.RowIndex + 1, _cursor.ColumnIndex, shift);
                    return true;
                case Keys.Left:
                    MoveCursor(_cursor.RowIndex, _cursor.ColumnIndex - 1, shift);
                    return true;
                case Keys.Right:
                    MoveCursor(_cursor.RowIndex, _cursor.ColumnIndex + 1, shift);
                    return true;
                case Keys.PageUp:
                    scroll(r => r.PageUp());
                    return true;
                case Keys.PageDown:
                    scroll(r => r.PageDown());
                    return true;
                case Keys.Home:
                    scroll(r => r.Home());
                    return true;
                case Keys.End:
                    scroll(r => r.End());
                    return true;
                case Keys.Enter:
                    // Only a bare Enter opens the prompt; Enter with a modifier falls through to
                    // the base handler.
                    if (keyData == Keys.Enter)
                    {
                        on_insert_instruction();
                        return true;
                    }
                    break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the rows of the scroll window: rails, row comments, left labels, each device by
        /// its shape, vertical links, the selection and the cursor.
        /// </summary>
        public void PaintLadder(Graphics graphics)
        {
            // Drawing uses ladder row coordinates: the transform shifts everything up by the rows
            // above the window, so row r is drawn at y = r * edge. Example: with first visible row
            // 3 and edge 40, the shift is -120 and row 3 lands at y = 0.
            int edge = CellMapPainter.CellEdgeLength;
            update_display_range();
            int first = _display_range.FirstDisplayRow;
            // Clamped to the last existing row, because the empty line below the ladder has no
            // RowInfo to draw.
            int last = Math.Min(_display_range.LastDisplayRow, _cell_map.NumberOfRows - 1);
            graphics.Clear(Color.White);
            graphics.TranslateTransform(0, -first * edge);
            // The shape classes draw through CellMapPainter's graphics, so it is set on every
            // paint before any shape draws.
            CellMapPainter.SetGraphics(graphics);
            using (var railPen = new Pen(Color.Black, 2))
            using (var font = new Font("Times New Roman", edge / 5f))
            {
                int bottom = (last + 1) * edge;
                // The left rail sits at x = edge because column 0 starts one cell to the right.
                // The right rail sits after the last column, at (LastColumn + 2) * edge.
                graphics.DrawLine(railPen, edge, first * edge, edge, bottom);
                graphics.DrawLine(railPen, (_cell_map.LastColumn + 2) * edge, first * edge, (_cell_map.LastColumn + 2) * edge, bottom);
                for (int row = first; row <= last; row++)
                {
                    draw_row(graphics, _cell_map.RowAt(row), first, font);
                }
            }
            BlockRange selection = Selection;
            if (selection != null)
            {
                using (var brush = new SolidBrush(Color.FromArgb(60, Color.RoyalBlue)))
                {
                    // Columns are shifted one cell right for the left rail and rows are not, which
                    // is the same mapping the cursor rectangle uses below.
                    graphics.FillRectangle(brush, (selection.GetLeft() + 1) * edge, selection.GetTop() * edge,
                        selection.NumberOfColumns * edge, selection.NumberOfRows * edge);
                }
            }
            using (var cursorPen = new Pen(Color.Blue, 2))
            {
                // Inset by one pixel and drawn two pixels smaller, so the 2-pixel pen stays inside
                // the cell.
                graphics.DrawRectangle(cursorPen, (_cursor.ColumnIndex + 1) * edge + 1, _cursor.RowIndex * edge + 1, edge - 2, edge - 2);
            }
            // Removes the scroll shift, so later drawing on the same Graphics is not offset.
            graphics.ResetTransform();
        }

        /// <summary>
        /// Draws one row at its ladder y. firstRow is needed to draw the lower half of links that
        /// start on the row above the window.
        /// </summary>
        private void draw_row(Graphics graphics, RowInfo row, int firstRow, Font font)
        {
            int edge = CellMapPainter.CellEdgeLength;
            int y = row.RowIndex * edge;
            if (!string.IsNullOrWhiteSpace(row.LeftLabel))
            {
                graphics.DrawString(row.LeftLabel, font, Brushes.DarkRed, 2, y + edge / 3);
            }
            // A comment row holds no devices, so drawing stops after its text.
            if (row.IsComment())
            {
                graphics.DrawString("; " + row.Comment, font, Brushes.DarkGreen, edge + 4, y + edge / 3);
                return;
            }
            // Steps by device width, so a wide device is drawn once from its first column and not
            // once for each cell it covers.
            for (int col = 0; col <= _cell_map.LastColumn;)
            {
                DeviceInfo device = row.DeviceAt(col);
                IDeviceShape shape = create_shape(device);
                if (shape != null)
                {
                    if (IsMonitoring)
                    {
                        // While monitoring, a device is green when its state is on. Its operand
                        // values are passed to the shape to print.
                        shape.DrawDebug(device.GetDeviceState() ? Color.Green : Color.Black, monitored_values(device));
                    }
                    else
                    {
                        shape.Draw(Color.Black);
                    }
                }
                col += device.GetDeviceWidth();
            }
            // Strict less-than, because a link sits on the right edge of a cell and there is no
            // link past the last column. Paste filters its links on the same bound.
            for (int col = 0; col < _cell_map.LastColumn; col++)
            {
                var position = new CellMapPosition(row.RowIndex, col);
                if (row.VerticalLinkAt(col))
                {
                    new VerticalLinkShape(position).Draw(Color.Black);
                }
                // On the top visible row, a link from the row above is out of view, so its lower
                // half is drawn here to keep the connection visible.
                if (row.RowIndex == firstRow && row.RowIndex > 0 && _cell_map.RowAt(row.RowIndex - 1).VerticalLinkAt(col))
                {
                    new HalfVerticalLinkShape(position).Draw(Color.Black);
                }
            }
        }

        /// <summary>
        /// Maps a device type to the shape that draws it. Empty cells and vertical links give null;
        /// draw_row draws vertical links from the row's link flags instead. Contacts and coils get
        /// the comment of their first operand, functions and inline operations get one comment per
        /// operand, and any other type is drawn as an end.
        /// </summary>
        private IDeviceShape create_shape(DeviceInfo device)
        {
            CellMapPosition position = device.Position;
            string instruction = device.Instruction;
            switch (device.GetDeviceType())
            {
                case DeviceType.Null:
                case DeviceType.Vertical_Link:
                    return null;
                case DeviceType.HLink:
                    return new HorizontalLinkShape(position);
                case DeviceType.Contact:
                    return new NormallyOpenedShape(position, instruction, first_operand_comment(instruction));
                case DeviceType.Negation:
                    return new NormallyClosedShape(position, instruction, first_operand_comment(instruction));
                case DeviceType.RisingInput:
                    return new RisingEdgeContactShape(position, instruction, first_operand_comment(instruction));
                case DeviceType.FallingInput:
                    return new FallingEdgeContactShape(position, instruction, first_operand_comment(instruction));
                case DeviceType.Coil:
                    return new OuputCoilShape(position, instruction, first_operand_comment(instruction));
                case DeviceType.Functions:
                    return new OutOperationShape(position, instruction, operand_comments(instruction));
                case DeviceType.InlineOperation:
                    return new InlineOperationShape(position, instruction, operand_comments(instruction));
                default:
                    return new EndShape(position, instruction);
            }
        }

        /// <summary>
        /// One comment per operand, in order. An operand without a known device gives an empty
        /// string, so positions still line up with the operands.
        /// </summary>
        private List<string> operand_comments(string instruction)
        {
            return PLCUtilities.GetOperands(instruction).Select(op => device_comment(op.Name)).ToList();
        }

        private string first_operand_comment(string instruction)
        {
            // An instruction without operands shows an empty comment rather than null.
            return operand_comments(instruction).FirstOrDefault() ?? string.Empty;
        }

        private string device_comment(string name)
        {
            // ValidateDeviceRef must return 1 for the comment to be looked up; any other result
            // gives an empty string.
            return _device_repository.ValidateDeviceRef(name) == 1 ? _device_repository.GetDeviceComment(name) : string.Empty;
        }

        /// <summary>
        /// Runs on panel resize: the number of visible rows changes with the height, so the window
        /// is fitted around the cursor again.
        /// </summary>
        private void refresh_view()
        {
            scroll_to_cursor();
            _ladder_panel.Invalidate();
        }

        #endregion

        #region Editing and undo

        /// <summary>
        /// Runs an edit as an undoable task. A task that throws changed nothing and is not kept.
        /// </summary>
        private void do_task(IDoTask task)
        {
            // EditTask applies edits to the map last set, so it is pointed at the current map
            // before Do runs.
            EditTask.SetEnvironment(_cell_map);
            task.Do();
            // Pushed only after Do returns; a task that throws therefore never reaches the undo
            // stack.
            _undo_tasks.Push(task);
            // A new edit makes the redo history invalid.
            _redo_tasks.Clear();
            LastActivity = ActivityType.MODIFY;
            _cell_map.Refresh();
        }

        /// <summary>
        /// Pops the latest task, reverses it and moves it to the redo stack. Does nothing when
        /// there is nothing to undo.
        /// </summary>
        public void Undo()
        {
            if (_undo_tasks.Count == 0)
            {
                return;
            }
            IDoTask task = _undo_tasks.Pop();
            EditTask.SetEnvironment(_cell_map);
            task.Undo();
            _redo_tasks.Push(task);
            LastActivity = ActivityType.UNDO;
            _cell_map.Refresh();
        }

        /// <summary>
        /// Reapplies the task by calling Do again and returns it to the undo stack. Unlike a new
        /// edit, this does not clear the remaining redo history.
        /// </summary>
        public void Redo()
        {
            if (_redo_tasks.Count == 0)
            {
                return;
            }
            IDoTask task = _redo_tasks.Pop();
            EditTask.SetEnvironment(_cell_map);
            task.Do();
            _undo_tasks.Push(task);
            LastActivity = ActivityType.REDO;
            _cell_map.Refresh();
        }

        /// <summary>
        /// Places one instruction at the cursor: a contact where the cursor is, an output at the
        /// right edge with links from the cursor (RowInfo.Insert). The row is tried on a copy
        /// first, so a refused insert changes nothing.
        /// </summary>
        public void InsertInstruction(string instructionText)
        {
            // The device starts at the cursor; RowInfo.Insert decides where it ends up and may add
            // links before an output.
            var device = new DeviceInfo(instructionText) { Row = _cursor.RowIndex, Column = _cursor.ColumnIndex };
            // The trial insert runs first and throws on refusal before do_task, so a refused
            // insert adds nothing to the undo stack. Its result, the devices placed, also decides
            // where the cursor goes next.
            List<DeviceInfo> placed = try_insert_in_row_copy(_cursor.RowIndex, new List<DeviceInfo> { device });
            do_task(EditTask.CreateActionProcessor(new AddDevicesInfo(new List<DeviceInfo> { device })));
            DeviceInfo last = placed.Last();
            // Example: if the last placed device ends at LastColumn, as an output at the right
            // edge does, the cursor goes to column 0 of the next row. A contact ending at column 2
            // puts the cursor at column 3.
            if (last.GetLastColumn() >= _cell_map.LastColumn)
            {
                MoveCursor(_cursor.RowIndex + 1, 0);
            }
            else
            {
                MoveCursor(_cursor.RowIndex, last.GetLastColumn() + 1);
            }
        }

        /// <summary>
        /// Runs each device through RowInfo.Insert on the target row and returns every device
        /// Insert reports as placed, in insert order. A comment row refuses all devices.
        /// </summary>
        private List<DeviceInfo> try_insert_in_row_copy(int row, List<DeviceInfo> devices)
        {
            // A row past the end has no RowInfo yet, so a new empty RowInfo with that index is
            // used.
            RowInfo rowCopy = row < _cell_map.NumberOfRows ? _cell_map.RowAt(row) : new RowInfo(row);
            if (rowCopy.IsComment())
            {
                throw new InvalidDeviceInsertException(string.Format("Row {0} holds a comment. ", row));
            }
            var placed = new List<DeviceInfo>();
            foreach (DeviceInfo device in devices)
            {
                placed.AddRange(rowCopy.Insert(device, device.Column));
            }
            return placed;
        }

        public void DeleteDevice()
        {
            // Does nothing on the empty line below the ladder or on an empty cell, so no empty
            // task reaches the undo stack.
            if (_cursor.RowIndex >= _cell_map.NumberOfRows || _cell_map.DeviceAt(CursorPosition).IsNull())
            {
                return;
            }
            do_task(EditTask.CreateActionProcessor(new DeleteDevicesInfo(new List<CellMapPosition> { CursorPosition })));
        }

        /// <summary>
        /// A vertical link at the cursor joins the cursor row to the row below, on the right edge
        /// of the cursor cell.
        /// </summary>
        public void InsertVerticalLink()
        {
            do_task(EditTask.CreateActionProcessor(new AddVerticalLinksInfo(new List<CellMapPosition> { CursorPosition })));
        }

        public void DeleteVerticalLink()
        {
            // Does nothing past the last row or where the cell has no link.
            if (_cursor.RowIndex >= _cell_map.NumberOfRows || !_cell_map.VerticalLinkAt(CursorPosition))
            {
                return;
            }
            do_task(EditTask.CreateActionProcessor(new DeleteVerticalLinksInfo(new List<CellMapPosition> { CursorPosition })));
        }

        public void InsertRows(int numberOfRows)
        {
            do_task(EditTask.CreateActionProcessor(new AddEmptyRowsInfo(_cursor.RowIndex, numberOfRows)));
        }

        /// <summary>
        /// Undo puts back empty rows, so only an empty row is deleted.
        /// </summary>
        public void DeleteRow()
        {
            if (_cursor.RowIndex >= _cell_map.NumberOfRows)
            {
                return;
            }
            if (!_cell_map.RowAt(_cursor.RowIndex).IsEmpty())
            {
                throw new InvalidOperationException(string.Format("Row {0} is not empty. ", _cursor.RowIndex));
            }
            do_task(EditTask.CreateActionProcessor(new DeleteRowsInfo(_cursor.RowIndex, 1)));
            // Re-clamps the cursor, because the row count just dropped and the cursor may now lie
            // past the end. This also clears the selection and scrolls.
            MoveCursor(_cursor.RowIndex, _cursor.ColumnIndex);
        }

        public void SetRowComment(string comment)
        {
            // AddSegmentCommentsInfo takes parallel lists of texts and rows; here it gets one of
            // each, for the cursor row.
            do_task(EditTask.CreateActionProcessor(new AddSegmentCommentsInfo(new List<string> { comment }, new List<int> { _cursor.RowIndex })));
        }

        public void ClearRowComment()
        {
            // Does nothing past the last row or on a row that holds no comment.
            if (_cursor.RowIndex >= _cell_map.NumberOfRows || !_cell_map.RowAt(_cursor.RowIndex).IsComment())
            {
                return;
            }
            do_task(EditTask.CreateActionProcessor(new DeleteCommentsInfo(new List<int> { _cursor.RowIndex })));
        }

        public void SetLeftLabel(string label)
        {
            // Labels are stored trimmed and upper-case, so " p0 " becomes "P0".
            do_task(EditTask.CreateActionProcessor(new AddLeftLabelInfo(label.Trim().ToUpper(), _cursor.RowIndex)));
        }

        public void ClearLeftLabel()
        {
            // Does nothing past the last row or on a row without a label.
            if (_cursor.RowIndex >= _cell_map.NumberOfRows || string.IsNullOrWhiteSpace(_cell_map.RowAt(_cursor.RowIndex).LeftLabel))
            {
                return;
            }
            do_task(EditTask.CreateActionProcessor(new DeleteLeftLabelInfo(_cursor.RowIndex)));
        }

        #endregion

        #region Find and replace

        /// <summary>
        /// The four buttons of the find/replace prompt. Returns false when nothing holds the text.
        /// A replacement that makes an invalid instruction throws and changes nothing.
        /// </summary>
        public bool OnFindAction(FindAction action, string findText, string replaceText)
        {
            switch (action)
            {
                case FindAction.FIND_NEXT:
                case FindAction.FIND_UPWARD:
                    return find(action, findText);
                case FindAction.REPLACE_ONCE:
                    // Past the last row there is no device, so an empty DeviceInfo is checked
                    // instead.
                    DeviceInfo device = _cursor.RowIndex < _cell_map.NumberOfRows ? _cell_map.DeviceAt(CursorPosition) : new DeviceInfo();
                    // Replace acts only when the device at the cursor holds the text. Otherwise
                    // the call works like Find next, so the first click moves onto a match and the
                    // next click replaces it.
                    if (!new StringInDeviceFinder(findText, device).Find())
                    {
                        return find(FindAction.FIND_NEXT, findText);
                    }
                    string[] words = PLCUtilities.GetInstructionWords(device.Instruction);
                    // Searches from word 1, skipping the instruction word at index 0, for the
                    // first operand ending with the text. Example: for the words MOV, D10, D20 and
                    // the text D20, the index is 2.
                    int operandIndex = Array.FindIndex(words, 1, w => w.EndsWith(findText));
                    do_task(EditTask.CreateActionProcessor(new ReplaceOperandInfo(replaceText, findText, operandIndex, device.Position)));
                    // Moves on to the next match, so repeated Replace clicks walk through the
                    // ladder.
                    find(FindAction.FIND_NEXT, findText);
                    return true;
                default:
                    // Replace all collects every position first and replaces them all in one task,
                    // so a single Undo restores them all.
                    List<CellMapPosition> found = new AllFinder(findText, _cell_map).Find();
                    if (found.Count == 0)
                    {
                        return false;
                    }
                    var replaceInfos = new List<ReplaceInfo>();
                    foreach (CellMapPosition position in found)
                    {
                        string instruction = _cell_map.DeviceAt(position).Instruction;
                        // The result is discarded. Building an Instruction from the replaced words
                        // throws on an invalid result before do_task runs, so a bad replacement
                        // leaves every device unchanged.
                        new Instruction(new WordReplacer(PLCUtilities.GetInstructionWords(instruction), findText).ReplaceAll(replaceText));
                        replaceInfos.Add(new ReplaceInfo(position, new List<int>()));
                    }
                    do_task(EditTask.CreateActionProcessor(new ReplaceManyDevicesInfo(findText, replaceText, replaceInfos)));
                    return true;
            }
        }

        /// <summary>
        /// Keeps one finder per direction. A finder is reset to start from the cursor when the text
        /// has changed or the cursor is no longer on its previous hit; otherwise it resumes after
        /// that hit. A null result means no match and leaves the cursor where it is.
        /// </summary>
        private bool find(FindAction direction, string findText)
        {
            Func<CellMapPosition> finder;
            if (direction == FindAction.FIND_NEXT)
            {
                if (_downward_finder == null)
                {
                    _downward_finder = new DownwardFinder(findText, _cell_map, CursorPosition);
                }
                else if (DownwardFinder.StringToFind != findText || !CursorPosition.Equals(_downward_finder.PreviousFind))
                {
                    _downward_finder.SetNameToFind(findText, CursorPosition);
                }
                finder = _downward_finder.Find;
            }
            else
            {
                if (_upward_finder == null)
                {
                    _upward_finder = new UpwardFinder(findText, _cell_map, CursorPosition);
                }
                else if (UpwardFinder.StringToFind != findText || !CursorPosition.Equals(_upward_finder.PreviousFind))
                {
                    _upward_finder.SetNameToFind(findText, CursorPosition);
                }
                finder = _upward_finder.Find;
            }
            CellMapPosition found = finder();
            if (found == null)
            {
                return false;
            }
            MoveCursor(found.Row, found.Column);
            return true;
        }

        #endregion

        #region Clipboard

        /// <summary>
        /// Writes the selection (or the cursor cell) to the clipboard file: the devices row by
        /// row, the vertical links from the column left of it, the row comments and the comments
        /// of the devices it holds.
        /// </summary>
        public ClipboardInfo Copy()
        {
            // With no selection, only the cursor cell is copied.
            BlockRange block = Selection ?? new BlockRange(CursorPosition, CursorPosition);
            var clipboard = new ClipboardInfo();
            // The block may reach the empty line below the ladder, which has no RowInfo, so the
            // rows stop at the last real row.
            int bottom = Math.Min(block.GetBottom(), _cell_map.NumberOfRows - 1);
            for (int row = block.GetTop(); row <= bottom; row++)
            {
                RowInfo rowInfo = _cell_map.RowAt(row);
                var cells = new List<DeviceInfo>();
                var links = new List<DeviceInfo>();
                // Steps device by device. A device that starts left of the block but reaches into
                // it is not copied; its last column only moves the loop on. Example: for a block
                // from column 2 and a device over columns 1 to 3, col jumps to 4 and nothing is
                // added.
                for (int col = block.GetLeft(); col <= block.GetRight();)
                {
                    DeviceInfo device = rowInfo.DeviceAt(col);
                    if (device.Column >= block.GetLeft())
                    {
                        cells.Add(device);
                        add_device_comments(clipboard, device);
                    }
                    col = device.GetLastColumn() + 1;
                }
                // Links are taken from one column left of the block, because a link on that
                // column's right edge touches the block's left side. The bottom row adds none,
                // since its links would lead out of the block.
                for (int col = Math.Max(0, block.GetLeft() - 1); row < bottom && col <= block.GetRight(); col++)
                {
                    if (rowInfo.VerticalLinkAt(col))
                    {
                        links.Add(DeviceInfo.CreateVerticalLink(row, col));
                    }
                }
                // Every row adds an entry, even one with no cells or links.
                clipboard.Add(cells, links);
                if (rowInfo.IsComment())
                {
                    clipboard.Add(rowInfo.Comment, row);
                }
            }
            // Saved to the file at ClipboardPath rather than the system clipboard; Paste reads it
            // back from there.
            new ClipboardSerializer(ClipboardPath).Serialize(clipboard);
            return clipboard;
        }

        /// <summary>
        /// Adds the comment and description of each commented operand of the device. Empty cells
        /// and horizontal links have no operands to check.
        /// </summary>
        private void add_device_comments(ClipboardInfo clipboard, DeviceInfo device)
        {
            if (device.IsNull() || device.IsHorizontalLink())
            {
                return;
            }
            foreach (OperandInfo operand in PLCUtilities.GetOperands(device.Instruction))
            {
                if (_device_repository.ValidateDeviceRef(operand.Name) == 1 && _device_repository.GetDevice(operand.Name).IsCommented())
                {
                    clipboard.Add(operand.Name, _device_repository.GetDeviceComment(operand.Name), _device_repository.GetDeviceDescription(operand.Name));
                }
            }
        }

        /// <summary>
        /// Copies, then deletes the same devices, links and row comments as one undoable edit.
        /// </summary>
        public void Cut()
        {
            ClipboardInfo clipboard = Copy();
            // Empty cells are dropped, so only real devices are deleted. The positions come from
            // the copy just made, so exactly what was copied is deleted.
            var devices = clipboard.Cells.SelectMany(r => r).Where(d => !d.IsNull()).Select(d => d.Position).ToList();
            var links = clipboard.Links.SelectMany(r => r).Select(d => d.Position).ToList();
            var comments = Enumerable.Range(0, clipboard.NumberOfComments).Select(i => clipboard.GetCommentInfo(i).Row).ToList();
            // The three deletions form one composite task, so a single Undo puts back devices,
            // links and comments together.
            do_task(EditTask.CreateCompositeProcessor(new List<IActionInfo>
            {
                new DeleteDevicesInfo(devices), new DeleteVerticalLinksInfo(links), new DeleteCommentsInfo(comments)
            }));
            // The block is empty after the cut, so the selection is dropped.
            _selection_anchor = null;
        }

        /// <summary>
        /// Reads the clipboard file and inserts it with its top left at the cursor, as one
        /// undoable edit. It is tried on copies of the rows first: a paste that does not fit
        /// throws and changes nothing. An empty or missing clipboard pastes nothing.
        /// </summary>
        public void Paste()
        {
            ClipboardInfo clipboard = new ClipboardSerializer(ClipboardPath).Deserialize();
            if (clipboard == null || clipboard.IsEmpty() || clipboard.TopLeft == null)
            {
                return;
            }
            // The offsets move the copied top left onto the cursor. Example: copied from (4,2)
            // with the cursor at (10,0) gives rowOffset 6 and columnOffset -2, so a device at
            // (5,3) goes to (11,1).
            int rowOffset = _cursor.RowIndex - clipboard.TopLeft.Row;
            int columnOffset = _cursor.ColumnIndex - clipboard.TopLeft.Column;
            var devices = new List<DeviceInfo>();
            foreach (List<DeviceInfo> cellRow in clipboard.Cells)
            {
                var rowDevices = cellRow.Where(d => !d.IsNull())
                    .Select(d => new DeviceInfo(d) { Row = d.Row + rowOffset, Column = d.Column + columnOffset }).ToList();
                // A device pushed left of column 0 or past LastColumn makes the whole paste throw
                // before anything changes.
                if (rowDevices.Any(d => d.Column < 0 || d.GetLastColumn() > _cell_map.LastColumn))
                {
                    throw new InvalidClipboardOperationException("The copied devices do not fit at the cursor. ");
                }
                if (rowDevices.Count > 0)
                {
                    // Each row's devices are tried together on their target row, so a row that
                    // refuses throws here, before do_task.
                    try_insert_in_row_copy(rowDevices[0].Row, rowDevices);
                }
                devices.AddRange(rowDevices);
            }
            // Links moved past either edge are dropped without an error. The bound is less than
            // LastColumn, the same bound draw_row uses.
            var links = clipboard.Links.SelectMany(r => r)
                .Select(l => new CellMapPosition(l.Row + rowOffset, l.Column + columnOffset))
                .Where(p => p.Column >= 0 && p.Column < _cell_map.LastColumn).ToList();
            var comments = Enumerable.Range(0, clipboard.NumberOfComments).Select(i => clipboard.GetCommentInfo(i)).ToList();
            foreach (IComment comment in comments)
            {
                int row = comment.Row + rowOffset;
                // A comment may land on an empty row, on an existing comment row or past the end;
                // a row holding devices makes the paste throw.
                if (row < _cell_map.NumberOfRows && !_cell_map.RowAt(row).IsEmpty() && !_cell_map.RowAt(row).IsComment())
                {
                    throw new InvalidClipboardOperationException(string.Format("Row {0} is not empty for the copied comment. ", row));
                }
            }
            // One composite task, so a single Undo removes the whole paste.
            do_task(EditTask.CreateCompositeProcessor(new List<IActionInfo>
            {
                new AddDevicesInfo(devices),
                new AddVerticalLinksInfo(links),
                new AddSegmentCommentsInfo(comments.Select(c => c.Comment).ToList(), comments.Select(c => c.Row + rowOffset).ToList())
            }));
            // Device comments are written straight to the repository after the task. They are not
            // part of the undoable edit, so Undo leaves them in place.
            for (int i = 0; i < clipboard.NumberOfDeviceComments; i++)
            {
                IDeviceComment deviceComment = clipboard.GetDeviceCommentInfo(i);
                _device_repository.SetCommentAndDescription(deviceComment.NameIO, deviceComment.Comment, deviceComment.Description);
            }
        }

        #endregion

        #region Device comments

        /// <summary>
        /// Stores the comment and description of each named device; blank text clears them, a
        /// name that the repository does not hold throws.
        /// </summary>
        public void EditDeviceComments(EditDeviceCommentArgs args)
        {
            for (int i = 0; i < args.DeviceNames.Count; i++)
            {
                // Names are trimmed and upper-cased before they are stored. The three lists are
                // read in step by index, and DeviceNames sets the count.
                _device_repository.SetCommentAndDescription(args.DeviceNames[i].Trim().ToUpper(), args.NewComments[i], args.NewDescriptions[i]);
            }
        }

        #endregion

        #region Project files

        /// <summary>
        /// The file commands, handled in one place: NEW, LOAD and SAVE (with their path);
        /// CLOSE_PROJECT closes the window. A file that cannot be read throws and keeps the ladder.
        /// </summary>
        public void OnFileAction(FileActionInfo action)
        {
            switch (action.Type)
            {
                case FileAction.NEW:
                    new_ladder();
                    break;
                case FileAction.LOAD:
                    open_file(action.FilePath);
                    break;
                case FileAction.SAVE:
                    save_file(action.FilePath);
                    break;
                // Any other action, CLOSE_PROJECT among them, closes the window.
                default:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// An empty ladder with its END row where CellMap.AddLastRowEndProgram says.
        /// </summary>
        private void new_ladder()
        {
            // The map starts with one row. AddLastRowEndProgram returns the row where END is then
            // put at column 0.
            var cellMap = new CellMap(1);
            int endRow = cellMap.AddLastRowEndProgram();
            cellMap.Insert(new DeviceInfo("END"), new CellMapPosition(endRow, 0));
            // Device comments go with the ladder, so they are cleared along with it.
            _device_repository.ClearAllComments();
            set_ladder(cellMap, string.Empty);
        }

        /// <summary>
        /// Installs a ladder as the current one and resets everything tied to the old one:
        /// handlers, undo history, finders, title, scroll and cursor. Every path that replaces the
        /// ladder goes through here.
        /// </summary>
        private void set_ladder(CellMap cellMap, string filePath)
        {
            if (_cell_map != null)
            {
                // Removes the old map's handlers, including the redraw handler added below, so the
                // old map no longer redraws the panel.
                _cell_map.ClearAllEventHandlers();
            }
            _cell_map = cellMap;
            _cell_map.CellMapChanged += (s, e) => _ladder_panel.Invalidate();
            // EditTask works on the map last set, so it is pointed at the new map before any edit
            // runs.
            EditTask.SetEnvironment(_cell_map);
            _undo_tasks.Clear();
            _redo_tasks.Clear();
            LastActivity = ActivityType.NULL;
            _downward_finder = null;
            _upward_finder = null;
            FilePath = filePath;
            Text = string.IsNullOrEmpty(filePath) ? "GarriRo - (new ladder)" : "GarriRo - " + new FileNameManager(filePath).GetFileName();
            // The row count is set before Home so that the window is placed within the new
            // ladder's range.
            _display_range.NumberOfAllRows = _cell_map.NumberOfRows + 1;
            _display_range.Home();
            // Also clears the selection anchor, which could point past the end of the new ladder.
            MoveCursor(0, 0);
        }

        /// <summary>
        /// Its ladder and its device comments replace the current ones.
        /// </summary>
        private void open_file(string filePath)
        {
            // A missing file throws before anything is changed.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(string.Format("File not found: {0}", filePath));
            }
            SaveLadderObject saved = new JSonOpen(filePath).Open();
            // A null result means the file held no project; it is reported as an empty file.
            if (saved == null)
            {
                throw new JsonOpenFileException(string.Format("Empty project file: {0}", filePath));
            }
            // The map and operands are read out before the comments are cleared, so a failure here
            // leaves the current ladder and comments.
            CellMap cellMap = saved.GetCellMap();
            List<Operands.Operand> operands = saved.GetOperands();
            _device_repository.ClearAllComments();
            _device_repository.UpdateDevices(operands);
            set_ladder(cellMap, filePath);
            // Only an open that succeeded reaches the recent list.
            add_recent_file(filePath);
        }

        private void save_file(string filePath)
        {
            // Only commented operands are saved with the map. FilePath, the title and the recent
            // list change only after Save returns.
            new JSonSave(filePath).Save(new SaveLadderObject(_cell_map, _device_repository.GetCommentedOperands()));
            FilePath = filePath;
            Text = "GarriRo - " + new FileNameManager(filePath).GetFileName();
            add_recent_file(filePath);
        }

        private string config_path()
        {
            return Application.StartupPath + "\\" + CONFIG_FILENAME;
        }

        private void load_recent_files()
        {
            try
            {
                // Only IOException is caught: an unreadable config file gives an empty list, and
                // any other error propagates out of the constructor.
                _recent_files = new ConfigLoader(config_path()).Read();
            }
            catch (IOException)
            {
                _recent_files = new List<RecentOpenFileInfo>();
            }
            update_recent_menu();
        }

        private void add_recent_file(string filePath)
        {
            // Removing the path first and then inserting it at index 0 keeps each path in the list
            // once. Example: with A, B, C, opening B gives B, A, C.
            _recent_files.RemoveAll(f => f.FilePath == filePath);
            _recent_files.Insert(0, new RecentOpenFileInfo(filePath));
            if (_recent_files.Count > MAX_RECENT_FILES)
            {
                _recent_files.RemoveRange(MAX_RECENT_FILES, _recent_files.Count - MAX_RECENT_FILES);
            }
            // The list is written to the config file on every change.
            new ConfigSaver(config_path()).Save(_recent_files);
            update_recent_menu();
        }

        private void update_recent_menu()
        {
            _recent_menu.DropDownItems.Clear();
            foreach (RecentOpenFileInfo recent in _recent_files)
            {
                string path = recent.FilePath;
                // Each item captures its own path, and its click runs through run_job so a failed
                // load shows a message.
                _recent_menu.DropDownItems.Add(path, null, (s, e) => run_job(() => OnFileAction(new FileActionInfo(FileAction.LOAD, path))));
            }
            _recent_menu.Enabled = _recent_files.Count > 0;
        }

        #endregion

        #region Compile

        /// <summary>
        /// Checks the structure, turns each rung into its instruction list and each instruction
        /// into steps and machine code. Errors throw with their row. With a project path the code
        /// is written beside it with the extension ".bin".
        /// </summary>
        public CompileResult Compile()
        {
            // Structure validation runs first and throws on a broken ladder before any parsing.
            new LadderStructureValidater(_cell_map).ValidateStructure();
            var result = new CompileResult();
            // RungInfo reads from a static cell map, so it is set before GetRungs.
            RungInfo.SetCellMap(_cell_map);
            foreach (RungInfo rung in RungInfo.GetRungs(0, _cell_map.LastRow))
            {
                if (!string.IsNullOrWhiteSpace(rung.LeftLabel))
                {
                    // A label becomes its own line ahead of the rung's code, at the rung's top
                    // row.
                    result.Add(rung.LeftLabel, rung.Top);
                }
                // Rung types other than the three listed add no lines.
                switch (rung.GetRungType())
                {
                    case RungType.END_TYPE:
                        result.Add(rung.EndStatement, rung.Top);
                        break;
                    case RungType.DEVICES_AND_OUTPUT:
                    case RungType.DEVICES_WITHOUT_OUTPUT:
                        string stl;
                        try
                        {
                            // The block covers the rung's rows and every column.
                            var block = new BlockInfo { Top = rung.Top, Bottom = rung.Bottom, Left = 0, Right = _cell_map.LastColumn };
                            stl = new LadderDiagramParser(block, _cell_map).Parse().GenerateSTL();
                        }
                        catch (Exception e)
                        {
                            // Any parse error is thrown again with the rung's top row in the
                            // message.
                            throw new InvalidDeviceArrangementException(string.Format("Rung at row {0}: {1}", rung.Top, e.Message));
                        }
                        // The text is split at CR and at LF with empty pieces removed, so CRLF
                        // line ends and blank lines add no lines.
                        foreach (string line in stl.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            result.Add(line, rung.Top);
                        }
                        break;
                }
            }
            // Without a project path there is nowhere to put the .bin file. BinaryPath stays null,
            // which on_compile reports.
            if (!string.IsNullOrEmpty(FilePath))
            {
                result.BinaryPath = new FileNameManager(FilePath).GetFileFullPathWithNewExtension(".bin");
                new BinaryFileSaver(result.BinaryPath).Save(result.GetBytes());
            }
            return result;
        }

        #endregion

        #region Instruction list to ladder

        /// <summary>
        /// Builds the ladder from an instruction list, one instruction per line, and puts it in
        /// place of the current ladder. An invalid line throws with its line number and keeps the
        /// current ladder.
        /// </summary>
        public void OpenInstructionList(string filePath)
        {
            // The conversion finishes before the comments are cleared, so a conversion error
            // leaves both ladder and comments unchanged.
            CellMap cellMap = new STLToLadderConverter(File.ReadAllLines(filePath)).Convert();
            _device_repository.ClearAllComments();
            // An empty path means the ladder has no project file: Save asks for a path and Compile
            // writes no binary.
            set_ladder(cellMap, string.Empty);
        }

        #endregion

        #region Monitor

        public void SetPort(string portName, int baudrate)
        {
            _monitor.PortName = portName;
            _monitor.Baudrate = baudrate;
        }

        /// <summary>
        /// Opens the serial line and pings the PLC; with an answer, polls every operand on the
        /// ladder until StopMonitoring. No answer throws and does not start.
        /// </summary>
        public void StartMonitoring()
        {
            // Stops any earlier polling and closes the line before opening it again.
            StopMonitoring();
            _monitor.InitSerial(_monitor.PortName, _monitor.Baudrate);
            // Each distinct known operand is registered before polling starts; create_debug_info
            // marks it as a bit or a word.
            _monitor.GetAddress(ladder_operands().Select(name => create_debug_info(name)).ToList());
            // Both checks must pass; Monitoring is not called when the ping fails.
            if (!_monitor.PingConnection() || !_monitor.Monitoring())
            {
                throw new IOException(string.Format("No answer from the PLC on {0}. ", _monitor.PortName));
            }
            // The timer starts only after an answer, so IsMonitoring stays false when starting
            // fails.
            _monitor_timer.Start();
            _ladder_panel.Invalidate();
        }

        public void StopMonitoring()
        {
            _monitor_timer.Stop();
            _monitor.serialCommunicate.Close();
            // Every cell's state is set back to off, so no old state remains when monitoring
            // starts again.
            for (int row = 0; row < _cell_map.NumberOfRows; row++)
            {
                for (int col = 0; col <= _cell_map.LastColumn; col++)
                {
                    _cell_map.UpdateDeviceState(new CellMapPosition(row, col), false);
                }
            }
            _ladder_panel.Invalidate();
        }

        private void monitor_tick()
        {
            // Each tick asks the PLC again; a lost answer stops polling and is reported once. The
            // values themselves arrive through the UpdateMonitor event, not here.
            if (!_monitor.Monitoring())
            {
                StopMonitoring();
                show_error("Monitoring stopped: no answer from the PLC. ");
            }
        }

        private static DeviceDebugInfo create_debug_info(string name)
        {
            IOType ioType = new GeneralIOInfo(name).GetIOType();
            // Operand types in ContactArea are treated as bits and all others as words, so the two
            // flags passed on are always opposite.
            bool bit = (ioType & IOType.ContactArea) != 0;
            return new DeviceDebugInfo(ioType, name, bit, !bit, 0);
        }

        private List<string> ladder_operands()
        {
            var names = new List<string>();
            for (int row = 0; row < _cell_map.NumberOfRows; row++)
            {
                RowInfo rowInfo = _cell_map.RowAt(row);
                // Walks the row device by device, as draw_row does.
                for (int col = 0; col <= _cell_map.LastColumn; col = rowInfo.DeviceAt(col).GetLastColumn() + 1)
                {
                    string instruction = rowInfo.DeviceAt(col).Instruction;
                    if (string.IsNullOrWhiteSpace(instruction))
                    {
                        continue;
                    }
                    // Only names the repository knows, where ValidateDeviceRef returns 1, are
                    // polled.
                    names.AddRange(PLCUtilities.GetOperands(instruction)
                        .Where(op => _device_repository.ValidateDeviceRef(op.Name) == 1).Select(op => op.Name));
                }
            }
            // Distinct, because one operand may appear in many instructions.
            return names.Distinct().ToList();
        }

        private void show_monitored_states()
        {
            for (int row = 0; row < _cell_map.NumberOfRows; row++)
            {
                RowInfo rowInfo = _cell_map.RowAt(row);
                for (int col = 0; col <= _cell_map.LastColumn; col++)
                {
                    DeviceInfo device = rowInfo.DeviceAt(col);
                    // Only bit devices get a state, taken from the first operand value: 1 is on
                    // and anything else is off.
                    if (device.isBit())
                    {
                        _cell_map.UpdateDeviceState(new CellMapPosition(row, col), monitored_values(device)[0] == 1);
                    }
                }
            }
            _ladder_panel.Invalidate();
        }

        /// <summary>
        /// One value per operand: a constant of type K or H gives the number in its own text, and
        /// any other operand gives the last value read from the PLC. The list is padded with 0 to
        /// at least two entries, so callers can read [0] and [1] even for an empty cell.
        /// </summary>
        private List<int> monitored_values(DeviceInfo device)
        {
            var values = new List<int>();
            if (!string.IsNullOrWhiteSpace(device.Instruction))
            {
                foreach (OperandInfo operand in PLCUtilities.GetOperands(device.Instruction))
                {
                    bool constant = operand.OPType == IOType.K || operand.OPType == IOType.H;
                    values.Add(constant ? new GeneralIOInfo(operand.Name).GetIONumber()[0] : _monitor.GetValue(operand.Name));
                }
            }
            while (values.Count < 2)
            {
                values.Add(0);
            }
            return values;
        }

        #endregion

        #region Menu and prompts

        /// <summary>
        /// Every item runs its job through run_job, so menu commands report errors instead of
        /// throwing out of the click handler. Find and Replace open the same prompt.
        /// </summary>
        private void build_menu()
        {
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(item("&New", Keys.Control | Keys.N, () => OnFileAction(new FileActionInfo(FileAction.NEW))));
            file.DropDownItems.Add(item("&Open...", Keys.Control | Keys.O, () => on_open()));
            file.DropDownItems.Add(item("&Save", Keys.Control | Keys.S, () => on_save(false)));
            file.DropDownItems.Add(item("Save &As...", Keys.Control | Keys.Shift | Keys.S, () => on_save(true)));
            file.DropDownItems.Add(item("Open &instruction list...", Keys.Control | Keys.I, () => on_open_instruction_list()));
            // The same submenu object that update_recent_menu refills.
            file.DropDownItems.Add(_recent_menu);
            file.DropDownItems.Add(item("E&xit", Keys.Alt | Keys.F4, () => OnFileAction(new FileActionInfo(FileAction.CLOSE_PROJECT))));

            var edit = new ToolStripMenuItem("&Edit");
            edit.DropDownItems.Add(item("&Undo", Keys.Control | Keys.Z, () => Undo()));
            edit.DropDownItems.Add(item("&Redo", Keys.Control | Keys.Y, () => Redo()));
            // Keys.None: the Enter key is handled in ProcessCmdKey instead.
            edit.DropDownItems.Add(item("Insert instruction... (Enter)", Keys.None, () => on_insert_instruction()));
            edit.DropDownItems.Add(item("&Delete device", Keys.Delete, () => DeleteDevice()));
            edit.DropDownItems.Add(item("Insert &vertical link", Keys.Control | Keys.L, () => InsertVerticalLink()));
            edit.DropDownItems.Add(item("Delete vertical lin&k", Keys.Control | Keys.Shift | Keys.L, () => DeleteVerticalLink()));
            edit.DropDownItems.Add(item("Insert ro&w", Keys.Insert, () => InsertRows(1)));
            edit.DropDownItems.Add(item("Delete r&ow", Keys.Control | Keys.Delete, () => DeleteRow()));
            edit.DropDownItems.Add(item("Row &comment...", Keys.Control | Keys.M, () => on_text("Row comment", "Comment", s => SetRowComment(s))));
            edit.DropDownItems.Add(item("Clear row comment", Keys.Control | Keys.Shift | Keys.M, () => ClearRowComment()));
            edit.DropDownItems.Add(item("Left &label...", Keys.Control | Keys.B, () => on_text("Left label", "Label (P0, I001)", s => SetLeftLabel(s))));
            edit.DropDownItems.Add(item("Clear left label", Keys.Control | Keys.Shift | Keys.B, () => ClearLeftLabel()));
            edit.DropDownItems.Add(new ToolStripSeparator());
            edit.DropDownItems.Add(item("Cu&t", Keys.Control | Keys.X, () => Cut()));
            edit.DropDownItems.Add(item("&Copy", Keys.Control | Keys.C, () => Copy()));
            edit.DropDownItems.Add(item("&Paste", Keys.Control | Keys.V, () => Paste()));
            edit.DropDownItems.Add(new ToolStripSeparator());
            edit.DropDownItems.Add(item("&Find...", Keys.Control | Keys.F, () => on_find()));
            edit.DropDownItems.Add(item("R&eplace...", Keys.Control | Keys.H, () => on_find()));
            edit.DropDownItems.Add(item("Device co&mment...", Keys.Control | Keys.D, () => on_device_comment()));

            var compile = new ToolStripMenuItem("&Compile");
            compile.DropDownItems.Add(item("&Compile", Keys.F4, () => on_compile()));

            var monitor = new ToolStripMenuItem("&Monitor");
            monitor.DropDownItems.Add(item("&Port...", Keys.None, () => on_port()));
            monitor.DropDownItems.Add(item("&Start monitoring", Keys.F5, () => StartMonitoring()));
            monitor.DropDownItems.Add(item("S&top monitoring", Keys.Shift | Keys.F5, () => StopMonitoring()));

            menu.Items.AddRange(new ToolStripItem[] { file, edit, compile, monitor });
            MainMenuStrip = menu;
            Controls.Add(menu);
        }

        private ToolStripMenuItem item(string text, Keys shortcut, Action job)
        {
            // The click goes through run_job, so the job's errors are shown and the ladder is
            // redrawn.
            var menuItem = new ToolStripMenuItem(text, null, (s, e) => run_job(job));
            menuItem.ShortcutKeys = shortcut;
            return menuItem;
        }

        /// <summary>
        /// Runs a job of the window; its error is logged and shown, and the ladder is redrawn.
        /// </summary>
        private void run_job(Action job)
        {
            try
            {
                job();
            }
            catch (Exception e)
            {
                // The inner message is added only when the outer message does not already contain
                // it. Example: CompileResult.Add's message already includes the parse error, so
                // the parse error is not shown twice.
                bool innerAddsText = e.InnerException != null && !e.Message.Contains(e.InnerException.Message);
                show_error(e.Message + (innerAddsText ? " " + e.InnerException.Message : string.Empty));
            }
            // Redraws even after a failure, since a job may have moved the cursor before throwing.
            _ladder_panel.Invalidate();
        }

        private void show_error(string message)
        {
            // Logged before the box is shown, so the message is recorded while the box is still
            // open.
            _error_logger.LogMessage = message;
            _error_logger.Log();
            MessageBox.Show(this, message, "GarriRo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void on_insert_instruction()
        {
            on_text("Insert instruction", "Instruction", s => InsertInstruction(s));
        }

        private void on_text(string title, string label, Action<string> job)
        {
            string[] values = prompt(title, new[] { label }, new[] { string.Empty });
            // A null result means Cancel, and nothing runs.
            if (values != null)
            {
                // The job's own errors are caught and shown here.
                run_job(() => job(values[0]));
            }
        }

        private void on_open()
        {
            using (var dialog = new OpenFileDialog { Filter = "GarriRo project (*.json)|*.json|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Runs inside the menu's run_job, so load errors are shown there.
                    OnFileAction(new FileActionInfo(FileAction.LOAD, dialog.FileName));
                }
            }
        }

        private void on_save(bool askPath)
        {
            string path = FilePath;
            // Save falls back to Save As when the ladder has no path yet.
            if (askPath || string.IsNullOrEmpty(path))
            {
                using (var dialog = new SaveFileDialog { Filter = "GarriRo project (*.json)|*.json", DefaultExt = "json" })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        // Cancel leaves everything unchanged.
                        return;
                    }
                    path = dialog.FileName;
                }
            }
            OnFileAction(new FileActionInfo(FileAction.SAVE, path));
        }

        private void on_open_instruction_list()
        {
            using (var dialog = new OpenFileDialog { Filter = "Instruction list (*.txt;*.stl)|*.txt;*.stl|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OpenInstructionList(dialog.FileName);
                }
            }
        }

        private void on_device_comment()
        {
            // The prompt is filled with the first operand of the device at the cursor and its
            // current comment and description; anywhere else the fields start empty.
            string name = string.Empty;
            if (_cursor.RowIndex < _cell_map.NumberOfRows && !string.IsNullOrWhiteSpace(_cell_map.DeviceAt(CursorPosition).Instruction))
            {
                OperandInfo first = PLCUtilities.GetOperands(_cell_map.DeviceAt(CursorPosition).Instruction).FirstOrDefault();
                name = first.Name ?? string.Empty;
            }
            string oldComment = device_comment(name);
            string oldDescription = _device_repository.ValidateDeviceRef(name) == 1 ? _device_repository.GetDeviceDescription(name) : string.Empty;
            string[] values = prompt("Device comment", new[] { "Device", "Comment", "Description" }, new[] { name, oldComment, oldDescription });
            if (values != null)
            {
                // The name goes in as typed; EditDeviceComments trims and upper-cases it.
                EditDeviceComments(new EditDeviceCommentArgs(new Dictionary<string, Comment> { { values[0], new Comment(values[1], values[2]) } }));
            }
        }

        private void on_port()
        {
            string[] values = prompt("Serial port", new[] { "Port", "Baud rate" }, new[] { _monitor.PortName, _monitor.Baudrate.ToString() });
            if (values != null)
            {
                // int.Parse throws on a non-number. The error is shown through run_job and the
                // port settings stay as they were.
                SetPort(values[0].Trim(), int.Parse(values[1]));
            }
        }

        private void on_compile()
        {
            CompileResult result = Compile();
            var text = new StringBuilder();
            text.AppendLine("Step\tInstruction\tCode");
            foreach (CompiledLine line in result.Lines)
            {
                // Tabs inside the instruction text become spaces, so they do not add columns to
                // the tab-separated listing.
                text.AppendLine(string.Format("{0}\t{1}\t{2}", line.Step, line.Instruction.Replace('\t', ' '), line.Code));
            }
            text.AppendLine(string.Format("Total steps: {0}", result.TotalSteps));
            text.AppendLine(result.BinaryPath == null ? "Not written: the ladder has no project file yet." : "Written to " + result.BinaryPath);
            show_text("Compiled listing", text.ToString());
        }

        private void show_text(string title, string text)
        {
            using (var form = new Form { Text = title, ClientSize = new Size(520, 420), StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(new TextBox
                {
                    Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill,
                    Font = new Font(FontFamily.GenericMonospace, 10f), Text = text.Replace("\n", Environment.NewLine).Replace("\r\r", "\r"), WordWrap = false
                });
                var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
                form.Controls.Add(close);
                // Escape closes the listing through the Cancel button.
                form.CancelButton = close;
                form.ShowDialog(this);
            }
        }

        private Form _find_form;

        /// <summary>
        /// One modeless prompt for find and replace whose four buttons are the FindActions.
        /// </summary>
        private void on_find()
        {
            // Only one find window exists at a time: an open one is brought forward instead of
            // creating another.
            if (_find_form != null && !_find_form.IsDisposed)
            {
                _find_form.Activate();
                return;
            }
            // Modeless and owned by the editor, placed just to its right, so both stay usable.
            _find_form = new Form { Text = "Find / Replace", ClientSize = new Size(420, 110), FormBorderStyle = FormBorderStyle.FixedToolWindow, Owner = this,
                StartPosition = FormStartPosition.Manual, Location = new Point(Right + 4, Top) };
            var findBox = new TextBox { Left = 90, Top = 10, Width = 320 };
            var replaceBox = new TextBox { Left = 90, Top = 40, Width = 320 };
            _find_form.Controls.Add(new Label { Text = "Find", Left = 10, Top = 13, Width = 75 });
            _find_form.Controls.Add(new Label { Text = "Replace with", Left = 10, Top = 43, Width = 80 });
            _find_form.Controls.Add(findBox);
            _find_form.Controls.Add(replaceBox);
            string[] captions = { "Find next", "Find upward", "Replace", "Replace all" };
            // One button per FindAction value. The value indexes the captions and sets the
            // button's x position, so the values must run 0 to 3 in caption order.
            foreach (FindAction action in Enum.GetValues(typeof(FindAction)))
            {
                var button = new Button { Text = captions[(int)action], Left = 10 + (int)action * 102, Top = 75, Width = 96 };
                button.Click += (s, e) => run_job(() =>
                {
                    // Both texts are trimmed and upper-cased, matching how labels and names are
                    // stored.
                    if (!OnFindAction(action, findBox.Text.Trim().ToUpper(), replaceBox.Text.Trim().ToUpper()))
                    {
                        // A false result is reported as not found, inside run_job.
                        show_error(string.Format("'{0}' was not found. ", findBox.Text));
                    }
                });
                _find_form.Controls.Add(button);
            }
            _find_form.Show();
        }

        /// <summary>
        /// A modal form with one label and one box per entry, filled from values. It returns the
        /// box texts in order, or null. values needs at least as many entries as labels.
        /// </summary>
        private string[] prompt(string title, string[] labels, string[] values)
        {
            using (var form = new Form
            {
                Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(380, 50 + labels.Length * 30), MinimizeBox = false, MaximizeBox = false
            })
            {
                var boxes = new TextBox[labels.Length];
                for (int i = 0; i < labels.Length; i++)
                {
                    form.Controls.Add(new Label { Text = labels[i], Left = 10, Top = 13 + i * 30, Width = 110 });
                    boxes[i] = new TextBox { Left = 120, Top = 10 + i * 30, Width = 250, Text = values[i] };
                    form.Controls.Add(boxes[i]);
                }
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 210, Top = 15 + labels.Length * 30, Width = 75 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 295, Top = 15 + labels.Length * 30, Width = 75 };
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // Any result other than OK, including closing the window, gives null.
                return form.ShowDialog(this) == DialogResult.OK ? boxes.Select(b => b.Text).ToArray() : null;
            }
        }

        #endregion

        /// <summary>
        /// The drawing area: double-buffered and focusable, so the keys reach the window.
        /// </summary>
        private class LadderPanel : Panel
        {
            public LadderPanel()
            {
                DoubleBuffered = true;
                // Selectable lets the panel take focus; ResizeRedraw repaints the whole panel on
                // every resize.
                SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
                TabStop = true;
            }
        }
    }

    /// <summary>
    /// One line of a compiled listing: its first step, its canonical text, its machine code and
    /// the row of the rung it came from.
    /// </summary>
    public class CompiledLine
    {
        /// <summary>
        /// The sum of the Steps of all earlier lines, so it is this line's offset in the program.
        /// </summary>
        public int Step;
        public string Instruction;
        public string Code;
        /// <summary>
        /// Number of steps this instruction takes; it sets the Step of the next line.
        /// </summary>
        public int Steps;
        public int Row;
    }

    /// <summary>
    /// Listing built line by line by Compile. BinaryPath is set only when the bytes were written.
    /// </summary>
    public class CompileResult
    {
        public readonly List<CompiledLine> Lines = new List<CompiledLine>();
        public string BinaryPath;

        public int TotalSteps
        {
            // Recomputed from every line on each read.
            get { return Lines.Sum(l => l.Steps); }
        }

        /// <summary>
        /// Parses the line through the instruction core; an invalid one throws with its row.
        /// </summary>
        public void Add(string instructionText, int row)
        {
            Instruction instruction;
            try
            {
                instruction = new Instruction(instructionText);
            }
            catch (Exception e)
            {
                // The parse error is kept as the inner exception; run_job shows only the outer
                // message, because that message already contains the inner text.
                throw new InvalidPLCInstruction(string.Format("Row {0}: {1}", row, e.Message), e);
            }
            // Step is read before the line is added, so it is the line's offset. Example: lines of
            // 1, 3 and 2 steps get steps 0, 1 and 4, and TotalSteps becomes 6.
            Lines.Add(new CompiledLine
            {
                Step = TotalSteps, Instruction = instruction.InstructionString, Code = instruction.GetCode(), Steps = instruction.Steps, Row = row
            });
        }

        /// <summary>
        /// The machine code as bytes, two hex digits a byte, in order.
        /// </summary>
        public List<byte> GetBytes()
        {
            var bytes = new List<byte>();
            foreach (CompiledLine line in Lines)
            {
                // Reads the hex code two characters at a time; a single trailing character is
                // skipped. Example: "0A1F" gives 0x0A and 0x1F. A character that is not hex makes
                // Convert.ToByte throw.
                for (int i = 0; i + 1 < line.Code.Length; i += 2)
                {
                    bytes.Add(Convert.ToByte(line.Code.Substring(i, 2), 16));
                }
            }
            return bytes;
        }
    }
}
