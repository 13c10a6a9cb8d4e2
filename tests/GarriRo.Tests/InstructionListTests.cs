/*
 * Round-trips instruction lists: a text file is opened into the ladder with OpenInstructionList
 * and compiled back, and the compiled lines must equal the input. Blank lines are dropped. Labels,
 * stack operations and block joins come back unchanged. A bad line or an open stack throws a
 * message beginning "Line n:" and leaves the existing ladder alone.
 */
using System;
using System.IO;
using System.Linq;
using PRIDERIO.Connectors;
using PRIDERIO.DeviceMap;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    public class InstructionListTests
    {
        private static string[] round_trip(params string[] lines)
        {
            // The file at this fixed temp path is rewritten by each call.
            string path = Path.Combine(Path.GetTempPath(), "garriro_list.txt");
            File.WriteAllLines(path, lines);
            var editor = NewEditor();
            editor.OpenInstructionList(path);
            // Compiled instructions are tab-separated, so tabs turn back into spaces to compare
            // with the source lines.
            return editor.Compile().Lines.Select(l => l.Instruction.Replace('\t', ' ')).ToArray();
        }

        [Fact]
        public void An_instruction_list_opens_as_a_ladder_that_compiles_back_to_it()
        {
            string[] list =
            {
                "LD X0", "OR Y0", "ANI X1", "OUT Y0",
                "",
                "LD X2", "MPS", "AND X3", "OUT Y1", "MPP", "OUT Y2",
                "LD X4", "LD X5", "AND X6", "ORB", "OUT Y3",
                "END"
            };

            // The blank line is not kept, so the expected output drops it.
            Assert.Equal(list.Where(l => l != "").ToArray(), round_trip(list));
        }

        [Theory]
        [InlineData("LDP X0 | ANDF X1 | LD= D0 K5 | AND X2 | ORB | OUT Y0 | END")]
        [InlineData("LD X0 | LD X1 | OR X2 | ANB | MOV K1 D0 | END")]
        [InlineData("LD X0 | MPS | AND X1 | OUT Y0 | MRD | ANI X2 | OUT Y1 | MPP | AND X3 | OUT Y2 | END")]
        [InlineData("LD X0 | OUT Y0 | AND X1 | OUT Y1 | END | P0 | LD X2 | OUT Y2 | SRET")]
        [InlineData("LD X0 | DAND= D0 K1 | SET M0 | END")]
        [InlineData("LD X0 | AND X1 | AND X2 | OR X3 | OUT Y0 | END")]
        public void Series_parallel_branches_and_labels_survive_the_round_trip(string text)
        {
            // Each case packs one list into a single string, with lines separated by '|'.
            string[] list = text.Split('|').Select(l => l.Trim()).ToArray();

            Assert.Equal(list, round_trip(list));
        }

        [Theory]
        [InlineData("LD Q7", 1)]
        [InlineData("LD X0 | LD X1 | OUT Y0 | END", 3)]
        [InlineData("LD X0 | MPS | AND X1 | OUT Y0 | END", 2)]
        [InlineData("OR X0 | OUT Y0", 1)]
        [InlineData("LD X0 | AND X1 | END", 3)]
        public void A_bad_line_or_an_open_stack_names_its_line_and_keeps_the_ladder(string text, int line)
        {
            string path = Path.Combine(Path.GetTempPath(), "garriro_bad_list.txt");
            File.WriteAllLines(path, text.Split('|').Select(l => l.Trim()));
            var editor = NewEditor();
            // This typed ladder is the state the failed open must leave untouched.
            Type(editor, 0, 0, "LD X7", "OUT Y7");
            string[] before = snapshot(editor);

            Exception e = Assert.ThrowsAny<Exception>(() => editor.OpenInstructionList(path));

            // Line numbers start at 1. An open MPS is reported on its own line (2), while an input
            // chain that reaches END without an output reports the END line (3).
            Assert.StartsWith("Line " + line + ":", e.Message);
            Assert.Equal(before, snapshot(editor));
        }
    }
}
