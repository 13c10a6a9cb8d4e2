/*
 * Internal enum naming form change events; NULL, value 0, is what default(FormTask) yields.
 */
namespace PRIDERIO.Connectors.Modules
{
    enum FormTask
    {
        NULL,
        INDEX_CHANGED,
        COMMENT_CHANGED,
        DESCRIPTION_CHANGED,
        OK_CHANGED,
        CANCEL_CHANGED
    }
}
