using System.Drawing;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Three double values 0 to 1 representing hue, saturation and value
    ///
    ///     hue [0,1) is a percentage around the color wheel (0 is RED, 0.1666 is YELLOW).
    ///     saturation [0,1] is inverse whiteness (0 is white, 1 is pure color)
    /// </summary>
    public struct HSVValue
    {
        public double hue;
        public double saturation;
        public double value;

        /// <summary>
        /// Overwrites all three fields from color, dropping alpha.
        /// </summary>
        public void SetColor(Color color)
        {
            HSVValue vals = ColorUtils.Color2HSV(color);
            this.hue = vals.hue;
            this.saturation = vals.saturation;
            this.value = vals.value;
        }
        public void SetHSV(double newH, double newS, double newV)
        {
            this.hue = newH;
            this.saturation = newS;
            this.value = newV;
        }

        public Color GetColor()
        {
            return ColorUtils.HSV2Color(this);
        }
    }
}
