/*
 * Carries a count of new lines to an event handler.
 */
using System;

namespace PRIDERIO.Connectors.Modules
{
    public class AddNewLinesEventArgs : EventArgs
    {
        public int NumberOfNewLines;
    }
}
