using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// Represents a button that instantiates a specified tool.
	/// </summary>
	internal partial class ToolButton : Viewer.Win.Controls.HoverButton
	{
		/// <summary>
		/// Tool Type.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Type Tool { get; set; }

		/// <summary>
		/// Initializes a new instance of the ToolButton class.
		/// </summary>
		public ToolButton()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the tool type and image after the default constructor has run InitializeComponent.
		/// </summary>
		public ToolButton(Type tool, Image image)
			: this()
		{
			this.Tool = tool;
			this.Image = image;
		}
	}
}
