/*
 * Timing contract where Start begins a measurement and Stop ends it, returning a long result.
 */
namespace PRIDERIO.Utilities
{
    public interface IStopwatch
    {
        void Start();
        long Stop();
    }
}
