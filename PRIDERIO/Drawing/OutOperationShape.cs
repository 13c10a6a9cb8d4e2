/*
 * Draws a function-block instruction across several cells. The first cell holds a lead-in wire and
 * a box with the function name. After it comes one box per operand, with the operand name inside
 * and its comment along the top of the row. Word_OUT and Word_IN instructions get one-cell operand
 * boxes, and every other instruction type gets two-cell boxes. DrawDebug follows the same path but
 * also prints each operand's current value below its box, read from vals by operand index. Lines
 * use the given colour, while all text is black.
 */
using System.Collections.Generic;
using System.Drawing;
using PRIDERIO.DeviceMap;
using ZALVOVAN;
using PLCEnums;

namespace PRIDERIO.Drawing
{
    internal class OutOperationShape : CellMapPainter
    {
        /// <summary>
        /// Comments are matched to operands by index. The list may be null or shorter than the
        /// operands, and any missing comment is drawn as an empty string.
        /// </summary>
        private readonly List<string> _operand_comments;

        public OutOperationShape(CellMapPosition position, string instruction, List<string> operandComments)
        {
            _device_position = position;
            _instruction = instruction;
            _operand_comments = operandComments;
        }

        public override void Draw(Color color)
        {
            // The font size follows the cell edge, so the text scales with the grid.
            var largeSymbolFont = _cell_edge_length / _font_scale;

            using (var drawingPen = new Pen(color, _line_width))
                using (var font = new Font("Times New Roman", largeSymbolFont, FontStyle.Regular))
                    using (var drawBrush = new SolidBrush(Color.Black))
                    {
                        // The height of "A" is used as the line height for every name and value
                        // placed below; its width is not used.
                        SizeF nameSize = _drawing_graphic.MeasureString("A", font);

                        var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                        var cellOriginY = _device_position.Row * _cell_edge_length;
                        string functionName = PLCUtilities.GetFunctionName(_instruction);

                        draw_function_name(cellOriginX, cellOriginY, functionName, font, drawBrush, nameSize, drawingPen);

                        var operands = PLCUtilities.GetOperands(_instruction);

                        var instType = PLCUtilities.GetInstructionType(_instruction);

                        // This type test is the only thing that chooses between the one-cell and
                        // two-cell operand layouts.
                        if (instType == InstructionType.Word_OUT || instType == InstructionType.Word_IN)
                            draw_word_operands(cellOriginX, cellOriginY, operands, nameSize, font, drawBrush, drawingPen);
                        else
                            draw_double_word_operands(cellOriginX, cellOriginY, operands, nameSize, font, drawBrush, drawingPen);
                    }
        }

        public override void DrawDebug(Color color, List<int> vals)
        {
            var largeSymbolFont = _cell_edge_length / _font_scale;

            using (var drawingPen = new Pen(color, _line_width))
                using (var font = new Font("Times New Roman", largeSymbolFont, FontStyle.Regular))
                    using (var drawBrush = new SolidBrush(Color.Black))
                    {
                        SizeF nameSize = _drawing_graphic.MeasureString("A", font);

                        var cellOriginX = (_device_position.Column + 1) * _cell_edge_length;
                        var cellOriginY = _device_position.Row * _cell_edge_length;
                        string functionName = PLCUtilities.GetFunctionName(_instruction);

                        draw_function_name(cellOriginX, cellOriginY, functionName, font, drawBrush, nameSize, drawingPen);

                        var operands = PLCUtilities.GetOperands(_instruction);

                        var instType = PLCUtilities.GetInstructionType(_instruction);

                        // vals must have at least as many entries as the instruction has operands,
                        // because each value is read at its operand's index.
                        if (instType == InstructionType.Word_OUT || instType == InstructionType.Word_IN)
                            draw_word_operands_debug(cellOriginX, cellOriginY, operands, nameSize, font, drawBrush, drawingPen, vals);
                        else
                            draw_double_word_operands_debug(cellOriginX, cellOriginY, operands, nameSize, font, drawBrush, drawingPen, vals);
                    }
        }

        /// <summary>
        /// Lays out the first cell: a lead-in wire across its first fifth at mid-height, then a box
        /// over the remaining four fifths. The box's right side meets the first operand box at x +
        /// edge. Example with edge 50: halfFieldLength is 5 and leadingEdge is 2. The wire runs 0
        /// to 10, the box starts at (10, 14) with width 40 and height 20, and the name starts at x
        /// = 12.
        /// </summary>
        private static void draw_function_name(int x, int y, string functionName, Font font, Brush drawBrush, SizeF nameSize, Pen pen)
        {
            int halfFieldLength = _cell_edge_length / 10;
            int leadingEdge = halfFieldLength / 2;

            float xfunc = x + _cell_edge_length / 5 + leadingEdge;
            // Centres the name vertically by subtracting half the measured text height from the
            // mid-line.
            float yfunc = y + _cell_edge_length / 2 - nameSize.Height / 2;
            _drawing_graphic.DrawString(functionName, font, drawBrush, xfunc, yfunc);

            int x1 = x;
            int y1 = y + _cell_edge_length / 2;
            int x2 = x + _cell_edge_length / 5;
            int y2 = y1;
            _drawing_graphic.DrawLine(pen, x1, y1, x2, y2);

            x1 = x + _cell_edge_length / 5;
            y1 = y + _cell_edge_length / 4 + halfFieldLength / 2;
            int width = _cell_edge_length * 4 / 5;
            int height = _cell_edge_length / 2 - halfFieldLength;

            _drawing_graphic.DrawRectangle(pen, x1, y1, width, height);
        }

        private void draw_word_operands(int x, int y, IReadOnlyList<OperandInfo> operands, SizeF nameSize, Font font, Brush drawBrush, Pen pen)
        {
            int operandsCount = operands.Count;
            int halfFieldLength = _cell_edge_length / 10;
            int leadingEdge = halfFieldLength / 2;
            int x1;
            int y1;

            for (int i = 0; i < operandsCount; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null && _operand_comments.Count > i)
                    comment = _operand_comments[i];

                // Operand boxes are one cell wide and touch each other. With edge 50, operand 0
                // spans x + 50 to x + 150 minus 50, that is x + 50 to x + 100, and operand 1 spans
                // x + 100 to x + 150. They use the same top and height as the function box.
                x1 = x + _cell_edge_length + _cell_edge_length * i;
                y1 = y + _cell_edge_length / 4 + halfFieldLength / 2;
                int width = _cell_edge_length;
                int height = _cell_edge_length / 2 - halfFieldLength;
                _drawing_graphic.DrawRectangle(pen, x1, y1, width, height);

                // The name is indented a tenth of a cell inside its box. The comment starts at
                // half that indent, at the top of the cell.
                x1 = x + _cell_edge_length * (i + 1) + halfFieldLength;
                y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name, font, drawBrush, x1, y1);

                x1 = x + _cell_edge_length * (i + 1) + leadingEdge;
                y1 = y;
                _drawing_graphic.DrawString(comment, font, drawBrush, x1, y1);
            }
        }

        private void draw_word_operands_debug(int x, int y, IReadOnlyList<OperandInfo> operands, SizeF nameSize, Font font, Brush drawBrush, Pen pen, List<int> vals)
        {
            int operandsCount = operands.Count;
            int halfFieldLength = _cell_edge_length / 10;
            int leadingEdge = halfFieldLength / 2;
            int x1;
            int y1;

            for (int i = 0; i < operandsCount; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null && _operand_comments.Count > i)
                    comment = _operand_comments[i];

                x1 = x + _cell_edge_length + _cell_edge_length * i;
                y1 = y + _cell_edge_length / 4 + halfFieldLength / 2;
                int width = _cell_edge_length;
                int height = _cell_edge_length / 2 - halfFieldLength;
                _drawing_graphic.DrawRectangle(pen, x1, y1, width, height);

                x1 = x + _cell_edge_length * (i + 1) + halfFieldLength;
                y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name, font, drawBrush, x1, y1);

                x1 = x + _cell_edge_length * (i + 1) + leadingEdge;
                y1 = y;
                _drawing_graphic.DrawString(comment, font, drawBrush, x1, y1);

                x1 = x + _cell_edge_length * (i + 1) + leadingEdge;
                y1 = (int)(y + _cell_edge_length - nameSize.Height);
                // The value is placed at y + edge − text height, so its text ends at the bottom of
                // the cell, below the box.
                _drawing_graphic.DrawString(vals[i].ToString(), font, drawBrush, x1, y1);
            }
        }

        private void draw_double_word_operands(int x, int y, IReadOnlyList<OperandInfo> operands, SizeF nameSize, Font font, Brush drawBrush, Pen pen)
        {
            int operandsCount = operands.Count;
            int halfFieldLength = _cell_edge_length / 10;
            int leadingEdge = halfFieldLength / 2;
            int x1;
            int y1;

            for (int i = 0; i < operandsCount; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null && _operand_comments.Count > i)
                    comment = _operand_comments[i];

                // Each operand takes two cells. With edge 50, operand 0 spans x + 50 to x + 150
                // and operand 1 spans x + 150 to x + 250.
                x1 = x + _cell_edge_length + 2 * i * _cell_edge_length;
                y1 = y + _cell_edge_length / 4 + halfFieldLength / 2;
                int width = 2 * _cell_edge_length;
                int height = _cell_edge_length / 2 - halfFieldLength;
                _drawing_graphic.DrawRectangle(pen, x1, y1, width, height);

                // Names here are indented by leadingEdge only, unlike the tenth-of-a-cell indent
                // in the word layout.
                x1 = x + _cell_edge_length + 2 * i * _cell_edge_length + leadingEdge;
                y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name, font, drawBrush, x1, y1);

                x1 = x + _cell_edge_length + 2 * i * _cell_edge_length + leadingEdge;
                y1 = y;
                _drawing_graphic.DrawString(comment, font, drawBrush, x1, y1);
            }
        }

        private void draw_double_word_operands_debug(int x, int y, IReadOnlyList<OperandInfo> operands, SizeF nameSize, Font font, Brush drawBrush, Pen pen, List<int> vals)
        {
            int operandsCount = operands.Count;
            int halfFieldLength = _cell_edge_length / 10;
            int leadingEdge = halfFieldLength / 2;
            int x1;
            int y1;

            for (int i = 0; i < operandsCount; i++)
            {
                string comment = string.Empty;
                if (_operand_comments != null && _operand_comments.Count > i)
                    comment = _operand_comments[i];

                x1 = x + _cell_edge_length + 2 * i * _cell_edge_length;
                y1 = y + _cell_edge_length / 4 + halfFieldLength / 2;
                int width = 2 * _cell_edge_length;
                int height = _cell_edge_length / 2 - halfFieldLength;
                _drawing_graphic.DrawRectangle(pen, x1, y1, width, height);

                x1 = x + _cell_edge_length + 2 * i * _cell_edge_length + leadingEdge;
                y1 = (int)(y + _cell_edge_length / 2 - nameSize.Height / 2);
                _drawing_graphic.DrawString(operands[i].Name, font, drawBrush, x1, y1);

                x1 = x + _cell_edge_length + 2 * i * _cell_edge_length + leadingEdge;
                y1 = y;
                _drawing_graphic.DrawString(comment, font, drawBrush, x1, y1);

                // edge × (2i + 1) equals the box's left side, edge + 2i × edge, so the value lines
                // up under the operand name.
                x1 = x + _cell_edge_length * (2 * i + 1) + leadingEdge;
                y1 = (int)(y + _cell_edge_length - nameSize.Height);
                _drawing_graphic.DrawString(vals[i].ToString(), font, drawBrush, x1, y1);
            }
        }
    }
}
