/*
 * Checks the colour helpers: HSV to RGB conversion in both directions, the HSVValue and RGBValue
 * holders, and the ways two colours are mixed, blended, brightened and darkened. AssertRgb
 * compares only red, green and blue, so alpha never affects a result, and the other test classes
 * use it for their pixel checks.
 */
using System.Drawing;
using Xunit;
using ZenriVel.DotNetShared;

namespace ZenriVel.Tests
{
    public class ColorTests
    {
        internal static void AssertRgb(int r, int g, int b, Color c)
        {
            Assert.Equal(new[] { r, g, b }, new[] { (int)c.R, (int)c.G, (int)c.B });
        }

        [Fact]
        public void ColourConversion()
        {
            AssertRgb(255, 0, 0, ColorUtils.HSV2Color(ColorUtils.CreateHSV(0, 1, 1)));
            HSVValue hsv = ColorUtils.Color2HSV(Color.FromArgb(0, 0, 255));
            // Hue is a fraction of the circle from 0 to 1, so blue sits at two thirds.
            Assert.Equal(2.0 / 3.0, hsv.hue, 6);
            Assert.Equal(1.0, hsv.saturation);
            Assert.Equal(1.0, hsv.value);

            HSVValue v = new HSVValue();
            v.SetColor(Color.FromArgb(128, 64, 64));
            // For 128, 64, 64 the saturation is (128 - 64) / 128 = 0.5, and converting back
            // returns the same colour.
            Assert.Equal(0.5, v.saturation, 6);
            AssertRgb(128, 64, 64, v.GetColor());
            v.SetHSV(1.0 / 3.0, 1, 1);
            AssertRgb(0, 255, 0, v.GetColor());

            RGBValue rgb = new RGBValue();
            rgb.SetHue(0.5);
            AssertRgb(0, 255, 255, rgb.GetColor());
            rgb.SetHSV(ColorUtils.CreateHSV(0, 0, 0));
            Assert.True(rgb.IsBlack());
            rgb.SetRGB(1, 2, 3);
            AssertRgb(1, 2, 3, rgb.GetColor());
            rgb.SetColor(Color.Orange);
            AssertRgb(255, 165, 0, rgb.GetColor());

            // The int is read with its low byte as red, so 0x332211 gives red 0x11 and blue 0x33.
            AssertRgb(0x11, 0x22, 0x33, ColorUtils.FromLorColor(0x332211));
        }

        [Fact]
        public void HsvSectorsGreyAndHueOne()
        {
            // Each entry is the colour at the middle of one sixth of the hue circle. The half-way
            // channel comes out as 127 rather than 127.5 rounded up, so values are truncated.
            int[][] expected =
            {
                new[] { 255, 127, 0 }, new[] { 127, 255, 0 }, new[] { 0, 255, 127 },
                new[] { 0, 127, 255 }, new[] { 127, 0, 255 }, new[] { 255, 0, 127 }
            };
            for (int i = 0; i < 6; i++)
            {
                int[] e = expected[i];
                AssertRgb(e[0], e[1], e[2], ColorUtils.HSV2Color(ColorUtils.CreateHSV((i + 0.5) / 6, 1, 1)));
            }
            // Hue 1.0 wraps round to red, the same as hue 0.
            AssertRgb(255, 0, 0, ColorUtils.HSV2Color(ColorUtils.CreateHSV(1.0, 1, 1)));
            // With zero saturation every channel equals the value, so 0.5 gives 127.
            AssertRgb(127, 127, 127, ColorUtils.HSV2Color(ColorUtils.CreateHSV(0.3, 0, 0.5)));
            // Black's saturation comes out as 0.
            Assert.Equal(0, ColorUtils.Color2HSV(Color.Black).saturation);

            RGBValue rgb = new RGBValue();
            rgb.SetHue(1.0);
            AssertRgb(255, 0, 0, rgb.GetColor());
        }

        [Fact]
        public void ColourMixing()
        {
            Color a = Color.FromArgb(200, 100, 0);
            Color b = Color.FromArgb(100, 0, 200);
            // Mix_Average at 25 weights the second colour by 25 percent, so red is 200 + (100 -
            // 200) * 0.25 = 175.
            AssertRgb(175, 75, 50, ColorUtils.MixColors(a, b, MixType.Mix_Average, 25));
            AssertRgb(200, 100, 200, ColorUtils.MixColors(a, b, MixType.Mix_Maximum, 50));
            // MixCompress matches a screen blend: 255 - (255 - 200) * (255 - 100) / 255 = 221.6,
            // truncated to 221, and two whites stay at 255.
            AssertRgb(221, 100, 200, ColorUtils.MixCompress(a, b));
            AssertRgb(200, 100, 200, ColorUtils.MixMax(a, b));
            AssertRgb(150, 50, 100, ColorUtils.Get2ColorBlend(a, b, 0.5));
            AssertRgb(100, 0, 200, ColorUtils.Get2ColorBlend(new ColorPair(a, b), 1.0));
            // Brighten by 50 adds half the gap to 255, so red is 200 + 55 * 0.5 = 227 and green is
            // 100 + 155 * 0.5 = 177 after truncation.
            AssertRgb(227, 177, 127, ColorUtils.Brighten(a, 50));
            // Darken by 0.5 halves each channel.
            AssertRgb(100, 50, 0, ColorUtils.Darken(a, 0.5f));
            Assert.True(ColorUtils.IsBlack(Color.FromArgb(0, 0, 0)));
            Assert.False(ColorUtils.IsBlack(a));
            // The first pair yields about 0.5, and a black second colour yields exactly 1.
            Assert.Equal(0.5f, ColorUtils.ApplyEffectColorToTradLight(Color.FromArgb(255, 128, 0), Color.FromArgb(255, 255, 0)), 2);
            Assert.Equal(1.0f, ColorUtils.ApplyEffectColorToTradLight(Color.Red, Color.Black));
        }

        [Fact]
        public void EachMixTypeWithBlackSides()
        {
            Color a = Color.FromArgb(200, 100, 0);
            Color b = Color.FromArgb(100, 0, 200);
            Color black = Color.Black;

            // Overlay at 50 averages the two colours when both are lit, but a black side lets the
            // other colour through whole.
            AssertRgb(150, 50, 100, ColorUtils.MixColors(a, b, MixType.Mix_Overlay, 50));
            AssertRgb(100, 0, 200, ColorUtils.MixColors(black, b, MixType.Mix_Overlay, 50));
            AssertRgb(200, 100, 0, ColorUtils.MixColors(a, black, MixType.Mix_Overlay, 50));

            // Rt_Hides_Lt gives black when the right colour is lit and gives the left colour when
            // the right one is black, and Rt_Reveals_Lt does the reverse.
            AssertRgb(0, 0, 0, ColorUtils.MixColors(a, b, MixType.Mix_Rt_Hides_Lt, 50));
            AssertRgb(200, 100, 0, ColorUtils.MixColors(a, black, MixType.Mix_Rt_Hides_Lt, 50));

            AssertRgb(200, 100, 0, ColorUtils.MixColors(a, b, MixType.Mix_Rt_Reveals_Lt, 50));
            AssertRgb(0, 0, 0, ColorUtils.MixColors(a, black, MixType.Mix_Rt_Reveals_Lt, 50));

            // Bottom_Top and Left_Right both return the first colour in these calls.
            AssertRgb(200, 100, 0, ColorUtils.MixColors(a, b, MixType.Mix_Bottom_Top, 50));
            AssertRgb(200, 100, 0, ColorUtils.MixColors(a, b, MixType.Mix_Left_Right, 50));

            AssertRgb(255, 255, 255, ColorUtils.MixCompress(Color.White, Color.White));
        }
    }
}
