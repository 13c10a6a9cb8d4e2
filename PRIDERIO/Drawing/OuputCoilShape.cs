/*
 * Draws an output coil cell. It draws a short lead-in wire, a pair of bracket glyphs, the first
 * operand's name between them, and the comment through the base helper. The debug variant fills a
 * light green band inside the coil before drawing when vals[0] is 1. draw_brackets is static, so
 * the cell edge, font scale and graphics it uses must be static members of CellMapPainter, shared
 * by every painter.
 */
using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;
using ZALVOVAN;

namespace PRIDERIO.Drawing
{
    internal class OuputCoilShape : CellMapPainter
    {
        public OuputCoilShape(CellMapPosition position, string instruction, string comment)
        {
            _device_position = position;
            _instruction = instruction;
            _comment = comment;
        }

        public override void Draw(Color color)
        {
            using (var drawingPen = new Pen(color, CellMapPainter._line_width))
            {
                var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellOriginY + _cell_edge_length / 2;
                int x1 = cellOriginX;
                int y1 = lateralLineheight;
                int y2 = y1;

                // The lead-in wire covers only the first eighth of the cell and stops where the
                // opening bracket begins.
                _drawing_graphic.DrawLine(drawingPen, x1, y1, x1+_cell_edge_length/8, y2);

                draw_brackets(cellOriginX, cellOriginY, color);

                draw_output_io_name(cellOriginX, cellOriginY);
                draw_io_comment(cellOriginX, cellOriginY);
            }
        }

        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var drawingPen = new Pen(color, CellMapPainter._line_width))
            {
                var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellOriginY + _cell_edge_length / 2;
                int x1 = cellOriginX;
                int y1 = lateralLineheight;
                int y2 = y1;

                var drawBrush = Brushes.LightGreen;
                // Example: edge 48 gives a band that starts 4 pixels into the cell, is 44 pixels
                // wide, and covers 16 to 32 pixels below the row top. vals must hold at least one
                // entry.
                if (vals[0] == 1)
                    _drawing_graphic.FillRectangle(drawBrush, (_device_position.Column + 1) * _cell_edge_length + _cell_edge_length / 10,
                        _device_position.Row * _cell_edge_length + _cell_edge_length / 3,
                        _cell_edge_length - _cell_edge_length / 10,
                        _cell_edge_length / 3);
                _drawing_graphic.DrawLine(drawingPen, x1, y1, x1 + _cell_edge_length / 8, y2);

                draw_brackets(cellOriginX, cellOriginY, color);

                draw_output_io_name(cellOriginX, cellOriginY);
                draw_io_comment(cellOriginX, cellOriginY);
            }
        }

        private static void draw_brackets(int x, int y, Color color)
        {
            string s = "[", s1 = "]";
            var largeSymbolFont = _cell_edge_length / _font_scale;
            using (var font = new Font("Times New Roman", largeSymbolFont, FontStyle.Bold))
            using (var brush = new SolidBrush(color))
            {
                // The opening bracket is shifted left by a third of its measured width so it sits
                // at the lead-in's end at edge/8. Both glyphs are centred vertically on the wire
                // line. The closing bracket starts a tenth of a cell before the right side.
                var nameSize1 = _drawing_graphic.MeasureString(s, font);
                float x2 = x + _cell_edge_length / 8 - nameSize1.Width / 3;
                float y2 = y + _cell_edge_length / 2 - nameSize1.Height / 2;
                _drawing_graphic.DrawString(s, font, brush, x2, y2);
                x2 = x + _cell_edge_length - _cell_edge_length / 10;
                _drawing_graphic.DrawString(s1, font, brush, x2, y2);
            }
        }

        private void draw_output_io_name(int x, int y)
        {
            var mediumSymbolFont = _cell_edge_length / _font_scale;
            using (var font = new Font("Times New Roman", mediumSymbolFont, FontStyle.Regular))
            {
                // Only the first operand returned by GetOperands is named, so the instruction must
                // yield at least one operand. The name is centred at 9/16 of the cell width and on
                // the wire line.
                var name = PLCUtilities.GetOperands(_instruction)[0].Name;
                var nameSize = _drawing_graphic.MeasureString(name, font);
                float x2 = x + _cell_edge_length * 9 / 16 - nameSize.Width / 2;
                float y2 = y + _cell_edge_length / 2 - nameSize.Height / 2;
                _drawing_graphic.DrawString(name, font, Brushes.Black, x2, y2);
            }
        }
    }
}
