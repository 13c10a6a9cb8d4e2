/*
 * Declares a covariant contract with single and bulk modification methods, Modify and ModifyAll,
 * each returning Tout.
 */
namespace FindReplaceInterface
{
    public interface IModify<out Tout>
    {
        Tout Modify();
        Tout ModifyAll();
    }
}
