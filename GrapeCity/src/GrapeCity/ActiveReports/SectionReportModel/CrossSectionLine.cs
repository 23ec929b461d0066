using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System.Xml;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// A control that provides the ability to create a vertical line in layout report.
	/// </summary>
	[DefaultProperty("Enabled")]
	[LocalizedDescription("Desc_CrossSectionLine")]
	[LocalizedDisplayName("CrossSectionLineDisplayName")]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Resources),"Resources.CrossSectionLine.bmp")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.CrossSectionLineDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	public sealed class CrossSectionLine : CrossSectionControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CrossSectionLine"/> class.
		/// </summary>
		public CrossSectionLine()
			: base()
		{
		}

		/// <summary>
		/// Sets the start.
		/// </summary>
		/// <param name="start">The start.</param>
		protected override void SetStartImpl(PointF start)
		{
			base.SetStartImpl(start);
			// Keeps the line vertical: moving Start sets End to the same X. The check stops the
			// End setter, which moves Start back, from calling this again.
			if (End.X != start.X)
				End = new PointF(start.X, End.Y);
		}

		/// <summary>
		/// Sets the end.
		/// </summary>
		/// <param name="end">The end.</param>
		protected override void SetEndImpl(PointF end)
		{
			base.SetEndImpl(end);
			// Mirror of SetStartImpl; the inequality check ends the mutual update after one round
			// so the two setters don't recurse forever.
			if (end.X != Start.X)
				Start = new PointF(end.X, Start.Y);
		}

		/// <summary>
		/// Writes the XML.
		/// </summary>
		/// <param name="controlNode">The control node.</param>
		/// <returns></returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type tag is written before the shared line attributes from the base class.
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.CrossSectionLine");
			return base.WriteXml(controlNode);
		}

		/// <summary>
		/// Border around the control
		/// </summary>
		/// <value>Border</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Border Border
		{
			get
			{
				return base.Border;
			}
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		protected override ControlType ControlType
		{
			get { return ControlType.CrossSectionLine; }
		}
	}
}
