/*
 * Opens the AVI file given as the only argument and prints its frame count and rate. It then
 * prints one line per decoded frame with its size and centre pixel. Exit code 2 means bad
 * arguments, 1 means a reader error and 0 means success.
 */
using System;
using System.Drawing;
using RiffLib;

namespace RiffLibExample
{
  /// <summary>
  /// Prints the frames of the uncompressed AVI file named on the command line.
  /// </summary>
  static class Program {
    static int Main(string[] args) {
      if (args.Length != 1) {
        Console.WriteLine("usage: mono RiffLibExample.exe FILE.avi");
        return 2;
      }
      using (AviReader reader = new AviReader(args[0])) {
        Console.WriteLine("FrameCount: " + reader.FrameCount);
        Console.WriteLine("MicroSecPerFrame: " + reader.MicroSecPerFrame);
        // The guard avoids a decimal division by zero. For example, 40000 microseconds gives
        // 25.000 frames a second, which prints as 25/1.
        if (reader.MicroSecPerFrame > 0) {
          uint rate, scale;
          AviUtils.SplitFrameRate(decimal.Round(1000000m / reader.MicroSecPerFrame, 3), out rate, out scale);
          Console.WriteLine("Frame rate: " + rate + "/" + scale);
        }
        while (reader.ReadMovieFrame()) {
          Bitmap frame = reader.CurrentBitmap;
          Color c = frame.GetPixel(frame.Width / 2, frame.Height / 2);
          Console.WriteLine("Frame " + reader.FrameNumber + ": " + frame.Width + "x" + frame.Height + ", centre pixel " + c.R + "," + c.G + "," + c.B);
        }
        // The loop stops both at the end of the file and on a read error, so the error message is
        // what tells the two apart.
        if (!string.IsNullOrEmpty(reader.LastErrorMessage)) {
          Console.WriteLine(reader.LastErrorMessage);
          return 1;
        }
      }
      return 0;
    }
  }
}
