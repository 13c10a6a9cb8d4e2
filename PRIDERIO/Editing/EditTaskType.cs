/*
 * Names edit task kinds: NULL as the default, add and delete pairs for devices, vertical links,
 * comments, left labels and rows, then replace, replace-all and adding a device comment.
 */
namespace PRIDERIO.Editing
{
    public enum EditTaskType
    {
        NULL,
        ADD_DEVICES,
        DELETE_DEVICES,
        ADD_VERTICAL_LINKS,
        DELETE_VERTICAL_LINKS,
        ADD_COMMENTS,
        DELETE_COMMENTS,
        ADD_LEFT_LABEL,
        DELETE_LEFT_LABEL,
        ADD_ROWS,
        DELETE_ROWS,
        REPLACE,
        REPLACEALL,
        ADD_DEVICE_COMMENT,
    }
}
