/*
 * A HoverButton whose Active flag switches it between two looks. Setting Active copies the
 * matching image and text into Image and Text. When a ToolTip has been supplied, it also makes the
 * tooltip show the new Text.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    internal class ToggleImageButton : HoverButton
    {
        private IContainer components;

        public ToggleImageButton()
        {
            InitializeComponent();
        }

        bool _isActive;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image ActiveImage { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image InActiveImage { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ActiveText { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string InActiveText { get; set; }

        /// <summary>
        /// Only the Active setter reads this; with no ToolTip assigned, toggling changes just the
        /// image and text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ToolTip ToolTip { private get; set; }
        /// <summary>
        /// The setter copies ActiveImage or InActiveImage and ActiveText or InActiveText at the
        /// moment it runs. Those properties must therefore be set before Active, and changing them
        /// later has no effect until Active is assigned again, even to the same value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool Active
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                // When the chosen image or text is null, Image or Text receives null, so an unset
                // pair clears the button's picture or caption.
                Image = _isActive ? ActiveImage : InActiveImage;
                Text = _isActive ? ActiveText : InActiveText;

                if(ToolTip != null)
                {
                    ToolTip.SetToolTip(this, Text);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
