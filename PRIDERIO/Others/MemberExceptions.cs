/*
 * Declares the exception types used for invalid device inserts, null devices, clipboard
 * operations, sub-function errors, device drawing errors and instruction insertion. Each one only
 * forwards an optional message to Exception and adds no data of its own. All of them are marked
 * Serializable. MemberExceptions itself is an empty class.
 */
using System;

namespace PRIDERIO.Others
{
    class MemberExceptions { }
    /// <summary>
    /// This is the only type here without a parameterless constructor, so it can only be created
    /// with a message.
    /// </summary>
    [Serializable]
    public class InvalidDeviceInsertException : Exception
    {
        public InvalidDeviceInsertException(String message)
            : base(message)
        { }
    }

    [Serializable]
    public class NullDeviceException : Exception
    {
        public NullDeviceException(String message)
            : base(message)
        { }

        public NullDeviceException()
        { }
    }

    [Serializable]
    public class InvalidClipboardOperationException : Exception
    {
        public InvalidClipboardOperationException(String message)
            : base(message)
        { }

        public InvalidClipboardOperationException()
        { }
    }

    [Serializable]
    public class SubFunctionErrorException : Exception
    {
        public SubFunctionErrorException(String message)
            : base(message)
        { }

        public SubFunctionErrorException()
        { }
    }

    [Serializable]
    public class DrawDeviceErrorException : Exception
    {
        public DrawDeviceErrorException(String message)
            : base(message)
        { }

        public DrawDeviceErrorException()
        { }
    }

    [Serializable]
    public class InsertInstructionException : Exception
    {
        public InsertInstructionException(String message)
        : base(message)
        { }

        public InsertInstructionException()
        { }
    }
}
