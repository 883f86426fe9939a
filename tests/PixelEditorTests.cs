/*
 * Exercises the effect settings panel on a real shown form. The tests cover choosing effects,
 * editing the palette buttons, drag-and-drop reordering, saving and loading favourite palettes,
 * and two custom controls. Find, MenuItem and Buttons locate controls by name, and Raise calls a
 * control's protected On... method to fire events as user input would. AnswerDialogs queues
 * replies for the modal dialogs a menu click opens. The panel edits m_generator's palette buffer
 * directly, and SharedObjects.palettes is static, so Dispose clears it between tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenriVel.PixelEditor.Controls;
using ZenriVel.PixelEditor.Core;
using ZenriVel.PixelEditor.Effects;

namespace ZenriVel.Tests
{
    /// <summary>
    /// Drives the effect settings panel on a shown form, as its caller joins it; events a user
    /// raises are raised through the controls' own On... methods.
    /// </summary>
    public class PixelEditorTests : IDisposable
    {
        private readonly Form m_form = new Form();
        private readonly PE_EffectSettings_Control m_panel = new PE_EffectSettings_Control();
        private readonly rgbEffectsClass m_generator = new rgbEffectsClass();

        public PixelEditorTests()
        {
            m_form.ClientSize = new Size(420, 380);
            m_panel.Dock = DockStyle.Fill;
            m_form.Controls.Add(m_panel);
            // The form is shown before the generator is attached, so the controls have handles.
            // UpdateUI then copies the generator's state into them, and DoEvents runs the pending
            // layout and paint messages.
            m_form.Show();
            m_panel.EffectGenerator = m_generator;
            m_panel.UpdateUI();
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_form.Dispose();
            // palettes is shared static state, and PaletteFavourites adds to it.
            SharedObjects.palettes.ClearCollection();
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches all nested controls, and a missing name throws because [0] is applied to an
            // empty array.
            return (T)m_panel.Controls.Find(name, true)[0];
        }

        private ToolStripMenuItem MenuItem(string name)
        {
            ToolStrip strip = Find<ToolStrip>("toolStripPalette");
            // Only items directly under the strip's drop-down buttons are searched.
            return strip.Items.OfType<ToolStripDropDownButton>().SelectMany(b => b.DropDownItems.OfType<ToolStripMenuItem>()).First(i => i.Name == name);
        }

        private PE_ColorButton_Control[] Buttons()
        {
            // Controls are kept in on-screen order, which the drag-and-drop checks rely on.
            return Find<FlowLayoutPanel>("flowLayoutPanelPalette").Controls.Cast<PE_ColorButton_Control>().ToArray();
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // Reflection reaches the protected handler. Setting SelectedIndex alone never raises
            // SelectionChangeCommitted, because WinForms raises that event only for user changes.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        private void PickEffect(string name)
        {
            ComboBox combo = Find<ComboBox>("comboBoxEffectName");
            combo.SelectedIndex = combo.Items.IndexOf(name);
            Raise(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        private string[] PaletteColours(PaletteClass palette)
        {
            List<string> entries = new List<string>();
            Color start, end;
            bool check;
            // Reads entries until GetPaletteEntry returns false at the first index past the end.
            for (int i = 0; palette.GetPaletteEntry(i, out start, out end, out check); i++)
            {
                // Name gives a known colour's name, as in Orange/Red+, and + marks a checked
                // entry.
                entries.Add(start.Name + "/" + end.Name + (check ? "+" : "-"));
            }
            return entries.ToArray();
        }

        /// <summary>
        /// Answers the modal dialogs the next click opens, in turn, from a timer that runs in
        /// their message loop.
        /// </summary>
        private static void AnswerDialogs(params Action<Form>[] answers)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            List<Form> answered = new List<Form>();
            // A WinForms Timer ticks on the UI thread, including inside the nested loop that
            // ShowDialog runs. Answers therefore arrive while PerformClick is blocked on the
            // dialog, which is why this must be called before the click.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The newest modal form not yet answered gets the next reply. Remembering answered
                // forms keeps a closing dialog from taking a second reply.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !answered.Contains(f));
                if (dialog == null || queue.Count == 0) return;
                answered.Add(dialog);
                queue.Dequeue()(dialog);
                // The timer is disposed once every reply has been used.
                if (queue.Count == 0) timer.Dispose();
            };
            timer.Start();
        }

        private static Action<Form> Type(string text)
        {
            return delegate (Form dialog)
            {
                // Fills the first text box and presses the accept button, which for InputBox is
                // OK.
                dialog.Controls.OfType<TextBox>().First().Text = text;
                ((Button)dialog.AcceptButton).PerformClick();
            };
        }

        private static Action<Form> Pick(int index)
        {
            return delegate (Form dialog)
            {
                // An index of -1 clears the selection, so the accept press confirms with nothing
                // chosen.
                dialog.Controls.OfType<ListBox>().First().SelectedIndex = index;
                ((Button)dialog.AcceptButton).PerformClick();
            };
        }

        private static void Cancel(Form dialog)
        {
            ((Button)dialog.CancelButton).PerformClick();
        }

        [Fact]
        public void EffectSettings()
        {
            ComboBox combo = Find<ComboBox>("comboBoxEffectName");
            TabControl tabs = Find<TabControl>("tabControl1");
            FlowLayoutPanel palette = Find<FlowLayoutPanel>("flowLayoutPanelPalette");
            // Only Color Wash and none are offered, on two tab pages. At start the panel shows
            // none, the second tab and no palette.
            Assert.Equal(new object[] { "Color Wash", "none" }, combo.Items.Cast<object>().ToArray());
            Assert.Equal(2, tabs.TabPages.Count);
            Assert.Equal("none", combo.Text);
            Assert.True(m_panel.IsNone);
            Assert.Equal(1, tabs.SelectedIndex);
            Assert.False(palette.Visible);

            // Choosing an effect makes the generator start it, switches to that effect's tab and
            // shows the palette.
            PickEffect("Color Wash");
            Assert.Equal("Color Wash", m_generator.CurrentEffectName);
            Assert.Equal(0, tabs.SelectedIndex);
            Assert.True(palette.Visible);
            Assert.False(m_panel.IsNone);
            rgbEffectColorWash wash = (rgbEffectColorWash)m_generator.CurrentEffectObj;
            CheckBox horizontal = tabs.TabPages[0].Controls.OfType<CheckBox>().First(c => c.Text == "Horizontal Fade");
            CheckBox vertical = tabs.TabPages[0].Controls.OfType<CheckBox>().First(c => c.Text == "Vertical Fade");
            // Checkbox changes write straight through to the effect object.
            horizontal.Checked = true;
            Assert.True(wash.HorizontalFade);

            PickEffect("none");
            Assert.False(palette.Visible);
            Assert.Equal(1, tabs.SelectedIndex);

            // The wash object held above is expected to be the one StartEffect uses again. After
            // UpdateUI, its kept HorizontalFade and its new VerticalFade both show in the
            // checkboxes.
            m_generator.StartEffect("Color Wash", 0, 0);
            wash.VerticalFade = true;
            m_panel.UpdateUI();
            Assert.Equal("Color Wash", combo.Text);
            Assert.Equal(0, tabs.SelectedIndex);
            Assert.True(palette.Visible);
            Assert.True(horizontal.Checked);
            Assert.True(vertical.Checked);
        }

        [Fact]
        public void PaletteEditing()
        {
            PE_ColorButton_Control[] buttons = Buttons();
            // Button edits go straight into the generator's buffer. A new start colour keeps the
            // end colour Red, which gives Orange/Red+.
            buttons[0].ButtonStartColor = Color.Orange;
            buttons[2].Checked = true;
            Assert.Equal(new[] { "Orange/Red+", "Lime/Lime+", "Blue/Blue+", "Yellow/Yellow-", "White/White-", "Black/Black-" }, PaletteColours(m_generator.buffer));
            Assert.False(m_generator.buffer.StartEndColors);
            Assert.False(buttons[0].ShowSplitColors);

            ToolStripMenuItem startEnd = MenuItem("startEndColorsToolStripMenuItem");
            // The start/end and unicolor items act as a pair, and start/end mode also shows split
            // colours on every button.
            startEnd.PerformClick();
            Assert.True(startEnd.Checked);
            Assert.False(MenuItem("unicolorToolStripMenuItem").Checked);
            Assert.True(m_generator.buffer.StartEndColors);
            Assert.True(buttons[5].ShowSplitColors);

            // Dropping button 0 onto button 2 moves it there.
            FlowLayoutPanel flow = Find<FlowLayoutPanel>("flowLayoutPanelPalette");
            // DragEventArgs carries screen coordinates, so the point inside button 2 is converted
            // from panel coordinates.
            Point drop = flow.PointToScreen(new Point(buttons[2].Left + 5, buttons[2].Top + 5));
            Raise(flow, "OnDragDrop", new DragEventArgs(new DataObject(buttons[0]), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));
            // Button 0 is removed and reinserted at the target's index 2, so Orange, Lime, Blue
            // becomes Lime, Blue, Orange.
            Assert.Equal(new[] { "Lime/Lime+", "Blue/Blue+", "Orange/Red+" }, PaletteColours(m_generator.buffer).Take(3).ToArray());

            // Dropped in the gap after button 3, on no button, it moves to the end.
            Point gap = new Point(buttons[3].Right + 1, buttons[3].Top + 5);
            // The point one pixel right of button 3 must miss every child, or the drop would
            // target that button.
            Assert.Null(flow.GetChildAtPoint(gap));
            gap = flow.PointToScreen(gap);
            // buttons still holds the original order, so buttons[1] is the Lime button, which is
            // now first and moves to the end.
            Raise(flow, "OnDragDrop", new DragEventArgs(new DataObject(buttons[1]), 0, gap.X, gap.Y, DragDropEffects.Move, DragDropEffects.Move));
            Assert.Equal(new[] { "Blue/Blue+", "Orange/Red+", "Yellow/Yellow-", "White/White-", "Black/Black-", "Lime/Lime+" }, PaletteColours(m_generator.buffer));

            // A new palette has six entries and has start/end colours turned on.
            PaletteClass fresh = new PaletteClass();
            m_generator.buffer = fresh;
            Assert.Equal(6, PaletteColours(fresh).Length);
            Assert.True(fresh.StartEndColors);

            // Entries go to the buttons in order; a button with no entry keeps its colours.
            fresh.String2Palette("False;FF00FFFF,FF000000,0");
            // False turns start/end colours off, and the single entry replaces all six. Button 0
            // takes the cyan and the unchecked 0, while button 1 keeps the Orange it had after the
            // moves.
            m_panel.UpdateUI();
            Assert.Equal(Color.Cyan.ToArgb(), Buttons()[0].ButtonStartColor.ToArgb());
            Assert.False(Buttons()[0].Checked);
            Assert.Equal(Color.Orange.ToArgb(), Buttons()[1].ButtonStartColor.ToArgb());
            Assert.True(MenuItem("unicolorToolStripMenuItem").Checked);
            Assert.False(Buttons()[0].ShowSplitColors);
            Assert.Equal(1, PaletteColours(fresh).Length);
        }

        [Fact]
        public void PaletteDragEnterTakesOnlyItsOwnButtons()
        {
            FlowLayoutPanel flow = Find<FlowLayoutPanel>("flowLayoutPanelPalette");
            DragEventArgs own = new DragEventArgs(new DataObject(Buttons()[1]), 0, 0, 0, DragDropEffects.Move, DragDropEffects.None);
            Raise(flow, "OnDragEnter", own);
            Assert.Equal(DragDropEffects.Move, own.Effect);
            DragEventArgs stranger = new DragEventArgs(new DataObject(new PE_ColorButton_Control()), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
            Raise(flow, "OnDragEnter", stranger);
            Assert.Equal(DragDropEffects.None, stranger.Effect);
        }

        [Fact]
        public void PaletteFavourites()
        {
            ToolStripMenuItem save = MenuItem("saveToolStripMenuItem");
            ToolStripMenuItem load = MenuItem("loadToolStripMenuItem");
            Buttons()[1].Checked = false;
            // Two prompts are answered. The blank name is refused and the prompt comes back, then
            // the name is saved trimmed to Warm.
            AnswerDialogs(Type("  "), Type(" Warm "));
            save.PerformClick();
            Assert.Equal(new[] { "Warm" }, SharedObjects.palettes.NameList().ToArray());
            // A copy is stored, so later edits to the buffer do not change the favourite.
            Assert.NotSame(m_generator.buffer, SharedObjects.palettes.FindByName("Warm"));
            // Cancelling the name prompt saves nothing.
            AnswerDialogs(Cancel);
            save.PerformClick();
            Assert.Single(SharedObjects.palettes.NameList());

            string saved = m_generator.buffer.Palette2String();
            Buttons()[0].ButtonStartColor = Color.Pink;
            string changed = m_generator.buffer.Palette2String();
            // Cancelling the list, or accepting it with nothing selected, leaves the edited buffer
            // unchanged.
            AnswerDialogs(Cancel);
            load.PerformClick();
            AnswerDialogs(Pick(-1));
            load.PerformClick();
            Assert.Equal(changed, m_generator.buffer.Palette2String());

            // Picking Warm restores the saved entries and refreshes the buttons, so button 0 shows
            // Red again instead of Pink.
            AnswerDialogs(Pick(0));
            load.PerformClick();
            Assert.Equal(saved, m_generator.buffer.Palette2String());
            Assert.Equal(Color.Red.ToArgb(), Buttons()[0].ButtonStartColor.ToArgb());
        }

        [Fact]
        public void PaletteStringRoundTripAndMissingEntry()
        {
            PaletteClass palette = new PaletteClass();
            palette.StartEndColors = true;
            palette.AddPaletteEntry(Color.Red, Color.FromArgb(1, 2, 3), true);
            palette.AddPaletteEntry(Color.Black, Color.White, false);
            PaletteClass copy = new PaletteClass("id");
            // The string carries the start/end flag and every entry, so the copy matches whatever
            // its constructor was given.
            copy.String2Palette(palette.Palette2String());
            Assert.True(copy.StartEndColors);
            Assert.Equal(palette.Palette2String(), copy.Palette2String());
            Color start, end;
            bool check;
            Assert.True(copy.GetPaletteEntry(0, out start, out end, out check));
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.FromArgb(1, 2, 3).ToArgb() }, new[] { start.ToArgb(), end.ToArgb() });
            Assert.True(check);
            // Index 2 is past the two entries, so the lookup returns false.
            Assert.False(copy.GetPaletteEntry(2, out start, out end, out check));
        }

        [Fact]
        public void GroupBoxBorderAndCaption()
        {
            PE_GroupBox box = new PE_GroupBox();
            box.Text = "Props";
            box.BorderColor = Color.Red;
            box.BackColor = Color.White;
            box.ForeColor = Color.Blue;
            box.Size = new Size(120, 80);
            m_form.Controls.Add(box);
            // Brings the box in front of the docked panel.
            box.BringToFront();
            using (Bitmap bmp = new Bitmap(120, 80))
            {
                box.DrawToBitmap(bmp, new Rectangle(0, 0, 120, 80));
                // The top border runs through the middle of the caption's text height.
                int lineY = TextRenderer.MeasureText("Props", box.Font).Height / 2;
                // Both outer columns are red side edges. The top line is red at x 110 but broken
                // at x 8, where the caption sits.
                ColorTests.AssertRgb(255, 0, 0, bmp.GetPixel(0, 50));
                ColorTests.AssertRgb(255, 0, 0, bmp.GetPixel(119, 50));
                ColorTests.AssertRgb(255, 0, 0, bmp.GetPixel(110, lineY));
                Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(8, lineY).ToArgb());
                bool caption = false;
                for (int x = 6; x < 40; x++)
                {
                    for (int y = 0; y < 2 * lineY; y++)
                    {
                        // The caption counts as found when any pixel has blue above 200 and red
                        // below 100.
                        caption |= bmp.GetPixel(x, y).B > 200 && bmp.GetPixel(x, y).R < 100;
                    }
                }
                Assert.True(caption);
            }
        }

        private class ListBoxProbe : PE_ListBox_NoScroll
        {
            /// <summary>
            /// Exposes the protected CreateParams style so the test can read it.
            /// </summary>
            public int Style { get { return CreateParams.Style; } }

            public bool HasScrollStyle { get { return (Style & 0x00200000) != 0; } }
        }

        [Fact]
        public void ListBoxScrollBar()
        {
            // Mono's ListBox draws its own scroll bar and never sets WS_VSCROLL, so shown means the
            // plain ListBox's style.
            ListBoxProbe list = new ListBoxProbe();
            m_form.Controls.Add(list);
            // Reading Handle creates the window, so a later recreation shows up as a new handle.
            IntPtr handle = list.Handle;
            Assert.False(list.HasScrollStyle);
            list.ShowScrollbar = false;
            // Hiding the bar keeps the same window.
            Assert.Equal(handle, list.Handle);
            list.ShowScrollbar = true;
            // A plain ListBox's CreateParams is protected, so reflection reads it for the
            // comparison.
            object plain = typeof(ListBox).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new ListBox(), null);
            Assert.Equal(((CreateParams)plain).Style, list.Style);
            // Showing the bar recreates the window to apply the new style.
            Assert.NotEqual(handle, list.Handle);
        }
    }
}
