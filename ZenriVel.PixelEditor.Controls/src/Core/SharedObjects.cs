using ZenriVel.DotNetShared;

namespace ZenriVel.PixelEditor.Core
{
    /// <summary>
    /// Objects shared by the whole editor.
    /// </summary>
    public static class SharedObjects
    {
        /// <summary>
        /// The saved palette favourites.
        /// </summary>
        public static SharedObjectCollection<PaletteClass> palettes = new SharedObjectCollection<PaletteClass>();
    }
}
