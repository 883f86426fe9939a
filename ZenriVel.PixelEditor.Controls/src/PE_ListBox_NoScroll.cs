/*
 * A ListBox that hides its vertical scrollbar by clearing the WS_VSCROLL style whenever its window
 * handle is created; ShowScrollbar switches this and rebuilds the handle so the change shows.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Controls
{
    //Refer:https://stackoverflow.com/questions/4436491/how-to-hide-completely-scrollbars-of-a-vb-net-listbox

    /// <summary>
    /// Wraps a List box in order to capture messages
    /// </summary>
    public class PE_ListBox_NoScroll : ListBox
    {
        /// <summary>
        /// Defaults to false, so the scrollbar starts hidden.
        /// </summary>
        private bool m_ShowScroll;

        private const uint WsVscroll = 0x00200000;

        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                if (!m_ShowScroll)
                    createParams.Style = (int)(createParams.Style & ~WsVscroll);
                return createParams;
            }
        }

        public bool ShowScrollbar
        {
            get
            {
                return m_ShowScroll;
            }
            set
            {
                if (value != m_ShowScroll)
                {
                    m_ShowScroll = value;
                    // CreateParams is only read when a handle is built, so an existing window must
                    // be recreated; before that, creation picks up the new value.
                    if (IsHandleCreated)
                        RecreateHandle();
                }
            }
        }
    }

}
