/*
 * Converts between Color and 0-to-1 HSVValue, unpacks colors from packed integers, and combines
 * colors by brightening, darkening, ratio or percentage blending, screen-style compression or
 * per-channel maximum. The methods are static and keep no state. MixColors dispatches on MixType
 * to inline averaging or to MixMax, and the ColorPair overload of Get2ColorBlend forwards to the
 * two-color one.
 */
using System;
using System.Drawing;

namespace ZenriVel.DotNetShared
{
    public class ColorUtils
    {
        public static Color HSV2Color(HSVValue hsv)
        {
            double R, G, B;

            // Zero saturation is gray: every channel takes the value, and hue is ignored.
            if (hsv.saturation == 0)		// HSV from 0 to 1
            {
                R = hsv.value;
                G = hsv.value;
                B = hsv.value;
            }
            else
            {
                // Hue is scaled to six sectors; i picks the sector and f is the position inside
                // it. Hue 0.25 gives H 1.5, i 1, f 0.5.
                double H = hsv.hue * 6;			// H from 0 to 6
                int i = (int)H;
                double f = H - i;					// fractional part of h

                double p = hsv.value * (1 - hsv.saturation);
                double q = hsv.value * (1 - hsv.saturation * f);
                double t = hsv.value * (1 - hsv.saturation * (1 - f));

                // i % 6 folds hue 1.0 (i = 6) back to the red sector. With value and saturation 1,
                // the example's sector 1 gives R = q = 0.5, G 1, B 0.
                switch (i % 6)
                {
                    case 0: R = hsv.value; G = t; B = p; break;
                    case 1: R = q; G = hsv.value; B = p; break;
                    case 2: R = p; G = hsv.value; B = t; break;
                    case 3: R = p; G = q; B = hsv.value; break;
                    case 4: R = t; G = p; B = hsv.value; break;
                    default: R = hsv.value; G = p; B = q; break;
                }
            }

            // Convert to Color
            return Color.FromArgb((byte)(R * 255), (byte)(G * 255), (byte)(B * 255));
        }

        /// <summary>
        /// Hue is GetHue's degrees divided by 360; saturation and value come from the largest and
        /// smallest channels. (255, 128, 0) gives saturation 1 and value 1. Black forces saturation
        /// to 0 instead of dividing by zero.
        /// </summary>
        public static HSVValue Color2HSV(Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            return new HSVValue 
            {
                hue = color.GetHue() / 360.0, 
                saturation = (max == 0) ? 0 : 1.0 - (1.0 * min / max), 
                value = max / 255.0 
            };
        }

        public static HSVValue CreateHSV(double newH, double newS, double newV)
        {
            return new HSVValue
            {
                hue = newH, 
                saturation = newS, 
                value = newV
            };
        }

        /// <summary>
        /// Red is the lowest byte, then green, then blue, and any fourth byte is dropped.
        /// 0x00FF8040 gives r 0x40, g 0x80, b 0xFF.
        /// </summary>
        public static Color FromLorColor(int lorColor)
        {
            byte r = (byte)lorColor;
            lorColor >>= 8;
            byte g = (byte)lorColor;
            lorColor >>= 8;
            byte b = (byte)lorColor;

            return Color.FromArgb(r, g, b);
        }

        public static bool IsBlack(Color c)
        {
            return c.R == 0 && c.G == 0 && c.B == 0;
        }

        /// <summary>
        /// Each channel moves toward 255 by pct percent of its headroom, using integer math. R 100
        /// at pct 50 gives 100 + 155*50/100 = 177.
        /// </summary>
        public static Color Brighten(Color c, int pct)
        {
            int rdiff = (255 - c.R) * pct / 100;
            int gdiff = (255 - c.G) * pct / 100;
            int bdiff = (255 - c.B) * pct / 100;

            return Color.FromArgb(c.R + rdiff, c.G + gdiff, c.B + bdiff);
        }

        public static Color Darken(Color c, float factor)
        {
            int r = Convert.ToInt32(factor * c.R);
            int g = Convert.ToInt32(factor * c.G);
            int b = Convert.ToInt32(factor * c.B);
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Screen-style blend: 200 over 100 gives 200 + 100 - 78.125 = 221. Dividing by 256 rather
        /// than 255 gives 255 over 255 as 510 - 254.004, truncated to 255.
        /// </summary>
        private static int CompressChannel(byte b0, byte b1)
        {
            double dBack = b0;
            double dAbove = b1;
            return (int)(dBack + dAbove - (dBack * dAbove / 256.0));
        }

        public static Color MixCompress(Color c0, Color c1)
        {
            return Color.FromArgb(CompressChannel(c0.R, c1.R),
                CompressChannel(c0.G, c1.G),
                CompressChannel(c0.B, c1.B)
            );
        }

        public static Color MixMax(Color c0, Color c1)
        {
            return Color.FromArgb(Math.Max(c0.R, c1.R), Math.Max(c0.G, c1.G), Math.Max(c0.B, c1.B));
        }

        /// <summary>
        /// mixPercent is the weight of c1: 0 keeps c0 and 100 gives c1. Red channels 200 and 100 at
        /// 25 give (200*75 + 100*25)/100 = 175.
        /// </summary>
        public static Color MixColors(Color c0, Color c1, MixType mixType, int mixPercent)
        {
            switch (mixType)
            {
                case MixType.Mix_Average:
                    return Color.FromArgb((c0.R * (100 - mixPercent) + c1.R * mixPercent) / 100,
                        (c0.G * (100 - mixPercent) + c1.G * mixPercent) / 100,
                        (c0.B * (100 - mixPercent) + c1.B * mixPercent) / 100);

                // When one side is black, the other color passes through unchanged; only two lit
                // colors are averaged.
                case MixType.Mix_Overlay:
                    if (IsBlack(c0)) return c1;
                    else if (IsBlack(c1)) return c0;
                    return Color.FromArgb((c0.R * (100 - mixPercent) + c1.R * mixPercent) / 100,
                        (c0.G * (100 - mixPercent) + c1.G * mixPercent) / 100,
                        (c0.B * (100 - mixPercent) + c1.B * mixPercent) / 100);

                // Any lit c1 gives black, while a black c1 breaks out to the final return of c0.
                case MixType.Mix_Rt_Hides_Lt:
                    if (!IsBlack(c1)) return Color.Black;

                    break;

                case MixType.Mix_Rt_Reveals_Lt:
                    if (!IsBlack(c1)) return c0;

                    return Color.Black;

                case MixType.Mix_Maximum:
                    return ColorUtils.MixMax(c0, c1);

                default: break;
            }
            return c0;
        }

        /// <summary>
        /// Moves from c1 toward c2 by ratio of their signed difference, rounded. 100 to 200 at 0.25
        /// gives 125, and 200 to 100 at 0.25 gives 175.
        /// </summary>
        private static byte ChannelBlend(byte c1, byte c2, double ratio)
        {
            return (byte)(c1 + Convert.ToInt32(ratio * (c2 - c1)));
        }

        public static Color Get2ColorBlend(Color c1, Color c2, double ratio)
        {
            return Color.FromArgb(ChannelBlend(c1.R, c2.R, ratio),
                ChannelBlend(c1.G, c2.G, ratio),
                ChannelBlend(c1.B, c2.B, ratio)
            );
        }

        public static Color Get2ColorBlend(ColorPair pair, double ratio)
        {
            return Get2ColorBlend(pair.startColor, pair.endColor, ratio);
        }

        /// <summary>
        /// Computes the color-scaling factor for the given effect color and light color combo. 
        /// </summary>
        /// <param name="effectColor"></param>
        /// <param name="lightColor"></param>
        /// <returns>
        ///     A float [0,1].  1.0 if the light is black.
        /// </returns>
        public static float ApplyEffectColorToTradLight(Color effectColor, Color lightColor)
        {
            // Each channel's ratio is how much of the light's level the effect covers, capped at
            // 1; light channels at 0 count as 1. The smallest ratio wins, so effect (128,255,0) on
            // light (255,255,0) gives about 0.502.
            float rr = (lightColor.R == 0) ? 1.0f : (float)Math.Min(effectColor.R, lightColor.R) / lightColor.R;
            float rg = (lightColor.G == 0) ? 1.0f : (float)Math.Min(effectColor.G, lightColor.G) / lightColor.G;
            float rb = (lightColor.B == 0) ? 1.0f : (float)Math.Min(effectColor.B, lightColor.B) / lightColor.B;
            return Math.Min(Math.Min(rr, rg), rb);
        }
    }
}
