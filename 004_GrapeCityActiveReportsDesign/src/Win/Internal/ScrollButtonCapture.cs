using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ScrollButtonCapture : Control
    {
        /// <summary>
        /// Fires one scroll step at once and then starts the repeat timer, so a single click
        /// scrolls exactly once.
        /// </summary>
        public void Show(RectangleF rcButton)
        {
            m_rcButton = rcButton;
            Show();
            Capture = true;
            m_theButton.RaiseButton();
            m_theButton.ScrollTimer.Enabled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            pt = PointToScreen(pt);
            pt = m_theButton.PointToClient(pt);

            // can't use passed-in value, may be another coordinate system
            // and no way to get that other system

            if (m_theButton != null)
            {
                // Shows the button pressed only while the pointer is inside it; the timer keeps
                // running either way.
                if (m_rcButton.Contains(pt))
                {
                    if (!m_theButton.Pressed)
                    {
                        m_theButton.Pressed = true;
                    }
                }
                else
                {
                    if (m_theButton.Pressed)
                    {
                        m_theButton.Pressed = false;
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // can't use passed-in value, may be another coordinate system and no way to get that other system
            Point pt = PointToScreen(new Point(e.X, e.Y));
            pt = m_theButton.PointToClient(pt);

            // Release always ends the press and stops repeating, wherever the pointer is.
            m_theButton.Pressed = false;

            Capture = false;
            m_theButton.ScrollTimer.Enabled = false;
            Hide();
        }

        /// <summary>
        /// Escape releases capture, stops the timer and clears Pressed.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData != Keys.Escape)
            {
                return;
            }
            m_theButton.Pressed = false;
            Capture = false;
            m_theButton.ScrollTimer.Enabled = false;
            Hide();
        }

        private void TimerEventProcessor(object sender, EventArgs e)
        {
            m_theButton.RaiseButton();
        }
    }
}
