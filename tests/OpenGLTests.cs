/*
 * Draws with the OpenGL helpers and the bulb buffer classes into a 200 by 200 GLControl, then
 * checks single read-back pixels. The constructor sets the viewport and clears to black before
 * each test. Pixel reads in GL's bottom-up window coordinates, so y 150 is in the upper half. Draw
 * runs the buffer steps in the order a bulb set needs: create, send vertices, send colours, paint.
 */
using System;
using System.Drawing;
using System.IO;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;
using ZenriVel.DotNetShared;

namespace ZenriVel.Tests
{
    /// <summary>
    /// Draws through a GLControl of 200 by 200 pixels, where NDC x maps to pixel (x + 1) * 100.
    /// </summary>
    public class OpenGLTests : IDisposable
    {
        private readonly GLControl m_control = new GLControl { Size = new Size(200, 200) };

        public OpenGLTests()
        {
            OpenGLUtils.SetupViewport(m_control);
            GL.ClearColor(Color.Black);
            GL.Clear(ClearBufferMask.ColorBufferBit);
        }

        public void Dispose()
        {
            m_control.Dispose();
        }

        private static Color Pixel(int x, int y)
        {
            byte[] px = new byte[4];
            // Finish waits for queued drawing, so the pixel read reflects every earlier call.
            GL.Finish();
            // Window coordinates start at the bottom left, and the fourth, alpha byte is ignored.
            GL.ReadPixels(x, y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, px);
            return Color.FromArgb(px[0], px[1], px[2]);
        }

        private static void Draw(VBObase bulbs)
        {
            // CreateBuffers must succeed before any data can be sent.
            Assert.True(bulbs.CreateBuffers());
            bulbs.SendVertexData();
            bulbs.SendColorData();
            bulbs.PaintBuffers();
        }

        [Fact]
        public void GLHelpers()
        {
            int[] viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            Assert.Equal(new[] { 0, 0, 200, 200 }, viewport);

            GL.Color3(Color.White);
            // A circle at NDC 0.5, 0.5 with radius 0.2 is centred on pixel 150, 150 with a
            // 20-pixel radius. Pixel 150, 175 is 25 pixels out, so it stays black.
            OpenGLUtils.DrawCircle(0.5f, 0.5f, 0.2f, 36);
            ColorTests.AssertRgb(255, 255, 255, Pixel(150, 150));
            ColorTests.AssertRgb(0, 0, 0, Pixel(150, 175));

            string file = Path.GetTempFileName();
            using (Bitmap bmp = new Bitmap(4, 4))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.FromArgb(0, 200, 100));
                }
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            // The clear removes the circle, so only the texture shows.
            GL.Clear(ClearBufferMask.ColorBufferBit);
            OpenGLUtils.PaintBackgroundTexture(OpenGLUtils.LoadTexture(file), 1.0f);
            // A one-colour 4 by 4 image covers the view, so the centre pixel has its colour.
            ColorTests.AssertRgb(0, 200, 100, Pixel(100, 100));

            Assert.Equal(1.0f, OpenGLUtils.PixelScalingFactor());
        }

        [Fact]
        public void BackgroundTextureBrightnessAndBitmap()
        {
            using (Bitmap bmp = new Bitmap(8, 8))
            {
                // The image's top half is red and its bottom half blue.
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Blue);
                    g.FillRectangle(Brushes.Red, 0, 0, 8, 4);
                }
                int texture = OpenGLUtils.LoadTexture(bmp);

                OpenGLUtils.PaintBackgroundTexture(texture, 1.0f);
                // The image's red top half shows at y 150, so the texture is drawn upright in
                // spite of GL's bottom-up rows.
                ColorTests.AssertRgb(255, 0, 0, Pixel(100, 150));
                ColorTests.AssertRgb(0, 0, 255, Pixel(100, 50));

                GL.Clear(ClearBufferMask.ColorBufferBit);
                // Brightness 0.5 scales red 255 to about 127.
                OpenGLUtils.PaintBackgroundTexture(texture, 0.5f);
                Assert.InRange(Pixel(100, 150).R, 126, 129);

                // No clear comes before this paint, so it is drawn over the 0.5 result and red
                // stays near 127.
                OpenGLUtils.PaintBackgroundTexture(texture, 0.0f);
                Assert.InRange(Pixel(100, 150).R, 126, 129);
            }
            Assert.Throws<ArgumentException>(() => OpenGLUtils.LoadTexture(""));
        }

        [Fact]
        public void BulbBuffers()
        {
            Array shapes = Enum.GetValues(typeof(PropBulbShapes));
            VBOhires hires = new VBOhires();
            hires.StartBulbDefinition();
            foreach (PropBulbShapes shape in shapes)
            {
                // Shape n sits at x = -0.8 + 0.4 * (n mod 5), with the first five on the row at y
                // 0.5 and the rest at y -0.5.
                hires.AddBulbShape(-0.8f + 0.4f * ((int)shape % 5), (int)shape < 5 ? 0.5f : -0.5f, 0.15f, 0.15f, shape);
            }
            hires.EndBulbDefinition();
            Assert.Equal(shapes.Length, hires.BulbCount);
            Assert.False(hires.IsPoints);
            for (int i = 0; i < hires.BulbCount; i++)
            {
                hires.SetBulbColor(i, Color.FromArgb(0, 255, 0), 255);
            }
            Draw(hires);
            Assert.True(hires.BuffersCreated);
            foreach (PropBulbShapes shape in shapes)
            {
                // Mapped to pixels, x becomes 20 + 40 * (n mod 5) and y becomes 150 or 50. For
                // example, shape 3 is at x 0.4, which is pixel 140.
                ColorTests.AssertRgb(0, 255, 0, Pixel(20 + 40 * ((int)shape % 5), (int)shape < 5 ? 150 : 50));
            }
            // The middle lies between the two rows, and no shape covers it.
            ColorTests.AssertRgb(0, 0, 0, Pixel(100, 100));
            hires.DeleteBuffers();
            Assert.False(hires.BuffersCreated);

            VBOlores lores = new VBOlores();
            lores.StartBulbDefinition();
            // Low-resolution bulbs are points. The 0.005 offset puts them at pixel positions 100.5
            // and 150.5, inside pixels 100 and 150 rather than on their edges.
            lores.AddBulbShape(0.005f, 0.005f, 1, 1, PropBulbShapes.Star_5);
            lores.AddBulbShape(0.505f, 0.005f, 1, 1, PropBulbShapes.Star_5);
            lores.EndBulbDefinition();
            Assert.Equal(2, lores.BulbCount);
            Assert.True(lores.IsPoints);
            lores.ColorAll(Color.White);
            // Bulbs are indexed from 0, so index 1 is the second point. Index 2 is past the last
            // bulb, and the pixel checks below are unaffected by it.
            lores.SetBulbColor(1, Color.Red, 255);
            lores.SetBulbColor(2, Color.Blue, 255);
            Draw(lores);
            ColorTests.AssertRgb(255, 255, 255, Pixel(100, 100));
            ColorTests.AssertRgb(255, 0, 0, Pixel(150, 100));
            lores.DeleteBuffers();
        }

        [Fact]
        public void BulbColoursFloodGlowAndCircles()
        {
            VBOhires hires = new VBOhires();
            // With transparency on, the checks below expect the flood bulb's rim to be lit but
            // dimmer than its centre.
            hires.TransparencyEnabled = true;
            hires.StartBulbDefinition();
            hires.AddBulbShape(-0.5f, 0, 0.4f, 0.4f, PropBulbShapes.Strobe_or_Flood);
            hires.AddBulbShape(0.5f, 0, 0.2f, 0.2f, PropBulbShapes.Square);
            // The circle is drawn but not counted as a bulb, so BulbCount stays 2.
            hires.AddCircle(0, 0.6f, 0.2f, 24);
            hires.EndBulbDefinition();
            Assert.Equal(2, hires.BulbCount);
            // ColorAll turns everything blue, circle included. The two SetBulbColor calls then
            // override only the bulbs, which leaves the circle blue at pixel 100, 160.
            hires.ColorAll(Color.Blue);
            hires.SetBulbColor(0, Color.White, 200);
            hires.SetBulbColor(1, Color.Black, 255);
            Draw(hires);
            hires.DeleteBuffers();

            // The flood centre at NDC -0.5, 0 is pixel 50, 100. White at intensity 200 gives red
            // near 200 there, and 37 pixels up the light is still present but under half that.
            Color centre = Pixel(50, 100);
            Color rim = Pixel(50, 100 + 37);
            Assert.InRange(centre.R, 195, 205);
            Assert.True(rim.R > 0 && rim.R < centre.R / 2);
            ColorTests.AssertRgb(0, 0, 0, Pixel(150, 100));
            ColorTests.AssertRgb(0, 0, 255, Pixel(100, 160));

            // DrawBulbShape emits triangle vertices directly, so it needs an open Triangles block.
            // At NDC 0.5, -0.5 it covers pixel 150, 50.
            GL.Begin(PrimitiveType.Triangles);
            VBOhires.DrawBulbShape(0.5f, -0.5f, new SizeF(0.2f, 0.2f), PropBulbShapes.Hexagon, Color.Yellow, 255);
            GL.End();
            ColorTests.AssertRgb(255, 255, 0, Pixel(150, 50));
        }
    }
}
