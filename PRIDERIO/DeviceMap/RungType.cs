/*
 * Classifies a rung by its content; EMPTY, value 0, is the default.
 */
namespace PRIDERIO.DeviceMap
{
    public enum RungType{
        EMPTY,
        DEVICES_WITHOUT_OUTPUT,
        DEVICES_AND_OUTPUT,
        COMMENT,
        END_TYPE
    };
}
