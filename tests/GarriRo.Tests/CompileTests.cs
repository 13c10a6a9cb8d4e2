/*
 * Checks the compiler from ladder to listing and machine code. SampleLadder builds a small program
 * with a main part and a P0 subroutine. The first check asserts its exact instruction listing, the
 * step numbers, and the binary file that is written next to the saved project. Other checks pin
 * the stack instructions that blocks and branches produce, and the row or position that each
 * structure or layout error message names.
 */
using System;
using System.IO;
using System.Linq;
using PRIDERIO.Connectors;
using PRIDERIO.DeviceMap;
using PRIDERIO.Others;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    public class CompileTests
    {
        /// <summary>
        /// MAIN: an OR branch, two outputs behind one contact, an inline comparison driving a
        /// move, a subroutine call, END; then P0 ending with SRET.
        /// </summary>
        internal static LadderDiagramEditor SampleLadder()
        {
            var editor = NewEditor();
            // Five inserted rows move END to row 6, between the main rows 0 to 5 and the P0 rows 7
            // and 8, which matches the order of the listing.
            editor.InsertRows(5);
            Type(editor, 0, 0, "LD X0", "LDI X1", "OUT Y0");
            Type(editor, 1, 0, "LD Y0");
            editor.MoveCursor(0, 0);
            // The link at (0, 0) makes Y0 an OR with X0, ahead of the series LDI X1, which
            // compiles to LD X0, OR Y0, ANI X1, OUT Y0.
            editor.InsertVerticalLink();
            Type(editor, 2, 0, "LD X2", "LD X4", "OUT Y1");
            Type(editor, 3, 1, "LD X5", "OUT Y2");
            editor.MoveCursor(2, 0);
            // The link at (2, 0) splits the rung after X2 into two branches that each hold a
            // contact, which compiles to MPS, AND X4, OUT Y1, MPP, AND X5, OUT Y2.
            editor.InsertVerticalLink();
            Type(editor, 4, 0, "LD= D0 K5", "MOV K1 D1");
            Type(editor, 5, 0, "LD X3", "CALL P0");
            Type(editor, 7, 0, "LD X4", "OUT Y3");
            editor.MoveCursor(7, 0);
            // The left label makes the listing emit "P0" ahead of row 7's instructions.
            editor.SetLeftLabel("P0");
            Type(editor, 8, 0, "SRET");
            return editor;
        }

        [Fact]
        public void Compile_gives_the_listing_and_writes_the_machine_code()
        {
            var editor = SampleLadder();
            string path = Path.Combine(Path.GetTempPath(), "garriro_compile.json");
            // Saving first gives the project a path, and the binary goes beside it with the
            // extension swapped: garriro_compile.json gives garriro_compile.bin.
            editor.OnFileAction(new FileActionInfo(FileAction.SAVE, path));

            CompileResult result = editor.Compile();

            Assert.Equal(new[]
            {
                "LD X0", "OR Y0", "ANI X1", "OUT Y0",
                "LD X2", "MPS", "AND X4", "OUT Y1", "MPP", "AND X5", "OUT Y2",
                "LD= D0 K5", "MOV K1 D1",
                "LD X3", "CALL P0",
                "END",
                "P0", "LD X4", "OUT Y3", "SRET"
            }, result.Lines.Select(l => l.Instruction.Replace('\t', ' ')).ToArray());
            Assert.Equal(result.Lines.Sum(l => l.Steps), result.TotalSteps);
            Assert.Equal(0, result.Lines[0].Step);
            // LD X0 starts at step 0 and OR Y0 at step 2.
            Assert.Equal(2, result.Lines[1].Step);
            string binary = Path.Combine(Path.GetTempPath(), "garriro_compile.bin");
            Assert.Equal(binary, result.BinaryPath);
            // The written file must hold exactly the bytes that GetBytes returns.
            Assert.Equal(result.GetBytes(), File.ReadAllBytes(binary));
            Assert.Equal(new byte[] { 0x20, 0x00, 0x04, 0x00 }, File.ReadAllBytes(binary).Take(4).ToArray());
        }
    
        private static string[] listing(LadderDiagramEditor editor)
        {
            return editor.Compile().Lines.Select(l => l.Instruction.Replace('\t', ' ')).ToArray();
        }

        [Fact]
        public void Blocks_and_branches_give_their_stack_instructions()
        {
            var editor = NewEditor();
            editor.InsertRows(4);
            // (X0 X1 | X2 X3) Y0: a parallel pair of series blocks.
            Type(editor, 0, 0, "LD X0", "LD X1", "OUT Y0");
            Type(editor, 1, 0, "LD X2", "LD X3");
            editor.MoveCursor(0, 1);
            // The link after column 1 joins the ends of two series pairs, so the listing closes
            // them with ORB before OUT Y0.
            editor.InsertVerticalLink();
            // Two outputs straight behind one contact need no stack.
            Type(editor, 2, 0, "LD X4", "OUT Y1");
            Type(editor, 3, 1, "OUT Y2");
            editor.MoveCursor(2, 0);
            // The link at (2, 0) hangs OUT Y2 on row 3 directly behind X4, so the listing shows
            // OUT Y1 and OUT Y2 back to back with no MPS or MPP.
            editor.InsertVerticalLink();

            Assert.Equal(new[] { "LD X0", "AND X1", "LD X2", "AND X3", "ORB", "OUT Y0", "LD X4", "OUT Y1", "OUT Y2", "END" }, listing(editor));
        }

        [Fact]
        public void Structure_and_layout_errors_name_their_row()
        {
            var noEnd = NewEditor();
            noEnd.MoveCursor(1, 9);
            // Deleting the cell at (1, 9) of a fresh editor removes its END, and the error then
            // names MAIN.
            noEnd.DeleteDevice();
            Assert.Contains("MAIN", Assert.ThrowsAny<Exception>(() => noEnd.Compile()).Message);

            var endInP0 = NewEditor();
            Type(endInP0, 2, 0, "LD X0", "OUT Y0");
            endInP0.MoveCursor(2, 0);
            endInP0.SetLeftLabel("P0");
            Type(endInP0, 3, 0, "END");
            // END placed in the P0 part is reported at its own row, row 3.
            Assert.Contains("row 3", Assert.ThrowsAny<Exception>(() => endInP0.Compile()).Message);

            var afterEnd = NewEditor();
            Type(afterEnd, 2, 0, "LD X0", "OUT Y0");
            // A rung typed on row 2 of a fresh editor falls after the END on row 1, so the error
            // names row 2 as invalid.
            Assert.Contains("Invalid row 2", Assert.ThrowsAny<Exception>(() => afterEnd.Compile()).Message);

            var gap = NewEditor();
            Type(gap, 0, 0, "LD X0");
            Type(gap, 0, 2, "OUT Y0");
            // The empty column 1 between X0 and Y0 is reported by its row and column.
            Assert.Contains("Row: 0 Col: 1", Assert.ThrowsAny<Exception>(() => gap.Compile()).Message);

            var unsaved = NewEditor();
            Type(unsaved, 0, 0, "LD X0", "OUT Y0");
            // An editor that was never saved still compiles, but it gets no binary path.
            Assert.Null(unsaved.Compile().BinaryPath);
        }
    }
}
