using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;
using ZALVOVAN;

namespace PRIDERIO.Drawing
{
    /// <summary>
    /// Base of the device shapes. Every shape draws its cell on the one Graphics handed in with
    /// SetGraphics; grid column c starts at x = (c + 1) * cell edge and row r at y = r * cell edge.
    /// </summary>
    public abstract class CellMapPainter : IDeviceShape
    {
        protected static int _cell_edge_length = 50;
        protected static int _line_width = 2;
        protected static float _font_scale = 5f;
        protected static Graphics _drawing_graphic;

        protected CellMapPosition _device_position;
        protected string _instruction;
        protected string _comment;

        public static int CellEdgeLength
        {
            get { return _cell_edge_length; }
        }

        public static void SetGraphics(Graphics graphics)
        {
            _drawing_graphic = graphics;
        }

        public abstract void Draw(Color color);

        public abstract void DrawDebug(Color color, List<int> vals);

        /// <summary>
        /// The first operand's name, centred above the contact.
        /// </summary>
        protected void draw_input_io_name(int x, int y)
        {
            List<OperandInfo> operands = PLCUtilities.GetOperands(_instruction);
            if (operands.Count == 0)
            {
                return;
            }
            using (var font = new Font("Times New Roman", _cell_edge_length / _font_scale, FontStyle.Regular))
            {
                draw_centred_text(operands[0].Name, font, x, y);
            }
        }

        /// <summary>
        /// The device comment, centred under the cell in a smaller font and cut to the cell width.
        /// </summary>
        protected void draw_io_comment(int x, int y)
        {
            if (string.IsNullOrWhiteSpace(_comment))
            {
                return;
            }
            using (var font = new Font("Times New Roman", _cell_edge_length / _font_scale * 0.8f, FontStyle.Italic))
            {
                float height = _drawing_graphic.MeasureString(_comment, font).Height;
                draw_centred_text(_comment, font, x, y + _cell_edge_length - height);
            }
        }

        private static void draw_centred_text(string text, Font font, float x, float y)
        {
            using (var brush = new SolidBrush(Color.Black))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, Trimming = StringTrimming.Character, FormatFlags = StringFormatFlags.NoWrap })
            {
                var box = new RectangleF(x, y, _cell_edge_length, font.GetHeight(_drawing_graphic) + 1);
                _drawing_graphic.DrawString(text, font, brush, box, format);
            }
        }
    }
}
