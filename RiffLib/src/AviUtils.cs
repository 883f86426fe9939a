/*
 * Computes AVI sizes: padded bitmap row widths and frame rates split into integer rate/scale
 * pairs.
 */
namespace RiffLib
{
    public static class AviUtils {
        /// <summary>
        /// Rounds the row's bits up to a multiple of 32 and returns bytes: 10 pixels at 24 bits
        /// gives (271/32)*4 = 32.
        /// </summary>
        public static int ScanLineSize(int width, int bitsPerPixel) {
            int lineBoundary = 4;
            return (((width * bitsPerPixel) + 31) / 32) * lineBoundary;
        }

        /// <summary>
        /// Picks the first scale of 1, 10, 100 or 1000 that holds the rate exactly, truncating
        /// beyond three decimals, then removes common factors 2 and 5. For example, 12.5 gives
        /// 125/10, which reduces to 25/2, and 29.97 stays 2997/100.
        /// </summary>
        public static void SplitFrameRate(decimal frameRate, out uint rate, out uint scale) {
            if (decimal.Round(frameRate, 0) == frameRate) {
                rate = (uint)decimal.Truncate(frameRate);
                scale = 1;
            }
            else if (decimal.Round(frameRate, 1) == frameRate) {
                rate = (uint)decimal.Truncate(frameRate * 10);
                scale = 10;
            }
            else if (decimal.Round(frameRate, 2) == frameRate) {
                rate = (uint)decimal.Truncate(frameRate * 100);
                scale = 100;
            }
            else {
                rate = (uint)decimal.Truncate(frameRate * 1000);
                scale = 1000;
            }
            while (rate % 2==0&&scale%2==0) {//multiple of 2
              rate= rate / 2;
              scale= scale /2;
            }
            while (rate % 5 == 0&&scale%5==0) {//multiple of 5
              rate= rate / 5;
              scale= scale / 5;
            }
        }

    }
}
