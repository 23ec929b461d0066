using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents a picture box with custom colors.
    /// </summary>
    internal sealed class HoverColorBox : PictureBox
    {
        /// <summary>
        /// Gets or sets the main color.
        /// </summary>
        public Color MainColor { get; set; }

        /// <summary>
        /// Gets or sets the main color on mouse over.
        /// </summary>
        public Color MainHoverColor { get; set; }

        /// <summary>
        /// Gets or sets the main color on mouse down.
        /// </summary>
        public Color MainClickColor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HoverColorBox"/> class.
        /// </summary>
        public HoverColorBox()
        {
            InitializeComponent();

            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            MouseDown += OnMouseDown;
            MouseUp += OnMouseUp;
            this.DoubleBuffered = true;
        }

        private void OnMouseDown(object sender, MouseEventArgs mouseEventArgs)
        {
            this.BackColor = MainClickColor;
        }

        private void OnMouseUp(object sender, MouseEventArgs mouseEventArgs)
        {
            // Returns to the main colour, not the hover colour, even if the pointer is still over
            // the box; the hover colour comes back only on the next enter.
            this.BackColor = MainColor;
        }

        private void OnMouseEnter(object sender, System.EventArgs eventArgs)
        {
            this.BackColor = MainHoverColor;
        }

        private void OnMouseLeave(object sender, System.EventArgs eventArgs)
        {
            this.BackColor = MainColor;
        }

        #region Designer code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
