using System.Windows.Forms;
using System.Drawing;

namespace ZenriVel.PixelEditor.Controls
{
    // GroupControl with colored border
    public class PE_GroupBox : GroupBox
    {
        private Color _borderColor = Color.Black;
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>
        /// base.OnPaint is never called, so this draws the whole frame and caption itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Get the text size
            Size sizeText = TextRenderer.MeasureText(this.Text, this.Font);

            // Find rectangle for border below the text
            Rectangle rectBorder = this.ClientRectangle;
            // Moves the top edge down by half the text height so the line passes through the
            // middle of the caption.
            rectBorder.Y += sizeText.Height / 2;
            rectBorder.Height -= sizeText.Height / 2;

            // Draw the colored border
            ControlPaint.DrawBorder(e.Graphics, rectBorder, _borderColor, ButtonBorderStyle.Solid);

            // Find rectangle for filling gap for text
            Rectangle rectGap = this.ClientRectangle;
            // The caption sits 6 pixels in from the left, and its background is filled first to
            // hide the border behind it.
            rectGap.X += 6;
            rectGap.Width = sizeText.Width;
            rectGap.Height = sizeText.Height;

            // Fill background for text "gap"
            using (SolidBrush backBrush = new SolidBrush(this.BackColor))
            {
                e.Graphics.FillRectangle
                    (backBrush, rectGap);
            }

            // Draw text over the border gap
            using (SolidBrush textBrush = new SolidBrush(this.ForeColor))
            {
                e.Graphics.DrawString(this.Text, this.Font,
                   textBrush, rectGap);
            }
        }

    }
}
