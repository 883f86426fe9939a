/*
 * Shows a modal one-line text prompt and returns both the closing result and whatever was typed.
 * ShowDialog lays out a label and a text box on a fixed client area. It then calls
 * AddDialogButtons, which places OK and Cancel from that width and turns the form into a fixed,
 * centred dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Controls
{
    /// <summary>
    /// Asks the user for one line of text.
    /// </summary>
    public static class InputBox
    {
        public static DialogResult ShowDialog(string title, string prompt, out string value)
        {
            using (Form form = new Form())
            {
                Label label = new Label();
                label.Text = prompt;
                label.SetBounds(8, 8, 264, 20);
                TextBox textBox = new TextBox();
                textBox.SetBounds(8, 30, 264, 20);
                form.Text = title;
                form.ClientSize = new Size(280, 92);
                form.Controls.Add(label);
                form.Controls.Add(textBox);
                // ClientSize must already be set here, because AddDialogButtons positions the
                // buttons from its width.
                AddDialogButtons(form, 60);

                DialogResult result = form.ShowDialog();
                // The text is read after the dialog closes but before the using block disposes the
                // form, so value is set on Cancel too.
                value = textBox.Text;
                return result;
            }
        }

        /// <summary>
        /// Makes form a fixed dialog with OK and Cancel buttons at its right, top pixels down.
        /// </summary>
        internal static void AddDialogButtons(Form form, int top)
        {
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            // With the 280-pixel client width, OK spans x 116 to 191 and Cancel spans 197 to 272,
            // which leaves an 8-pixel right margin.
            ok.SetBounds(form.ClientSize.Width - 164, top, 75, 24);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(form.ClientSize.Width - 83, top, 75, 24);
            form.Controls.Add(ok);
            form.Controls.Add(cancel);
            // Enter presses OK and Escape presses Cancel, and each button's DialogResult closes
            // the modal form with that result.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ShowInTaskbar = false;
        }
    }
}
