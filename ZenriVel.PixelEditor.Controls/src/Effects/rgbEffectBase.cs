using System;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// One effect of the generator with its settings. The settings page built by
    /// AddEffectControls shows the settings again whenever PropertiesUpdated is raised.
    /// </summary>
    public abstract class rgbEffectBase
    {
        public event EventHandler PropertiesUpdated;

        /// <summary>
        /// How many palette colours the effect uses; 0 hides the palette row.
        /// </summary>
        public abstract int MaxColorsUsed { get; }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public virtual void ResetParms() { }

        /// <summary>
        /// Adds one control per setting to page, within width from left and top; each control
        /// writes its setting when the user changes it.
        /// </summary>
        public virtual void AddEffectControls(TabPage page, int width, int left, int top) { }

        public void OnPropertiesUpdated(EventArgs e)
        {
            EventHandler handler = PropertiesUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// No effect: no colours, no settings.
    /// </summary>
    public class rgbEffectNone : rgbEffectBase
    {
        public override int MaxColorsUsed { get { return 0; } }
    }

    /// <summary>
    /// Washes the palette colours over the area, optionally fading across it.
    /// </summary>
    public class rgbEffectColorWash : rgbEffectBase
    {
        public bool HorizontalFade { get; set; }

        public bool VerticalFade { get; set; }

        public override int MaxColorsUsed { get { return 6; } }

        public override void ResetParms()
        {
            HorizontalFade = false;
            VerticalFade = false;
        }

        public override void AddEffectControls(TabPage page, int width, int left, int top)
        {
            CheckBox horizontal = new CheckBox();
            horizontal.Text = "Horizontal Fade";
            horizontal.SetBounds(left, top, width, 24);
            horizontal.CheckedChanged += delegate { HorizontalFade = horizontal.Checked; };
            page.Controls.Add(horizontal);

            CheckBox vertical = new CheckBox();
            vertical.Text = "Vertical Fade";
            vertical.SetBounds(left, horizontal.Bottom, width, 24);
            vertical.CheckedChanged += delegate { VerticalFade = vertical.Checked; };
            page.Controls.Add(vertical);

            PropertiesUpdated += delegate
            {
                horizontal.Checked = HorizontalFade;
                vertical.Checked = VerticalFade;
            };
        }
    }
}
