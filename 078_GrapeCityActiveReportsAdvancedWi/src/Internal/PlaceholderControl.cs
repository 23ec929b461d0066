/*
 * A bare control whose only work is its base control's painting and an empty designer-created
 * component container.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    partial class PlaceholderControl : Control
    {
        public PlaceholderControl()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
    }
}
