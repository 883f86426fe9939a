using System.Drawing;
using System.Windows.Forms;
using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor.Controls
{
    /// <summary>
    /// Lists the saved palettes, SharedObjects.palettes, by name for the user to pick one.
    /// </summary>
    public class FormPaletteSelect : Form
    {
        private readonly ListBox m_listBox = new ListBox();

        public FormPaletteSelect()
        {
            Text = "Load Palette";
            ClientSize = new Size(240, 220);
            m_listBox.Sorted = true;
            m_listBox.SetBounds(8, 8, 224, 172);
            m_listBox.Items.AddRange(SharedObjects.palettes.ObjecList().ToArray());
            Controls.Add(m_listBox);
            InputBox.AddDialogButtons(this, 188);
        }

        /// <summary>
        /// The picked palette as Palette2String gives it, or an empty string when none is picked.
        /// </summary>
        public string GetSelectedPaletteString()
        {
            PaletteClass palette = m_listBox.SelectedItem as PaletteClass;
            return (palette == null) ? string.Empty : palette.Palette2String();
        }
    }
}
