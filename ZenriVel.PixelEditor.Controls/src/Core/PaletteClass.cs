using System;
using System.Collections.Generic;
using System.Drawing;
using ZenriVel.DotNetShared;

namespace ZenriVel.PixelEditor.Core
{
    /// <summary>
    /// An ordered list of palette entries (start colour, end colour, checked) and the mode that says
    /// whether effects use the start and end colours apart or the start colour alone.
    /// </summary>
    public class PaletteClass : SharedObjectBase
    {
        private struct PaletteEntry
        {
            public Color StartColor;
            public Color EndColor;
            public bool Checked;
        }

        private readonly List<PaletteEntry> m_entries = new List<PaletteEntry>();

        public PaletteClass() : base(string.Empty) { }

        public PaletteClass(string newid) : base(newid) { }

        /// <summary>
        /// True for Start/End mode, false for Unicolor.
        /// </summary>
        public bool StartEndColors { get; set; }

        public void ClearPalette()
        {
            m_entries.Clear();
        }

        public void AddPaletteEntry(Color startColor, Color endColor, bool check)
        {
            m_entries.Add(new PaletteEntry { StartColor = startColor, EndColor = endColor, Checked = check });
        }

        /// <summary>
        /// Returns false, with the outputs empty, when there is no entry at index.
        /// </summary>
        public bool GetPaletteEntry(int index, out Color startColor, out Color endColor, out bool check)
        {
            if (index < 0 || index >= m_entries.Count)
            {
                startColor = Color.Empty;
                endColor = Color.Empty;
                check = false;
                return false;
            }
            startColor = m_entries[index].StartColor;
            endColor = m_entries[index].EndColor;
            check = m_entries[index].Checked;
            return true;
        }

        /// <summary>
        /// The mode, then one "start,end,checked" group per entry, separated by ';'; colours are
        /// ARGB hex, e.g. "True;FFFF0000,FF0000FF,1".
        /// </summary>
        public string Palette2String()
        {
            List<string> parts = new List<string>();
            parts.Add(StartEndColors.ToString());
            foreach (PaletteEntry entry in m_entries)
            {
                parts.Add(entry.StartColor.ToArgb().ToString("X") + "," + entry.EndColor.ToArgb().ToString("X") + "," + (entry.Checked ? "1" : "0"));
            }
            return string.Join(";", parts);
        }

        /// <summary>
        /// Replaces the mode and all entries with those of a string from Palette2String.
        /// </summary>
        public void String2Palette(string palette)
        {
            string[] parts = palette.Split(';');
            StartEndColors = Convert.ToBoolean(parts[0]);
            ClearPalette();
            for (int index = 1; index < parts.Length; index++)
            {
                string[] fields = parts[index].Split(',');
                AddPaletteEntry(Color.FromArgb(Convert.ToInt32(fields[0], 16)), Color.FromArgb(Convert.ToInt32(fields[1], 16)), fields[2] == "1");
            }
        }
    }
}
