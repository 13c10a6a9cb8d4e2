/*
 * Tests device comments through the editor: a comment is applied, read back from the device table
 * and measured as dark pixels below a painted cell. A blank comment clears both the entry and the
 * drawing, and an unknown device name throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PRIDERIO.Connectors;
using PRIDERIO.Connectors.Modules;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    public class DeviceCommentTests
    {
        /// <summary>
        /// EditDeviceComments takes a batch, so one name, text and description are wrapped in a
        /// single-entry dictionary.
        /// </summary>
        private static void comment(LadderDiagramEditor editor, string name, string text, string description)
        {
            editor.EditDeviceComments(new EditDeviceCommentArgs(new Dictionary<string, Comment> { { name, new Comment(text, description) } }));
        }

        private static int ink_under_cell(LadderDiagramEditor editor, int column)
        {
            using (var bitmap = new Bitmap(700, 300))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                editor.PaintLadder(graphics);
                int edge = PRIDERIO.Drawing.CellMapPainter.CellEdgeLength;
                int count = 0;
                // Cell column c starts at (c + 1) * edge, because one edge-wide strip lies left of
                // column 0; the 2-pixel margins keep neighbouring cells out.
                for (int x = (column + 1) * edge + 2; x < (column + 2) * edge - 2; x++)
                {
                    // Only the band from 70% of the cell height to 3 pixels above its bottom edge
                    // is counted, leaving out the upper part where the device symbol sits.
                    for (int y = edge * 7 / 10; y < edge - 3; y++)
                    {
                        count += bitmap.GetPixel(x, y).R < 128 ? 1 : 0;
                    }
                }
                return count;
            }
        }

        [Fact]
        public void Device_comments_are_stored_shown_and_cleared()
        {
            var editor = NewEditor();
            Type(editor, 0, 0, "LD X0", "OUT Y0");
            int bare = ink_under_cell(editor, 0);

            // The comment is given for "x0" and read back for "X0", so device names match
            // regardless of case.
            comment(editor, "x0", "Start", "");
            comment(editor, "Y0", "Motor", "main motor");

            Assert.Equal("Start", editor.Devices.GetDeviceComment("X0"));
            Assert.True(ink_under_cell(editor, 0) > bare);
            // Column 9 holds the coil Y0, which was typed second but placed at the right edge.
            Assert.True(ink_under_cell(editor, 9) > 0);
            Assert.Equal(new[] { "X0", "Y0" }, editor.Devices.GetCommentedOperands().Select(o => o.Name).OrderBy(n => n).ToArray());

            // A comment of one space counts as no comment: X0 leaves the commented list and the
            // ink returns exactly to the bare count.
            comment(editor, "X0", " ", "");
            Assert.Equal("", editor.Devices.GetDeviceComment("X0"));
            Assert.Equal(bare, ink_under_cell(editor, 0));
            Assert.Equal(new[] { "Y0" }, editor.Devices.GetCommentedOperands().Select(o => o.Name).ToArray());

            Assert.ThrowsAny<Exception>(() => comment(editor, "Q5", "Nothing", ""));
        }
    }
}
