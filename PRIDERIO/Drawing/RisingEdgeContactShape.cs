/*
 * Draws a rising-edge contact. It has the same wires and pair of bars as a plain contact, plus a
 * central vertical shaft with two short diagonals meeting at its top, forming an upward arrow
 * between the bars. Draw and DrawDebug produce the same output; DrawDebug does not read vals, so
 * no live highlight appears. The operand name and comment come from the base class helpers.
 */
using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Drawing
{
    internal class RisingEdgeContactShape : CellMapPainter
    {
        public RisingEdgeContactShape(CellMapPosition position, string instruction, string comment)
        {
            _device_position = position;
            _instruction = instruction;
            _comment = comment;
        }

        public override void Draw(Color color)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                // halfFieldLength is a tenth of the cell and leadingEdge is half of that, both
                // with integer division, so an edge of 50 gives 5 and 2.
                var halfFieldLength = _cell_edge_length / 10;
                var leadingEdge = halfFieldLength / 2;
                var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellOriginY + _cell_edge_length / 2;
                int x1, x2, y1, y2;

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

                // The bars at 2/5 and 3/5 of the cell frame the arrow. With edge 50 at column 0,
                // row 0, they stand at x 70 and 80 and run from y 17 to 32.
                x1 = cellOriginX + _cell_edge_length * 2 / 5;
                x2 = x1;
                y1 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                y2 = cellOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                x1 = cellOriginX + _cell_edge_length * 3 / 5;
                x2 = x1;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                // The arrow shaft sits at half the cell width and spans the same heights as the
                // bars; with the same numbers it is at x = 75.
                x1 = cellOriginX + _cell_edge_length / 2;
                x2 = x1;
                y1 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                y2 = cellOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                // Both diagonals start on the wire line, leadingEdge inside each bar, and rise to
                // the top of the shaft. In the example they run from (72, 25) and from (78, 25) to
                // (75, 17).
                y1 = cellOriginY + _cell_edge_length / 2;
                y2 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                x1 = cellOriginX + _cell_edge_length * 2 / 5 + leadingEdge;
                x2 = cellOriginX + _cell_edge_length / 2;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                // Only x1 changes here. y1, y2 and x2 are reused from the left diagonal, so the
                // order of these assignments matters.
                x1 = cellOriginX + _cell_edge_length * 3 / 5 - leadingEdge;
                
                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);
                
                draw_input_io_name(cellOriginX, cellOriginY);
                draw_io_comment(cellOriginX, cellOriginY);
            }
        }

        /// <summary>
        /// Repeats Draw step for step; vals is ignored.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                var halfFieldLength = _cell_edge_length / 10;
                var leadingEdge = halfFieldLength / 2;
                var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellOriginY + _cell_edge_length / 2;
                int x1, x2, y1, y2;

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

                x1 = cellOriginX + _cell_edge_length / 2;
                x2 = x1;
                y1 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                y2 = cellOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                y1 = cellOriginY + _cell_edge_length / 2;
                y2 = cellOriginY + halfFieldLength + _cell_edge_length / 4;
                x1 = cellOriginX + _cell_edge_length * 2 / 5 + leadingEdge;
                x2 = cellOriginX + _cell_edge_length / 2;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                x1 = cellOriginX + _cell_edge_length * 3 / 5 - leadingEdge;

                _drawing_graphic.DrawLine(drawingPen, x1, y1, x2, y2);

                draw_input_io_name(cellOriginX, cellOriginY);
                draw_io_comment(cellOriginX, cellOriginY);
            }
        }
    }
}
