using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    /// <summary>
    /// A hover button that holds the tool type it activates along with its icon.
    /// </summary>
    internal class ToolButton : HoverButton
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Type Tool { get; set; }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolButton"/> class.
        /// </summary>
        public ToolButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolButton"/> class.
        /// </summary>
        /// <param name="tool">The tool.</param>
        /// <param name="icon">The icon.</param>
        public ToolButton(System.Type tool, Image icon)
            : this()
        {
            Tool = tool;
            Image = icon;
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
