namespace RiffLib
{
  /// <summary>
  /// A RIFF four-character code held as the little-endian uint read from the file, so the first
  /// character is the low byte.
  /// </summary>
  public struct FourCC {
    private readonly uint value;
    public FourCC(uint value) {
      this.value = value;
    }
    public FourCC(string code) {
      value = 0;
      for (int i = 3; i >= 0; i--) {
        value = (value << 8) | (byte)code[i];
      }
    }
    public static explicit operator FourCC(uint value) {
      return new FourCC(value);
    }
    public static bool operator ==(FourCC a, FourCC b) {
      return a.value == b.value;
    }
    public static bool operator !=(FourCC a, FourCC b) {
      return a.value != b.value;
    }
    public override bool Equals(object obj) {
      return obj is FourCC && ((FourCC)obj).value == value;
    }
    public override int GetHashCode() {
      return (int)value;
    }
    /// <summary>
    /// The four characters with trailing blanks trimmed ("Y8  " gives "Y8"); a code with any
    /// unprintable byte gives its value as eight hex digits, so 0 gives "00000000".
    /// </summary>
    public override string ToString() {
      char[] chars = new char[4];
      for (int i = 0; i < 4; i++) {
        chars[i] = (char)((value >> (8 * i)) & 0xff);
        if (chars[i] < ' ' || chars[i] > '~') return value.ToString("X8");
      }
      return new string(chars).TrimEnd(' ');
    }
  }
}
