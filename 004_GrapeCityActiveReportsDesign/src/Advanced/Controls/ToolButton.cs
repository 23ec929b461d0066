/*
 * Hover button that can be built with a tool type and an image, both set through the base Tool and
 * Image properties.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal class ToolButton : GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton
	{
		public ToolButton()
		{
			InitializeComponent();
		}

		public ToolButton(Type tool, Image image) : this()
		{
			Tool = tool;
			Image = image;
		}

		void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
