namespace PRIDERIO.Drawing
{
    using System.Collections.Generic;
    using System.Drawing;

    using PRIDERIO.DeviceMap;
    using ZALVOVAN;

    /// <summary>
    /// Box-shaped symbol: a short lead line into a rectangle that holds the instruction text, which
    /// is drawn smaller once when it is too wide for the box.
    /// </summary>
    internal class EndShape : CellMapPainter
    {
        /// <summary>
        /// Keeps only the cell position and the text shown in the box; _comment is not set here,
        /// and neither Draw nor DrawDebug below reads it.
        /// </summary>
        public EndShape(CellMapPosition position, string endTypeInstruction)
        {
            _device_position = position;
            _instruction = endTypeInstruction;
        }

        public override void Draw(Color color)
        {
            using (var pen = new Pen(color, _line_width))
            {
                // Pixel origin of the cell: the column index is shifted by one, so column 0 starts
                // one edge length from the left. With a 50 px edge, Column 0 and Row 2 give x = 50
                // and y = 100.
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length;

                int x1 = x;
                // Lead line at mid-height across the first fifth of the cell; with a 50 px edge
                // and a cell at x = 50, y = 0 it runs from (50, 25) to (60, 25).
                int y1 = y + _cell_edge_length / 2;
                int x2 = x1 + _cell_edge_length / 5;
                int y2 = y1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                x1 = x2;
                y1 = y + _cell_edge_length / 4;
                // The box starts where the lead ends and takes the remaining four fifths of the
                // width and the middle half of the height, less the line width; with a 50 px edge
                // it starts at y + 12 with w = 40 and h = 25 minus the line width.
                int w = _cell_edge_length * 4 / 5;
                int h = _cell_edge_length / 2 - _line_width;
                _drawing_graphic.DrawRectangle(pen, x1, y1, w, h);

                // Font size is the cell edge divided by the base-class scale factor, so text grows
                // and shrinks with the grid.
                float fontSize = _cell_edge_length / _font_scale;
                using (var font = new Font(
                    "Times New Roman",
                    fontSize,
                    FontStyle.Regular))
                {
                    using (var drawBrush = new SolidBrush(Color.Black))
                    {
                        SizeF nameSize
                            = _drawing_graphic.MeasureString(_instruction, font);
                        // Text starts at the box's left edge and is centred on the cell's mid-line
                        // using the measured height, with the float result truncated to int.
                        x1 = x + _cell_edge_length / 5;
                        y1 = (int)(y + _cell_edge_length / 2
                            - nameSize.Height / 2);
                        // When the text at full size is wider than the box, it is drawn once at
                        // four fifths of the size. The smaller font is not measured again, so very
                        // long text can still run past the right edge.
                        if (nameSize.Width > w)
                        {
                            float fs_local = fontSize * 4 / 5;
                            using (Font f = new Font(
                                "Times New Roman",
                                fs_local,
                                FontStyle.Regular))
                            {
                                _drawing_graphic.DrawString(
                                    _instruction,
                                    f,
                                    drawBrush,
                                    x1,
                                    y1);
                            }
                        }
                        else
                        {
                            _drawing_graphic.DrawString(
                                _instruction,
                                font,
                                drawBrush,
                                x1,
                                y1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the same picture as Draw: vals is never read, so its length and contents do not
        /// matter here.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var pen = new Pen(color, _line_width))
            {
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length;

                int x1 = x;
                int y1 = y + _cell_edge_length / 2;
                int x2 = x1 + _cell_edge_length / 5;
                int y2 = y1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                x1 = x2;
                y1 = y + _cell_edge_length / 4;
                int w = _cell_edge_length * 4 / 5;
                int h = _cell_edge_length / 2 - _line_width;
                _drawing_graphic.DrawRectangle(pen, x1, y1, w, h);

                float fontSize = _cell_edge_length / _font_scale;
                using (var font = new Font(
                    "Times New Roman",
                    fontSize,
                    FontStyle.Regular))
                {
                    using (var drawBrush = new SolidBrush(Color.Black))
                    {
                        SizeF nameSize
                            = _drawing_graphic.MeasureString(_instruction, font);
                        x1 = x + _cell_edge_length / 5;
                        y1 = (int)(y + _cell_edge_length / 2
                            - nameSize.Height / 2);
                        if (nameSize.Width > w)
                        {
                            float fs_local = fontSize * 4 / 5;
                            using (Font f = new Font(
                                "Times New Roman",
                                fs_local,
                                FontStyle.Regular))
                            {
                                _drawing_graphic.DrawString(
                                    _instruction,
                                    f,
                                    drawBrush,
                                    x1,
                                    y1);
                            }
                        }
                        else
                        {
                            _drawing_graphic.DrawString(
                                _instruction,
                                font,
                                drawBrush,
                                x1,
                                y1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Contact symbol: two leads, two vertical plates, a centre stroke between them and two short
    /// diagonals meeting at the foot of that stroke to form a downward arrowhead.
    /// </summary>
    internal class FallingEdgeContactShape : CellMapPainter
    {
        /// <summary>
        /// Only stores the position, instruction and comment in inherited fields; nothing is drawn
        /// until Draw runs.
        /// </summary>
        public FallingEdgeContactShape(
            CellMapPosition position,
            string instruction,
            string comment)
        {
            _device_position = position;
            _instruction = instruction;
            _comment = comment;
        }

        public override void Draw(Color color)
        {
            using (var pen = new Pen(color, _line_width))
            {
                // With a 50 px edge: dx = 5, and halfDx = 2 after integer division. The plates run
                // from y+17 to y+32 instead of y+12 to y+37, because dx pulls each end in.
                int dx = _cell_edge_length / 10;
                // halfDx insets the arrowhead strokes from the plates so they start just inside
                // them rather than on them.
                int halfDx = dx / 2;
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length;
                int x1 = x;
                int y1 = y + _cell_edge_length / 2;
                int x2 = x1 + _cell_edge_length * 2 / 5;
                int y2 = y1;
                // Left lead over the first two fifths at mid-height; together with the right lead
                // drawn next over the last two fifths, this leaves the middle fifth for the
                // symbol.
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5;
                y1 = y + _cell_edge_length / 2;
                x2 = x + _cell_edge_length;
                y2 = y1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                x1 = x + _cell_edge_length * 2 / 5;
                y1 = y + dx + _cell_edge_length / 4;
                x2 = x1;
                y2 = y - dx + _cell_edge_length * 3 / 4;
                // Left plate at two fifths of the edge. Its y1 and y2 are kept unchanged for the
                // right plate drawn next, so both plates have the same vertical span.
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5;
                x2 = x1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                // Centre stroke at half the edge, with the same vertical span as the plates.
                x1 = x + _cell_edge_length / 2;
                x2 = x1;
                _drawing_graphic.DrawLine(
                    pen,
                    x1,
                    y + dx + _cell_edge_length / 4,
                    x2,
                    y - dx + _cell_edge_length * 3 / 4);
                // Arrowhead strokes start on the mid-line, halfDx inside each plate, and meet at
                // the foot of the centre stroke. With a 50 px edge at x = 50, y = 0 they run from
                // (72, 25) and (78, 25) to (75, 32).
                x1 = x + _cell_edge_length * 2 / 5 + halfDx;
                y1 = y + _cell_edge_length / 2;
                y2 = y - dx + _cell_edge_length * 3 / 4;
                x2 = x + _cell_edge_length / 2;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5 - halfDx;
                // Only x1 changes; y1, x2 and y2 keep their values, so the second stroke ends at
                // the same point as the first.
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                // Both helpers receive the cell origin, not the symbol coordinates computed above.
                draw_input_io_name(x, y);
                draw_io_comment(x, y);
            }
        }

        /// <summary>
        /// Produces the same picture as Draw; vals is never read.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var pen = new Pen(color, _line_width))
            {
                int dx = _cell_edge_length / 10;
                int halfDx = dx / 2;
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length;
                int x1 = x;
                int y1 = y + _cell_edge_length / 2;
                int x2 = x1 + _cell_edge_length * 2 / 5;
                int y2 = y1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5;
                y1 = y + _cell_edge_length / 2;
                x2 = x + _cell_edge_length;
                y2 = y1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                x1 = x + _cell_edge_length * 2 / 5;
                y1 = y + dx + _cell_edge_length / 4;
                x2 = x1;
                y2 = y - dx + _cell_edge_length * 3 / 4;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5;
                x2 = x1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length / 2;
                x2 = x1;
                _drawing_graphic.DrawLine(
                    pen,
                    x1,
                    y + dx + _cell_edge_length / 4,
                    x2,
                    y - dx + _cell_edge_length * 3 / 4);
                x1 = x + _cell_edge_length * 2 / 5 + halfDx;
                y1 = y + _cell_edge_length / 2;
                y2 = y - dx + _cell_edge_length * 3 / 4;
                x2 = x + _cell_edge_length / 2;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5 - halfDx;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                draw_input_io_name(x, y);
                draw_io_comment(x, y);
            }
        }
    }

    /// <summary>
    /// Connector that fills one whole cell width at mid-height and carries no text.
    /// </summary>
    internal class HorizontalLinkShape : CellMapPainter
    {
        public HorizontalLinkShape(CellMapPosition position)
        {
            _device_position = position;
        }

        public override void Draw(Color color)
        {
            using (var pen = new Pen(color, _line_width))
            {
                // For Column 2 and Row 1 with a 50 px edge, this draws from (150, 75) to (200,
                // 75). It uses the same one-column shift as the other shapes, so links meet their
                // leads.
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length
                        + _cell_edge_length / 2;
                int x1 = x + _cell_edge_length;
                int y1 = y;
                _drawing_graphic.DrawLine(pen, x, y, x1, y1);
            }
        }

        /// <summary>
        /// Produces the same picture as Draw; vals is not used.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var pen = new Pen(color, _line_width))
            {
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length
                        + _cell_edge_length / 2;
                int x1 = x + _cell_edge_length;
                int y1 = y;
                _drawing_graphic.DrawLine(pen, x, y, x1, y1);
            }
        }
    }

    /// <summary>
    /// Operation spanning several cells. The first cell shows the sign between an incoming lead and
    /// an opening bar. Each operand takes one following cell, or two for double-word instructions.
    /// A closing bar and outgoing lead end the last operand's span.
    /// </summary>
    internal class InlineOperationShape : CellMapPainter
    {
        /// <summary>
        /// Comments matched to operands by index. The list may be null or shorter than the operand
        /// list; missing entries are drawn as empty strings.
        /// </summary>
        private readonly List<string> _operand_comments;

        public InlineOperationShape(
            CellMapPosition position,
            string instruction,
            List<string> operandComments)
        {
            _device_position = position;
            _instruction = instruction;
            _operand_comments = operandComments;
        }

        /// <summary>
        /// The instruction type chooses the operand layout, so how many grid cells this shape
        /// covers depends on _instruction as well as on the operand count.
        /// </summary>
        public override void Draw(Color color)
        {
            float fontSize = _cell_edge_length / _font_scale;
            using (var pen = new Pen(color, _line_width))
            {
                using (var font = new Font("Times New Roman", fontSize, FontStyle.Regular))
                {
                    using (var drawBrush = new SolidBrush(Color.Black))
                    {
                        // Measures a single letter to get the line height used to centre operand
                        // names and place values; the actual operand text is not measured.
                        SizeF nameSize = _drawing_graphic.MeasureString("A", font);
                        int x = (_device_position.Column + 1) * _cell_edge_length;
                        int y = _device_position.Row * _cell_edge_length;
                        // dy insets the opening and closing bars from the quarter lines and
                        // offsets word-operand text; dx, half of dy, insets the closing bar and
                        // offsets double-word text. With a 50 px edge, dy = 5 and dx = 2.
                        int dy = _cell_edge_length / 10;
                        draw_operation_sign(x, y, nameSize, font, drawBrush, pen, dy);
                        PLCEnums.InstructionType instructionType = PLCUtilities.GetInstructionType(_instruction);
                        // DInline and DCompare are the only types laid out as double words; every
                        // other type takes the one-cell-per-operand layout.
                        bool is_double_word_operation = (instructionType == PLCEnums.InstructionType.DInline) || (instructionType == PLCEnums.InstructionType.DCompare);

                        List<OperandInfo> operands = PLCUtilities.GetOperands(_instruction);
                        int dx = dy / 2;
                        if (is_double_word_operation)
                        {
                            draw_double_word_operands(x, y, operands, nameSize, font, drawBrush, dy, dx, pen);
                        }
                        else
                        {
                            draw_word_operands(x, y, operands, nameSize, font, drawBrush, dy, dx, pen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as Draw, but vals is used twice: vals[0] and vals[1] feed the sign test, and
        /// vals[i] is printed under each operand. It must therefore hold one entry per operand, and
        /// at least two when the sign is one the test checks.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            float fontSize = _cell_edge_length / _font_scale;
            using (var pen = new Pen(color, _line_width))
            {
                using (var font = new Font("Times New Roman", fontSize, FontStyle.Regular))
                {
                    using (var drawBrush = new SolidBrush(Color.Black))
                    {
                        SizeF nameSize = _drawing_graphic.MeasureString("A", font);
                        int x = (_device_position.Column + 1) * _cell_edge_length;
                        int y = _device_position.Row * _cell_edge_length;
                        int dy = _cell_edge_length / 10;
                        draw_operation_sign_debug(x, y, nameSize, font, drawBrush, pen, dy, vals);
                        PLCEnums.InstructionType instructionType = PLCUtilities.GetInstructionType(_instruction);
                        bool is_double_word_operation = (instructionType == PLCEnums.InstructionType.DInline) || (instructionType == PLCEnums.InstructionType.DCompare);

                        List<OperandInfo> operands = PLCUtilities.GetOperands(_instruction);
                        int dx = dy / 2;
                        if (is_double_word_operation)
                        {
                            draw_double_word_operands_debug(x, y, operands, nameSize, font, drawBrush, dy, dx, pen, vals);
                        }
                        else
                        {
                            draw_word_operands_debug(x, y, operands, nameSize, font, drawBrush, dy, dx, pen, vals);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the sign text a quarter edge into the cell, the incoming lead over the first fifth
        /// and the opening bar at one fifth. The bar runs from y + dy + edge/4 to y - dy + 3/4 of
        /// the edge, which is 17 to 32 for a 50 px edge at y = 0.
        /// </summary>
        private void draw_operation_sign(
            int x,
            int y,
            SizeF nameSize,
            Font font,
            SolidBrush drawBrush,
            Pen pen,
            int dy)
        {

            string sign = PLCUtilities.ExtractSignFromInlineComparison(_instruction);
            int x1 = x + _cell_edge_length / 4;
            // The sign is centred on the mid-line using the measured letter height; y1 is a float
            // here, so no truncation happens.
            float y1 = y + _cell_edge_length / 2 - nameSize.Height / 2;
            _drawing_graphic.DrawString(sign, font, drawBrush, x1, y1);

            x1 = x;
            int x2 = x1 + _cell_edge_length / 5;
            y1 = y + _cell_edge_length / 2;
            float y2 = y1;
            _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

            x1 = x + _cell_edge_length / 5;
            x2 = x1;
            y1 = y + dy + _cell_edge_length / 4;
            y2 = y - dy + _cell_edge_length * 3 / 4;
            _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
        }

        /// <summary>
        /// Same drawing as draw_operation_sign, plus a test of the sign against vals[0] and
        /// vals[1]; when the test holds, a green box is filled behind the sign text.
        /// </summary>
        private void draw_operation_sign_debug(
            int x,
            int y,
            SizeF nameSize,
            Font font,
            SolidBrush drawBrush,
            Pen pen,
            int dy,
            List<int> vals)
        {

            string sign = PLCUtilities.ExtractSignFromInlineComparison(_instruction);
            int x1 = x + _cell_edge_length / 4;
            float y1 = y + _cell_edge_length / 2 - nameSize.Height / 2;
            bool validOp = false;
            // One-character signs: =, > and < compare the two values. &, | and ^ treat each value
            // as true when it is non-zero and combine the results logically, not bitwise. For
            // example, & with 4 and 2 holds because both values are non-zero, even though 4 & 2 in
            // bits is 0. Any other character leaves validOp false and reads no values.
            if (sign.Length == 1)
            {
                switch (sign[0])
                {
                    case '=':
                        if (vals[0] == vals[1])
                        {
                            validOp = true;
                        }

                        break;
                    case '>':
                        if (vals[0] > vals[1])
                        {
                            validOp = true;
                        }

                        break;
                    case '<':
                        if (vals[0] < vals[1])
                        {
                            validOp = true;
                        }

                        break;
                    case '&':
                        if ((vals[0] != 0) & (vals[1] != 0))
                        {
                            validOp = true;
                        }

                        break;
                    case '|':
                        if ((vals[0] != 0) | (vals[1] != 0))
                        {
                            validOp = true;
                        }

                        break;
                    case '^':
                        if ((vals[0] != 0) ^ (vals[1] != 0))
                        {
                            validOp = true;
                        }

                        break;
                }
            }
            else if (sign.Length == 2)
            {
                // Two-character signs: <= and >= are recognised by their trailing '=', and <>
                // means not equal. Any other pair, and any sign of another length, leaves validOp
                // false. For "<=" with values 3 and 5, the test holds.
                if (sign[1] == '=')
                {
                    switch (sign[0])
                    {
                        case '<':
                            if (vals[0] <= vals[1])
                            {
                                validOp = true;
                            }

                            break;
                        case '>':
                            if (vals[0] >= vals[1])
                            {
                                validOp = true;
                            }

                            break;
                    }
                }
                else if ((sign[0] == '<') && (sign[1] == '>'))
                {
                    if (vals[0] != vals[1])
                    {
                        validOp = true;
                    }
                }
            }

            // The highlight is filled before the sign text is drawn, so the text stays visible on
            // top. Its size is fixed at 15 by 15 pixels for one character and 30 by 15 otherwise,
            // regardless of the cell edge.
            if (validOp)
            {
                var rectBrush = Brushes.LightGreen;
                if (sign.Length == 1)
                {
                    _drawing_graphic.FillRectangle(rectBrush, x1, y1, 15, 15);
                }
                else
                {
                    _drawing_graphic.FillRectangle(rectBrush, x1, y1, 30, 15);
                }
            }

            _drawing_graphic.DrawString(sign, font, drawBrush, x1, y1);

            // From here on, the lead and opening bar are drawn exactly as in draw_operation_sign.
            x1 = x;
            int x2 = x1 + _cell_edge_length / 5;
            y1 = y + _cell_edge_length / 2;
            float y2 = y1;
            _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

            x1 = x + _cell_edge_length / 5;
            x2 = x1;
            y1 = y + dy + _cell_edge_length / 4;
            y2 = y - dy + _cell_edge_length * 3 / 4;
            _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
        }

        /// <summary>
        /// Places operand i in cell i + 1 after the sign cell: its name on the mid-line and its
        /// comment near the top, both dy pixels in from the cell's left edge. With a 50 px edge, x
        /// = 50 and two operands, the names start at x = 105 and x = 155.
        /// </summary>
        private void draw_word_operands(
            int x,
            int y,
            IReadOnlyList<OperandInfo> operands,
            SizeF nameSize,
            Font font,
            Brush drawBrush,
            int dy,
            int dx,
            Pen pen)
        {
            int M = operands.Count;
            for (int i = 0; i < M; i++)
            {
                // A null comment list, or one with fewer entries than operands, leaves this
                // operand's comment empty instead of failing.
                string comment = string.Empty;
                if (_operand_comments != null)
                {
                    if (_operand_comments.Count > i)
                    {
                        comment = _operand_comments[i];
                    }
                }

                int x1 = x + _cell_edge_length * (i + 1) + dy;
                int y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name,
                    font, drawBrush, x1, y1);
                SizeF commentSize = _drawing_graphic.MeasureString(comment, font);
                x1 = x + _cell_edge_length * (i + 1) + dy;
                // The comment's top is placed half of its own measured height below the cell top,
                // so taller text sits lower.
                float y1f = y + commentSize.Height / 2;
                _drawing_graphic.DrawString(comment,
                    font, drawBrush, x1, y1f);

                // The closing bar and outgoing lead are drawn only after the last operand, at the
                // right end of cell M + 1. In the example above, the bar sits at 250 minus the
                // line width minus 2, and the lead ends at 250. With no operands the loop never
                // runs, so neither is drawn.
                if (i == (M - 1))
                {
                    x1 = x + _cell_edge_length * (i + 2) - _line_width - dx;
                    int x2 = x1;
                    int y2 = y + dy + _cell_edge_length / 4;
                    int y3 = y - dy + _cell_edge_length * 3 / 4;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);

                    x1 = x + _cell_edge_length * (i + 2) - _line_width - dx;
                    x2 = x + _cell_edge_length * (i + 2);
                    y2 = y + _cell_edge_length / 2;
                    y3 = y2;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);
                }
            }
        }

        /// <summary>
        /// Same layout as draw_word_operands, with each operand's value vals[i] printed along the
        /// bottom of its cell, one text height above the lower edge; vals needs an entry for every
        /// operand.
        /// </summary>
        private void draw_word_operands_debug(
            int x,
            int y,
            IReadOnlyList<OperandInfo> operands,
            SizeF nameSize,
            Font font,
            Brush drawBrush,
            int dy,
            int dx,
            Pen pen,
            List<int> vals)
        {
            int M = operands.Count;
            for (int i = 0; i < M; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null)
                {
                    if (_operand_comments.Count > i)
                    {
                        comment = _operand_comments[i];
                    }
                }

                int x1 = x + _cell_edge_length * (i + 1) + dy;
                int y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name,
                    font, drawBrush, x1, y1);
                SizeF commentSize = _drawing_graphic.MeasureString(comment, font);
                x1 = x + _cell_edge_length * (i + 1) + dy;
                float y1f = y + commentSize.Height / 2;
                _drawing_graphic.DrawString(comment,
                    font, drawBrush, x1, y1f);
                x1 = x + _cell_edge_length * (i + 1) + dy;
                // The value line sits one letter height above the cell's lower edge, below the
                // name that is centred on the mid-line.
                y1 = (int)(y + _cell_edge_length - nameSize.Height);
                _drawing_graphic.DrawString(vals[i].ToString(),
                    font, drawBrush, x1, y1);
                if (i == (M - 1))
                {
                    x1 = x + _cell_edge_length * (i + 2) - _line_width - dx;
                    int x2 = x1;
                    int y2 = y + dy + _cell_edge_length / 4;
                    int y3 = y - dy + _cell_edge_length * 3 / 4;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);

                    x1 = x + _cell_edge_length * (i + 2) - _line_width - dx;
                    x2 = x + _cell_edge_length * (i + 2);
                    y2 = y + _cell_edge_length / 2;
                    y3 = y2;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);
                }
            }
        }

        /// <summary>
        /// Double-word operands take two cells each: operand i starts at x + edge + 2·i·edge + dx.
        /// With a 50 px edge, x = 50 and two operands, the names start at 102 and 202.
        /// </summary>
        private void draw_double_word_operands(
            int x,
            int y,
            IReadOnlyList<OperandInfo> operands,
            SizeF nameSize,
            Font font,
            Brush drawBrush,
            int dy,
            int dx,
            Pen pen)
        {
            int M = operands.Count;
            for (int i = 0; i < M; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null)
                {
                    if (_operand_comments.Count > i)
                    {
                        comment = _operand_comments[i];
                    }
                }

                int x1 = x + _cell_edge_length
                        + 2 * i * _cell_edge_length + dx;
                int y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name,
                    font, drawBrush, x1, y1);
                SizeF commentSize = _drawing_graphic.MeasureString(comment, font);
                x1 = x + _cell_edge_length
                        + 2 * i * _cell_edge_length + dx;
                float y1f = y + commentSize.Height / 2;
                _drawing_graphic.DrawString(comment,
                    font, drawBrush, x1, y1f);
                // The closing bar sits just before x + edge + 2·edge·M, which here is 300 minus
                // the line width minus 2, and the outgoing lead runs from it to 300. x1 keeps the
                // bar's position and serves as the lead's start.
                if (i == (M - 1))
                {
                    x1 = x + _cell_edge_length
                    + 2 * _cell_edge_length * (i + 1) - _line_width - dx;
                    int x2 = x1;
                    int y2 = y + dy + _cell_edge_length / 4;
                    int y3 = y - dy + _cell_edge_length * 3 / 4;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);
                    x2 = x + _cell_edge_length
                    + 2 * _cell_edge_length
                    * (i + 1);
                    y2 = y + _cell_edge_length / 2;
                    y3 = y2;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);
                }
            }
        }

        /// <summary>
        /// Same as draw_double_word_operands, with vals[i] printed at the bottom of each two-cell
        /// operand span; vals needs an entry per operand.
        /// </summary>
        private void draw_double_word_operands_debug(
            int x,
            int y,
            IReadOnlyList<OperandInfo> operands,
            SizeF nameSize,
            Font font,
            Brush drawBrush,
            int dy,
            int dx,
            Pen pen,
            List<int> vals)
        {
            int M = operands.Count;
            for (int i = 0; i < M; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null)
                {
                    if (_operand_comments.Count > i)
                    {
                        comment = _operand_comments[i];
                    }
                }

                int x1 = x + _cell_edge_length
                        + 2 * i * _cell_edge_length + dx;
                int y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name,
                    font, drawBrush, x1, y1);
                SizeF commentSize = _drawing_graphic.MeasureString(comment, font);
                x1 = x + _cell_edge_length
                        + 2 * i * _cell_edge_length + dx;
                float y1f = y + commentSize.Height / 2;
                _drawing_graphic.DrawString(comment,
                    font, drawBrush, x1, y1f);
                x1 = x + _cell_edge_length
                        + 2 * i * _cell_edge_length + dx;
                y1 = (int)(y + _cell_edge_length - nameSize.Height);
                _drawing_graphic.DrawString(vals[i].ToString(),
                    font, drawBrush, x1, y1);
                if (i == (M - 1))
                {
                    x1 = x + _cell_edge_length
                    + 2 * _cell_edge_length * (i + 1) - _line_width - dx;
                    int x2 = x1;
                    int y2 = y + dy + _cell_edge_length / 4;
                    int y3 = y - dy + _cell_edge_length * 3 / 4;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);
                    x2 = x + _cell_edge_length
                    + 2 * _cell_edge_length
                    * (i + 1);
                    y2 = y + _cell_edge_length / 2;
                    y3 = y2;
                    _drawing_graphic.DrawLine(pen, x1, y2, x2, y3);
                }
            }
        }
    }

    /// <summary>
    /// Contact drawn as two leads and two plates with a diagonal stroke across the gap between
    /// them; unlike the other shapes in this file, the class is public.
    /// </summary>
    public class NormallyClosedShape : CellMapPainter
    {
        /// <summary>
        /// Only stores the position, instruction and comment in inherited fields for Draw and
        /// DrawDebug to use.
        /// </summary>
        public NormallyClosedShape(
            CellMapPosition position,
            string instruction,
            string comment)
        {
            _device_position = position;
            _instruction = instruction;
            _comment = comment;
        }

        public override void Draw(Color color)
        {
            using (var pen = new Pen(color, _line_width))
            {
                int dx = _cell_edge_length / 10;
                int halfDx = dx / 2;
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length;
                int x1 = x;
                int y1 = y + _cell_edge_length / 2;
                int x2 = x1 + _cell_edge_length * 2 / 5;
                int y2 = y1;
                // Left lead over the first two fifths at mid-height; the right lead that follows
                // covers the last two fifths.
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                x1 = x + _cell_edge_length * 3 / 5;
                y1 = y + _cell_edge_length / 2;
                x2 = x + _cell_edge_length;
                y2 = y1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                x1 = x + _cell_edge_length * 2 / 5;
                y1 = y + dx + _cell_edge_length / 4;
                x2 = x1;
                y2 = y - dx + _cell_edge_length * 3 / 4;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);
                // The right plate reuses y1 and y2 from the left plate. The diagonal after it runs
                // from the lower end near the left plate to the upper end near the right plate,
                // each end halfDx inside a plate: (72, 32) to (78, 17) for a 50 px edge at x = 50,
                // y = 0.
                x1 = x + _cell_edge_length * 3 / 5;
                x2 = x1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                // Normally Closed
                _drawing_graphic.DrawLine(pen,
                    x + halfDx + _cell_edge_length * 2 / 5,
                    y - dx + _cell_edge_length * 3 / 4,
                    x - halfDx + _cell_edge_length * 3 / 5,
                    y + dx + _cell_edge_length / 4);

                // Both helpers receive the cell origin, not the contact coordinates.
                draw_input_io_name(x, y);
                draw_io_comment(x, y);
            }
        }

        /// <summary>
        /// Same picture as Draw, with a possible green fill behind the contact; only vals[0] is
        /// read, so the list needs at least one entry.
        /// </summary>
        public override void DrawDebug(Color color, List<int> vals)
        {
            using (var pen = new Pen(color, _line_width))
            {
                int dx = _cell_edge_length / 10;
                int halfDx = dx / 2;
                int x = (_device_position.Column + 1) * _cell_edge_length;
                int y = _device_position.Row * _cell_edge_length;
                int x1 = x;
                int y1 = y + _cell_edge_length / 2;
                int x2 = x1 + _cell_edge_length * 2 / 5;
                int y2 = y1;

                var b = Brushes.LightGreen;

                // The highlight covers the plates' bounding box grown by 3 px on every side. With
                // a 50 px edge at x = 50, y = 0, the plates span x 70 to 80 and y 17 to 32, so the
                // fill covers x 67 to 83 (width 16) and y 14 to 35 (height 21). The pad is fixed
                // in pixels and does not scale with the edge.
                var pad = 3;
                var xl = x + _cell_edge_length * 2 / 5 - pad;
                var xw = x + _cell_edge_length * 3 / 5 - xl + pad;
                var yl = y + dx + _cell_edge_length / 4 - pad;
                var yh = y - dx + _cell_edge_length * 3 / 4 - yl + pad;

                // The fill appears only when vals[0] is zero. It is drawn before any line, so
                // every stroke of the symbol stays on top of it.
                if (vals[0] == 0)
                {
                    _drawing_graphic.FillRectangle(b, xl, yl, xw, yh);
                }

                // These leads match the ones in Draw, over the first and last two fifths at
                // mid-height.
                _drawing_graphic.DrawLine(pen, x, y + _cell_edge_length / 2, x + _cell_edge_length * 2 / 5, y + _cell_edge_length / 2);
                _drawing_graphic.DrawLine(pen, x + _cell_edge_length * 3 / 5, y + _cell_edge_length / 2, x + _cell_edge_length, y + _cell_edge_length / 2);

                x1 = x + _cell_edge_length * 2 / 5;
                y1 = y + dx + _cell_edge_length / 4;
                x2 = x1;
                y2 = y - dx + _cell_edge_length * 3 / 4;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                x1 = x + _cell_edge_length * 3 / 5;
                x2 = x1;
                _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

                // Normally Closed
                _drawing_graphic.DrawLine(pen,
                    x + halfDx + _cell_edge_length * 2 / 5,
                    y - dx + _cell_edge_length * 3 / 4,
                    x - halfDx + _cell_edge_length * 3 / 5,
                    y + dx + _cell_edge_length / 4);

                // These are the same helper calls as in Draw, given the cell origin.
                draw_input_io_name(x, y);
                draw_io_comment(x, y);
            }
        }
    }
}
