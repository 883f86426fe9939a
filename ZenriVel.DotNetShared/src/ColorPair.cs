using System.Drawing;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Represents a pair of colors to apply to one or more channels over time.
    /// </summary>
    public struct ColorPair
    {
        public Color startColor;    // initial color sequence value
        public Color endColor;      // final color sequence value

        public ColorPair(Color newStartColor, Color newEndColor)
        {
            this.startColor = newStartColor;
            this.endColor = newEndColor;
        }
    }
}
