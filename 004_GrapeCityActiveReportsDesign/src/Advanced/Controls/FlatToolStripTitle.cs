/*
 * Title strip control: a click on its back button runs the BackAction delegate if one is set, and
 * SetColor applies one scheme color to both the main panel and the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class FlatToolStripTitle : UserControl, IColorScheme
    {
        public FlatToolStripTitle()
        {
            this.InitializeComponent();
            this.backBtn.blockClick = true;
        }

        void backBtn_Click(object sender, EventArgs e)
        {
            // BackAction may be left unassigned, in which case clicking the back button does
            // nothing.
            if (this.BackAction != null)
                this.BackAction();
        }

        #region IColorScheme Members

        public void SetColor(Color color)
        {
            this.mainPanel.BackColor = color;
            // The button's non-active color is set together with the panel background, so the two
            // always match.
            this.backBtn.NonActiveColor = color;
        }

        #endregion

        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
