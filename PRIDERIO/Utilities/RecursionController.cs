using System;

namespace PRIDERIO.Utilities
{
    /// <summary>
    /// Counts calls to Check and throws once more than the limit have been made since the last
    /// Reset, which bounds a recursion that a malformed input could make endless.
    /// </summary>
    public class RecursionController
    {
        private readonly uint _limit;
        private uint _count;

        public RecursionController(uint limit)
        {
            _limit = limit;
        }

        public void Check()
        {
            _count++;
            if (_count > _limit)
            {
                throw new InvalidOperationException(string.Format("Recursion limit {0} exceeded. ", _limit));
            }
        }

        public void Reset()
        {
            _count = 0;
        }
    }
}
