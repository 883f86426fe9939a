/*
 * Checks the AVI reader against a bundled sample and against tiny files built in memory, then
 * checks the row-size and frame-rate helpers. Chunk, Ints and Code assemble RIFF chunks byte by
 * byte, and MakeAvi stacks them into a one-stream AVI in a temp file. Each test varies row order,
 * bit depth or compression and reads frames back through ReadMovieFrame and CurrentBitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using RiffLib;
using Xunit;

namespace ZenriVel.Tests
{
    public class AviTests
    {
        /// <summary>
        /// Builds one RIFF chunk from the four-character id, the data length as a 4-byte int in the
        /// machine's byte order, and the data. A zero pad byte follows when the length is odd. The
        /// length excludes the pad, so 3 data bytes give a 12-byte chunk that records length 3.
        /// </summary>
        private static byte[] Chunk(string id, params byte[][] parts)
        {
            byte[] data = parts.SelectMany(p => p).ToArray();
            byte[] pad = new byte[data.Length % 2];
            return Encoding.ASCII.GetBytes(id).Concat(BitConverter.GetBytes(data.Length)).Concat(data).Concat(pad).ToArray();
        }

        private static byte[] Ints(params int[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes(v)).ToArray();
        }

        private static byte[] Code(string code)
        {
            return Encoding.ASCII.GetBytes(code);
        }

        /// <summary>
        /// Writes an AVI file of one video stream; a negative height marks top-down rows.
        /// </summary>
        private static string MakeAvi(int width, int height, int bits, string compression, params byte[][] frames)
        {
            int rows = Math.Abs(height);
            // Field order follows the AVI main header: 40000 microseconds per frame, the frame
            // total, one stream, then the width and the row count, which is always positive here.
            byte[] avih = Ints(40000, 0, 0, 0, frames.Length, 0, 1, 0, width, rows, 0, 0, 0, 0);
            // A video stream header with scale 1 and rate 25, which matches the 40000-microsecond
            // frame time, and with the frame count as its length.
            byte[] strh = Code("vids").Concat(Ints(0, 0, 0, 0, 1, 25, 0, frames.Length, 0, 0, 0, 0, 0)).ToArray();
            // A 40-byte bitmap info header whose height keeps its sign. A null compression writes
            // 0 instead of a four-character code.
            byte[] strf = Ints(40, width, height).Concat(BitConverter.GetBytes((short)1)).Concat(BitConverter.GetBytes((short)bits))
                .Concat(compression == null ? Ints(0) : Code(compression)).Concat(Ints(0, 0, 0, 0, 0)).ToArray();
            byte[] hdrl = Chunk("LIST", Code("hdrl"), Chunk("avih", avih), Chunk("LIST", Code("strl"), Chunk("strh", strh), Chunk("strf", strf)));
            // Each frame becomes an 00db chunk, in order.
            byte[] movi = Chunk("LIST", new[] { Code("movi") }.Concat(frames.Select(f => Chunk("00db", f))).ToArray());
            string path = Path.GetTempFileName();
            // A JUNK chunk sits between the header list and the movie list, so the reader has to
            // pass over a chunk it does not use.
            File.WriteAllBytes(path, Chunk("RIFF", Code("AVI "), hdrl, Chunk("JUNK", new byte[6]), movi));
            return path;
        }

        [Fact]
        public void AviReading()
        {
            // sample.avi is read from the working directory, and its 200000 microseconds per frame
            // means 5 frames a second.
            using (AviReader reader = new AviReader("sample.avi"))
            {
                Assert.Equal(5u, reader.FrameCount);
                Assert.Equal(200000u, reader.MicroSecPerFrame);
                int frames = 0;
                while (reader.ReadMovieFrame())
                {
                    frames++;
                    // FrameNumber is 1 after the first read, so it counts the frames read so far.
                    Assert.Equal(frames, reader.FrameNumber);
                }
                Assert.Equal(5, frames);
                Assert.Equal(new Size(32, 24), reader.CurrentBitmap.Size);
                // testsrc's yellow bar crosses the centre.
                ColorTests.AssertRgb(255, 255, 0, reader.CurrentBitmap.GetPixel(16, 12));
                Assert.Equal(string.Empty, reader.LastErrorMessage);
            }
        }

        [Fact]
        public void RowOrderBitDepthsAndSeek()
        {
            // 2x2 pixels, rows padded to 8 bytes; the file's first row is red, its second blue.
            byte[] frame24 = { 0, 0, 255, 0, 0, 255, 0, 0, 255, 0, 0, 255, 0, 0, 0, 0 };
            byte[] frame32 = { 0, 0, 255, 0, 0, 0, 255, 0, 255, 0, 0, 0, 255, 0, 0, 0 };
            byte[] green24 = { 0, 255, 0, 0, 255, 0, 0, 0, 0, 255, 0, 0, 255, 0, 0, 0 };

            // A positive height stores rows bottom up. The file's red first row therefore lands at
            // y 1 and its blue row at y 0, with pixel bytes stored in blue, green, red order.
            AviReader bottomUp = new AviReader(MakeAvi(2, 2, 24, null, frame24, green24));
            Assert.True(bottomUp.ReadMovieFrame());
            ColorTests.AssertRgb(0, 0, 255, bottomUp.CurrentBitmap.GetPixel(0, 0));
            ColorTests.AssertRgb(255, 0, 0, bottomUp.CurrentBitmap.GetPixel(1, 1));
            Assert.True(bottomUp.ReadMovieFrame());
            ColorTests.AssertRgb(0, 255, 0, bottomUp.CurrentBitmap.GetPixel(0, 1));
            // After both frames have been read, the next read returns false.
            Assert.False(bottomUp.ReadMovieFrame());
            // After SeekFrame(1), FrameNumber is 1 and the next read yields the second, green
            // frame.
            bottomUp.SeekFrame(1);
            Assert.Equal(1, bottomUp.FrameNumber);
            Assert.True(bottomUp.ReadMovieFrame());
            Assert.Equal(2, bottomUp.FrameNumber);
            ColorTests.AssertRgb(0, 255, 0, bottomUp.CurrentBitmap.GetPixel(0, 0));
            bottomUp.Close();

            // A negative height is top down, so the red row stays at y 0.
            AviReader topDown = new AviReader(MakeAvi(2, -2, 24, null, frame24));
            Assert.True(topDown.ReadMovieFrame());
            ColorTests.AssertRgb(255, 0, 0, topDown.CurrentBitmap.GetPixel(0, 0));
            ColorTests.AssertRgb(0, 0, 255, topDown.CurrentBitmap.GetPixel(1, 1));
            topDown.Close();

            // At 32 bits each pixel takes four bytes, so a row is exactly 8 bytes with no padding.
            // An 'RGB ' code is read the same way as no compression.
            AviReader deep = new AviReader(MakeAvi(2, -2, 32, "RGB ", frame32));
            Assert.True(deep.ReadMovieFrame());
            ColorTests.AssertRgb(255, 0, 0, deep.CurrentBitmap.GetPixel(1, 0));
            ColorTests.AssertRgb(0, 0, 255, deep.CurrentBitmap.GetPixel(0, 1));
            deep.Close();
        }

        [Fact]
        public void NonAviAndCompressedFiles()
        {
            string text = Path.GetTempFileName();
            // A RIFF file whose form type is not AVI is refused in the constructor, and any read
            // after that returns false.
            File.WriteAllText(text, "RIFF....WAVEfmt not a video at all");
            AviReader notAvi = new AviReader(text);
            Assert.Equal("Not an AVI file", notAvi.LastErrorMessage);
            Assert.False(notAvi.ReadMovieFrame());
            notAvi.Close();

            // A compressed stream is refused by its code before any frame is read.
            AviReader compressed = new AviReader(MakeAvi(2, 2, 24, "MJPG", new byte[16]));
            Assert.Equal("Unsupported compression scheme: 'MJPG' - use uncompressed AVI video instead", compressed.LastErrorMessage);
            Assert.False(compressed.ReadMovieFrame());
            compressed.Close();
        }

        [Fact]
        public void AviMaths()
        {
            // Rows round up to whole 4-byte words. For example, 2 pixels at 24 bits is 6 bytes,
            // padded to 8, and 1 pixel at 8 bits is 1 byte, padded to 4.
            Assert.Equal(8, AviUtils.ScanLineSize(2, 24));
            Assert.Equal(12, AviUtils.ScanLineSize(3, 32));
            Assert.Equal(4, AviUtils.ScanLineSize(1, 8));
            uint rate, scale;
            AviUtils.SplitFrameRate(25m, out rate, out scale);
            Assert.Equal(new uint[] { 25, 1 }, new[] { rate, scale });
            AviUtils.SplitFrameRate(12.5m, out rate, out scale);
            Assert.Equal(new uint[] { 25, 2 }, new[] { rate, scale });
            // Rates become a reduced integer ratio. 29.97 gives 2997/100, and 23.976 is
            // 23976/1000, which reduces by 8 to 2997/125.
            AviUtils.SplitFrameRate(29.97m, out rate, out scale);
            Assert.Equal(new uint[] { 2997, 100 }, new[] { rate, scale });
            AviUtils.SplitFrameRate(23.976m, out rate, out scale);
            Assert.Equal(new uint[] { 2997, 125 }, new[] { rate, scale });
        }
    }
}
