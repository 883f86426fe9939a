/*
 * Builds and draws sets of colored bulbs through OpenGL vertex buffer objects by way of OpenTK.
 * VBObase holds a vertex list, the frozen vertex array, a packed color array and two buffer
 * handles. Each subclass chooses the geometry and primitive: VBOhires turns each bulb into
 * triangles from fixed shape tables, and VBOlores stores one point per bulb. The intended order is
 * StartBulbDefinition, AddBulbShape for each bulb, EndBulbDefinition, then CreateBuffers and
 * SendVertexData while a GL context is current. After that, each frame runs SetBulbColor or
 * ColorAll, then SendColorData, then PaintBuffers. DrawBulbShape draws one bulb immediately
 * without any buffers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// AddBulbShape and DrawBulbShape cast this enum straight to an index into shapePoints, so its
    /// order must match that list: Triangle is 0 and Strobe_or_Flood is 9, the flood table.
    /// </summary>
    public enum PropBulbShapes { Triangle, Square, Pentagon, Hexagon, Octogon, Star_4, Star_5, Star_6, Star_8, Strobe_or_Flood }

    public abstract class VBObase
    {
        /// <summary>
        /// Set only by EndBulbDefinition. Its length is the vertex count that SendVertexData
        /// uploads and DrawArrays draws.
        /// </summary>
        protected Vector2[] vertArray;
        /// <summary>
        /// Holds one packed RGBA int per vertex, not per bulb, so in VBOhires each bulb spans
        /// several entries.
        /// </summary>
        protected int[] colorArray;
        /// <summary>
        /// Collects vertices between StartBulbDefinition and EndBulbDefinition; EndBulbDefinition
        /// copies it into vertArray and then clears it.
        /// </summary>
        protected List<Vector2> vertList = new List<Vector2>();
        /// <summary>
        /// GL buffer names, where 0 means no buffer exists. Every method tests these before
        /// touching GL.
        /// </summary>
        protected int vbo_position;
        protected int vbo_color;

        public abstract int BulbCount { get; }

        public abstract void SetBulbColor(int bulbIdx, Color color, byte opacity);

        public abstract int AddBulbShape(float centerX, float centerY, float width, float height, PropBulbShapes bulbShape);

        protected abstract PrimitiveType GLPrimitive { get; }

        public abstract void StartBulbDefinition();

        public bool TransparencyEnabled { get; set; }

        public bool IsPoints { get { return GLPrimitive == PrimitiveType.Points; } }

        /// <summary>
        /// Creates only the buffers that are missing, so calling it again is harmless. After a GL
        /// error the failing handle is reset to 0 and the method returns false. If the position
        /// buffer succeeded before the color buffer failed, the position buffer stays allocated.
        /// </summary>
        public bool CreateBuffers()
        {
            if (vbo_position == 0)
            {
                GL.GenBuffers(1, out vbo_position);
                if (GL.GetError() != ErrorCode.NoError)
                {
                    vbo_position = 0;
                    return false;
                }
            }
            if (vbo_color == 0)
            {
                GL.GenBuffers(1, out vbo_color);
                if (GL.GetError() != ErrorCode.NoError)
                {
                    vbo_color = 0;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets both handles to 0 even when they were already 0, so BuffersCreated is false
        /// afterward and CreateBuffers makes new buffers.
        /// </summary>
        public void DeleteBuffers()
        {
            if (vbo_position != 0)
            {
                GL.DeleteBuffers(1, ref vbo_position);
            }
            vbo_position = 0;

            if (vbo_color != 0)
            {
                GL.DeleteBuffers(1, ref vbo_color);
            }
            vbo_color = 0;
        }

        public bool BuffersCreated { get { return vbo_position != 0 && vbo_color != 0; } }

        public void EndBulbDefinition()
        {
            // The color array is reallocated only when the vertex count changes, so colors survive
            // a redefinition that keeps the same count. A new array is all zeros, which is
            // transparent black. PaintBuffers needs this method to have run, since it uses
            // vertArray.Length.
            vertArray = vertList.ToArray();
            if (colorArray == null || colorArray.Length != vertArray.Length)
            {
                colorArray = new int[vertList.Count];
            }
            vertList.Clear();
        }

        /// <summary>
        /// Draws whatever SendVertexData and SendColorData last uploaded, not the current arrays,
        /// so color changes show only after SendColorData. It uses the fixed-function client
        /// arrays, and it turns Blend off afterward whenever it turned it on.
        /// </summary>
        public void PaintBuffers()
        {
            if (vbo_position == 0 || vbo_color == 0 || colorArray == null)
            {
                return;
            }

            if (TransparencyEnabled)
            {
                GL.Enable (EnableCap.Blend);
                GL.BlendFunc (BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            }

            GL.EnableClientState(ArrayCap.VertexArray);
            GL.EnableClientState(ArrayCap.ColorArray);

            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo_position);
            // Stride 0 means tightly packed pairs of floats, matching Vector2.
            GL.VertexPointer(2, VertexPointerType.Float, 0, 0);

            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo_color);
            // Reads each packed int as four unsigned bytes, R, G, B and A in memory order on a
            // little-endian machine.
            GL.ColorPointer(4, ColorPointerType.UnsignedByte, 0, IntPtr.Zero);

            GL.DrawArrays(GLPrimitive, 0, vertArray.Length);

            GL.DisableClientState(ArrayCap.ColorArray);
            GL.DisableClientState(ArrayCap.VertexArray);

            if (TransparencyEnabled)
            {
                GL.Disable(EnableCap.Blend);
            }
        }

        /// <summary>
        /// colorArray must already exist, so EndBulbDefinition must have run. Alpha comes from
        /// color.A here, unlike SetBulbColor, which takes a separate opacity.
        /// </summary>
        public  void ColorAll(Color color)
        {
            int c = ColorToRgba32(color);

            for (int i = 0; i < colorArray.Length; i++)
            {
                colorArray[i] = c;
            }
        }

        public void SendVertexData()
        {
            if (vbo_position == 0 || vertArray == null)
            {
                return;
            }
            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo_position);
            // The byte size is the vertex count times Vector2.SizeInBytes.
            GL.BufferData<Vector2>(BufferTarget.ArrayBuffer, new IntPtr(vertArray.Length * Vector2.SizeInBytes), vertArray,
                BufferUsageHint.StaticDraw);
        }

        public void SendColorData()
        {
            if (vbo_color == 0 || colorArray == null)
            {
                return;
            }
            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo_color);
            // Each packed color is 4 bytes, so 30 vertices upload 120 bytes.
            GL.BufferData<int>(BufferTarget.ArrayBuffer, new IntPtr(colorArray.Length * 4), colorArray, BufferUsageHint.StaticDraw);
        }
        /// <summary>
        /// Color.FromArgb(255, 10, 20, 30) packs to 0xFF1E140A, which lies in little-endian memory
        /// as 0A 14 1E FF, the R, G, B, A order that ColorPointer reads.
        /// </summary>
        public int ColorToRgba32(Color c) { return c.A << 24 | c.B << 16 | c.G << 8 | c.R; }
    }

    public class VBOhires : VBObase
    {
        /// <summary>
        /// Each table lists triangles three vertices at a time in unit coordinates from -1 to 1.
        /// AddBulbShape multiplies x by width and y by height, so those arguments act as
        /// half-extents: a square with width 5 spans 10 units.
        /// </summary>
        static PointF[] triangle = new PointF[] { new PointF(-1,-1),  new PointF(0,1),  new PointF(1,-1) };

        /// <summary>
        /// Two triangles.
        /// </summary>
        static PointF[] square = new PointF[] { new PointF(-1,-1),  new PointF(-1,1),  new PointF(1,1),
                                                new PointF(-1,-1),  new PointF(1,1),   new PointF(1,-1)
        };

        /// <summary>
        /// Three triangles fanning out from the top vertex (0,1).
        /// </summary>
        static PointF[] pentagon = new PointF[] { new PointF(0,1),       new PointF(1,0.217f),   new PointF(0.635f,-1),
                                                  new PointF(0,1),       new PointF(0.635f,-1),  new PointF(-0.635f,-1),
                                                  new PointF(0,1),       new PointF(-0.635f,-1), new PointF(-1,0.217f)
        };

        /// <summary>
        /// Four triangles fanning out from one corner.
        /// </summary>
        static PointF[] hexagon = new PointF[] { new PointF(0.5485f,1),   new PointF(1,0),        new PointF(0.5485f,-1),
                                                 new PointF(0.5485f,1),   new PointF(0.5485f,-1), new PointF(-0.5485f,-1),
                                                 new PointF(0.5485f,1),   new PointF(-0.5485f,-1),new PointF(-1,0),
                                                 new PointF(0.5485f,1),   new PointF(-1,0),       new PointF(-0.5485f,1)
        };

        /// <summary>
        /// Six triangles fanning out from one corner.
        /// </summary>
        static PointF[] octagon = new PointF[] { new PointF(0.4142f,1),  new PointF(1,0.4142f),   new PointF(1,-0.4142f),
                                                 new PointF(0.4142f,1),  new PointF(1,-0.4142f),  new PointF(0.4142f,-1),
                                                 new PointF(0.4142f,1),  new PointF(0.4142f,-1), new PointF(-0.4142f,-1),
                                                 new PointF(0.4142f,1),  new PointF(-0.4142f,-1),new PointF(-1,-0.4142f),
                                                 new PointF(0.4142f,1),  new PointF(-1,-0.4142f),new PointF(-1,0.4142f),
                                                 new PointF(0.4142f,1),  new PointF(-1,0.4142f), new PointF(-0.4142f,1)
        };

        /// <summary>
        /// Eight triangles that all start at the center (0,0). So every vertex whose index is a
        /// multiple of 3 is the center, which the strobe coloring relies on.
        /// </summary>
        static PointF[] flood = new PointF[] { new PointF(0,0),   new PointF(0.4142f,1),  new PointF(1,0.4142f),
                                               new PointF(0,0),   new PointF(1,0.4142f),  new PointF(1,-0.4142f),
                                               new PointF(0,0),   new PointF(1,-0.4142f), new PointF(0.4142f,-1),
                                               new PointF(0,0),   new PointF(0.4142f,-1), new PointF(-0.4142f,-1),
                                               new PointF(0,0),   new PointF(-0.4142f,-1),new PointF(-1,-0.4142f),
                                               new PointF(0,0),   new PointF(-1,-0.4142f),new PointF(-1,0.4142f),
                                               new PointF(0,0),   new PointF(-1,0.4142f), new PointF(-0.4142f,1),
                                               new PointF(0,0),   new PointF(-0.4142f,1), new PointF(0.4142f,1)
        };


        /// <summary>
        /// A center square made of two triangles plus four point triangles, 18 vertices in all.
        /// </summary>
        static PointF[] star4 = new PointF[] { new PointF(-0.27f,-0.27f),   new PointF(-0.27f,0.27f),   new PointF(0.27f,0.27f),
                                               new PointF(-0.27f,-0.27f),   new PointF(0.27f,-0.27f),   new PointF(0.27f,0.27f),
                                               new PointF(-0.27f,0.27f),    new PointF(0,1),            new PointF(0.27f,0.27f),
                                               new PointF(0.27f,0.27f),     new PointF(1,0),            new PointF(0.27f,-0.27f),
                                               new PointF(0.27f,-0.27f),    new PointF(0,-1),           new PointF(-0.27f,-0.27f),
                                               new PointF(-0.27f,-0.27f),   new PointF(-1,0),           new PointF(-0.27f,0.27f)
        };

        /// <summary>
        /// A center pentagon made of three triangles plus five point triangles, 24 vertices.
        /// </summary>
        static PointF[] star5 = new PointF[] { new PointF(0,-0.527f),       new PointF(-0.3919f,-0.2342f),   new PointF(-0.255f,0.217f),
                                               new PointF(0,-0.527f),       new PointF(-0.255f,0.217f),      new PointF(0.255f,0.217f),
                                               new PointF(0,-0.527f),       new PointF(0.255f,0.217f),       new PointF(0.3919f,-0.2342f),
                                               new PointF(-0.255f,0.217f),  new PointF(0,1),                 new PointF(0.255f,0.217f),
                                               new PointF(0.255f,0.217f),   new PointF(1,0.217f),            new PointF(0.3919f,-0.2342f),
                                               new PointF(0.3919f,-0.2342f),new PointF(0.635f,-1),           new PointF(0,-0.527f),
                                               new PointF(0,-0.527f),       new PointF(-0.635f,-1),          new PointF(-0.3919f,-0.2342f),
                                               new PointF(-0.3919f,-0.2342f),new PointF(-1,0.217f),          new PointF(-0.255f,0.217f)
        };

        /// <summary>
        /// A center hexagon made of four triangles plus six point triangles, 30 vertices.
        /// </summary>
        static PointF[] star6 = new PointF[] { new PointF(-0.382f,0),     new PointF(-0.191f,0.33f),   new PointF(0.191f,0.33f),
                                               new PointF(-0.382f,0),     new PointF(0.191f,0.33f),    new PointF(0.382f,0),
                                               new PointF(-0.382f,0),     new PointF(0.382f,0),        new PointF(0.191f,-0.33f),
                                               new PointF(-0.382f,0),     new PointF(0.191f,-0.33f),   new PointF(-0.191f,-0.33f),
                                               new PointF(-0.191f,0.33f), new PointF(0,1),             new PointF(0.191f,0.33f),
                                               new PointF(0.191f,0.33f),  new PointF(1,0.5485f),       new PointF(0.382f,0),
                                               new PointF(0.382f,0),      new PointF(1,-0.5485f),      new PointF(0.191f,-0.33f),
                                               new PointF(0.191f,-0.33f), new PointF(0,-1),            new PointF(-0.191f,-0.33f),
                                               new PointF(-0.191f,-0.33f), new PointF(-1,-0.5485f),    new PointF(-0.382f,0),
                                               new PointF(-0.382f,0),     new PointF(-1,0.5485f),      new PointF(-0.191f,0.33f)

        };

        /// <summary>
        /// A center square made of two triangles plus eight point triangles, 30 vertices.
        /// </summary>
        static PointF[] star8 = new PointF[] { new PointF(-0.5f,-0.5f),   new PointF(-0.5f,0.5f),       new PointF(0.5f,0.5f),
                                               new PointF(-0.5f,-0.5f),   new PointF(0.5f,0.5f),        new PointF(0.5f,-0.5f),
                                               new PointF(-0.5f,0.5f),    new PointF(-0.5f,1),          new PointF(0,0.5f),
                                               new PointF(0,0.5f),        new PointF(0.5f,1),           new PointF(0.5f,0.5f),
                                               new PointF(0.5f,0.5f),     new PointF(1,0.5f),           new PointF(0.5f,0),
                                               new PointF(0.5f,0),        new PointF(1,-0.5f),          new PointF(0.5f,-0.5f),
                                               new PointF(0.5f,-0.5f),    new PointF(0.5f,-1),          new PointF(0,-0.5f),
                                               new PointF(0,-0.5f),       new PointF(-0.5f,-1),         new PointF(-0.5f,-0.5f),
                                               new PointF(-0.5f,-0.5f),   new PointF(-1,-0.5f),         new PointF(-0.5f,0),
                                               new PointF(-0.5f,0),        new PointF(-1,0.5f),         new PointF(-0.5f,0.5f)
        };

        /// <summary>
        /// Indexed by the integer value of PropBulbShapes, so the order here must stay in step with
        /// the enum.
        /// </summary>
        static List<PointF[]> shapePoints = new List<PointF[]>()
                                            { triangle, square, pentagon, hexagon, octagon,
                                              star4, star5, star6, star8,flood };

        /// <summary>
        /// Maps one bulb to its contiguous run of vertices and color entries. ToString shows an
        /// inclusive end, so Start 6 with Length 3 prints "(6-8)".
        /// </summary>
        struct IndexRange
        {
            public PropBulbShapes BulbShape;
            public int Start;
            public int Length;

            public IndexRange(PropBulbShapes BulbShape, int start, int length)
            {
                this.BulbShape = BulbShape;
                Start = start;
                Length = length;
            }
            override public String ToString() { int end = Start + Length - 1; return String.Format("({0}-{1})", Start, end); }
        }

        private List<IndexRange> bulbList = new List<IndexRange>();

        public override int BulbCount { get { return bulbList.Count;} }

        /// <summary>
        /// Fills every vertex of the bulb. Alpha is always the opacity argument, never color.A.
        /// </summary>
        public override void SetBulbColor(int bulbIdx, Color color, byte opacity)
        {
            int start = bulbList[bulbIdx].Start;
            int count = bulbList[bulbIdx].Length;

            int onColor = 0;
            // Pure black becomes 0, which is fully transparent whatever the opacity, so a bulb set
            // to black disappears.
            if (color.R > 0 || color.G > 0 || color.B > 0) { onColor = (opacity << 24 | color.B << 16 | color.G << 8 | color.R); }

            // pulse center for strobe and flood props
            if (bulbList[bulbIdx].BulbShape == PropBulbShapes.Strobe_or_Flood && onColor != 0)
            {
                // Integer division, so an opacity of 200 gives edge vertices an alpha of 50 while
                // the center vertices keep 200.
                int o = opacity / 4;
                int outColor = (o << 24 | color.B << 16 | color.G << 8 | color.R);

                for (int i = 0; i < count; i++)
                {
                    // Index i is 0, 3, 6 and so on at the center of each flood triangle, so GL
                    // blends each triangle from a bright center to dim edges.
                    colorArray[start] = ((i % 3) == 0) ? onColor : outColor;
                    start++;
                }
                return;
            }

            // all other shapes/colors
            for (int end = start + count; start < end; start++)
            {
                colorArray[start] = onColor;
            }
        }

        /// <summary>
        /// Clears only the pending vertices and the bulb ranges. colorArray and vertArray keep
        /// their old contents until EndBulbDefinition replaces them.
        /// </summary>
        public override void StartBulbDefinition()
        {
            vertList.Clear();
            bulbList.Clear();
        }

        /// <summary>
        /// Records the range starting at the current vertex count, then appends the scaled vertices
        /// and returns the bulb's index for SetBulbColor. For example, adding a triangle and then a
        /// square gives ranges (0,3) and (3,6), and the square returns 1. A shape value outside 0
        /// to 9 throws from the list indexer.
        /// </summary>
        public override int AddBulbShape(float centerX, float centerY, float width, float height, PropBulbShapes bulbShape)
        {
            PointF[] points = shapePoints[(int) bulbShape];

            bulbList.Add(new IndexRange(bulbShape, vertList.Count, points.Length));
            for (int i=0; i < points.Length; i++)
            {
                vertList.Add(new Vector2(centerX + (points[i].X * width), centerY + (points[i].Y * height)));
            }
            return bulbList.Count - 1;
        }


        /// <summary>
        /// Emits vertices in immediate mode, so the caller must surround the call with GL.Begin for
        /// triangles and GL.End. It uses the same center-bright pattern as SetBulbColor, but it has
        /// no black check and sets a color before every flood vertex.
        /// </summary>
        public static void DrawBulbShape(float centerX, float centerY, SizeF sizeAndOffset, PropBulbShapes bulbShape, 
                                    Color color, byte opacity)
        {
            PointF[] points = shapePoints[(int)bulbShape];

            if (bulbShape == PropBulbShapes.Strobe_or_Flood)
            {
                byte o = (byte)(opacity / 4);          
                for (int i=0; i < points.Length; i++)
                {
                    if ( (i % 3) == 0)
                    {
                        GL.Color4(color.R, color.G, color.B, opacity);
                    }
                    else
                    {
                        GL.Color4(color.R, color.G, color.B, o);                       
                    }
                    GL.Vertex2(centerX + (points[i].X * sizeAndOffset.Width), centerY + (points[i].Y * sizeAndOffset.Height));
                }
            }
            else
            {
                GL.Color4(color.R, color.G, color.B, opacity);
                for (int i = 0; i < points.Length; i++)
                {
                    GL.Vertex2(centerX + (points[i].X * sizeAndOffset.Width), centerY + (points[i].Y * sizeAndOffset.Height));
                }
            }
 
        }

        /// <summary>
        /// Builds a fan of num_segments triangles, each made of the center and two successive rim
        /// points. It starts at (0, r) and rotates the point by theta each step through a rotation
        /// matrix instead of calling sin and cos for every point. With 4 segments the rim runs
        /// (0,r), (-r,0), (0,-r), (r,0). No bulb range is recorded for these vertices, so only
        /// ColorAll colors them.
        /// </summary>
        public void AddCircle(float cx, float cy, float r, int num_segments)
        {
            double theta = 2 * Math.PI / num_segments; 
            double tangetial_factor = Math.Cos(theta);//calculate the tangential factor 
            double radial_factor = Math.Sin(theta);//calculate the radial factor 

            float x = 0;//we start at angle = 0 
            float y = r; 
 
            for(int ii = 0; ii < num_segments; ii++) 
            {

                float newx = (float)(tangetial_factor * x - radial_factor * y);//calculate the tangential component 
                float newy = (float)(radial_factor * x + tangetial_factor * y);//calculate the radial component 

                vertList.Add(new Vector2(cx, cy));
                vertList.Add(new Vector2(cx+x,cy+y));
                vertList.Add(new Vector2(cx+newx, cy+newy));

                x = newx;//update the start position 
                y = newy; 
            } 
        }

        protected override PrimitiveType GLPrimitive { get { return PrimitiveType.Triangles; } }
    }

    public class VBOlores : VBObase
    {
        /// <summary>
        /// Reads colorArray, so it is only valid after EndBulbDefinition has run. Here each bulb is
        /// one vertex and one color entry.
        /// </summary>
        public override int BulbCount { get { return colorArray.Length; } }

        public override void SetBulbColor(int bulbIdx, Color color, byte opacity)
        {
            // An index past the end is ignored. Unlike VBOhires, this method does not turn black
            // into transparent.
            if (bulbIdx < colorArray.Length)
            {
                colorArray[bulbIdx] = (opacity << 24 | color.B << 16 | color.G << 8 | color.R);
            }
        }

        /// <summary>
        /// Size and shape are ignored: each bulb is its center point. Its vertex index is also its
        /// bulb index.
        /// </summary>
        public override int AddBulbShape(float centerX, float centerY, float width, float height, PropBulbShapes bulbShape)
        {
            vertList.Add(new Vector2(centerX, centerY));   
            return vertList.Count - 1;
        }

        public override void StartBulbDefinition()
        {
            // No bulb ranges are kept, because the bulb index and the vertex index are the same.
            vertList.Clear();
        }

        protected override PrimitiveType GLPrimitive { get { return PrimitiveType.Points; } }
    }
}
