/*
 * Enumerates twelve block kinds, with END_TYPE_BLOCK and NOTHING placed after the ten named
 * blocks, so END_TYPE_BLOCK has value 10 and NOTHING has value 11.
 */
namespace PRIDERIO.Others
{
    public enum BlockType
    {
        INPUT_BLOCK,
        AND_BLOCK,
        OR_BLOCK,
        MPS_BLOCK,
        MRD_BLOCK,
        MPP_BLOCK,
        OUTPUT_BLOCK,
        APPINS_BLOCK,
        INCMP_BLOCK,
        OUT_BLOCK,
        END_TYPE_BLOCK,
        NOTHING
    }
}
