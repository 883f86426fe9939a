using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ZenriVel.PixelEditor.Controls;
using ZenriVel.PixelEditor.Core;
using ZenriVel.PixelEditor.Effects;

namespace PixelEditorExample
{
    /// <summary>
    /// Shows the effect settings panel inside a PE_GroupBox; on closing, prints the palette that
    /// reached the generator's buffer.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            rgbEffectsClass generator = new rgbEffectsClass();

            Form form = new Form();
            form.Text = "Effect Settings";
            form.ClientSize = new Size(420, 380);
            PE_GroupBox groupBox = new PE_GroupBox();
            groupBox.Text = "Effect";
            groupBox.BorderColor = Color.SteelBlue;
            groupBox.Dock = DockStyle.Fill;
            PE_EffectSettings_Control panel = new PE_EffectSettings_Control();
            panel.Dock = DockStyle.Fill;
            groupBox.Controls.Add(panel);
            form.Controls.Add(groupBox);

            panel.EffectGenerator = generator;
            // The panel writes its palette into each buffer the generator is handed.
            generator.buffer = new PaletteClass();
            panel.UpdateUI();
            // As under .NET, an exception from an event handler shows its message and the window goes on.
            Application.ThreadException += delegate (object sender, ThreadExceptionEventArgs e)
            {
                MessageBox.Show(e.Exception.Message, form.Text);
            };
            form.FormClosed += delegate
            {
                Console.WriteLine("Effect: " + generator.CurrentEffectName);
                Console.WriteLine("Palette buffer: " + generator.buffer.Palette2String());
            };
            Application.Run(form);
        }
    }
}
