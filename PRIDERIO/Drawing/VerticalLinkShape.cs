/*
 * Draws a vertical link one full cell high at x = (Column + 2) × edge length. It runs from the
 * row's mid-height down to the next row's mid-height, which are the heights where the other shapes
 * draw their horizontal wires. Debug drawing is the same.
 */
using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Drawing
{
    internal class VerticalLinkShape : CellMapPainter
    {
        public VerticalLinkShape(CellMapPosition position)
        {
            _device_position = position;
        }

        public override void Draw(Color color)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                var cellOriginX = (_device_position.Column + 2) * _cell_edge_length;
                // Example: edge 40 and row 1 give a line from y = 60 to y = 100.
                var cellOriginY = _device_position.Row * _cell_edge_length + _cell_edge_length / 2;

                _drawing_graphic.DrawLine(drawingPen, cellOriginX, cellOriginY, cellOriginX,
                    cellOriginY + _cell_edge_length);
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
                var cellOriginY = _device_position.Row * _cell_edge_length + _cell_edge_length / 2;

                _drawing_graphic.DrawLine(drawingPen, cellOriginX, cellOriginY, cellOriginX,
                    cellOriginY + _cell_edge_length);
            }
        }
    }
}
