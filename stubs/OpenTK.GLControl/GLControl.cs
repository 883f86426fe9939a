// Stand-in for OpenTK.GLControl, which no package here serves. It is not the real control: its
// GL context is the one of a hidden OpenTK GameWindow kept at the control's size.
using System.Windows.Forms;

namespace OpenTK
{
    /// <summary>
    /// A WinForms control whose MakeCurrent makes a real GL context current for the caller's GL
    /// calls.
    /// </summary>
    public class GLControl : UserControl
    {
        private GameWindow m_window;

        public void MakeCurrent()
        {
            if (m_window == null)
            {
                m_window = new GameWindow(Width, Height);
            }
            if (m_window.ClientSize != ClientSize)
            {
                m_window.ClientSize = ClientSize;
            }
            m_window.MakeCurrent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_window != null)
            {
                m_window.Dispose();
                m_window = null;
            }
            base.Dispose(disposing);
        }
    }
}
