/*
 * Subclasses SlpScales with an empty constructor, adding nothing else.
 */
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    public class SlpAppScales : SlpScales
    {
        public SlpAppScales()
        {

        }
    }
}
