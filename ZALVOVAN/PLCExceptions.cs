/*
 * Declares the exception types that report malformed PLC input, each a serializable Exception with
 * a parameterless constructor and a message constructor. Within these files, KnIOInfo throws
 * InvalidKnIOException, the SingleIOTypes classes throw InvalidIONumberException for numbers above
 * their bound, and PLCUtilities wraps failures in InvalidApplicationInstructionException.
 * PLCExceptions itself has no members.
 */
using System;

namespace ZALVOVAN
{

    class PLCExceptions
    {
    }

    [Serializable]
    public class InvalidIONumberException : Exception
    {
        public InvalidIONumberException()
        { }

        public InvalidIONumberException(string message) : base(message)
        { }
    }

    [Serializable]
    public class InvalidKnIOException : Exception
    {
        public InvalidKnIOException()
        { }

        public InvalidKnIOException(string message) : base(message)
        { }
    }

    [Serializable]
    public class InvalidVZmodifiedIOException : Exception
    {
        public InvalidVZmodifiedIOException()
        { }

        public InvalidVZmodifiedIOException(string message) : base(message)
        { }
    }

    [Serializable]
    public class InvalidApplicationFunctionNameException : Exception
    {
        public InvalidApplicationFunctionNameException()
        { }

        public InvalidApplicationFunctionNameException(string message) : base(message)
        { }
    }

    [Serializable]
    public class InvalidApplicationInstructionException : Exception
    {
        public InvalidApplicationInstructionException()
        { }

        public InvalidApplicationInstructionException(string message) : base(message)
        { }
    }

    [Serializable]
    public class InvalidBasicInstructionException : Exception
    {
        public InvalidBasicInstructionException()
        { }

        public InvalidBasicInstructionException(string message) : base(message)
        { }
    }
}
