/*
 * Declares paired Do and Undo operations, neither of which takes arguments or returns a value.
 */
namespace PRIDERIO.Editing
{
    public interface IDoTask
    {
        void Do();
        void Undo();
    }
}
