/*
 * A Windows Forms control with no drawing or behaviour of its own: painting goes straight to the
 * base Control, and the only resource it owns is the component container built in
 * InitializeComponent, which is released on disposal.
 */
namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class PropertyView : System.Windows.Forms.Control
	{
		public PropertyView()
		{
			InitializeComponent();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not from the finalizer path,
            // where managed objects may already be gone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
		}
        #endregion
    }
}
