using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenriVel.DotNetShared
{
    public static class OpenGLUtils
    {
        private enum DeviceCap
        {
            /// <summary>
            /// Vertical height of the screen in logical pixels
            /// </summary>
            VERTRES = 10,

            /// <summary>
            /// Vertical height of the desktop in physical pixels
            /// </summary>
            DESKTOPVERTRES = 117,
        }

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Ratio of physical to logical desktop height, e.g. 1.5 at 150% scaling; 1.0 when no
        /// scaling applies.
        /// </summary>
        public static float PixelScalingFactor()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr desktop = g.GetHdc();
                int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
                int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);
                g.ReleaseHdc(desktop);

                return (float)PhysicalScreenHeight / LogicalScreenHeight;
            }
        }

        /// <summary>
        /// Makes gctrl's context current first so the GL calls apply to it; only the projection
        /// matrix is reset.
        /// </summary>
        public static void SetupViewport(OpenTK.GLControl gctrl)
        {
            gctrl.MakeCurrent();
            int w = gctrl.Width;
            int h = gctrl.Height;


            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();

            GL.Viewport(0, 0, w, h); // Use all of the glControl painting area
        }

        /// <summary>
        /// Draws the texture over the full clip area with additive blending, so brightness 0 leaves
        /// the frame unchanged and 1 adds the full image.
        /// </summary>
        public static void PaintBackgroundTexture(int textureID, float brightness)
        {
            GL.Enable(EnableCap.Blend);
            GL.Enable(EnableCap.Texture2D);
            GL.Color4(1.0f, 1.0f, 1.0f, brightness);

            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.One);
            GL.BindTexture(TextureTarget.Texture2D, textureID);
            GL.Begin(PrimitiveType.Quads);
            // Texture V is flipped so the image's top row appears at the top of the viewport.
            GL.TexCoord2(0f, 1f);
            GL.Vertex2(-1f, -1f);

            GL.TexCoord2(1f, 1f);
            GL.Vertex2(1f, -1f);
            
            GL.TexCoord2(1f, 0f);
            GL.Vertex2(1f, 1f);

            GL.TexCoord2(0f, 0f);
            GL.Vertex2(-1f, 1f);
            
            GL.End();
            GL.Disable(EnableCap.Blend);
            GL.Disable(EnableCap.Texture2D);
        }


        //Loads an image into our graphics card memory
        public static int LoadTexture(string filename)
        {
            if (String.IsNullOrEmpty(filename))
                throw (new ArgumentException(filename));

            using (Bitmap bmp = new Bitmap(filename))
            {
                return LoadTexture(bmp);
            }
        }

        /// <summary>
        /// Needs a current GL context; the bitmap is uploaded as 32-bit BGRA and stays owned by the
        /// caller.
        /// </summary>
        public static int LoadTexture(Bitmap bmp)
        {
            BitmapData bmp_data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int id = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, id);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, bmp_data.Width, bmp_data.Height, 0,
                OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, bmp_data.Scan0);

            bmp.UnlockBits(bmp_data);

            // We haven't uploaded mipmaps, so disable mipmapping (otherwise the texture will not appear).
            // On newer video cards, we can use GL.GenerateMipmaps() or GL.Ext.GenerateMipmaps() to create
            // mipmaps automatically. In that case, use TextureMinFilter.LinearMipmapLinear to enable them.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);

            return id;
        }

        /// <summary>
        /// Rotates a point incrementally instead of calling sin and cos per vertex; num_segments
        /// must be above 0, and 36 gives 10-degree steps starting at the top.
        /// </summary>
        public static void DrawCircle(float cx, float cy, float r, int num_segments)
        {
            double theta = 2 * Math.PI / num_segments;
            double c = System.Math.Cos(theta);//precalculate the sine and cosine
            double s = System.Math.Sin(theta);
            double t;

            float x = 0;//we start at angle = 0 
            float y = r;

            GL.Begin(PrimitiveType.Polygon);
            for (int ii = 0; ii < num_segments; ii++)
            {
                GL.Vertex2(x + cx, y + cy);//output vertex

                //apply the rotation matrix
                t = x;
                x = (float)(c * x - s * y);
                y = (float)(s * t + c * y);
            }
            GL.End();
        }
    }
}
