using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;
using ZALVOVAN;
using PLCEnums;

namespace PRIDERIO.Drawing
{
    /// <summary>
    /// Draws a rising-edge contact: a normally open contact with a centre bar and an upward
    /// arrowhead between the bars.
    /// </summary>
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
                var halfFieldLength = _cell_edge_length / 10;
                var leadingEdge = halfFieldLength / 2;
                var cellTopoligicalOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellTopoligicalOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellTopoligicalOriginY + _cell_edge_length / 2;
                int bowXa, bowXab, bowYa, bowYb;

                bowXa = cellTopoligicalOriginX;
                bowXab = bowXa;
                bowYa = lateralLineheight;
                bowYb = bowYa;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXa + _cell_edge_length * 2 / 5, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 3 / 5;
                bowXab = bowXa;
                bowYa = lateralLineheight;
                bowYb = bowYa;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, cellTopoligicalOriginX + _cell_edge_length, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 2 / 5;
                bowXab = bowXa;
                bowYa = cellTopoligicalOriginY + halfFieldLength + _cell_edge_length / 4;
                bowYb = cellTopoligicalOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 3 / 5;
                bowXab = bowXa;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                // The centre bar is at half the cell width, between the side bars at 2/5 and 3/5.
                bowXa = cellTopoligicalOriginX + _cell_edge_length / 2;
                bowXab = bowXa;
                bowYa = cellTopoligicalOriginY + halfFieldLength + _cell_edge_length / 4;
                bowYb = cellTopoligicalOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                // The arrowhead's two strokes start at mid-height and meet at the top of the
                // centre bar.
                bowYa = cellTopoligicalOriginY + _cell_edge_length / 2;
                bowYb = cellTopoligicalOriginY + halfFieldLength + _cell_edge_length / 4;
                bowXa = cellTopoligicalOriginX + _cell_edge_length * 2 / 5 + leadingEdge;
                bowXab = cellTopoligicalOriginX + _cell_edge_length / 2;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                // The right stroke reuses the tip and the base height from the left stroke, which
                // mirrors it about the centre bar.
                bowXa = cellTopoligicalOriginX + _cell_edge_length * 3 / 5 - leadingEdge;
                
                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);
                
                draw_input_io_name(cellTopoligicalOriginX, cellTopoligicalOriginY);
                draw_io_comment(cellTopoligicalOriginX, cellTopoligicalOriginY);
            }
        }

        /// <summary>
        /// Identical to Draw; vals is not read, so the energised state is never shown for this
        /// symbol.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var drawingPen = new Pen(color, _line_width))
            {
                var halfFieldLength = _cell_edge_length / 10;
                var leadingEdge = halfFieldLength / 2;
                var cellTopoligicalOriginX = (_device_position.Column + 1) * _cell_edge_length;
                var cellTopoligicalOriginY = _device_position.Row * _cell_edge_length;
                var lateralLineheight = cellTopoligicalOriginY + _cell_edge_length / 2;
                int bowXa, bowXab, bowYa, bowYb;

                bowXa = cellTopoligicalOriginX;
                bowXab = bowXa;
                bowYa = lateralLineheight;
                bowYb = bowYa;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXa + _cell_edge_length * 2 / 5, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 3 / 5;
                bowXab = bowXa;
                bowYa = lateralLineheight;
                bowYb = bowYa;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, cellTopoligicalOriginX + _cell_edge_length, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 2 / 5;
                bowXab = bowXa;
                bowYa = cellTopoligicalOriginY + halfFieldLength + _cell_edge_length / 4;
                bowYb = cellTopoligicalOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 3 / 5;
                bowXab = bowXa;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length / 2;
                bowXab = bowXa;
                bowYa = cellTopoligicalOriginY + halfFieldLength + _cell_edge_length / 4;
                bowYb = cellTopoligicalOriginY - halfFieldLength + _cell_edge_length * 3 / 4;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                bowYa = cellTopoligicalOriginY + _cell_edge_length / 2;
                bowYb = cellTopoligicalOriginY + halfFieldLength + _cell_edge_length / 4;
                bowXa = cellTopoligicalOriginX + _cell_edge_length * 2 / 5 + leadingEdge;
                bowXab = cellTopoligicalOriginX + _cell_edge_length / 2;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                bowXa = cellTopoligicalOriginX + _cell_edge_length * 3 / 5 - leadingEdge;

                _drawing_graphic.DrawLine(drawingPen, bowXa, bowYa, bowXab, bowYb);

                draw_input_io_name(cellTopoligicalOriginX, cellTopoligicalOriginY);
                draw_io_comment(cellTopoligicalOriginX, cellTopoligicalOriginY);
            }
        }
    }
}
