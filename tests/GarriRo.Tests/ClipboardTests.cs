/*
 * Checks copy, cut and paste in the ladder editor against row snapshots, mostly on one shared
 * ladder from branch_ladder. Copy and Paste go through a clipboard file at
 * LadderDiagramEditor.ClipboardPath, so a second editor can paste what the first copied, device
 * comments included. The file also checks that Undo reverts a paste or a cut as one step, that
 * vertical links just left of a selection come along, that a paste which does not fit throws and
 * changes nothing, and that pasting with no clipboard file does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDERIO.Clipboard;
using PRIDERIO.Connectors;
using PRIDERIO.Connectors.Modules;
using PRIDERIO.DeviceMap;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    public class ClipboardTests
    {
        /// <summary>
        /// Rows 0 and 1: X0 or X1 driving Y0, a branch at column 0; row 2: a row comment; X0 has
        /// a device comment. The END row is row 9.
        /// </summary>
        private static LadderDiagramEditor branch_ladder()
        {
            var editor = NewEditor();
            // The eight inserted rows leave room for a three-row paste at rows 4 to 6 above the
            // END row.
            editor.InsertRows(8);
            Type(editor, 0, 0, "LD X0", "OUT Y0");
            Type(editor, 1, 0, "LD X1");
            editor.MoveCursor(0, 0);
            // The link at column 0 joins rows 0 and 1, so X1 runs in parallel with X0.
            editor.InsertVerticalLink();
            editor.MoveCursor(2, 0);
            editor.SetRowComment("pump");
            // Each device comment has two parts, which the copy test reads back as the comment
            // "Start" and the description "button".
            editor.EditDeviceComments(new EditDeviceCommentArgs(new Dictionary<string, Comment> { { "X0", new Comment("Start", "button") } }));
            return editor;
        }

        private static string[] rows(LadderDiagramEditor editor, int from, int count)
        {
            // Gives the snapshot lines of rows from to from + count - 1, so two ranges of rows can
            // be compared as arrays.
            return snapshot(editor).Skip(from).Take(count).ToArray();
        }

        [Fact]
        public void Copy_and_paste_a_branch_with_its_comments_through_the_clipboard_file()
        {
            var editor = branch_ladder();
            editor.MoveCursor(0, 0);
            // The true flag stretches the selection from (0, 0) to (2, 9), which takes in the
            // branch, its link and the row comment.
            editor.MoveCursor(2, 9, true);

            editor.Copy();
            editor.MoveCursor(4, 0);
            editor.Paste();

            // The pasted rows 4 to 6 must match rows 0 to 2 line for line.
            Assert.Equal(rows(editor, 0, 3), rows(editor, 4, 3));
            Assert.Equal("LD\tX0", Cell(editor, 4, 0));

            var second = NewEditor();
            second.InsertRows(4);
            second.MoveCursor(0, 0);
            // This paste goes into a new editor, so it can only work if the clipboard outlives the
            // editor that copied.
            second.Paste();
            Assert.Equal(rows(editor, 0, 3), rows(second, 0, 3));
            Assert.Equal("Start", second.Devices.GetDeviceComment("X0"));
            Assert.Equal("button", second.Devices.GetDeviceDescription("X0"));

            // A single Undo removes the whole paste and leaves rows 4 to 6 empty again.
            editor.Undo();
            Assert.True(Enumerable.Range(4, 3).All(r => editor.CellMap.RowAt(r).IsEmpty()));
        }

        [Fact]
        public void Cut_removes_the_cells_and_paste_puts_them_back()
        {
            var editor = branch_ladder();
            string[] before = snapshot(editor);
            editor.MoveCursor(0, 0);
            editor.MoveCursor(2, 9, true);

            editor.Cut();
            Assert.True(Enumerable.Range(0, 3).All(r => editor.CellMap.RowAt(r).IsEmpty()));

            editor.MoveCursor(0, 0);
            editor.Paste();
            Assert.Equal(before, snapshot(editor));
            editor.Undo();
            // The first Undo reverts the paste and the second reverts the cut, so each counts as
            // one undo step.
            editor.Undo();
            Assert.Equal(before, snapshot(editor));
        }

        [Fact]
        public void Links_are_kept_from_the_column_left_of_the_selection()
        {
            var editor = NewEditor();
            editor.InsertRows(6);
            Type(editor, 0, 0, "LD X0", "LD X1", "OUT Y0");
            Type(editor, 1, 1, "LD X2");
            editor.MoveCursor(0, 0);
            // The link at (0, 0) puts X2 on row 1 in parallel with X1, and the selection then
            // takes only column 1.
            editor.InsertVerticalLink();
            editor.MoveCursor(0, 1);
            editor.MoveCursor(1, 1, true);

            ClipboardInfo clipboard = editor.Copy();

            // The link sits in column 0, outside the selected column 1, yet the copy still carries
            // it.
            Assert.Equal("(0, 0)", clipboard.Links[0].Single().Position.ToString());
            editor.MoveCursor(3, 3);
            editor.Paste();
            Assert.True(editor.CellMap.VerticalLinkAt(new CellMapPosition(3, 2)));
            // Pasting at (3, 3) shifts every position by three rows and two columns: the link
            // moves from (0, 0) to (3, 2) and X2 moves from (1, 1) to (4, 3).
            Assert.Equal("LD\tX2", Cell(editor, 4, 3));
        }

        [Fact]
        public void A_paste_that_does_not_fit_changes_nothing_and_an_empty_clipboard_pastes_nothing()
        {
            var editor = branch_ladder();
            editor.MoveCursor(0, 0);
            editor.MoveCursor(1, 9, true);
            editor.Copy();
            string[] before = snapshot(editor);

            editor.MoveCursor(1, 0);
            // Rows 1 and 2 already hold X1 and the row comment, so this paste is refused.
            Assert.ThrowsAny<Exception>(() => editor.Paste());
            editor.MoveCursor(5, 3);
            // The copied block is ten columns wide (0 to 9), so pasting it from column 3 would
            // reach column 12.
            Assert.ThrowsAny<Exception>(() => editor.Paste());
            // Neither refused paste may leave a partial change behind.
            Assert.Equal(before, snapshot(editor));

            File.Delete(LadderDiagramEditor.ClipboardPath);
            editor.MoveCursor(5, 0);
            // With the clipboard file deleted, Paste returns without throwing and without touching
            // the map.
            editor.Paste();
            Assert.Equal(before, snapshot(editor));
        }
    }
}
