/*
 * Drives LadderDiagramEditor end to end. A new editor holds an empty row above the END row, and
 * rows and instructions are added at the cursor. Results are checked cell by cell, by painting
 * into a bitmap, by saving and reopening, and through undo and redo. NewEditor, Type, Cell and
 * snapshot are shared with the other test classes through a static using. snapshot flattens every
 * row into one string, so two whole ladder states can be compared with one assertion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PLCEnums;
using PRIDERIO.Connectors;
using PRIDERIO.Connectors.Modules;
using PRIDERIO.DeviceMap;
using PRIDERIO.Editing;
using PRIDERIO.Others;
using Xunit;

namespace GarriRo.Tests
{
    public class EditorTests
    {
        internal static LadderDiagramEditor NewEditor()
        {
            // An empty path opens a blank ladder, and FilePath stays empty.
            return new LadderDiagramEditor("");
        }

        /// <summary>
        /// After each insert the editor moves the cursor on, so the listed instructions land one
        /// after another along the row.
        /// </summary>
        internal static void Type(LadderDiagramEditor editor, int row, int column, params string[] instructions)
        {
            editor.MoveCursor(row, column);
            foreach (string instruction in instructions)
            {
                editor.InsertInstruction(instruction);
            }
        }

        internal static string Cell(LadderDiagramEditor editor, int row, int column)
        {
            // Instruction text is tab-separated, as in "LD\tX0", and an empty cell gives null.
            return editor.CellMap.DeviceAt(new CellMapPosition(row, column)).Instruction;
        }

        [Fact]
        public void New_ladder_holds_the_end_row()
        {
            var editor = NewEditor();

            Assert.True(editor.CellMap.RowAt(0).IsEmpty());
            Assert.True(editor.CellMap.RowAt(1).IsEndProgramRow());
            Assert.Equal("", editor.FilePath);
        }

        [Fact]
        public void Start_opens_a_saved_project_with_its_rows_and_comments()
        {
            // The fixed temp file name is overwritten on each run.
            string path = Path.Combine(Path.GetTempPath(), "garriro_start.json");
            var first = NewEditor();
            first.InsertRows(1);
            Type(first, 0, 0, "LD X0", "OUT Y0");
            first.MoveCursor(1, 0);
            first.SetRowComment("pump");
            first.EditDeviceComments(new EditDeviceCommentArgs(new System.Collections.Generic.Dictionary<string, Comment> { { "x0", new Comment("Start", "push button") } }));
            // The save goes through the file-action entry point. The constructor given the same
            // path then loads the rows, row comments and device comments back.
            first.OnFileAction(new FileActionInfo(FileAction.SAVE, path));

            var editor = new LadderDiagramEditor(path);

            Assert.Equal(path, editor.FilePath);
            Assert.Equal("LD\tX0", Cell(editor, 0, 0));
            // OUT Y0 was typed second but is read from column 9, the output column.
            Assert.Equal("OUT\tY0", Cell(editor, 0, 9));
            Assert.Equal("pump", editor.CellMap.RowAt(1).Comment);
            Assert.Equal("Start", editor.Devices.GetDeviceComment("X0"));
            Assert.Equal("push button", editor.Devices.GetDeviceDescription("X0"));
        }

        [Fact]
        public void Every_device_kind_is_drawn_by_the_paint_path()
        {
            var editor = NewEditor();
            editor.InsertRows(6);
            // Row 0 puts one of each contact kind in columns 0 to 3 and the LD= comparison from
            // column 4.
            Type(editor, 0, 0, "LD X0", "LDI X1", "LDP X2", "LDF X3", "LD= D0 K5", "OUT Y0");
            Type(editor, 1, 0, "LD M0", "DMOV K1 D2");
            Type(editor, 2, 0, "LD M1");
            editor.MoveCursor(1, 0);
            editor.InsertVerticalLink();
            editor.MoveCursor(3, 0);
            editor.SetRowComment("a comment");
            editor.MoveCursor(4, 0);
            editor.SetLeftLabel("p0");
            editor.EditDeviceComments(new EditDeviceCommentArgs(new System.Collections.Generic.Dictionary<string, Comment> { { "X0", new Comment("Start", "") } }));

            using (var bitmap = new Bitmap(700, 600))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                editor.PaintLadder(graphics);
                // Every cell that holds a device has ink in it: contacts, the inline comparison,
                // the coil, the operation box and the END box.
                foreach (int column in new[] { 0, 1, 2, 3, 4, 9 })
                {
                    // The message names the failing column, so one broken symbol is easy to find.
                    Assert.True(has_ink(bitmap, 0, column), "row 0 column " + column);
                }
                Assert.True(has_ink(bitmap, 1, 9));
                // After InsertRows(6) on the two-row start, rows 0 to 6 are empty rows and END
                // sits on row 7.
                Assert.True(has_ink(bitmap, 7, 9));
                // An untouched cell must stay free of dark pixels, or the checks above would prove
                // nothing.
                Assert.False(has_ink(bitmap, 5, 5));
            }
        }

        /// <summary>
        /// Scans the cell interior inside a 4-pixel margin and stops at the first pixel whose red
        /// and green are both below 100, so dark or blue strokes count and a light background does
        /// not.
        /// </summary>
        private static bool has_ink(Bitmap bitmap, int row, int column)
        {
            int edge = PRIDERIO.Drawing.CellMapPainter.CellEdgeLength;
            for (int x = (column + 1) * edge + 4; x < (column + 2) * edge - 4; x++)
            {
                for (int y = row * edge + 4; y < (row + 1) * edge - 4; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    if (c.R < 100 && c.G < 100)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void Edits_undo_and_redo_in_order()
        {
            var editor = NewEditor();
            editor.InsertRows(2);
            Type(editor, 0, 0, "LD X0", "LDI X1", "OUT Y0");
            Type(editor, 1, 0, "LD X2", "MOV K5 D0");
            Type(editor, 2, 0, "LD X3");
            editor.MoveCursor(1, 0);
            editor.InsertVerticalLink();
            editor.MoveCursor(4, 0);
            editor.SetRowComment("motor");
            editor.MoveCursor(0, 0);
            editor.SetLeftLabel("P0");
            editor.MoveCursor(0, 1);
            editor.DeleteDevice();
            // This snapshot of the fully edited ladder is what redoing every undone step must
            // reproduce.
            string[] before = snapshot(editor);
            Assert.Null(Cell(editor, 0, 1));
            Assert.True(editor.CellMap.VerticalLinkAt(new CellMapPosition(1, 0)));

            int edits = 0;
            // Undo runs until the inserted rows are gone and row 0 is empty again. The cap of 20
            // stops a loop that never ends.
            while (editor.CellMap.NumberOfRows > 3 || !editor.CellMap.RowAt(0).IsEmpty())
            {
                editor.Undo();
                edits++;
                Assert.True(edits < 20);
            }
            Assert.Equal(ActivityType.UNDO, editor.LastActivity);
            // 11 matches one undo step per edit: InsertRows, the six typed instructions, the
            // vertical link, the row comment, the label and the delete.
            Assert.Equal(11, edits);
            Assert.True(editor.CellMap.RowAt(1).IsEndProgramRow());

            for (int i = 0; i < edits; i++)
            {
                editor.Redo();
            }
            Assert.Equal(before, snapshot(editor));

            // After an undo, a new insert replaces the redo history. The later Redo therefore
            // cannot delete LDI X1 a second time.
            editor.Undo();
            editor.MoveCursor(5, 0);
            editor.InsertInstruction("LD X7");
            editor.Redo();
            Assert.Equal("LDI\tX1", Cell(editor, 0, 1));
        }

        internal static string[] snapshot(LadderDiagramEditor editor)
        {
            return Enumerable.Range(0, editor.CellMap.NumberOfRows).Select(r =>
            {
                RowInfo row = editor.CellMap.RowAt(r);
                // Each row becomes label|comment|vertical link|ten "type:instruction" pairs for
                // columns 0 to 9.
                return row.LeftLabel + "|" + row.Comment + "|" + row.findVerLink() + "|" +
                    string.Join(",", Enumerable.Range(0, 10).Select(c => row.DeviceAt(c).GetDeviceType() + ":" + row.DeviceAt(c).Instruction));
            }).ToArray();
        }

        [Fact]
        public void Outputs_go_to_the_right_edge_and_refused_inserts_change_nothing()
        {
            var editor = NewEditor();
            editor.InsertRows(1);
            Type(editor, 0, 2, "OUT Y1");
            // An output typed at column 2 moves to the output column. Column 2 becomes a
            // horizontal link, column 1 stays empty and the cursor goes to the start of the next
            // row.
            Assert.Equal(DeviceType.HLink, editor.CellMap.DeviceAt(new CellMapPosition(0, 2)).GetDeviceType());
            Assert.Null(Cell(editor, 0, 1));
            Assert.Equal("(1, 0)", editor.CursorPosition.ToString());

            string[] before = snapshot(editor);
            // Each refused insert must throw and leave no trace. The snapshot below compares the
            // whole ladder with its state before them.
            Assert.ThrowsAny<Exception>(() => Type(editor, 0, 3, "LD Q9"));
            Assert.ThrowsAny<Exception>(() => Type(editor, 0, 9, "LD X0"));
            Assert.ThrowsAny<Exception>(() => Type(editor, 0, 4, "LD X0"));
            Assert.ThrowsAny<Exception>(() => Type(editor, 2, 0, "LD X0"));
            Assert.Equal(before, snapshot(editor));
            // One undo empties row 0, which shows the refused inserts added no undo steps.
            editor.Undo();
            Assert.True(editor.CellMap.RowAt(0).IsEmpty());
        }

        [Fact]
        public void Rows_grow_to_the_row_asked_and_stay_whole()
        {
            var map = new CellMap();
            // Asking a bare CellMap for row 3 grows it to four rows.
            Assert.True(map.RowAt(3).IsEmpty());
            Assert.Equal(4, map.NumberOfRows);
            map.Insert(new DeviceInfo("LD X0"), new CellMapPosition(0, 1));

            // A wide device that meets another one leaves the row as it was.
            Assert.ThrowsAny<Exception>(() => map.Insert(new DeviceInfo("LD= D0 K5"), new CellMapPosition(0, 0)));
            Assert.True(map.DeviceAt(new CellMapPosition(0, 0)).IsNull());

            RowInfo labelled = map.RowAt(0);
            labelled.LeftLabel = "P0";
            var row = new RowInfo { Comment = "note" };
            // CopyFrom copies the comment as well as the label, so the empty comment of row 0
            // replaces "note".
            row.CopyFrom(labelled);
            Assert.Equal("P0", row.LeftLabel);
            Assert.Equal("", row.Comment);

            // A composite task reads the comment it deletes when it runs, after the rows moved.
            var editor = NewEditor();
            editor.SetRowComment("first");
            // Do runs the steps in list order: the added row pushes "first" down to row 1 before
            // row 1's comment is deleted. Undo reverses both steps, and the comment is back on row
            // 0.
            IDoTask task = EditTask.CreateCompositeProcessor(new List<IActionInfo> { new AddEmptyRowsInfo(0, 1), new DeleteCommentsInfo(new List<int> { 1 }) });
            task.Do();
            Assert.Equal("", editor.CellMap.RowAt(1).Comment);
            task.Undo();
            Assert.Equal("first", editor.CellMap.RowAt(0).Comment);
        }

        [Fact]
        public void Only_an_empty_row_is_deleted()
        {
            var editor = NewEditor();
            editor.MoveCursor(1, 0);
            // The cursor is on the END row, which cannot be deleted.
            Assert.Throws<InvalidOperationException>(() => editor.DeleteRow());
            editor.MoveCursor(0, 0);
            editor.DeleteRow();
            // Deleting the empty row 0 moves END up to row 0, and undo puts it back on row 1.
            Assert.True(editor.CellMap.RowAt(0).IsEndProgramRow());
            editor.Undo();
            Assert.True(editor.CellMap.RowAt(1).IsEndProgramRow());
        }
    }
}
