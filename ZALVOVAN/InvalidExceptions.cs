/*
 * Declares four exception types, each deriving directly from System.Exception and adding no fields
 * or behaviour of its own, so they differ only by type and catch blocks can tell them apart. Each
 * has the three usual constructors, which pass the message and optional inner exception unchanged
 * to the base class.
 */
namespace ZALVOVAN
{
    [System.Serializable()]
    public class InvalidIOException : System.Exception
    {
        public InvalidIOException() : base() { }
        public InvalidIOException(string message) : base(message) { }
        /// <summary>
        /// The inner exception stays reachable through InnerException when this one wraps an
        /// earlier failure.
        /// </summary>
        public InvalidIOException(string message, System.Exception innerEx) : base(message, innerEx) { }
    }
};

namespace ZALVOVAN
{
    [System.Serializable()]
    public class InvalidPLCFunctionNameException : System.Exception
    {
        public InvalidPLCFunctionNameException() : base() { }
        public InvalidPLCFunctionNameException(string message) : base(message) { }
        public InvalidPLCFunctionNameException(string message, System.Exception innerEx) : base(message, innerEx) { }
    }
};

namespace ZALVOVAN
{
    /// <summary>
    /// Unlike its neighbours, this type's name lacks the Exception suffix.
    /// </summary>
    [System.Serializable()]
    public class InvalidPLCInstructionOperation : System.Exception
    {
        public InvalidPLCInstructionOperation() : base() { }
        public InvalidPLCInstructionOperation(string message) : base(message) { }
        public InvalidPLCInstructionOperation(string message, System.Exception innerEx) :
            base(message, innerEx)
        { }
    }
};

namespace ZALVOVAN
{
    [System.Serializable()]
    public class InvalidPLCInstruction : System.Exception
    {
        public InvalidPLCInstruction() : base() { }
        public InvalidPLCInstruction(string message) : base(message) { }
        public InvalidPLCInstruction(string message, System.Exception innerEx) :
            base(message, innerEx)
        { }
    }
};
