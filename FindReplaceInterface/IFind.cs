/*
 * Declares a covariant search contract: Find returns a TOut result, and PreviousFind exposes a
 * read-only TOut alongside it.
 */
namespace FindReplaceInterface
{
    public interface IFind<out TOut>{
        TOut Find();
        TOut PreviousFind { get; }
    }
}
