/*
 * Turns a rectangular region of the ladder cell map into a tree of NBlockNode by alternating two
 * dividers. An AND divider cuts a region taller than one row at columns where a vertical link runs
 * down through it, and hands each piece to an OR divider. An OR divider cuts a region wider than
 * one column at rows free of vertical links, and hands each piece back to an AND divider. This
 * continues until a single row or column is left, whose cells become device leaf nodes. The cell
 * map and the recursion controller are static and shared by every divider, so SetCellMap and
 * ResetRecursionController must run before the first divider is created.
 */
using System.Collections.Generic;
using PRIDERIO.DeviceMap;
using PRIDERIO.Others;
using PRIDERIO.Utilities;
using PLCEnums;

namespace PRIDERIO.Compiler
{
    public abstract class LadderBlockDivider
    {
        /// <summary>
        /// Static, so one map serves every divider in the tree; device_at and
        /// check_if_vertical_link_at read it, and it is replaced only through SetCellMap.
        /// </summary>
        protected static CellMap _cell_map;
        /// <summary>
        /// Shared by the whole divider tree: Check is called on every factory call, each Divide and
        /// each split step, and Reset clears it, so its count spans one parse when reset first.
        /// </summary>
        protected static RecursionController _recursion_ctrl = new RecursionController(1000u);
        /// <summary>
        /// Region this divider works on, in cell-map rows and columns; set by the AND and OR
        /// constructors and left unset by NullDivider.
        /// </summary>
        protected BlockInfo _block;

        /// <summary>
        /// Every recursion step passes through here, so Check runs once per created divider; block
        /// types other than AND_BLOCK and OR_BLOCK yield a NullDivider, whose Divide returns an
        /// empty list.
        /// </summary>
        public static LadderBlockDivider CreateLadderBlockDivider(BlockType blockType, BlockInfo blockRange)
        {
            _recursion_ctrl.Check();
            switch (blockType)
            {
                case BlockType.AND_BLOCK:
                    return new AndBlockDivider(blockRange);

                case BlockType.OR_BLOCK:
                    return new OrBlockDivider(blockRange);

                default:
                    return new NullDivider();
            }
        }

        public static void SetCellMap(CellMap cellMap)
        {
            _cell_map = cellMap;
        }

        public static void ResetRecursionController()
        {
            _recursion_ctrl.Reset();
        }

        public virtual LinkedList<NBlockNode> Divide()
        {
            return new LinkedList<NBlockNode>();
        }

        protected static DeviceInfo device_at(int row, int col)
        {
            return _cell_map.DeviceAt(new CellMapPosition(row, col));
        }

        /// <summary>
        /// Maps the device kind to the node kind and label; a kind not listed keeps the node from
        /// the parameterless constructor, and in every case the node's Statement is set to the
        /// device's instruction.
        /// </summary>
        protected static NBlockNode create_device_node(DeviceInfo device)
        {
            var new_node = new NBlockNode();
            switch (device.GetDeviceType())
            {
                case DeviceType.Interrupt:
                    new_node = new NBlockNode(BlockType.INCMP_BLOCK, "IC");
                    break;

                case DeviceType.AppIns:
                    new_node = new NBlockNode(BlockType.APPINS_BLOCK, "AI");
                    break;

                case DeviceType.OutCoil:
                    new_node = new NBlockNode(BlockType.OUTPUT_BLOCK, "OUT");
                    break;

                case DeviceType.NByteRegister:
                case DeviceType.X:
                case DeviceType.Y:
                case DeviceType.Z:
                    new_node = new NBlockNode(BlockType.INPUT_BLOCK, "IN");
                    break;
            }
            new_node.Statement = device.Instruction;
            return new_node;
        }

        protected bool check_if_vertical_link_at(int row, int col)
        {
            return _cell_map.VerticalLinkAt(new CellMapPosition(row, col));
        }
    }

    internal class NullDivider : LadderBlockDivider
    {
        public NullDivider()
        {
        }
    }

    internal class AndBlockDivider : LadderBlockDivider
    {
        public AndBlockDivider(BlockInfo block)
        {
            _block = block;
        }

        public override LinkedList<NBlockNode> Divide()
        {
            _recursion_ctrl.Check();
            return divide_block_by_vertical_links();
        }

        /// <summary>
        /// A region taller than one row is cut into column pieces, each wrapped in an OR node;
        /// walking the pieces backwards with AddFirst leaves the list in left-to-right order. A
        /// one-row region becomes leaf nodes, and Top greater than Bottom yields an empty list.
        /// </summary>
        private LinkedList<NBlockNode> divide_block_by_vertical_links()
        {
            _recursion_ctrl.Check();
            var nodeList = new LinkedList<NBlockNode>();
            if (_block.Top < _block.Bottom)
            {
                var blockList = get_divide_block_wrt_column(_block);
                for (var i = blockList.Count - 1; i >= 0; i--)
                {
                    var or_node = create_or_node(blockList[i]);
                    nodeList.AddFirst(or_node);
                }
            }
            else if (_block.Top == _block.Bottom)
            {
                nodeList = create_nodes_in_row(_block);
            }
            return nodeList;
        }

        /// <summary>
        /// Each dividing column closes a piece and the next piece starts one column to its right,
        /// and the remainder up to the original Right is always appended. Example: Left 0, Right 5,
        /// dividing columns 1 and 3 give pieces 0-1, 2-3 and 4-5; with no dividing column the
        /// single piece equals the whole region.
        /// </summary>
        private List<BlockInfo> get_divide_block_wrt_column(BlockInfo block)
        {
            var divideBlockList = new List<BlockInfo>();
            var iter = block.Left;
            foreach (var vertical_link_column in find_vertical_link_columns_divide_block(block))
            {
                var new_block = new BlockInfo(block) {Left = iter, Right = vertical_link_column};
                divideBlockList.Add(new_block);
                iter = vertical_link_column + 1;
            }
            var last_node = new BlockInfo(block) {Left = iter};
            divideBlockList.Add(last_node);
            return divideBlockList;
        }

        /// <summary>
        /// Only columns Left to Right-1 are tested, and a column needs a vertical link on the
        /// region's top row as well as passing the check through the lower rows.
        /// </summary>
        private IEnumerable<int> find_vertical_link_columns_divide_block(BlockInfo block)
        {
            List<int> all_vertical_link_cols = new List<int>();
            for (int col = block.Left; col < block.Right; col++)
            {
                if (check_if_vertical_link_at(block.Top, col) && check_if_can_divide_block_by_vertical_link_at_column(block, col))
                {
                    all_vertical_link_cols.Add(col);
                }
            }
            return all_vertical_link_cols;
        }

        private static NBlockNode create_or_node(BlockInfo block)
        {
            var or_node = new NBlockNode(BlockType.OR_BLOCK, null);
            LadderBlockDivider or_block_divider = CreateLadderBlockDivider(BlockType.OR_BLOCK,
                                                                                     block);
            LinkedList<NBlockNode> block_node_list = or_block_divider.Divide();
            or_node.SetChildren(block_node_list);
            return or_node;
        }

        /// <summary>
        /// The first loop rejects the column when, on an inner row, the vertical link is missing
        /// while some lower row down to Bottom still holds a non-empty cell in this column or the
        /// next. The second loop, bottom-up, throws when a vertical link sits on a row whose cells
        /// below, in this column and the next down to Bottom, are all empty.
        /// </summary>
        private bool check_if_can_divide_block_by_vertical_link_at_column(BlockInfo block, int col)
        {
            for (int row = block.Top + 1; row < block.Bottom; row++)
            {
                if ((!check_if_vertical_link_at(row, col) && check_if_have_horizontal_connection(col, row, block.Bottom)))
                {
                    return false;
                }
            }
            for (int row = block.Bottom - 1; row >= block.Top; row--)
            {
                if ((check_if_vertical_link_at(row, col) && !check_if_have_horizontal_connection(col, row, block.Bottom)))
                {
                    throw new InvalidDeviceArrangementException(string.Format("Invalid link. Row: {0} Col: {1}", row, col));
                }
            }
            return true;
        }

        /// <summary>
        /// Scans right to left so a multi-cell device can be skipped: a device of width 3 found at
        /// column 7 moves col to 5 and the loop goes on at 4. Nodes are added to the front, giving
        /// left-to-right order. Empty cells and SingleShotUp produce no node, but an Empty cell in
        /// the same row as any device or SingleShotUp, or to the right of a horizontal link,
        /// throws.
        /// </summary>
        private LinkedList<NBlockNode> create_nodes_in_row(BlockInfo oneRowBlock)
        {
            LinkedList<NBlockNode> nodeList = new LinkedList<NBlockNode>();
            bool existNode = false;
            bool existNonLink = false;
            bool existSpecialLink = false;
            int nonLinkColumn = 0;
            int nonLinkRow = 0;
            for (int col = oneRowBlock.Right; col >= oneRowBlock.Left; col--)
            {
                var currentDevice = device_at(oneRowBlock.Top, col);
                var deviceType = currentDevice.GetDeviceType();
                switch (deviceType)
                {
                    case DeviceType.Empty:
                        nonLinkColumn = col;
                        nonLinkRow = oneRowBlock.Top;
                        existNonLink = true;
                        break;
                    case DeviceType.SingleShotUp:
                        existSpecialLink = true;
                        break;
                    default:
                        var newNode = create_device_node(currentDevice);
                        col -= currentDevice.GetDeviceWidth() - 1;
                        nodeList.AddFirst(newNode);
                        existNode = true;
                        break;
                }
                // A vertical link is allowed only at the region's rightmost column; after a device
                // skip col is the device's leftmost cell, so that is the cell tested.
                if (col < oneRowBlock.Right && check_if_vertical_link_at(oneRowBlock.Top, col))
                {
                    throw new InvalidDeviceArrangementException(string.Format("Invalid link. Row: {0} Col: {1}", oneRowBlock.Top, col));
                }
                if ((existNonLink && currentDevice.IsHorizontalLink()))
                {
                    throw new InvalidDeviceArrangementException(string.Format("Invalid empty horizontal link. Row: {0} Col: {1}",
                        nonLinkRow, nonLinkColumn));
                }
                if (((existNode || existSpecialLink) && existNonLink))
                {
                    throw new InvalidDeviceArrangementException(string.Format("Invalid empty horizontal link. Row: {0} Col: {1}",
                        nonLinkRow, nonLinkColumn));
                }
            }
            return nodeList;
        }

        /// <summary>
        /// True when any row from fromRow+1 through toRow has a non-empty cell in col or col+1;
        /// false when fromRow is at or past toRow.
        /// </summary>
        private static bool check_if_have_horizontal_connection(int col, int fromRow, int toRow)
        {
            for (int row = fromRow + 1; row <= toRow; row++)
            {
                if (device_at(row, col).GetDeviceType() != DeviceType.Empty
                    || device_at(row, col + 1).GetDeviceType() != DeviceType.Empty)
                {
                    return true;
                }
            }
            return false;
        }
    }

    internal class OrBlockDivider : LadderBlockDivider
    {
        public OrBlockDivider(BlockInfo block)
        {
            _block = block;
        }

        public override LinkedList<NBlockNode> Divide()
        {
            _recursion_ctrl.Check();
            return divide_block_by_horizontal_lines(_block);
        }

        /// <summary>
        /// A region wider than one column is cut into row bands, each wrapped in an AND node and
        /// added backwards to the front so they stay top-to-bottom. A one-column region becomes
        /// leaf nodes; Left greater than Right yields an empty list.
        /// </summary>
        private LinkedList<NBlockNode> divide_block_by_horizontal_lines(BlockInfo block)
        {
            _recursion_ctrl.Check();
            var nodeList = new LinkedList<NBlockNode>();
            if (block.Left < block.Right)
            {
                var blockList = get_divide_block_wrt_row(block);
                for (int i = blockList.Count - 1; i >= 0; i--)
                {
                    var and_node = create_and_node(blockList[i]);
                    nodeList.AddFirst(and_node);
                }
            }
            else if (block.Left == block.Right)
            {
                nodeList = create_nodes_in_column(block);
            }
            return nodeList;
        }

        private static NBlockNode create_and_node(BlockInfo block)
        {
            var and_node = new NBlockNode(BlockType.AND_BLOCK, null);
            LadderBlockDivider and_block_divider = CreateLadderBlockDivider(BlockType.AND_BLOCK,
                                                                                      block);
            LinkedList<NBlockNode> block_node_list = and_block_divider.Divide();
            and_node.SetChildren(block_node_list);
            return and_node;
        }

        /// <summary>
        /// Each qualifying row closes a band that starts just below the previous one. Example: Top
        /// 0, Bottom 3, with rows 1 and 3 qualifying, gives bands 0-1 and 2-3.
        /// </summary>
        private List<BlockInfo> get_divide_block_wrt_row(BlockInfo block)
        {
            var divideBlockInfos = new List<BlockInfo>();
            var iter = block.Top;
            for (int row = block.Top; row <= block.Bottom; row++)
            {
                if (check_if_can_divide_block_by_horizontal_link_at_row(block, row))
                {
                    int new_block_bottom = row;
                    var new_block = new BlockInfo(block) { Top = iter, Bottom = new_block_bottom };
                    divideBlockInfos.Add(new_block);
                    iter = new_block_bottom + 1;
                }
            }
            return divideBlockInfos;
        }

        /// <summary>
        /// A row qualifies when no column from Left to Right-1 has a vertical link; the Right
        /// column is not tested.
        /// </summary>
        private bool check_if_can_divide_block_by_horizontal_link_at_row(BlockInfo block, int row)
        {
            for (int col = block.Left; col < block.Right; col++)
            {
                if (check_if_vertical_link_at(row, col))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the column bottom-up and adds each cell that is neither null nor a horizontal link
        /// to the front, so nodes end up top-to-bottom. A horizontal link is accepted only on the
        /// top row and only when no node was made below it; a top cell of type Empty throws.
        /// </summary>
        private static LinkedList<NBlockNode> create_nodes_in_column(BlockInfo block)
        {
            var nodeList = new LinkedList<NBlockNode>();
            bool have_node = false;
            for (int row = block.Bottom; row >= block.Top; row--)
            {
                var nextDevice = device_at(row, block.Left);
                if (!nextDevice.IsNull() && !nextDevice.IsHorizontalLink())
                {
                    var newNode = create_device_node(nextDevice);
                    nodeList.AddFirst(newNode);
                    have_node = true;
                }
                if (row == block.Top)
                {
                    if (have_node && nextDevice.IsHorizontalLink())
                    {
                        throw new InvalidDeviceArrangementException(string.Format("Invalid horizontal link. Row: {0} Col: {1}", row, block.Left));
                    }
                    if (nextDevice.GetDeviceType() == DeviceType.Empty)
                    {
                        throw new InvalidDeviceArrangementException(string.Format("Invalid device. Row: {0} Col: {1}", row, block.Left));
                    }
                }
                else
                {
                    if (nextDevice.IsHorizontalLink())
                    {
                        throw new InvalidDeviceArrangementException(string.Format("Invalid horizontal link. Row: {0} Col: {1}", row, block.Left));
                    }
                }
            }
            return nodeList;
        }
    }
}
