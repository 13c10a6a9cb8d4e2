/*
 * Draws a short vertical link on the shared drawing surface. The line sits at x = (Column + 2) ×
 * edge length and runs from the top of the row down to its mid-height, where the horizontal wires
 * are drawn. Debug drawing is the same.
 */
using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Drawing
{
    internal class HalfVerticalLinkShape : CellMapPainter
    {
        public HalfVerticalLinkShape(CellMapPosition position)
        {
            _device_position = position;
        }

        public override void Draw(Color color)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                // Example: edge 40, column 0, row 1 gives x = 80 and a line from y = 40 to y = 60.
                var cellOriginX = (_device_position.Column + 2) * _cell_edge_length;
                var cellOriginY = _cell_edge_length * _device_position.Row;

                _drawing_graphic.DrawLine(drawingPen, cellOriginX, cellOriginY, cellOriginX,
                    cellOriginY + _cell_edge_length / 2);
            }
        }

        /// <summary>
        /// vals is ignored, and the line drawn is the same as in Draw.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                var cellOriginX = (_device_position.Column + 2) * _cell_edge_length;
                var cellOriginY = _cell_edge_length * _device_position.Row;

                _drawing_graphic.DrawLine(drawingPen, cellOriginX, cellOriginY, cellOriginX,
                    cellOriginY + _cell_edge_length / 2);
            }
        }
    }
}
