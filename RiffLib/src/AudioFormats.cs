/*
 * Holds short format-tag constants identifying audio stream formats.
 */
namespace RiffLib
{
    public static class AudioFormats
    {
        public static readonly short Unknown = 0;
        public static readonly short Pcm = 1;
        public static readonly short Mp3 = 0x55;
    }
}
