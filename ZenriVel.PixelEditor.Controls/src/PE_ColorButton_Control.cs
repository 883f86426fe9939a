using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Controls
{
    /// <summary>
    /// One palette colour: a CheckBox (the colour is used) and a colour swatch. With
    /// ShowSplitColors the swatch shows the start colour on its left half and the end colour on its
    /// right, and clicking a half picks that colour; without it the picked colour becomes both. The
    /// surface around them stays free, so a mouse-down there reaches the control's own MouseDown.
    /// </summary>
    public class PE_ColorButton_Control : UserControl
    {
        private readonly CheckBox m_checkBox = new CheckBox();
        private readonly Panel m_swatch = new Panel();
        private Color m_startColor = Color.Black;
        private Color m_endColor = Color.Black;
        private bool m_showSplitColors;

        /// <summary>
        /// Raised when a colour or the check changes, by the user or by a property.
        /// </summary>
        public event EventHandler ColorChanged;

        public PE_ColorButton_Control()
        {
            Padding = new Padding(3);
            m_checkBox.SetBounds(5, 6, 14, 14);
            m_checkBox.CheckedChanged += delegate { OnColorChanged(EventArgs.Empty); };
            m_swatch.SetBounds(21, 3, 26, 20);
            m_swatch.Paint += new PaintEventHandler(Swatch_Paint);
            m_swatch.MouseClick += new MouseEventHandler(Swatch_MouseClick);
            Controls.Add(m_checkBox);
            Controls.Add(m_swatch);
        }

        public Color ButtonStartColor
        {
            get { return m_startColor; }
            set { SetColors(value, m_endColor); }
        }

        public Color ButtonEndColor
        {
            get { return m_endColor; }
            set { SetColors(m_startColor, value); }
        }

        public bool Checked
        {
            get { return m_checkBox.Checked; }
            set { m_checkBox.Checked = value; }
        }

        public bool ShowSplitColors
        {
            get
            {
                return m_showSplitColors;
            }
            set
            {
                m_showSplitColors = value;
                m_swatch.Invalidate();
            }
        }

        protected virtual void OnColorChanged(EventArgs e)
        {
            EventHandler handler = ColorChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void SetColors(Color startColor, Color endColor)
        {
            if (startColor.ToArgb() == m_startColor.ToArgb() && endColor.ToArgb() == m_endColor.ToArgb()) return;

            m_startColor = startColor;
            m_endColor = endColor;
            m_swatch.Invalidate();
            OnColorChanged(EventArgs.Empty);
        }

        private void Swatch_Paint(object sender, PaintEventArgs e)
        {
            int width = m_swatch.ClientSize.Width;
            int height = m_swatch.ClientSize.Height;
            int startWidth = m_showSplitColors ? width / 2 : width;
            using (SolidBrush startBrush = new SolidBrush(m_startColor))
            {
                e.Graphics.FillRectangle(startBrush, 0, 0, startWidth, height);
            }
            using (SolidBrush endBrush = new SolidBrush(m_endColor))
            {
                e.Graphics.FillRectangle(endBrush, startWidth, 0, width - startWidth, height);
            }
        }

        private void Swatch_MouseClick(object sender, MouseEventArgs e)
        {
            bool endHalf = m_showSplitColors && e.X >= m_swatch.Width / 2;
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = endHalf ? m_endColor : m_startColor;
                if (dialog.ShowDialog(this) != DialogResult.OK) return;

                if (!m_showSplitColors)
                {
                    SetColors(dialog.Color, dialog.Color);
                }
                else if (endHalf)
                {
                    SetColors(m_startColor, dialog.Color);
                }
                else
                {
                    SetColors(dialog.Color, m_endColor);
                }
            }
        }
    }
}
