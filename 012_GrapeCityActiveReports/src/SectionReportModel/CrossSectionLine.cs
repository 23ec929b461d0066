using System;
using System.ComponentModel;

using System.Xml;
using System.Drawing;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents a section report control that shows a straight line.
	/// </summary>
	[DefaultProperty( "Enabled" )]
	[DescriptionKey("Desc_CrossSectionLine")]
	[DisplayNameKey("CrossSectionLineDisplayName")]
	[ToolboxBitmap( typeof(CrossSectionLine), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionLine.bmp" )]
	[ToolboxItem(false)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.CrossSectionLineDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	public sealed class CrossSectionLine : CrossSectionControl
	{
		#region Private members 
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the CrossSectionLine class.
		/// </summary>
		public CrossSectionLine() : base()
		{
		}
		#endregion

		#region Events
		#endregion

		#region Internal Methods
		#endregion

		#region Protected Methods
		#endregion

		#region Event Processing
		#endregion

		#region Private Methods
		#endregion

		#region Commands, Command Enablers
		#endregion

		#region Public Properties
		/// <summary>
		/// Sets the start point and moves the end point to the same x-coordinate.
		/// </summary>
		protected override void SetStartImpl(PointF start)
		{
			base.SetStartImpl(start);
			// keep the crossing line
			if(End.X != start.X)
				End = new PointF(start.X, End.Y);
		}

		/// <summary>
		/// Sets the end point and moves the start point to the same x-coordinate.
		/// </summary>
		protected override void SetEndImpl(PointF end)
		{
			base.SetEndImpl(end);
			// keep the crossing line
			if(end.X != Start.X)
				Start = new PointF(end.X, Start.Y);
		}

		#endregion

		#region Public Attributes
		#endregion

		#region Protected Properties
		#endregion

		#region Internal Properties
		#endregion

		#region Protected Virtual implementation
		/// <summary>
		/// Saves an XML representation of the  line control.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement"/>that represents the object.</param>
		/// <returns><b>true</b> if the control is saved successfully; otherwise, <b>false</b>.</returns>
		protected override bool WriteXml( XmlElement controlNode )
		{
			PlatformInfo.WriteStringAttr( controlNode, "Type", "AR.CrossSectionLine" );
			return base.WriteXml( controlNode );
		}

		/// <summary>
		/// Gets the type of the control.
		/// </summary>
		/// <value><see cref="Document.Section.ControlType.Line"/>.</value>
		protected override ControlType ControlType
		{
			get
			{
				return ControlType.Line;
			}
		}

		/// <summary>
		/// Included to maintain compatibility with ActiveReports 4.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override Border Border
		{
			get{ return base.Border; }
		}

		#endregion
	}				
}
