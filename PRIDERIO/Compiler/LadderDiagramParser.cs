/*
 * Parses one region of a cell map into an NBlockNode tree. It checks the region's top row, resets
 * the dividers' shared recursion count and installs the cell map. It then divides the region under
 * an AND head node, simplifies the tree and marks MPS candidates. The reset and SetCellMap must
 * come before the first divider is made because that state is static.
 */
using PRIDERIO.DeviceMap;
using PRIDERIO.Others;

namespace PRIDERIO.Compiler
{
    public class LadderDiagramParser
    {
        private BlockInfo _block;
        private CellMap _cell_map;

        public LadderDiagramParser(BlockInfo block, CellMap cellMap)
        {
            _block = block;
            _cell_map = cellMap;
        }

        public NBlockNode Parse()
        {
            validate_upward_link();
            var headNode = new NBlockNode(BlockType.AND_BLOCK, null);
            LadderBlockDivider.ResetRecursionController();
            LadderBlockDivider.SetCellMap(_cell_map);
            var divider = LadderBlockDivider.CreateLadderBlockDivider(BlockType.AND_BLOCK,
                                                                                _block);
            headNode.SetChildren(divider.Divide());
            headNode.SimplifyNBlockTree();
            headNode.DetermineMPSCandidates();
            return headNode;
        }

        /// <summary>
        /// The top row must be an end-type row, hold an output, or be empty; with no cell map the
        /// check is skipped.
        /// </summary>
        private void validate_upward_link()
        {
            if (_cell_map == null)
                return;
            var block_top_row = _cell_map.RowAt(_block.Top);
            if (!block_top_row.IsEndTypeRow() && !block_top_row.HaveOutput() && !block_top_row.IsEmpty())
                throw new InvalidDeviceArrangementException(string.Format("Invalid row: {0}", _block.Top));
        }
    }
}
