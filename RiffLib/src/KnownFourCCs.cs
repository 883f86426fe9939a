namespace RiffLib
{
  /// <summary>
  /// The codes AviReader looks for in an AVI file.
  /// </summary>
  public static class KnownFourCCs {
    public static class ListTypes {
      public static readonly FourCC Riff = new FourCC("RIFF");
      public static readonly FourCC List = new FourCC("LIST");
    }
    public static class Lists {
      public static readonly FourCC Avi = new FourCC("AVI ");
      public static readonly FourCC Header = new FourCC("hdrl");
      public static readonly FourCC Stream = new FourCC("strl");
      public static readonly FourCC Movie = new FourCC("movi");
    }
    public static class Chunks {
      public static readonly FourCC AviHeader = new FourCC("avih");
      public static readonly FourCC StreamHeader = new FourCC("strh");
      public static readonly FourCC StreamFormat = new FourCC("strf");
      public static readonly FourCC StreamIndex = new FourCC("indx");
      public static readonly FourCC Index1 = new FourCC("idx1");
      public static readonly FourCC Junk = new FourCC("JUNK");
      /// <summary>
      /// Two-digit stream number then "dc" for compressed or "db" for uncompressed frames, e.g.
      /// "00db".
      /// </summary>
      public static FourCC VideoFrame(int streamNumber, bool compressed) {
        return new FourCC(streamNumber.ToString("00") + (compressed ? "dc" : "db"));
      }
    }
    public static class StreamTypes {
      public static readonly FourCC Video = new FourCC("vids");
    }
  }
}
