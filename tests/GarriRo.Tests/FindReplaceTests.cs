/*
 * Checks find and replace on a three-row ladder where X0 appears four times: as a contact,
 * negated, as a pulse contact and inside the bit group K4X0. X10 sits among them as a longer name
 * that must never match. Find moves the cursor through the hits in row order and wraps at both
 * ends. Replace changes only whole operands, each replace call undoes in one step, and a
 * replacement the instruction cannot take throws and changes nothing.
 */
using System;
using PRIDERIO.Connectors;
using PRIDERIO.Connectors.Modules;
using PRIDERIO.FindReplace;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    public class FindReplaceTests
    {
        private static LadderDiagramEditor three_x0()
        {
            var editor = NewEditor();
            editor.InsertRows(3);
            Type(editor, 0, 0, "LD X0", "OUT Y0");
            Type(editor, 1, 0, "LDI X0", "OUT Y1");
            Type(editor, 2, 0, "LD X10", "ANDP X0", "MOV K4X0 D0");
            editor.MoveCursor(0, 0);
            return editor;
        }

        private static string find(LadderDiagramEditor editor, FindAction action, string text)
        {
            // A hit returns true and leaves the cursor on it, and the position reads as "(row,
            // column)".
            Assert.True(editor.OnFindAction(action, text, ""));
            return editor.CursorPosition.ToString();
        }

        [Fact]
        public void Find_visits_every_device_downward_and_upward_and_wraps()
        {
            var editor = three_x0();

            // The cursor starts on (0, 0), and the first FIND_NEXT returns that same cell, so the
            // current cell is searched first.
            Assert.Equal("(0, 0)", find(editor, FindAction.FIND_NEXT, "X0"));
            Assert.Equal("(1, 0)", find(editor, FindAction.FIND_NEXT, "X0"));
            Assert.Equal("(2, 1)", find(editor, FindAction.FIND_NEXT, "X0"));
            Assert.Equal("(2, 7)", find(editor, FindAction.FIND_NEXT, "X0"));
            // After the K4X0 hit in the MOV, the search wraps back to row 0.
            Assert.Equal("(0, 0)", find(editor, FindAction.FIND_NEXT, "X0"));

            // Searching upward also starts with the current cell, then wraps to the last hit.
            Assert.Equal("(0, 0)", find(editor, FindAction.FIND_UPWARD, "X0"));
            Assert.Equal("(2, 7)", find(editor, FindAction.FIND_UPWARD, "X0"));
            Assert.Equal("(2, 1)", find(editor, FindAction.FIND_UPWARD, "X0"));
            Assert.Equal("(1, 0)", find(editor, FindAction.FIND_UPWARD, "X0"));

            Assert.Equal("(0, 9)", find(editor, FindAction.FIND_NEXT, "Y0"));
            Assert.False(editor.OnFindAction(FindAction.FIND_NEXT, "M77", ""));
            // A name that is not in the ladder and a blank search text both return false without
            // moving anything.
            Assert.False(editor.OnFindAction(FindAction.FIND_NEXT, " ", ""));
        }

        [Fact]
        public void Replace_once_and_all_are_undoable_and_refuse_invalid_operands()
        {
            var editor = three_x0();

            Assert.True(editor.OnFindAction(FindAction.REPLACE_ONCE, "X0", "X5"));
            Assert.Equal("LD\tX5", Cell(editor, 0, 0));
            // After one replacement the cursor has already moved on to the next X0.
            Assert.Equal("(1, 0)", editor.CursorPosition.ToString());

            Assert.True(editor.OnFindAction(FindAction.REPLACE_ALL, "X0", "X5"));
            Assert.Equal("LDI\tX5", Cell(editor, 1, 0));
            Assert.Equal("ANDP\tX5", Cell(editor, 2, 1));
            Assert.Equal("LD\tX10", Cell(editor, 2, 0));
            Assert.Equal("MOV\tK4X5\tD0", Cell(editor, 2, 8));

            Assert.True(editor.OnFindAction(FindAction.REPLACE_ALL, "Y1", "Y7"));
            Assert.Equal("OUT\tY7", Cell(editor, 1, 9));

            // Three undos revert the Y1 replace, the X0 replace-all and the single replace. Each
            // call is one step, even when it changed several cells.
            editor.Undo();
            editor.Undo();
            editor.Undo();
            Assert.Equal("LD\tX0", Cell(editor, 0, 0));
            Assert.Equal("LDI\tX0", Cell(editor, 1, 0));
            Assert.Equal("ANDP\tX0", Cell(editor, 2, 1));

            // Only whole operands ending with the text change, never a longer one.
            Type(editor, 3, 0, "LD X1", "ADD D1 D10 D2");
            Assert.True(editor.OnFindAction(FindAction.REPLACE_ALL, "D1", "D5"));
            // D1 becomes D5, while D10 keeps its name even though it begins with "D1".
            Assert.Equal("ADD\tD5\tD10\tD2", Cell(editor, 3, 9));
            // ModifyAll applies the same whole-operand rule straight to the cell map, without
            // going through the editor.
            CellMapModifier.ModifyAll("D5", "D7", editor.CellMap);
            Assert.Equal("ADD\tD7\tD10\tD2", Cell(editor, 3, 9));

            string[] before = snapshot(editor);
            Assert.ThrowsAny<Exception>(() => editor.OnFindAction(FindAction.REPLACE_ALL, "X0", "Q1"));
            editor.MoveCursor(0, 0);
            // The cursor is moved back onto an X0, so REPLACE_ONCE has a match to refuse.
            Assert.ThrowsAny<Exception>(() => editor.OnFindAction(FindAction.REPLACE_ONCE, "X0", "Q1"));
            Assert.Equal(before, snapshot(editor));
        }
    }
}
