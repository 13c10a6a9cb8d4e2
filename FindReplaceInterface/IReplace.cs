/*
 * Declares replacement methods that take a TIn element, contravariant in TIn and covariant in the
 * Tout result, with an index overload.
 */
namespace FindReplaceInterface
{
    public interface IReplace<in TIn, out Tout>
    {
        Tout Replace(TIn replaceElement);
        Tout Replace(TIn replaceElement, int index);
        Tout ReplaceAll(TIn replaceElement);
    }
}
