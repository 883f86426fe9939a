/*
 * Holds a color as three bytes. It can be loaded from a Color, from HSV through
 * ColorUtils.HSV2Color, or from a hue alone as a fully saturated, full-brightness color. GetColor
 * builds an opaque Color from the bytes.
 */
using System.Drawing;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Three 0-255 bytes representing a pure color
    /// </summary>
    public struct RGBValue
    {
        public byte red, green, blue;

        public Color GetColor()
        {
            return Color.FromArgb(red, green, blue);
        }

        public void SetRGB(byte newR, byte newG, byte newB)
        {
            this.red = newR;
            this.green = newG;
            this.blue = newB;
        }

        public void SetColor(Color color)
        {
            this.red = color.R;
            this.green = color.G;
            this.blue = color.B;
        }

        /// <summary>
        /// Splits hue into six sectors, with f as the position inside one; q rises and qc falls
        /// across the sector while one channel stays 255 and another stays 0. Hue 0.25 gives x 1.5,
        /// i 1, q 128, qc 127, so red 127, green 255, blue 0.
        /// </summary>
        public void SetHue(double hue)
        {
            double x = hue * 6.0;             //convert to 0 to 6
            int i = (int)(x);                 // i = 0 to 5
            double f = x - i;                 // f = 0 to 1
            byte q = (byte)(f * 256.0);       // q = 0 to 255
            byte qc = (byte)(255 - q);        // qc = 255 to 0

            switch (i % 6)
            {
                case 0: this.red = 255; this.green = q; this.blue = 0; break;
                case 1: this.red = qc; this.green = 255; this.blue = 0; break;
                case 2: this.red = 0; this.green = 255; this.blue = q; break;
                case 3: this.red = 0; this.green = qc; this.blue = 255; break;
                case 4: this.red = q; this.green = 0; this.blue = 255; break;
                default: this.red = 255; this.green = 0; this.blue = qc; break;
            }
        }

        public void SetHSV(HSVValue hsv)
        {
            SetColor(ColorUtils.HSV2Color(hsv));
        }

        public bool IsBlack()
        {
            return red == 0 && green == 0 && blue == 0;
        }
    }
}
