/*
 * CrossSectionBox is a cross-section control that holds a corner radius, a background colour and a
 * surrounding-border flag, and carries them through two persistence paths: XML attributes in
 * WriteXml/ReadXml and a binary stream in QuickSave/QuickLoad. Each override calls the base class
 * first, so the base data comes before the box's own values, and the two halves of each path must
 * stay in step. The Radius setter checks its range, but both load paths assign the field directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System.Xml;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// A container designed to hold a background box on a cross-section portion of a report.
	/// </summary>
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.CrossSectionBoxDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
	typeof(System.ComponentModel.Design.IDesigner))]
	[ToolboxBitmap(typeof(CrossSectionBox), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionBox.bmp")]
	[DefaultProperty("Enabled")]
	[TypeConverter(typeof(CrossSectionBoxConverter))]
	[DescriptionKey("Desc_CrossSectionBox")]
	[DisplayNameKey("CrossSectionBoxDisplayName")]
	[ToolboxItem(false)]
	[DefaultSize(2f, 2f)]
	public sealed class CrossSectionBox : CrossSectionControl
	{
		/// <summary>
		/// These bounds are passed to CornersRadius.IsInRange by the Radius setter and also fill
		/// the exception message.
		/// </summary>
		internal const int MinRadius = 0;
		internal const int MaxRadius = 1000;

		private Color _backColor ;
		private bool _closeBorder;
		/// <summary>
		/// ReadXml and QuickLoad replace this object as a whole rather than changing its members.
		/// </summary>
		private CornersRadius _cornersRadius = new CornersRadius(0);

		/// <summary>
		/// Initializes a new instance of the CrossSectionBox class.
		/// </summary>
		public CrossSectionBox() : base()
		{
			_backColor = Color.Transparent;

		}
		///<summary>
		/// Gets and sets Radius of box corners expressed in points.
		///</summary>
		[DescriptionKey("Desc_CrossSectionBox_Radius")]
		[System.ComponentModel.Category("Layout")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.CornersRadiusConverterPoint))]
		public CornersRadius Radius
		{
			get
			{
				return _cornersRadius;
			}
			set
			{
				// A rejected value throws ArgumentOutOfRangeException and leaves the current
				// radius unchanged.
				if (!value.IsInRange(MinRadius, MaxRadius))
				{
					var mes = String.Format(Resources.CrossSectionControlRadiusException, "Radius", MinRadius, MaxRadius);
					throw new ArgumentOutOfRangeException("Radius", mes);
				}
				_cornersRadius = value;
			}
		}
		///<summary>
		/// Gets and sets the background color of the control.
		///</summary>
		[DescriptionKey("Desc_CrossSectionBox_BackColor")]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Transparent")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter))]
		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		}

		///<summary>
		/// Gets or sets whether the box adds a surrounding border.
		///</summary>
		[DescriptionKey("Desc_CrossSectionBox_CloseBorder")]
		[Category("Appearance")]
		[DefaultValue(typeof(bool), "False")]
		public bool CloseBorder
		{
			get
			{
				return _closeBorder;
			}
			set
			{
				_closeBorder = value;
			}
		}

		/// <summary>
		/// Gets border styles of the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never)]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Border Border
		{
			get
			{
				return base.Border;
			}
		}
		///<summary>
		/// Returns radius of a bigger arc for rounded corner
		/// </summary>
		[Obsolete("GetDoubleRadius method doesn't provide all associated functionality. Please use Radius instead of it")]
		public float GetDoubleRadius()
		{
			// Multiplication binds tighter than ??, so a Default of 5 gives 10, and a null Default
			// gives null * 2, which falls back to 0.
			return 2 * _cornersRadius.Default ?? 0;
		}

		#region Internal members

		protected override GrapeCity.ActiveReports.Document.Section.ControlType ControlType
		{
			get { return GrapeCity.ActiveReports.Document.Section.ControlType.CrossSectionBox; }
		}

		protected override bool WriteXml(XmlElement controlNode)
		{
			// ControlCollection.ReadXml lowercases this value and matches it against
			// "ar.crosssectionbox" to choose the class it creates.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.CrossSectionBox");

			// When the base write fails, nothing box-specific is written, but the Type attribute
			// is already on the node.
			if (!base.WriteXml(controlNode))
				return false;

			// The default radius is written twice: rounded to an integer as "Radius" and exact as
			// "RoundingRadius". For example, 2.6 becomes Radius="3" and RoundingRadius="2.6". A
			// null or zero default writes neither, and reading then gives 0.
			if (_cornersRadius.Default != null && _cornersRadius.Default > .0f)
			{
				float value = (float)_cornersRadius.Default;
				PlatformInfo.WriteStringAttr(controlNode, "Radius", ((int)Math.Round(value)).ToString(CultureInfo.InvariantCulture));
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadius", value);
			}
			// Each corner is written whenever it is set, zero included, so only unset corners read
			// back as null.
			if (_cornersRadius.TopLeft != null)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusTL", (float)_cornersRadius.TopLeft);
			if (_cornersRadius.TopRight != null)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusTR", (float)_cornersRadius.TopRight);
			if (_cornersRadius.BottomRight != null)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusBR", (float)_cornersRadius.BottomRight);
			if (_cornersRadius.BottomLeft != null)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusBL", (float)_cornersRadius.BottomLeft);

			// Empty and Transparent are left out. ReadXml resets the colour to Transparent when
			// the attribute is missing, so the round trip keeps that value.
			if (BackColor != Color.Empty && BackColor != Color.Transparent)
			{
				PlatformInfo.WriteStringAttr(controlNode, "BackColor", BackColor.ToArgb().ToString());
			}

			// Only true is written. ReadXml changes CloseBorder only when the attribute is
			// present, so a missing attribute keeps the current value.
			if (_closeBorder)
			{
				PlatformInfo.WriteBoolAttr(controlNode, "CloseBorder", _closeBorder);
			}

			return true;
		}

		internal bool NUNIT_WriteXml(XmlElement controlNode)
		{
			return WriteXml(controlNode);
		}
		protected override bool ReadXml(XmlNode controlNode)
		{
			// Even on failure the change notification is raised, and the false result stops
			// ControlCollection.ReadXml from adding the control.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			int radius = 0;
			float roundingRadius  = 0;
			float radiusSingle = 0;

			float? roundingRadiusTL = default(float?),
			roundingRadiusTR = default(float?),
			roundingRadiusBR = default(float?),
			roundingRadiusBL = default(float?);

			// "RoundingRadius" wins over "Radius" when both are present: Radius="3" with
			// RoundingRadius="2.6" loads 2.6.
			if (XmlAttributeReader.ReadInt32(controlNode, "Radius", ref radius))
			{
				radiusSingle = radius;
			}

			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadius", ref roundingRadius))
			{
				// override value from "Rounding Radius" node
				radiusSingle = roundingRadius;
			}

			// roundingRadius is reused as scratch space. Each corner is assigned only when its own
			// attribute was read, and otherwise stays null.
			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusTL", ref roundingRadius))
			{
				roundingRadiusTL = roundingRadius;
			}

			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusTR", ref roundingRadius))
			{
				roundingRadiusTR = roundingRadius;
			}

			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusBR", ref roundingRadius))
			{
				roundingRadiusBR = roundingRadius;
			}

			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusBL", ref roundingRadius))
			{
				roundingRadiusBL = roundingRadius;
			}

			// Default is never null here; it is 0 when neither radius attribute was present.
			_cornersRadius = new CornersRadius() {
				Default = radiusSingle, TopLeft = roundingRadiusTL,
				TopRight = roundingRadiusTR, BottomRight = roundingRadiusBR,
				BottomLeft = roundingRadiusBL
			};


			string lindex = string.Empty;
			BackColor = Color.Transparent;
			if (XmlAttributeReader.ReadString(controlNode, "BackColor", ref lindex))
			{
				// The text is parsed as the signed integer that ToArgb produced. An alpha of 0 is
				// normalised to Transparent, and text that is not a number leaves Transparent in
				// place.
				if (int.TryParse(lindex, out int col))
				{
					BackColor = Color.FromArgb(col);
					if (BackColor.A == 0)
					{
						BackColor = Color.Transparent;
					}
				}
			}

			bool closeBorder = false;
			if (XmlAttributeReader.ReadBool(controlNode, "CloseBorder", ref closeBorder))
			{
				CloseBorder = closeBorder;
			}
			
			RaiseOnComponentChanged();
			return true;
		}

		protected override void QuickSave(BinaryWriter binWriter)
		{

			base.QuickSave(binWriter);
			// A null corner is stored as -1 and a null default as 0, because the stream has no
			// null value. QuickLoad turns -1 back into null.
			binWriter.Write(_cornersRadius.Default ?? 0);
			binWriter.Write(_cornersRadius.TopLeft ?? -1);
			binWriter.Write(_cornersRadius.TopRight ?? -1);
			binWriter.Write(_cornersRadius.BottomRight ?? -1);
			binWriter.Write(_cornersRadius.BottomLeft ?? -1);
			binWriter.Write(BackColor.ToArgb());
			binWriter.Write(_closeBorder);
		}

		protected override void QuickLoad(BinaryReader binReader)
		{

			base.QuickLoad(binReader);

			// Values must be read in exactly the order QuickSave wrote them: default radius, then
			// TL, TR, BR, BL, then the colour, then the surrounding border flag.
			float defaultRadius = binReader.ReadSingle();
			var roundingRadiusTL  = (float?) binReader.ReadSingle();
			var roundingRadiusTR  = (float?) binReader.ReadSingle();
			var roundingRadiusBR  = (float?) binReader.ReadSingle();
			var roundingRadiusBL  = (float?) binReader.ReadSingle();

			// For example, a null TopLeft is saved as -1 and loaded back as null, while a saved 4
			// stays 4.
			_cornersRadius = new CornersRadius
			{
				Default = defaultRadius,
				TopLeft = roundingRadiusTL == -1 ? null : roundingRadiusTL,
				TopRight = roundingRadiusTR == -1 ? null : roundingRadiusTR, 
				BottomRight = roundingRadiusBR == -1 ? null : roundingRadiusBR,
				BottomLeft = roundingRadiusBL == -1 ? null : roundingRadiusBL
			};
			BackColor = ReadColor(binReader);
			// The border flag is the last value QuickSave writes, so it is read last.
			_closeBorder = binReader.ReadBoolean();
		}
		#endregion
	}
}
