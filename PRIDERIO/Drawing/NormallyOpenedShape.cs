/*
 * Draws a contact symbol. A wire runs from the cell's left side to 2/5 of its width, and another
 * from 3/5 to its right side. Two vertical bars stand at the gap, and the operand name and comment
 * come from the base class helpers. DrawDebug repeats the same drawing, but first, when vals[0] is
 * 1, it fills a light green box behind the bars.
 */
using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Drawing
{
    internal class NormallyOpenedShape : CellMapPainter
    {
        public NormallyOpenedShape(CellMapPosition position, string instruction, string comment)
        {
            _device_position = position;
            _instruction = instruction;
            _comment = comment;
        }

        public override void Draw(Color color)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                // halfFieldLength is a tenth of the cell. It shortens each bar at both ends, so
                // the bar stays inside the middle half of the cell.
                var halfFieldLength = _cell_edge_length / 10;
                // The x origin is one cell to the right of the column index, the same as in the
                // other cell shapes here.
                var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellOriginY + _cell_edge_length / 2;

                int x2, x1, y1, y2;

                x1 = cellOriginX;
                x2 = x1;
                y1 = lateralLineheight;
                y2 = y1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x1 + _cell_edge_length * 2 / 5, y2);

                x1 = cellOriginX + _cell_edge_length * 3 / 5;
                x2 = x1;
                y1 = lateralLineheight;
                y2 = y1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, cellOriginX + _cell_edge_length, y2);

                x1 = cellOriginX + _cell_edge_length * 2 / 5;
                x2 = x1;
                // Example with edge 50 at column 0, row 0: the wires at y = 25 run from 50 to 70
                // and from 80 to 100. The bars at x = 70 and 80 run from y = 17 to 32, because
                // integer division makes 150 / 4 = 37.
                y1 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                y2 = cellOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                x1 = cellOriginX + _cell_edge_length * 3 / 5;
                x2 = x1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                draw_input_io_name(cellOriginX, cellOriginY);
                draw_io_comment(cellOriginX, cellOriginY);
            }
        }

        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                var halfFieldLength = _cell_edge_length / 10;
                var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellOriginY = _device_position.Row * _cell_edge_length;

                var drawBrush = Brushes.LightGreen;
                // edge pads the highlight by 3 pixels around the bars. With edge 50 at column 0,
                // row 0, the highlight spans x 67 to 83 and y 14 to 35, giving width 16 and height
                // 21.
                int edge = 3;
                var contactX = cellOriginX + _cell_edge_length * 2 / 5 - edge;
                var contactWidth = cellOriginX + _cell_edge_length * 3 / 5 - contactX + edge;
                var contactY = cellOriginY + halfFieldLength + _cell_edge_length / 4 - edge;
                var contactHeight = cellOriginY - halfFieldLength + _cell_edge_length * 3 / 4 - contactY + edge;
                // vals must hold at least one entry. Only the value 1 highlights the contact; any
                // other value leaves it unfilled. The fill is drawn before the lines so the bars
                // appear on top of the green.
                if (vals[0] == 1)
                    _drawing_graphic.FillRectangle(drawBrush, contactX, contactY, contactWidth, contactHeight);

                var lateralLineheight = cellOriginY + _cell_edge_length / 2;

                int x2, x1, y1, y2;

                x1 = cellOriginX;
                x2 = x1;
                y1 = lateralLineheight;
                y2 = y1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x1 + _cell_edge_length * 2 / 5, y2);

                x1 = cellOriginX + _cell_edge_length * 3 / 5;
                x2 = x1;
                y1 = lateralLineheight;
                y2 = y1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, cellOriginX + _cell_edge_length, y2);

                x1 = cellOriginX + _cell_edge_length * 2 / 5;
                x2 = x1;
                y1 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                y2 = cellOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                x1 = cellOriginX + _cell_edge_length * 3 / 5;
                x2 = x1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                draw_input_io_name(cellOriginX, cellOriginY);
                draw_io_comment(cellOriginX, cellOriginY);
            }
        }
    }
}
