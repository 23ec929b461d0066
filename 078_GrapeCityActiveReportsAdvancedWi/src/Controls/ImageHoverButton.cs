/*
 * A hover button that switches between two image-and-text pairs. Assigning Active copies
 * ActiveImage and ActiveText, or InActiveImage and InActiveText, into Image and Text and refreshes
 * the tooltip. The four properties are read only at that moment, so a change to them shows only
 * after Active is next assigned.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal class ImageHoverButton : HoverButton
    {
        private bool _isActive;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public Image ActiveImage { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public Image InActiveImage { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public string ActiveText { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public string InActiveText { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public ToolTip ToolTip
        {
            // The getter is private, so the tooltip can be assigned from outside but is read only
            // by the Active setter.
            [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "All elements depend on call method instance")]
            private get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool Active
        {
            get { return _isActive; }

            set
            {
                _isActive = value;
                // A null image for the chosen state clears Image rather than keeping the previous
                // one.
                Image = _isActive ? ActiveImage : InActiveImage;
                Text = _isActive ? ActiveText : InActiveText;
                // With no ToolTip assigned the image and text still switch; only the tooltip
                // update is skipped.
                if (ToolTip != null)
                {
                    // The tooltip reads the Text just chosen, so it follows the active state.
                    ToolTip.SetToolTip(this, Text);
                }
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageHoverButton"/> class.
        /// </summary>
        public ImageHoverButton()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
