/*
 * Builds undoable edit operations that change one shared CellMap. Each IActionInfo holds the
 * parameters of one edit and reports an EditTaskType. EditTask.CreateActionProcessor turns that
 * type into a task object, and the task's constructor copies the fields out of the matching info.
 * CreateCompositeProcessor wraps a list of infos in a CompositeTask, which runs the tasks in order
 * and undoes them in reverse. Every task works on the static _cell_map, so SetEnvironment has to
 * run before any Do or Undo. Apart from the null task, each Do and Undo checks the _processed
 * flag, and delete tasks save what they remove so that Undo can restore it.
 */
using System;
using System.Collections.Generic;
using PRIDERIO.DeviceMap;
using PRIDERIO.FindReplace;
using ZALVOVAN;
using PRIDERIO.Utilities;
using PRIDERIO.Others;

namespace PRIDERIO.Editing
{
    /// <summary>
    /// Base class for all tasks. It holds the map shared by every task and the per-instance done or
    /// undone flag that the Do and Undo guards read.
    /// </summary>
    public abstract class EditTask
    {
        /// <summary>
        /// This field is static, so one SetEnvironment call serves every task instance. Replacing
        /// the map also sends the Undo of tasks already done against the old map to the new map.
        /// </summary>
        protected static CellMap _cell_map;
        /// <summary>
        /// Stays false until a Do finishes. record_undid clears it again, so the same task can be
        /// redone after an Undo.
        /// </summary>
        protected bool _processed;

        /// <summary>
        /// Chooses the task class from the info's reported type only. Each constructor then casts
        /// with "as", so an info object of a different class than its type claims leaves the task's
        /// fields at their defaults. Any type without a case, such as ADD_DEVICE_COMMENT or NULL,
        /// gets a NullEditActionProcessor.
        /// </summary>
        public static IDoTask CreateActionProcessor(IActionInfo actionInfo)
        {
            switch (actionInfo.GetActionType())
            {
                case EditTaskType.ADD_DEVICES:
                    return new AddDevicesTask(actionInfo);

                case EditTaskType.DELETE_DEVICES:
                    return new DeleteDevicesTask(actionInfo);

                case EditTaskType.ADD_VERTICAL_LINKS:
                    return new AddVerticalLinksTask(actionInfo);

                case EditTaskType.DELETE_VERTICAL_LINKS:
                    return new DeleteVerticalLinksTask(actionInfo);

                case EditTaskType.ADD_COMMENTS:
                    return new AddSegmentCommentTask(actionInfo);

                case EditTaskType.DELETE_COMMENTS:
                    return new DeleteCommentsTask(actionInfo);

                case EditTaskType.ADD_LEFT_LABEL:
                    return new AddLeftLabelTask(actionInfo);

                case EditTaskType.DELETE_LEFT_LABEL:
                    return new DeleteLeftLabelTask(actionInfo);

                case EditTaskType.ADD_ROWS:
                    return new AddEmptyRowsTask(actionInfo);

                case EditTaskType.DELETE_ROWS:
                    return new DeleteEmptyRowsTasks(actionInfo);

                case EditTaskType.REPLACE:
                    return new ReplaceOperandTask(actionInfo);

                case EditTaskType.REPLACEALL:
                    return new ReplaceManyDevicesTasks(actionInfo);

                default:
                    return new NullEditActionProcessor();
            }
        }

        /// <summary>
        /// Creates one task per info and keeps the list order. The composite uses that order for Do
        /// and the reverse order for Undo. An empty list gives a composite with no children.
        /// </summary>
        public static IDoTask CreateCompositeProcessor(List<IActionInfo> actionInfos)
        {
            var processors = new List<IDoTask>();

            foreach (var info in actionInfos)
            {
                processors.Add(CreateActionProcessor(info));
            }

            return new CompositeTask(processors);
        }

        /// <summary>
        /// Must be called before any task's Do or Undo, because those methods dereference _cell_map
        /// directly.
        /// </summary>
        public static void SetEnvironment(CellMap aCellMap)
        {
            _cell_map = aCellMap;
        }

        /// <summary>
        /// Turns each device's Row and Column into a CellMapPosition. The output has the same order
        /// and count as the input list.
        /// </summary>
        protected List<CellMapPosition> get_device_positions(List<DeviceInfo> devices)
        {
            List<CellMapPosition> positions = new List<CellMapPosition>();

            foreach (var device in devices)
            {
                positions.Add(new CellMapPosition(device.Row, device.Column));
            }

            return positions;
        }

        /// <summary>
        /// Derived tasks call this as the last step of Do, after all map changes. If a map call
        /// throws partway through, the flag stays false and Undo will do nothing.
        /// </summary>
        protected void record_processed()
        {
            _processed = true;
        }

        protected void record_undid()
        {
            _processed = false;
        }
    }

    #region Null task
    /// <summary>
    /// Returned by the factory for action types it does not handle, so callers can always call Do
    /// and Undo without a null check. Both methods leave the map untouched.
    /// </summary>
    public class NullEditActionProcessor : EditTask, IDoTask
    {
        public void Do()
        {
        }

        public void Undo()
        {
        }
    }
    #endregion

    #region Action infoes
    /// <summary>
    /// Reports ADD_DEVICE_COMMENT, a type that has no case in CreateActionProcessor, so passing
    /// this info to the factory produces a NullEditActionProcessor.
    /// </summary>
    public class AddDeviceCommentInfo : IActionInfo
    {
        public readonly String Name;
        public readonly String ShortComment;
        public readonly String Description;

        public AddDeviceCommentInfo(String name, String comment, String description)
        {
            Name = name;
            ShortComment = comment;
            Description = description;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.ADD_DEVICE_COMMENT;
        }
    }

    /// <summary>
    /// Stores the caller's list reference rather than a copy, so changes the caller makes to that
    /// list later are seen by the AddDevicesTask built from it.
    /// </summary>
    public class AddDevicesInfo : IActionInfo
    {
        public readonly List<DeviceInfo> Devices;

        public AddDevicesInfo(List<DeviceInfo> devices)
        {
            Devices = devices;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.ADD_DEVICES;
        }
    }

    /// <summary>
    /// RowIndex is where new rows go and NumberOfRows is how many. AddEmptyRowsTask does nothing
    /// when the count is zero or negative.
    /// </summary>
    public class AddEmptyRowsInfo : IActionInfo
    {
        public readonly Int32 RowIndex;
        public readonly Int32 NumberOfRows;

        public AddEmptyRowsInfo(Int32 rowIndex, Int32 numberOfRows)
        {
            RowIndex = rowIndex;
            NumberOfRows = numberOfRows;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.ADD_ROWS;
        }
    }

    /// <summary>
    /// Pairs label text with a target row. AddLeftLabelTask skips blank text and negative rows.
    /// </summary>
    public class AddLeftLabelInfo : IActionInfo
    {
        public readonly String LeftLabel;
        public readonly Int32 Row;

        public AddLeftLabelInfo(String leftLabel, Int32 row)
        {
            LeftLabel = leftLabel;
            Row = row;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.ADD_LEFT_LABEL;
        }
    }

    /// <summary>
    /// Comments and CommentRows are parallel lists: entry i of each gives one comment's text and
    /// its row. AddSegmentCommentTask loops over the row list's count and reads the text at the
    /// same index.
    /// </summary>
    public class AddSegmentCommentsInfo : IActionInfo
    {
        public readonly List<String> Comments = new List<String>();
        public readonly List<Int32> CommentRows = new List<Int32>();

        /// <summary>
        /// Copies both lists with AddRange, so the caller can change its own lists afterwards
        /// without affecting this info. Nothing here checks that the two lists have the same
        /// length.
        /// </summary>
        public AddSegmentCommentsInfo(List<String> comments, List<Int32> commentRows)
        {
            Comments.AddRange(comments);
            CommentRows.AddRange(commentRows);
        }

        /// <summary>
        /// Fills both lists from the same IComment objects in order, so the two lists always end up
        /// the same length.
        /// </summary>
        public AddSegmentCommentsInfo(List<IComment> comments)
        {
            foreach (var comment in comments)
            {
                Comments.Add(comment.Comment);
                CommentRows.Add(comment.Row);
            }
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.ADD_COMMENTS;
        }
    }

    public class AddVerticalLinksInfo : IActionInfo
    {
        public readonly List<CellMapPosition> VerticalLinkPositions;

        public AddVerticalLinksInfo(List<CellMapPosition> linkPositions)
        {
            VerticalLinkPositions = linkPositions;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.ADD_VERTICAL_LINKS;
        }
    }

    /// <summary>
    /// Row indexes whose comments DeleteCommentsTask clears. The list reference is kept, not
    /// copied.
    /// </summary>
    public class DeleteCommentsInfo : IActionInfo
    {
        public readonly List<Int32> DeleteCommentRows;

        public DeleteCommentsInfo(List<Int32> deleteCommentRows)
        {
            DeleteCommentRows = deleteCommentRows;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.DELETE_COMMENTS;
        }
    }

    /// <summary>
    /// Positions of the devices DeleteDevicesTask removes, in the order they are deleted.
    /// </summary>
    public class DeleteDevicesInfo : IActionInfo
    {
        public readonly List<CellMapPosition> DeletePositions;

        public DeleteDevicesInfo(List<CellMapPosition> deletePositions)
        {
            DeletePositions = deletePositions;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.DELETE_DEVICES;
        }
    }

    public class DeleteLeftLabelInfo : IActionInfo
    {
        public readonly int Row;

        public DeleteLeftLabelInfo(Int32 row)
        {
            Row = row;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.DELETE_LEFT_LABEL;
        }
    }

    /// <summary>
    /// Start index and count of the rows DeleteEmptyRowsTasks removes. A count of zero is still
    /// passed on to RemoveRows.
    /// </summary>
    public class DeleteRowsInfo : IActionInfo
    {
        public readonly int RowIndex;
        public readonly int NumberOfRows;

        public DeleteRowsInfo(Int32 rowIndex, Int32 numberOfRows)
        {
            RowIndex = rowIndex;
            NumberOfRows = numberOfRows;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.DELETE_ROWS;
        }
    }

    /// <summary>
    /// Positions whose vertical links DeleteVerticalLinksTask removes and then re-inserts on Undo.
    /// </summary>
    public class DeleteVerticalLinksInfo : IActionInfo
    {
        public readonly List<CellMapPosition> VerticalLinkPositions;

        public DeleteVerticalLinksInfo(List<CellMapPosition> linkPositions)
        {
            VerticalLinkPositions = linkPositions;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.DELETE_VERTICAL_LINKS;
        }
    }

    /// <summary>
    /// Reports NULL, which falls to the factory's default case and produces a no-op task.
    /// </summary>
    public class NullActionInfo : IActionInfo
    {
        public EditTaskType GetActionType()
        {
            return EditTaskType.NULL;
        }
    }

    /// <summary>
    /// OldString is replaced by NewString in the devices named by ReplaceInfos. Undo performs the
    /// same replacement with the two strings swapped.
    /// </summary>
    public class ReplaceManyDevicesInfo : IActionInfo
    {
        public readonly String OldString;
        public readonly String NewString;
        public readonly List<ReplaceInformation.ReplaceInfo> ReplaceInfos;

        public ReplaceManyDevicesInfo(String oldString, String newString, List<ReplaceInformation.ReplaceInfo> replaceInfos)
        {
            OldString = oldString;
            NewString = newString;
            ReplaceInfos = replaceInfos;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.REPLACEALL;
        }
    }

    public class ReplaceOperandInfo : IActionInfo
    {
        public readonly String NewString;
        public readonly String OldString;
        public readonly Int32 OperandIndex;
        public readonly CellMapPosition DevicePosition;

        public ReplaceOperandInfo(String newString, String oldString, Int32 operandIndex, CellMapPosition devicePosition)
        {
            NewString = newString;
            OldString = oldString;
            OperandIndex = operandIndex;
            DevicePosition = devicePosition;
        }

        public EditTaskType GetActionType()
        {
            return EditTaskType.REPLACE;
        }
    }
    #endregion

    #region Action processors
    /// <summary>
    /// Do inserts each requested device at its own Position. Undo deletes the devices the map
    /// reported as inserted.
    /// </summary>
    public class AddDevicesTask : EditTask, IDoTask
    {
        private readonly List<DeviceInfo> _devices;

        /// <summary>
        /// Holds what _cell_map.Insert returned for each requested device, which can be more than
        /// one entry per device. Undo deletes exactly these entries.
        /// </summary>
        private readonly List<DeviceInfo> _inserted_devices = new List<DeviceInfo>();

        /// <summary>
        /// If the info is not an AddDevicesInfo, _devices stays null.
        /// </summary>
        public AddDevicesTask(IActionInfo actionInfo)
        {
            AddDevicesInfo info = actionInfo as AddDevicesInfo;
            if (info != null)
            {
                _devices = info.Devices;
            }
        }

        public void Do()
        {
            // With nothing to insert, the flag is not set, so a later Undo also does nothing.
            if (_devices.IsNullOrEmpty() || _processed)
                return;

            // Cleared first so that a redo after an Undo does not keep entries from the earlier
            // run.
            _inserted_devices.Clear();
            foreach (var device in _devices)
            {
                var devicePos = device.Position;
                _inserted_devices.AddRange(_cell_map.Insert(device, devicePos));
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            // Deletes at each inserted device's own Position, so the positions Insert reported
            // decide which cells are cleared.
            foreach (var device in _inserted_devices)
            {
                var devicePos = device.Position;
                _cell_map.DeleteDevice(devicePos);
            }
            _inserted_devices.Clear();

            record_undid();
        }

    }

    /// <summary>
    /// Do inserts NumberOfRows rows at RowIndex, and Undo removes the same range. For example, row
    /// 5 with count 3 inserts three rows starting at 5, and Undo removes three rows starting at 5.
    /// </summary>
    public class AddEmptyRowsTask : EditTask, IDoTask
    {
        private readonly Int32 _row;
        private readonly Int32 _number_of_rows;

        public AddEmptyRowsTask(IActionInfo actionInfo)
        {
            AddEmptyRowsInfo info = actionInfo as AddEmptyRowsInfo;
            if (info != null)
            {
                _row = info.RowIndex;
                _number_of_rows = info.NumberOfRows;
            }
        }

        public void Do()
        {
            // Only the count is checked here; a negative start row is passed on to InsertNewRows
            // unchanged.
            if (_number_of_rows <= 0 || _processed)
                return;

            _cell_map.InsertNewRows(_row, _number_of_rows);

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            _cell_map.RemoveRows(_row, _number_of_rows);

            record_undid();
        }
    }

    /// <summary>
    /// Do writes the label on its row. Undo clears that row's label instead of putting back
    /// whatever text the row held before Do.
    /// </summary>
    public class AddLeftLabelTask : EditTask, IDoTask
    {
        private readonly String _left_label;
        private readonly int _row;

        public AddLeftLabelTask(IActionInfo actionInfo)
        {
            AddLeftLabelInfo info = actionInfo as AddLeftLabelInfo;
            if (info != null)
            {
                _left_label = info.LeftLabel;
                _row = info.Row;
            }
        }

        public void Do()
        {
            // Text that is null, empty or only whitespace, or a negative row, makes Do return
            // without setting the flag.
            if (String.IsNullOrWhiteSpace(_left_label) || _row < 0 || _processed)
                return;


            _cell_map.InsertLeftLabel(_left_label, _row);

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;


            _cell_map.ClearLeftLabel(_row);

            record_undid();
        }
    }

    /// <summary>
    /// Writes each comment to its paired row. Undo clears those rows and does not restore any
    /// earlier comment text.
    /// </summary>
    public class AddSegmentCommentTask : EditTask, IDoTask
    {

        private readonly List<String> _comments;
        private readonly List<Int32> _comment_rows;

        public AddSegmentCommentTask(IActionInfo actionInfo)
        {
            AddSegmentCommentsInfo info = actionInfo as AddSegmentCommentsInfo;
            if (info != null)
            {
                _comments = info.Comments;
                _comment_rows = info.CommentRows;
            }
        }

        public void Do()
        {
            // The guard tests the comment list, but the loop below is bounded by the row list's
            // count.
            if (_comments.IsNullOrEmpty() || _processed)
                return;


            // Index i reads from both parallel lists, so the pairing of text and row comes from
            // list position alone.
            for (var i = 0; i < _comment_rows.Count; i++)
            {
                _cell_map.InsertComment(_comments[i], _comment_rows[i]);
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            for (var i = 0; i < _comment_rows.Count; i++)
            {
                _cell_map.ClearComment(_comment_rows[i]);
            }

            record_undid();
        }
    }

    /// <summary>
    /// Inserts links at the given positions. Undo deletes links at the same positions in the same
    /// order.
    /// </summary>
    public class AddVerticalLinksTask : EditTask, IDoTask
    {
        private readonly List<CellMapPosition> _vertical_link_positions;

        public AddVerticalLinksTask(IActionInfo actionInfo)
        {
            AddVerticalLinksInfo info = actionInfo as AddVerticalLinksInfo;
            if (info != null)
            {
                _vertical_link_positions = info.VerticalLinkPositions;
            }
        }

        public void Do()
        {
            if (_vertical_link_positions.IsNullOrEmpty() || _processed)
                return;

            foreach (CellMapPosition vlinkPos in _vertical_link_positions)
            {
                _cell_map.InsertVerticalLink(vlinkPos);
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            foreach (CellMapPosition vlinkPos in _vertical_link_positions)
            {
                _cell_map.DeleteVerticalLink(vlinkPos);
            }

            record_undid();
        }
    }

    /// <summary>
    /// Groups several tasks into one undo step. Each child also keeps its own _processed flag and
    /// guard.
    /// </summary>
    public class CompositeTask : EditTask, IDoTask
    {
        private readonly List<IDoTask> _processors;
        private readonly List<IDoTask> _undo_processors;

        public CompositeTask(List<IDoTask> processors)
        {
            _processors = processors;
            // The reversed copy is made once, at construction. Given [A, B, C], Do runs A, B, C
            // and Undo runs C, B, A, so each Undo sees the map as it was right after that task's
            // own Do, for example before an earlier task's row insertion is undone.
            _undo_processors = new List<IDoTask>(processors);
            _undo_processors.Reverse();
        }

        public void Do()
        {
            if (_processed)
                return;

            // If a child was already done on its own, its own guard makes its Do a no-op here.
            foreach (var processor in _processors)
            {
                processor.Do();
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            foreach (var processor in _undo_processors)
            {
                processor.Undo();
            }

            record_undid();
        }
    }

    /// <summary>
    /// Do saves each row's comment text and then clears it. Undo writes the saved texts back to the
    /// same rows.
    /// </summary>
    public class DeleteCommentsTask : EditTask, IDoTask
    {
        private readonly List<Int32> _comment_rows;
        /// <summary>
        /// Parallel to _comment_rows: entry i is the text that was at _comment_rows[i] before Do
        /// ran.
        /// </summary>
        private readonly List<String> _comments = new List<String>();

        public DeleteCommentsTask(IActionInfo actionInfo)
        {
            DeleteCommentsInfo info = actionInfo as DeleteCommentsInfo;
            if (info != null)
            {
                _comment_rows = info.DeleteCommentRows;
            }
        }

        public void Do()
        {
            if (_comment_rows.IsNullOrEmpty() || _processed)
                return;

            // The old comment text is read here, when the task runs, so the tasks run before it
            // in a composite task are taken into account.
            _comments.Clear();
            foreach (Int32 commentRow in _comment_rows)
            {
                // The text has to be read before ClearComment runs, or the saved value would be
                // the already cleared one.
                _comments.Add(_cell_map.RowAt(commentRow).Comment);
                _cell_map.ClearComment(commentRow);
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            // Restores in the same order and pairs text and row by index, so the two lists must
            // match as Do built them.
            for (var i = 0; i < _comment_rows.Count; i++)
            {
                var row = _comment_rows[i];
                var comment = _comments[i];

                _cell_map.InsertComment(comment, row);
            }
            record_undid();
        }
    }

    /// <summary>
    /// Do removes the device at each position and keeps what the map returns. Undo re-inserts those
    /// devices.
    /// </summary>
    public class DeleteDevicesTask : EditTask, IDoTask
    {
        private readonly List<CellMapPosition> _delete_device_positions;

        /// <summary>
        /// Filled in deletion order with the DeviceInfo that DeleteDevice returned for each
        /// position.
        /// </summary>
        private readonly List<DeviceInfo> _deleted_devices = new List<DeviceInfo>();

        public DeleteDevicesTask(IActionInfo actionInfo)
        {
            DeleteDevicesInfo info = actionInfo as DeleteDevicesInfo;
            if (info != null)
            {
                _delete_device_positions = info.DeletePositions;
            }
        }


        public void Do()
        {
            if (_delete_device_positions.IsNullOrEmpty() || _processed)
                return;


            _deleted_devices.Clear();
            foreach (CellMapPosition devicePos in _delete_device_positions)
            {
                DeviceInfo deviceInfo = _cell_map.DeleteDevice(devicePos);
                _deleted_devices.Add(deviceInfo);
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            // Re-inserts each saved device at its own Position rather than at the position that
            // was requested. The value Insert returns is not used here.
            foreach (var device in _deleted_devices)
            {
                CellMapPosition insertPos = device.Position;
                _cell_map.Insert(device, insertPos);
            }

            record_undid();
        }
    }

    /// <summary>
    /// Do removes a range of rows. Undo inserts the same number of new rows at the same index, and
    /// nothing from the removed rows is saved.
    /// </summary>
    public class DeleteEmptyRowsTasks : EditTask, IDoTask
    {
        private readonly Int32 _row;
        private readonly Int32 _number_of_rows;

        public DeleteEmptyRowsTasks(IActionInfo actionInfo)
        {
            DeleteRowsInfo info = actionInfo as DeleteRowsInfo;
            if (info != null)
            {
                _row = info.RowIndex;
                _number_of_rows = info.NumberOfRows;
            }
        }

        public void Do()
        {
            // Unlike AddEmptyRowsTask, a count of zero passes this check, so RemoveRows is called
            // with 0.
            if (_row < 0 || _number_of_rows < 0 || _processed)
                return;


            _cell_map.RemoveRows(_row, _number_of_rows);

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            _cell_map.InsertNewRows(_row, _number_of_rows);

            record_undid();
        }
    }

    /// <summary>
    /// Do saves the row's label and then clears it. Undo writes the saved label back.
    /// </summary>
    public class DeleteLeftLabelTask : EditTask, IDoTask
    {
        private readonly int row;
        private string leftLabel;

        public DeleteLeftLabelTask(IActionInfo actionInfo)
        {
            DeleteLeftLabelInfo info = actionInfo as DeleteLeftLabelInfo;
            if (info != null)
            {
                row = info.Row;
            }
        }

        public void Do()
        {
            if (row < 0 || _processed)
                return;

            // Read before ClearLeftLabel so the saved text is the label that was in place.
            leftLabel = _cell_map.RowAt(row).LeftLabel;

            _cell_map.ClearLeftLabel(row);

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            _cell_map.InsertLeftLabel(leftLabel, row);

            record_undid();
        }
    }

    /// <summary>
    /// The mirror of AddVerticalLinksTask: Do deletes the links and Undo inserts them at the same
    /// positions.
    /// </summary>
    public class DeleteVerticalLinksTask : EditTask, IDoTask
    {
        private readonly List<CellMapPosition> _link_positions;

        public DeleteVerticalLinksTask(IActionInfo actionInfo)
        {
            DeleteVerticalLinksInfo info = actionInfo as DeleteVerticalLinksInfo;
            if (info != null)
            {
                _link_positions = info.VerticalLinkPositions;
            }
        }

        public void Do()
        {
            if (_link_positions.IsNullOrEmpty() || _processed)
                return;


            foreach (CellMapPosition vlinkPos in _link_positions)
            {
                _cell_map.DeleteVerticalLink(vlinkPos);
            }

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;


            foreach (CellMapPosition vlinkPos in _link_positions)
            {
                _cell_map.InsertVerticalLink(vlinkPos);
            }

            record_undid();
        }
    }

    /// <summary>
    /// Rewrites device instructions so that OldString becomes NewString. Undo calls the same
    /// routine with the strings swapped. For example, a "X1"→"X2" replacement is undone by
    /// replacing "X2"→"X1" in the same devices.
    /// </summary>
    public class ReplaceManyDevicesTasks : EditTask, IDoTask
    {
        private readonly List<ReplaceInformation.ReplaceInfo> _replace_infos;

        private readonly String _new_str;

        private readonly String _old_str;

        public ReplaceManyDevicesTasks(IActionInfo actionInfo)
        {
            ReplaceManyDevicesInfo info = actionInfo as ReplaceManyDevicesInfo;
            if (info != null)
            {
                _new_str = info.NewString;
                _old_str = info.OldString;
                _replace_infos = info.ReplaceInfos;
            }
        }

        public void Do()
        {
            if (_new_str.IsNullOrWhite() || _processed)
                return;

            replace_devices(_old_str, _new_str);

            record_processed();
        }

        public void Undo()
        {
            if (!_processed)
                return;

            replace_devices(_new_str, _old_str);

            record_undid();
        }

        /// <summary>
        /// Each replace entry names a cell. Only the position handled just before is remembered, so
        /// consecutive entries for one cell rewrite it once. With entries (2,3), (2,3), (4,1), cell
        /// (2,3) is rewritten once and (4,1) once; with (2,3), (4,1), (2,3), cell (2,3) is
        /// processed twice.
        /// </summary>
        private void replace_devices(String oldString, String newString)
        {
            CellMapPosition posVisited = null;

            foreach (var info in _replace_infos)
            {
                var devicePos = new CellMapPosition(info.RowIndex, info.ColumnIndex);

                if (posVisited == null || !devicePos.Equals(posVisited))
                {
                    var device = _cell_map.DeviceAt(devicePos);
                    // Builds a replacement device from the current device's instruction words,
                    // with oldString replaced by newString, and places it at the same row and
                    // column.
                    device = new DeviceInfo(
                        new Instruction(
                            new WordReplacer(
                                PLCUtilities.GetInstructionWords(device.Instruction), oldString).ReplaceAll(newString)).InstructionString)
                    {
                        Row = devicePos.Row,
                        Column = devicePos.Column
                    };

                    // The old device is removed first and the new one is inserted in its cell, so
                    // the device object in that cell is replaced rather than edited in place.
                    _cell_map.DeleteDevice(devicePos);
                    _cell_map.Insert(device, devicePos);

                    // Stores a copy of the position to compare against the next entry.
                    posVisited = new CellMapPosition(devicePos);
                }
            }
        }
    }

    #endregion
}
