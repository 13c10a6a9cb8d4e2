/*
 * Drawing contract: draw in a given color, or draw a debug view with a list of integer values.
 */
using System.Collections.Generic;
using System.Drawing;


namespace PRIDERIO.Drawing
{
    public interface IDeviceShape
    {
        void Draw(Color color);
        void DrawDebug(Color color, List<int> vals);
    }
}
