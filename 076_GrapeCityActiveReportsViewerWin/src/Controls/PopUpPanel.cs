using System.ComponentModel;
using System.Windows.Forms;
#if NETFRAMEWORK
using System.Windows.Forms.VisualStyles;
#endif

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PopUpPanel : UserControl
    {
        private System.ComponentModel.IContainer components;

        public PopUpPanel()
        {
            InitializeComponent();
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((((int) keyData) & ((int) Keys.Alt)) == (int) Keys.Alt &&
                (((int) keyData) & ((int) Keys.F4)) == (int) Keys.F4)
            {
                this.Parent.Hide();
                return true;
            }

            //some buttons in child control(FontDropDownControl) causes 'Enter' key to be raised twice. So need to fixed here.
            if ((((int) keyData) & ((int) Keys.Enter)) == (int) Keys.Enter && ActiveControl is Button)
            {
                (ActiveControl as Button).PerformClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        }

        #endregion
    }
}
