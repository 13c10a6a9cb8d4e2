/*
 * Lets an object report which EditTaskType describes the action it holds.
 */
namespace PRIDERIO.Editing
{
    public interface IActionInfo
    {
        EditTaskType GetActionType();
    }
}
