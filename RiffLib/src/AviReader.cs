/*
 * Opens an AVI file read-only and copies uncompressed video frames, one at a time, into a reusable
 * Bitmap. The constructor walks the RIFF tree with findFourccAndRead, which passes each matching
 * chunk or list to readContents. That dispatcher fills the main header, video stream header and
 * bitmap format fields, then leaves the stream at the start of the movie data. ReadMovieFrame then
 * moves forward through the movie chunks, and SeekFrame rewinds and skips ahead. Every step reads
 * from one shared FileStream position, so each call depends on where the previous one stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace RiffLib
{
  public class AviReader : IDisposable {
    /// <summary>
    /// Stands in for 24 bits in readBitMapInfo's depth masks, because 24 is 16|8 and would overlap
    /// the single-bit flags for 8 and 32.
    /// </summary>
    static int BITMASK24 = 0x10000;
    /// <summary>
    /// RIFF chunks start on even offsets; readType rounds the position up to this multiple before
    /// reading an id.
    /// </summary>
    private int paddingGranularity = 2;
    private Bitmap currentBitmap;
    private FileStream fs;
    private uint riffSize;
    private uint dwMicroSecPerFrame;
    private uint dwMaxBytesPerSec;
    private uint dwReserved1;
    private uint dwFlags;
    private uint dwTotalFrames;
    private uint dwInitialFrames;
    private uint dwStreams;
    private uint dwSuggestedBufferSize;
    private int dwWidth;
    private int dwHeight;
    private FourCC fccStreamHandler;
    private uint dwStreamFlags;
    private uint dwPriorityLanguage;
    private uint dwStreamInitialFrames;
    private uint dwStreamScale;
    private uint dwStreamRate;
    private uint dwStreamStart;
    private uint dwStreamLength;
    private uint dwStreamSuggestedBufferSize;
    private uint dwStreamQuality;
    private uint dwStreamSampleSize;
    /// <summary>
    /// Counts non-video stream headers seen before the video one, giving the index used to build
    /// the movie chunk ids.
    /// </summary>
    private int streamNumber;
    private long fileSize;
    private long headerPositionEnd;
    /// <summary>
    /// Offset of the first chunk inside the movi list; SeekFrame rewinds to it.
    /// </summary>
    private long moviePositionStart;
    private long indexPosition;
    private long indexPositionEnd;
    private uint totalFramesFromIndex;
    private bool indexForCountingOnly;
    /// <summary>
    /// Chunk ids that ReadMovieFrame treats as frames; chunks with any other id are skipped.
    /// </summary>
    private FourCC videoChunkType1;
    private FourCC videoChunkType2;
    private int biSize;
    private int biWidth;
    private int biHeight;
    private UInt16 biPlanes;
    private UInt16 biBitCount;
    private FourCC biCompression;
    private uint biSizeImage;
    private uint biXPelsPerMeter;
    private uint biYPelsPerMeter;
    private int biClrUsed;
    private uint biClrImportant;
    /// <summary>
    /// Stays empty until readBitMapInfo accepts the format, and ReadMovieFrame returns false while
    /// it is empty.
    /// </summary>
    private string dataCompression;
    private int scanLineSize;
    private bool dataTopDown;
    private bool isCompressed;
    public uint MicroSecPerFrame { get { return dwMicroSecPerFrame; } }
    public Bitmap CurrentBitmap { get { return currentBitmap; } }
    public uint FrameCount { get { return dwTotalFrames; } }
    public int FrameNumber { get; private set; }
    public string LastErrorMessage { get; private set; }
    /// <summary>
    /// Reads the 12-byte RIFF header (id, size, form type). A non-AVI file does not throw; it only
    /// sets LastErrorMessage and leaves CurrentBitmap null, so ReadMovieFrame returns false.
    /// </summary>
    public AviReader(string filename) {
      fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
      try {
        fileSize = fs.Length;
        FourCC type = new FourCC(readUInt());
        riffSize = readUInt();
        FourCC list = new FourCC(readUInt());
        dataCompression = string.Empty;
        FrameNumber = 0;
        LastErrorMessage = string.Empty;
        if (type == KnownFourCCs.ListTypes.Riff && list == KnownFourCCs.Lists.Avi) {
          findFourccAndRead(KnownFourCCs.Lists.Header, true, fileSize);
          // The nested header searches can leave the position anywhere, so the movi search
          // restarts from the stored end of hdrl.
          fs.Position = headerPositionEnd;
          findFourccAndRead(KnownFourCCs.Lists.Movie, true, fileSize);
          moviePositionStart = fs.Position;
        }
        else LastErrorMessage = "Not an AVI file";
      }
      catch {
        // On any failure the file is closed before rethrowing, so a failed constructor leaves no
        // open handle.
        Close();
        throw;
      }
    }
    public void Close() {
      if (fs != null) {
        fs.Close();
        fs = null;
      }
    }

    /// <summary>
    /// Explicit implementation, so it is reached only through IDisposable, for example by a using
    /// block.
    /// </summary>
    void IDisposable.Dispose() {
      Close();
    }
    private uint readUInt() {
      byte[] b = new byte[4];
      fs.Read(b, 0, 4);
      return BitConverter.ToUInt32(b, 0);
    }
    private int readInt() {
      byte[] b = new byte[4];
      fs.Read(b, 0, 4);
      return BitConverter.ToInt32(b, 0);
    }
    private UInt16 readShort() {
      byte[] b = new byte[2];
      fs.Read(b, 0, 2);
      return BitConverter.ToUInt16(b, 0);
    }

    /// <summary>
    /// Scans sibling chunks from the current position up to endPosition for one whose id, or whose
    /// list type for a LIST chunk, equals fourcc, and hands its body to readContents. Non-matching
    /// chunks, and matches that readContents rejects, are skipped so the search continues. Returns
    /// the matched chunk's end offset, or -1 once readType finds nothing left.
    /// </summary>
    private long findFourccAndRead(FourCC fourcc, bool isList, long endPosition) {
      long chunkEndPos;
      bool found = false;
      do
      {
        FourCC type = readType(endPosition);
        if (type == (FourCC)0U) return -1L;
        long size = readUInt();
        // The size counts from just after the size field, so for a LIST it includes the four-byte
        // list type read next.
        chunkEndPos = fs.Position + size;
        if (type == KnownFourCCs.ListTypes.List) {
          type = new FourCC(readUInt());
        }
        if (type == fourcc) {
          found = readContents(fourcc, chunkEndPos);
        }
        // movi is never skipped, which leaves the stream at its first child chunk for frame
        // reading.
        if (type != KnownFourCCs.Lists.Movie) {
          fs.Position = chunkEndPos;
        }
        if (found) return chunkEndPos;
      }
      while (!found);
      return chunkEndPos;
    }

    /// <summary>
    /// A true result stops the caller's search, and false makes it look at later siblings.
    /// </summary>
    private bool readContents(FourCC fourcc, long endPosition) {
      if (fourcc == KnownFourCCs.Lists.Header) {
        headerPositionEnd = endPosition;
        // The stream search keeps trying strl lists until one holds a video stream, all within the
        // hdrl end.
        findFourccAndRead(KnownFourCCs.Chunks.AviHeader, false, endPosition);
        findFourccAndRead(KnownFourCCs.Lists.Stream, true, endPosition);
        return true;
      }
      else if (fourcc == KnownFourCCs.Chunks.AviHeader) {
        readAviHeader();
        return true;
      }
      else if (fourcc == KnownFourCCs.Lists.Stream) {
        // When the strh is not video, this search runs to the list end and returns -1, so this
        // strl is rejected and the next one is tried.
        long pos = findFourccAndRead(KnownFourCCs.Chunks.StreamHeader, false, endPosition);
        if (pos < 0) return false;
        indexPosition=findFourccAndRead(KnownFourCCs.Chunks.StreamFormat, false, endPosition);
        indexPositionEnd = endPosition;
        indexForCountingOnly = true;
          totalFramesFromIndex = 0;
          // Looks for an indx chunk with counting enabled; if one is found and the count exceeds
          // the avih total, FrameCount uses the larger value.
          pos = findFourccAndRead(KnownFourCCs.Chunks.StreamIndex, false, endPosition);
          if (pos > 0 && totalFramesFromIndex > dwTotalFrames) {
            dwTotalFrames = totalFramesFromIndex;
          }
          indexForCountingOnly = false;

        return true;
      }
      else if (fourcc == KnownFourCCs.Chunks.StreamHeader) {
        // The first strh field is the stream type; each skipped stream raises streamNumber.
        FourCC type = new FourCC(readUInt());
        if (type != KnownFourCCs.StreamTypes.Video) {
          streamNumber++;
          return false;
        }
        readStreamHeader();
        return true;
      }
      else if (fourcc == KnownFourCCs.Chunks.StreamFormat) {
        return readBitMapInfo(endPosition);
      }
      else if (fourcc == KnownFourCCs.Chunks.StreamIndex) {
        readAvi2Index(endPosition);
        return true;
      }
      else if (fourcc == KnownFourCCs.Chunks.Index1) {
        readOldFrameIndex(endPosition);
        return true;
      }
      else if (fourcc == KnownFourCCs.Lists.Movie) {
        videoChunkType1 = KnownFourCCs.Chunks.VideoFrame(streamNumber, isCompressed);
        // For uncompressed data, ids built both with and without the compressed flag count as
        // frames.
        videoChunkType2 = isCompressed ? videoChunkType1 : KnownFourCCs.Chunks.VideoFrame(streamNumber, true);
        if (currentBitmap != null) {
          currentBitmap.Dispose();
          currentBitmap=null;
        }
        // The size comes from the avih width and the bitmap header height.
        currentBitmap = new Bitmap(dwWidth, biHeight);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads chunks until a video id appears and skips all others. Each frame found increments
    /// FrameNumber. With readData false, or with a zero-size chunk, the frame is counted but the
    /// bitmap is left as it was. Returns false at end of data, when a chunk claims to run past the
    /// file end, or when the frame cannot be read.
    /// </summary>
    public bool ReadMovieFrame(bool readData = true) {
      if (currentBitmap == null || FrameNumber >= dwTotalFrames || string.IsNullOrEmpty(dataCompression)) return false;
      bool found = true;
      bool gotFrame = false;
      while (found && !gotFrame) {
        FourCC type = readType(fileSize);
        if (type == (FourCC)0U) {
          found = false;
          break;
        }
        int size = readInt();
        long pos = fs.Position;
        long chunkEndPosition = pos + size;
        if (type == videoChunkType1 || type == videoChunkType2) {
          FrameNumber++;
          fs.Position = pos;
          if (size == 0 || !readData) {
            found = true;
          }
          else if (isCompressed) {
            found = readCompressedFrame(size);
          }
          else {
            found = readFixedLengthFrame(size);
          }
          gotFrame = true;
        }
        if (chunkEndPosition <= fileSize) fs.Position = chunkEndPosition;
        else found = false;
      }
      return found;
    }

    /// <summary>
    /// Rewinds to the movi start and counts frames without decoding them: after SeekFrame(3),
    /// FrameNumber is 3 and the next ReadMovieFrame reads the fourth video chunk. Cost grows with
    /// seekIndex.
    /// </summary>
    public void SeekFrame(long seekIndex) {
      fs.Position = moviePositionStart;
      FrameNumber = 0;
      while (FrameNumber < seekIndex && ReadMovieFrame(false)) { }
    }
    private bool readCompressedFrame(int size) {
      byte[] buf = new byte[size];
      int n = fs.Read(buf, 0, size);
      if (n < buf.Length) return false;
      return true;
    }
    /// <summary>
    /// The copied length is the padded row size times the height. For example, a 10-pixel, 24-bit
    /// row is ((240+31)/32)*4 = 32 bytes, so a frame of height 5 needs a chunk of at least 160
    /// bytes. Only 24- and 32-bit data are copied.
    /// </summary>
    private bool readFixedLengthFrame(int size) {
      long rowSize = (long)scanLineSize * biHeight;
      if (rowSize < 0 || size < rowSize) return false; //too small
      byte[] buf = new byte[size];
      int n = fs.Read(buf, 0, size);
      if (n < buf.Length) return false;

      System.Drawing.Imaging.PixelFormat format;
      switch (biBitCount) {
        case 24:
          format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
          break;
        case 32:
          format = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
          break;
        default:
          return false;
      }
      // Locking in the source's pixel format lets GDI+ convert to the bitmap's own format on
      // unlock.
      var bitmapData = currentBitmap.LockBits(new System.Drawing.Rectangle(0, 0, dwWidth, biHeight), System.Drawing.Imaging.ImageLockMode.WriteOnly, format);
      try {
        // Refuses to copy more than the locked buffer holds; the finally block still unlocks.
        if (rowSize > (long)Math.Abs(bitmapData.Stride) * bitmapData.Height) return false;
        System.Runtime.InteropServices.Marshal.Copy(buf, 0, bitmapData.Scan0, (int)rowSize);
      }
      finally {
        currentBitmap.UnlockBits(bitmapData);
      }
      if (!dataTopDown) {
        // Rotate180FlipX is a vertical flip, which puts bottom-up rows right side up.
        currentBitmap.RotateFlip(RotateFlipType.Rotate180FlipX); //bottom up
      }
      return true;
    }

    private void readOldFrameIndex(long endPosition) {
    }
    private void readAvi2Index(long endPosition) {
    }
    
    /// <summary>
    /// Reads the 40-byte BITMAPINFOHEADER in field order, then accepts only uncompressed RGB or
    /// grey formats at a bit depth each allows. An unknown compression sets LastErrorMessage and
    /// returns false. The height's sign fixes dataTopDown for RGB before the height is made
    /// positive.
    /// </summary>
    private bool readBitMapInfo(long endPosition) {
      biSize = readInt();
      biWidth = readInt();
      biHeight = readInt();
      biPlanes = readShort();
      biBitCount = readShort();
      biCompression = (FourCC)readUInt();
      biSizeImage = readUInt();
      biXPelsPerMeter = readUInt();
      biYPelsPerMeter = readUInt();
      biClrUsed = readInt();
      biClrImportant = readUInt();
      int bitmasks = 0;
      bool hasPalette = false;
      isCompressed = false;
      switch (biCompression.ToString()) {
        case "00000000":
        case "RGB":
        case "RAW":
          dataCompression = "NONE";
          dataTopDown = biHeight < 0;
          bitmasks = 8 | BITMASK24 | 32;
          hasPalette = biBitCount <= 8;
          break;
        case "Y8":
        case "GREY":
        case "Y800":
          dataTopDown = true;
          dataCompression = "NONE";
          bitmasks = 8;
          break;
        default:
          LastErrorMessage = "Unsupported compression scheme: '" + biCompression + "' - use uncompressed AVI video instead";
          return false;
      }
      // An RGB 24-bit stream maps to BITMASK24 and passes the 8|0x10000|32 mask, while a 16-bit
      // stream gives 16 & mask = 0 and is rejected.
      int actualBits = biBitCount == 24 ? BITMASK24 : biBitCount;
      if (bitmasks != 0 && (actualBits & bitmasks) == 0) return false; //compression method does not support requested bit depth
      if (biHeight < 0) biHeight = -biHeight;

      scanLineSize = AviUtils.ScanLineSize(biWidth, biBitCount);

      // A zero count means a full table: 8 bits gives 1 << 8 = 256 entries, which is 1024 bytes.
      if (hasPalette && biClrUsed == 0) biClrUsed = 1 << biBitCount;
      if (hasPalette) {
        long bytesLeft = endPosition - fs.Position;
        if (bytesLeft < biClrUsed * 4) {
          throw new Exception("Not enough data (" + bytesLeft + ") for palette of size " + biClrUsed * 4);
        }
        byte[] Red = new byte[biClrUsed];
        byte[] Green = new byte[biClrUsed];
        byte[] Blue = new byte[biClrUsed ];
        // Each entry is stored as blue, green, red and a padding byte.
        for (int i = 0; i < biClrUsed; ++i) {
          Blue[i] = (byte)fs.ReadByte();
          Green[i] = (byte)fs.ReadByte();
          Red[i] = (byte)fs.ReadByte();
          fs.ReadByte();
        }
      }

      return true;
    }

    /// <summary>
    /// Reads the strh fields that follow the type readContents already consumed. A sample size
    /// above 1 throws, which makes the constructor close the file.
    /// </summary>
    private void readStreamHeader() {
        fccStreamHandler = new FourCC(readUInt());
        dwStreamFlags = readUInt();
        dwPriorityLanguage = readUInt();
        dwStreamInitialFrames = readUInt();
        dwStreamScale = readUInt();
        dwStreamRate = readUInt();
        dwStreamStart = readUInt();
        dwStreamLength = readUInt();
        dwStreamSuggestedBufferSize = readUInt();
        dwStreamQuality = readUInt();
        dwStreamSampleSize = readUInt();
        if (dwStreamSampleSize > 1) {
          throw new Exception("Video stream with " + dwStreamSampleSize + " (more than 1) frames/chunk not supported");
        }
      }

      private void readAviHeader() {
        dwMicroSecPerFrame = readUInt();
        dwMaxBytesPerSec = readUInt();
        dwReserved1 = readUInt();
        dwFlags = readUInt();
        dwTotalFrames = readUInt();
        dwInitialFrames = readUInt();
        dwStreams = readUInt();
        dwSuggestedBufferSize = readUInt();
        dwWidth = readInt();
        dwHeight = readInt();
      }

    /// <summary>
    /// Returns the next non-JUNK chunk id before endPosition, or 0 when none remains. The position
    /// is rounded up first, so 101 becomes 102. JUNK chunks are skipped by their size, and the loop
    /// aligns again.
    /// </summary>
    private FourCC readType(long endPosition) {
      while (true) {
        long position = fs.Position;
        if (position%paddingGranularity!=0) {
          position=(position/paddingGranularity+1)*paddingGranularity;
          fs.Position = position;
        }
        if (position >= endPosition) return (FourCC)0U; // no more.
        FourCC type = new FourCC(readUInt());
        if (type != KnownFourCCs.Chunks.Junk) { return type; }
        long size= readUInt();
        fs.Position+=size;
      }
    }
  }
}
