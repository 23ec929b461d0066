/*
 * An empty Windows Forms control: painting goes straight to the base class, and the component
 * container is disposed with the control.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class PropertyView : System.Windows.Forms.Control
    {
        private IContainer components;

        public PropertyView()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
