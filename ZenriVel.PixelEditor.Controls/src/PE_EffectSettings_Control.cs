/*
 * A panel for choosing a lighting effect and editing the colour palette that the effect
 * generator's buffer uses. Effect names fill a sorted combo, and assigning EffectGenerator builds
 * one tab page per name in the same order, so a combo index always names its tab. Six colour
 * buttons in a flow panel mirror the buffer's palette: UI2Palette writes the button order,
 * colours, check marks and mode into the buffer, and Palette2UI copies them back. While Palette2UI
 * runs, the m_AllowColorChangeEvents flag keeps the buttons from writing a half-loaded palette.
 * The generator must be assigned before UpdateUI or the load and save menu items are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenriVel.PixelEditor.Core;
using ZenriVel.PixelEditor.Effects;

namespace ZenriVel.PixelEditor.Controls
{
    public partial class PE_EffectSettings_Control : UserControl
    {
        /// <summary>
        /// While false, ColorChanged from the buttons is ignored, so loading button colours from
        /// the buffer does not write a half-updated palette back into it.
        /// </summary>
        bool m_AllowColorChangeEvents = true;
        /// <summary>
        /// Effect names are loaded only once, here. No tab pages exist until EffectGenerator
        /// receives a non-null value, so before that a combo pick has no tab to select.
        /// </summary>
        public PE_EffectSettings_Control()
        {
            // Must run first so that comboBoxEffectName exists before items are added to it.
            InitializeComponent();

            // The list sorts on insert, and the tab pages are built in this same item order, so a
            // combo index selects the tab of the same effect.
            comboBoxEffectName.Items.AddRange(rgbEffectsClass.GetEffectNames());

        }

        /// <summary>
        /// Every handler reads the generator through this field. The palette methods also need its
        /// buffer, and return early when either one is null.
        /// </summary>
        rgbEffectsClass m_effectGenerator = null;
        /// <summary>
        /// A non-null value rebuilds one settings page per effect, in combo item order, and hooks
        /// BufferChanged. Null only clears the field; existing pages stay.
        /// </summary>
        public rgbEffectsClass EffectGenerator
        {
            get
            {
                return m_effectGenerator;
            }
            set
            {
                m_effectGenerator = value;
                if (m_effectGenerator == null) return;

                // Clearing first means a second assignment replaces the pages rather than
                // appending a second set, which would push tab indexes out of line with combo
                // indexes.
                tabControl1.TabPages.Clear();

                for (int index = 0; index < comboBoxEffectName.Items.Count; index++)
                {
                    TabPage page = new TabPage();
                    page.AutoScroll = true;
                    page.Margin = new Padding(0);

                    // Each effect is started in turn so CurrentEffectObj is that effect while its
                    // page is built, with its parameters reset first. After the loop the last
                    // listed effect is current.
                    m_effectGenerator.StartEffect(comboBoxEffectName.Items[index].ToString(), 0, 0);
                    m_effectGenerator.CurrentEffectObj.ResetParms();
                    // Controls are laid out for the tab control's width less 30; with the designer
                    // width of 343 they get 313.
                    m_effectGenerator.CurrentEffectObj.AddEffectControls(page, tabControl1.Width - 30, 0, 0);
                    
                    tabControl1.TabPages.Add(page);

                    // Raised for each effect once its page is in the tab control.
                    m_effectGenerator.CurrentEffectObj.OnPropertiesUpdated(EventArgs.Empty);
                }
                // Buttons take the current Unicolor or Start/End mode.
                UpdatePaletteSplit();
                // Each non-null assignment adds another subscription, so assigning the same
                // generator twice runs UI2Palette twice for each buffer change.
                m_effectGenerator.BufferChanged += new EventHandler(HandleBufferChanged);
            }
        }


        /// <summary>
        /// Writes the panel's palette into the buffer whenever the generator reports a buffer
        /// change.
        /// </summary>
        private void HandleBufferChanged(object sender, EventArgs e)
	    {
            UI2Palette();
        }

        /// <summary>
        /// Button order in the flow panel is palette order, so a drag reorder changes the palette.
        /// The palette is cleared first so entries are replaced, not appended. Without a generator
        /// and buffer nothing happens.
        /// </summary>
        private void UI2Palette()
        {
            if (m_effectGenerator == null || m_effectGenerator.buffer == null) return;

            m_effectGenerator.buffer.ClearPalette();

            for (int index = 0; index < flowLayoutPanelPalette.Controls.Count; index++)
            {
                // The cast requires every child of the palette panel to be a
                // PE_ColorButton_Control; any other control here would throw InvalidCastException.
                PE_ColorButton_Control colorButton = (PE_ColorButton_Control)flowLayoutPanelPalette.Controls[index];
                // The panel index becomes the palette index, so the six designer buttons give six
                // entries, in their current on-screen order.
                m_effectGenerator.buffer.AddPaletteEntry(colorButton.ButtonStartColor, colorButton.ButtonEndColor, colorButton.Checked);
            }

            // The buffer's mode follows the Start/End item alone; the click handlers keep the
            // Unicolor item opposite to it.
            m_effectGenerator.buffer.StartEndColors = startEndColorsToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Button N takes palette entry N; a button with no entry keeps its current colours.
        /// </summary>
        private void Palette2UI()
        {
            if (m_effectGenerator == null || m_effectGenerator.buffer == null) return;

            // The property sets below may raise ColorChanged; without this, UI2Palette would
            // rebuild the buffer from partly updated buttons.
            m_AllowColorChangeEvents = false;
            for (int index = 0; index < flowLayoutPanelPalette.Controls.Count; index++)
            {
                PE_ColorButton_Control colorButton = (PE_ColorButton_Control)flowLayoutPanelPalette.Controls[index];

                Color c1, c2;
                bool check;
                if (m_effectGenerator.buffer.GetPaletteEntry(index, out c1, out c2, out check))
                {
                    colorButton.ButtonStartColor = c1;
                    colorButton.ButtonEndColor = c2;
                    colorButton.Checked = check;
                } 
            }
            // Both items are set so exactly one of the pair is checked.
            unicolorToolStripMenuItem.Checked = !m_effectGenerator.buffer.StartEndColors;
            startEndColorsToolStripMenuItem.Checked = m_effectGenerator.buffer.StartEndColors;

            // The split display is refreshed from the mode just loaded into the menu items.
            UpdatePaletteSplit();
            // Button events resume only after all buttons and both menu items match the buffer.
            m_AllowColorChangeEvents = true;
        }

        /// <summary>
        /// Assumes a generator has been set. Setting Text picks the combo index, and the tab
        /// follows that index.
        /// </summary>
        public void UpdateUI()
        {
            comboBoxEffectName.Text = m_effectGenerator.CurrentEffectName;
            tabControl1.SelectedIndex = comboBoxEffectName.SelectedIndex;
            // Effects that use no colours hide the palette row.
            flowLayoutPanelPalette.Visible = m_effectGenerator.CurrentEffectObj.MaxColorsUsed > 0;
            // The same notification as during page building, now for whichever effect is current.
            m_effectGenerator.CurrentEffectObj.OnPropertiesUpdated(EventArgs.Empty);
            // The palette is loaded last, after the effect-dependent visibility has been set.
            Palette2UI();
        }

        private void ColorButton_ColorChanged(object sender, EventArgs e)
        {
            // Drops changes that Palette2UI causes while it pushes buffer values into the buttons.
            if (!m_AllowColorChangeEvents) return;

            UI2Palette();
        }

        /// <summary>
        /// SelectionChangeCommitted fires only for user picks, so the Text set in UpdateUI does not
        /// restart the effect.
        /// </summary>
        private void comboBoxEffectName_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBoxEffectName.SelectedIndex >= 0)
            {
                // The tab switches even without a buffer, but restarting the effect needs both a
                // generator and a buffer.
                tabControl1.SelectedIndex = comboBoxEffectName.SelectedIndex;
                if (m_effectGenerator != null && m_effectGenerator.buffer != null)
                {
                    // The effect is started by its displayed name, the same string that was used
                    // when its page was built.
                    m_effectGenerator.StartEffect(comboBoxEffectName.Text, 0, 100);
                    flowLayoutPanelPalette.Visible = m_effectGenerator.CurrentEffectObj.MaxColorsUsed > 0;
                }
            }
        }

        public bool IsNone
        {
            get
            {
                // An exact, case-sensitive comparison with the text shown in the combo.
                return comboBoxEffectName.Text == "none";
            }
        }

        /// <summary>
        /// Cancel or an empty palette string leaves the current palette unchanged.
        /// </summary>
        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormPaletteSelect form = new FormPaletteSelect();
            form.StartPosition = FormStartPosition.CenterParent;
            // Only Cancel returns here; any other dialog result goes on to read the selection.
            if (form.ShowDialog(this) == DialogResult.Cancel) return;

            string p = form.GetSelectedPaletteString();

            if (string.IsNullOrEmpty(p)) return;

            // The buffer parses the string. Palette2UI then fills the buttons with ColorChanged
            // suppressed, so nothing is written back during the load.
            m_effectGenerator.buffer.String2Palette(p);
            Palette2UI();
        }

        /// <summary>
        /// Reprompts until the name has non-space characters; only Cancel abandons the save.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string p;
            do
            {
                // Cancel on any round returns without saving anything.
                if (InputBox.ShowDialog("Save Palette", "Enter name for palette:", out p) == DialogResult.Cancel) return;
            } 
            while (string.IsNullOrEmpty(p) || p.Trim().Length == 0);

            PaletteClass nPalette = new PaletteClass();
            // Copied through the string form, so the saved entry is a new object rather than the
            // buffer itself. The name is stored trimmed.
            nPalette.String2Palette(m_effectGenerator.buffer.Palette2String());
            nPalette.Name = p.Trim();
            // Appended to the shared list with no check against existing names, so the same name
            // can be stored twice.
            SharedObjects.palettes.Add(nPalette);
        }

        private void UpdatePaletteSplit()
        {
            for (int index = 0; index < flowLayoutPanelPalette.Controls.Count; index++)
            {
                PE_ColorButton_Control colorButton = (PE_ColorButton_Control)flowLayoutPanelPalette.Controls[index];
                // Each button shows split colours exactly when Start/End mode is checked.
                colorButton.ShowSplitColors = startEndColorsToolStripMenuItem.Checked;
            }
        }

        /// <summary>
        /// CheckOnClick has already toggled the clicked item before Click runs; the other item
        /// takes the opposite state, so clicking the checked item switches mode.
        /// </summary>
        private void unicolorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            startEndColorsToolStripMenuItem.Checked = !unicolorToolStripMenuItem.Checked;
            UpdatePaletteSplit();
            // The new mode is written into the buffer, except while Palette2UI is loading.
            if (m_AllowColorChangeEvents)
            {
                UI2Palette();
            }
        }

        /// <summary>
        /// Mirrors the Unicolor handler with the two items swapped.
        /// </summary>
        private void startEndColorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unicolorToolStripMenuItem.Checked = !startEndColorsToolStripMenuItem.Checked;
            UpdatePaletteSplit();
            if (m_AllowColorChangeEvents)
            {
                UI2Palette();
            }
        }

        private void flowLayoutPanelPalette_DragDrop(object sender, DragEventArgs e)
        {
            //Refer:https://stackoverflow.com/questions/11658598/drag-and-drop-tablelayoutpanel-controls-dynamically

            //Find the closest button to where the mouse was dropped
            Point clientPoint = flowLayoutPanelPalette.PointToClient(new Point(e.X, e.Y));
            // Returns the button under the drop point, or null in a gap between buttons.
            Control dropTarget = flowLayoutPanelPalette.GetChildAtPoint(clientPoint);
            // Dropped in a gap, no child is hit and IndexOf gives -1; the button then moves to the
            // end.
            int dropIndex = flowLayoutPanelPalette.Controls.IndexOf(dropTarget);
            // With six buttons, a drop into a gap gives index 5, the last place.
            if (dropIndex < 0) dropIndex = flowLayoutPanelPalette.Controls.Count - 1;

            //Reposition it
            PE_ColorButton_Control droppedObject = (PE_ColorButton_Control)e.Data.GetData(typeof(PE_ColorButton_Control));
            // The moved button takes dropIndex and the rest shift. Dropping button 0 onto button 3
            // gives the order 1,2,3,0,4,5, and that order becomes the palette order.
            this.flowLayoutPanelPalette.Controls.SetChildIndex(droppedObject, dropIndex);

            // Writes the new button order into the buffer.
            UI2Palette();
        }

        /// <summary>
        /// Any mouse button starts a move drag, and DoDragDrop returns only when the drag ends.
        /// </summary>
        private void ColorButton_MouseDown(object sender, MouseEventArgs e)
        {
            //Refer: https://stackoverflow.com/questions/11658598/drag-and-drop-tablelayoutpanel-controls-dynamically
            PE_ColorButton_Control colorButton = (PE_ColorButton_Control)sender;
            // The button itself is the drag data, so the drop moves that same instance.
            colorButton.DoDragDrop(colorButton, DragDropEffects.Move);
        }

        private void flowLayoutPanelPalette_DragEnter(object sender, DragEventArgs e)
        {
            //Refer: https://stackoverflow.com/questions/11658598/drag-and-drop-tablelayoutpanel-controls-dynamically
            if (e.Data.GetDataPresent(typeof(PE_ColorButton_Control)))
            {
                PE_ColorButton_Control draggedButton = (PE_ColorButton_Control)e.Data.GetData(typeof(PE_ColorButton_Control));
                // Only buttons from this panel may be moved here; a button dragged from another
                // panel gets no drop effect.
                if (draggedButton != null && draggedButton.Parent == sender)
                {
                    // A Move effect is what allows DragDrop to fire on this panel.
                    e.Effect = DragDropEffects.Move;
                    return;
                }
            }
            // Data that is not a colour button, or a button from another parent, is refused.
            e.Effect = DragDropEffects.None;
        }

        #region Windows Designer

        /// <summary>
        /// Holds designer components; Dispose disposes it when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Components are released only when disposing is true; base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a three-row table: the effect combo and palette toolbar, then the palette
        /// buttons, then the tab control filling the rest. The tab control's ItemSize of (0, 1)
        /// with Fixed sizing shrinks the tab headers, so pages are in practice switched through the
        /// combo. The buttons start as red, lime, blue, yellow, white and black, with only the
        /// first two checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PE_EffectSettings_Control));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.comboBoxEffectName = new System.Windows.Forms.ComboBox();
            this.toolStripPalette = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.unicolorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startEndColorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flowLayoutPanelPalette = new System.Windows.Forms.FlowLayoutPanel();
            this.ColorButton0 = new PE_ColorButton_Control();
            this.ColorButton1 = new PE_ColorButton_Control();
            this.ColorButton2 = new PE_ColorButton_Control();
            this.ColorButton3 = new PE_ColorButton_Control();
            this.ColorButton4 = new PE_ColorButton_Control();
            this.ColorButton5 = new PE_ColorButton_Control();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.toolStripPalette.SuspendLayout();
            this.flowLayoutPanelPalette.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanelPalette, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(349, 336);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.comboBoxEffectName);
            this.flowLayoutPanel1.Controls.Add(this.toolStripPalette);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(349, 30);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // comboBoxEffectName
            // 
            this.comboBoxEffectName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEffectName.FormattingEnabled = true;
            this.comboBoxEffectName.Location = new System.Drawing.Point(3, 3);
            this.comboBoxEffectName.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.comboBoxEffectName.Name = "comboBoxEffectName";
            this.comboBoxEffectName.Size = new System.Drawing.Size(121, 21);
            this.comboBoxEffectName.Sorted = true;
            this.comboBoxEffectName.TabIndex = 1;
            this.comboBoxEffectName.SelectionChangeCommitted += new System.EventHandler(this.comboBoxEffectName_SelectionChangeCommitted);
            // 
            // toolStripPalette
            // 
            this.toolStripPalette.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripPalette.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripDropDownButton1,
            this.toolStripDropDownButton2});
            this.toolStripPalette.Location = new System.Drawing.Point(139, 0);
            this.toolStripPalette.Name = "toolStripPalette";
            this.toolStripPalette.Size = new System.Drawing.Size(129, 25);
            this.toolStripPalette.TabIndex = 2;
            this.toolStripPalette.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(46, 22);
            this.toolStripLabel1.Text = "Palette:";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(29, 22);
            this.toolStripDropDownButton1.ToolTipText = "Palette Favorites";
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.loadToolStripMenuItem.Text = "Load Palette";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.saveToolStripMenuItem.Text = "Save Palette";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.unicolorToolStripMenuItem,
            this.startEndColorsToolStripMenuItem});
            this.toolStripDropDownButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton2.Image")));
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(51, 22);
            this.toolStripDropDownButton2.Text = "Mode";
            this.toolStripDropDownButton2.ToolTipText = "Palette Mode";
            // 
            // unicolorToolStripMenuItem
            // 
            this.unicolorToolStripMenuItem.Checked = true;
            this.unicolorToolStripMenuItem.CheckOnClick = true;
            this.unicolorToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.unicolorToolStripMenuItem.Name = "unicolorToolStripMenuItem";
            this.unicolorToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.unicolorToolStripMenuItem.Text = "Unicolor";
            this.unicolorToolStripMenuItem.Click += new System.EventHandler(this.unicolorToolStripMenuItem_Click);
            // 
            // startEndColorsToolStripMenuItem
            // 
            this.startEndColorsToolStripMenuItem.CheckOnClick = true;
            this.startEndColorsToolStripMenuItem.Name = "startEndColorsToolStripMenuItem";
            this.startEndColorsToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.startEndColorsToolStripMenuItem.Text = "Start/End Colors";
            this.startEndColorsToolStripMenuItem.Click += new System.EventHandler(this.startEndColorsToolStripMenuItem_Click);
            // 
            // flowLayoutPanelPalette
            // 
            this.flowLayoutPanelPalette.AllowDrop = true;
            this.flowLayoutPanelPalette.AutoSize = true;
            this.flowLayoutPanelPalette.Controls.Add(this.ColorButton0);
            this.flowLayoutPanelPalette.Controls.Add(this.ColorButton1);
            this.flowLayoutPanelPalette.Controls.Add(this.ColorButton2);
            this.flowLayoutPanelPalette.Controls.Add(this.ColorButton3);
            this.flowLayoutPanelPalette.Controls.Add(this.ColorButton4);
            this.flowLayoutPanelPalette.Controls.Add(this.ColorButton5);
            this.flowLayoutPanelPalette.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelPalette.Location = new System.Drawing.Point(0, 30);
            this.flowLayoutPanelPalette.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanelPalette.Name = "flowLayoutPanelPalette";
            this.flowLayoutPanelPalette.Size = new System.Drawing.Size(349, 34);
            this.flowLayoutPanelPalette.TabIndex = 1;
            this.flowLayoutPanelPalette.DragDrop += new System.Windows.Forms.DragEventHandler(this.flowLayoutPanelPalette_DragDrop);
            this.flowLayoutPanelPalette.DragEnter += new System.Windows.Forms.DragEventHandler(this.flowLayoutPanelPalette_DragEnter);
            // 
            // ColorButton0
            // 
            this.ColorButton0.AutoSize = true;
            this.ColorButton0.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ColorButton0.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ColorButton0.ButtonEndColor = System.Drawing.Color.Red;
            this.ColorButton0.ButtonStartColor = System.Drawing.Color.Red;
            this.ColorButton0.Checked = true;
            this.ColorButton0.Location = new System.Drawing.Point(3, 3);
            this.ColorButton0.Name = "ColorButton0";
            this.ColorButton0.ShowSplitColors = true;
            this.ColorButton0.Size = new System.Drawing.Size(52, 28);
            this.ColorButton0.TabIndex = 0;
            this.ColorButton0.ColorChanged += new System.EventHandler(this.ColorButton_ColorChanged);
            this.ColorButton0.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorButton_MouseDown);
            // 
            // ColorButton1
            // 
            this.ColorButton1.AutoSize = true;
            this.ColorButton1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ColorButton1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ColorButton1.ButtonEndColor = System.Drawing.Color.Lime;
            this.ColorButton1.ButtonStartColor = System.Drawing.Color.Lime;
            this.ColorButton1.Checked = true;
            this.ColorButton1.Location = new System.Drawing.Point(61, 3);
            this.ColorButton1.Name = "ColorButton1";
            this.ColorButton1.ShowSplitColors = true;
            this.ColorButton1.Size = new System.Drawing.Size(52, 28);
            this.ColorButton1.TabIndex = 1;
            this.ColorButton1.ColorChanged += new System.EventHandler(this.ColorButton_ColorChanged);
            this.ColorButton1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorButton_MouseDown);
            // 
            // ColorButton2
            // 
            this.ColorButton2.AutoSize = true;
            this.ColorButton2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ColorButton2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ColorButton2.ButtonEndColor = System.Drawing.Color.Blue;
            this.ColorButton2.ButtonStartColor = System.Drawing.Color.Blue;
            this.ColorButton2.Checked = false;
            this.ColorButton2.Location = new System.Drawing.Point(119, 3);
            this.ColorButton2.Name = "ColorButton2";
            this.ColorButton2.ShowSplitColors = true;
            this.ColorButton2.Size = new System.Drawing.Size(52, 28);
            this.ColorButton2.TabIndex = 2;
            this.ColorButton2.ColorChanged += new System.EventHandler(this.ColorButton_ColorChanged);
            this.ColorButton2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorButton_MouseDown);
            // 
            // ColorButton3
            // 
            this.ColorButton3.AutoSize = true;
            this.ColorButton3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ColorButton3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ColorButton3.ButtonEndColor = System.Drawing.Color.Yellow;
            this.ColorButton3.ButtonStartColor = System.Drawing.Color.Yellow;
            this.ColorButton3.Checked = false;
            this.ColorButton3.Location = new System.Drawing.Point(177, 3);
            this.ColorButton3.Name = "ColorButton3";
            this.ColorButton3.ShowSplitColors = true;
            this.ColorButton3.Size = new System.Drawing.Size(52, 28);
            this.ColorButton3.TabIndex = 3;
            this.ColorButton3.ColorChanged += new System.EventHandler(this.ColorButton_ColorChanged);
            this.ColorButton3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorButton_MouseDown);
            // 
            // ColorButton4
            // 
            this.ColorButton4.AutoSize = true;
            this.ColorButton4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ColorButton4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ColorButton4.ButtonEndColor = System.Drawing.Color.White;
            this.ColorButton4.ButtonStartColor = System.Drawing.Color.White;
            this.ColorButton4.Checked = false;
            this.ColorButton4.Location = new System.Drawing.Point(235, 3);
            this.ColorButton4.Name = "ColorButton4";
            this.ColorButton4.ShowSplitColors = true;
            this.ColorButton4.Size = new System.Drawing.Size(52, 28);
            this.ColorButton4.TabIndex = 4;
            this.ColorButton4.ColorChanged += new System.EventHandler(this.ColorButton_ColorChanged);
            this.ColorButton4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorButton_MouseDown);
            // 
            // ColorButton5
            // 
            this.ColorButton5.AutoSize = true;
            this.ColorButton5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ColorButton5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ColorButton5.ButtonEndColor = System.Drawing.Color.Black;
            this.ColorButton5.ButtonStartColor = System.Drawing.Color.Black;
            this.ColorButton5.Checked = false;
            this.ColorButton5.Location = new System.Drawing.Point(293, 3);
            this.ColorButton5.Name = "ColorButton5";
            this.ColorButton5.ShowSplitColors = true;
            this.ColorButton5.Size = new System.Drawing.Size(52, 28);
            this.ColorButton5.TabIndex = 5;
            this.ColorButton5.ColorChanged += new System.EventHandler(this.ColorButton_ColorChanged);
            this.ColorButton5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorButton_MouseDown);
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.Buttons;
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(0, 1);
            this.tabControl1.Location = new System.Drawing.Point(3, 67);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(343, 266);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.TabIndex = 2;
            // 
            // PE_EffectSettings_Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PE_EffectSettings_Control";
            this.Size = new System.Drawing.Size(349, 336);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.toolStripPalette.ResumeLayout(false);
            this.toolStripPalette.PerformLayout();
            this.flowLayoutPanelPalette.ResumeLayout(false);
            this.flowLayoutPanelPalette.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private ComboBox comboBoxEffectName;
        /// <summary>
        /// Its children are the six colour buttons, and their child order is the palette order.
        /// </summary>
        private FlowLayoutPanel flowLayoutPanelPalette;
        /// <summary>
        /// All six buttons share the ColorChanged and MouseDown handlers, so any code that adds a
        /// button needs the same wiring.
        /// </summary>
        private ZenriVel.PixelEditor.Controls.PE_ColorButton_Control ColorButton0;
        private ZenriVel.PixelEditor.Controls.PE_ColorButton_Control ColorButton1;
        private ZenriVel.PixelEditor.Controls.PE_ColorButton_Control ColorButton2;
        private ZenriVel.PixelEditor.Controls.PE_ColorButton_Control ColorButton3;
        private ZenriVel.PixelEditor.Controls.PE_ColorButton_Control ColorButton4;
        private ZenriVel.PixelEditor.Controls.PE_ColorButton_Control ColorButton5;
        /// <summary>
        /// Holds one page per combo item, in combo order, once a generator has been assigned.
        /// </summary>
        private TabControl tabControl1;
        private ToolStrip toolStripPalette;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem loadToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripDropDownButton toolStripDropDownButton2;
        private ToolStripMenuItem unicolorToolStripMenuItem;
        private ToolStripMenuItem startEndColorsToolStripMenuItem;
        private ToolStripLabel toolStripLabel1;
        #endregion


    }

}
