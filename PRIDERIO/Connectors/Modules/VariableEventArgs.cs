/*
 * Event data carrying a comment string and an Instruction statement.
 */
using System;
using ZALVOVAN;

namespace PRIDERIO.Connectors.Modules
{
    public class VariableEventArgs : EventArgs
    {
        public string Comment;
        public Instruction Statement;
    }
}
