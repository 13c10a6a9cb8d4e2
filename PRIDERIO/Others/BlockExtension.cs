/*
 * Sorts block types into two groups for NBlockNode's tree passes: INPUT and INCMP blocks are
 * inputs, OUTPUT and APPINS blocks are outputs, and every other type is neither.
 */
namespace PRIDERIO.Others
{
    public static class BlockExtension
    {
        public static bool IsOutput(this BlockType blockType)
        {
            return blockType == BlockType.OUTPUT_BLOCK ||
                       blockType == BlockType.APPINS_BLOCK;
        }

        public static bool IsInput(this BlockType blockType)
        {
            return blockType == BlockType.INCMP_BLOCK ||
                       blockType == BlockType.INPUT_BLOCK;
        }
    }
}
