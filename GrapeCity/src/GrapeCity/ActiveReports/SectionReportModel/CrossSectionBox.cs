/*
 * Defines a box control that spans report sections, adding corner radii, a fill color and a
 * close-border flag to the start/end geometry and line styling it inherits from
 * CrossSectionControl. Each value lives in a private field and is saved and loaded in two formats:
 * XML attributes in WriteXml/ReadXml, and a fixed-order binary stream in QuickSave/QuickLoad. In
 * both formats the base class handles its own data first and the box's values follow, so a load
 * must read fields in exactly the order the save wrote them. ReadXml resets missing values to
 * defaults and raises a component-changed notification whether or not the base read succeeds.
 */
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Xml;
using ControlType = GrapeCity.ActiveReports.Document.Section.ControlType;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// A control that provides the ability to create a box that bounds items in layout report.
	/// </summary>
	[DefaultProperty("Enabled")]
	[LocalizedDescription("Desc_CrossSectionBox")]
	[LocalizedDisplayName("CrossSectionBoxDisplayName")]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Resources),"Resources.CrossSectionBox.bmp")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.CrossSectionBoxDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	[GrapeCity.ActiveReports.Controls.Design.DefaultSize(2f, 2f)]
	[TypeConverter(typeof(CrossSectionBoxConverter))]
	public sealed class CrossSectionBox : CrossSectionControl
	{
		internal const int MinRadius = 0;
		/// <summary>
		/// Upper bound handed to IsInRange by the Radius setter, together with a literal lower
		/// bound of 0.
		/// </summary>
		internal const int MaxRadius = 1000;

		private Color _backColor;
		private bool _closeBorder;
		/// <summary>
		/// Starts at radius zero; ReadXml and QuickLoad replace the whole instance rather than
		/// editing it.
		/// </summary>
		private CornersRadius _cornersRadius = new CornersRadius(0);

		/// <summary>
		/// Initializes a new instance of the <see cref="CrossSectionBox"/> class.
		/// </summary>
		public CrossSectionBox()
		{
			// Transparent by default, matching the DefaultValue on BackColor, so WriteXml omits
			// the attribute for an untouched box.
			_backColor = Color.Transparent;
		}
		/// <summary>
		/// Gets or sets the radius of the corners of this box.
		/// </summary>
		/// <value>The radius.</value>
		[Category("Layout")]
		[LocalizedDescription("Desc_CrossSectionBox_Radius")]
		[TypeConverter(typeof(CornersRadiusConverter2))]
		public CornersRadius Radius
		{
			get { return _cornersRadius; }
			set
			{
				// An out-of-range value throws and leaves the current radius unchanged.
				if (!value.IsInRange(0, MaxRadius))
					throw new ArgumentOutOfRangeException(nameof(Radius),String.Format(Resources.CrossSectionControlRadiusException, nameof(Radius), 0, MaxRadius));
				_cornersRadius = value;
			}
		}
		/// <summary>
		/// Gets or sets the back color of this box.
		/// </summary>
		/// <value>The color of the back.</value>
		[Category("Appearance")]
		[LocalizedDescription("Desc_CrossSectionBox_BackColor")]
		[DefaultValue(typeof(Color), "Transparent")]
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to close border of this box.
		/// </summary>
		/// <value><c>true</c> if need close border.; otherwise, <c>false</c>.</value>
		[Category("Appearance")]
		[LocalizedDescription("Desc_CrossSectionBox_CloseBorder")]
		[DefaultValue(typeof(bool), "False")]
		public bool CloseBorder
		{
			get { return _closeBorder; }
			set { _closeBorder = value; }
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
				// Only the getter is overridden; the attributes hide the border from the property
				// grid and from designer serialization.
				return base.Border;
			}
		}

		///<summary>
		/// Gets the radius of the corners. The double of the specified radius.
		///</summary>
		///<returns>Returns the radius of the corners.</returns>
		[Obsolete("GetDoubleRadius method doesn't provide all associated functionality. " +
		          "Please use Radius instead of it")]
		public float GetDoubleRadius()
		{
			const int KOEFF = 2;
			// Default is nullable, so an unset radius yields 0; per-corner radii are ignored. For
			// example, Default 5 returns 10.
			return (KOEFF * this._cornersRadius.Default).GetValueOrDefault();
		}

		#region Write/Read
		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		protected override ControlType ControlType
		{
			get { return ControlType.CrossSectionBox; }
		}

		/// <summary>
		/// Writes the XML.
		/// </summary>
		/// <param name="controlNode">The control node.</param>
		/// <returns></returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type tag is set before the base call, so it stays on the node even when the base
			// write returns false.
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.CrossSectionBox");
			if (!base.WriteXml(controlNode))
				return false;

			// The default radius is written twice: rounded to an integer under Radius and as the
			// exact float under RoundingRadius. For example, 2.6 gives Radius=3 and
			// RoundingRadius=2.6, while zero or null writes neither.
			if (_cornersRadius.Default != null && _cornersRadius.Default > 0)
			{
				float r = _cornersRadius.Default.Value;
				ReportUtilities.WriteStringAttr(controlNode, "Radius", ((int)Math.Round(r)).ToString(CultureInfo.InvariantCulture));
				ReportUtilities.WriteSingleAttr(controlNode, "RoundingRadius", r);
			}
			// A corner is written only when set, so a null corner has no attribute and reads back
			// as null.
			if (_cornersRadius.TopLeft != null)
				ReportUtilities.WriteSingleAttr(controlNode, "RoundingRadiusTL", (float)_cornersRadius.TopLeft);
			if (_cornersRadius.TopRight != null)
				ReportUtilities.WriteSingleAttr(controlNode, "RoundingRadiusTR", (float)_cornersRadius.TopRight);
			if (_cornersRadius.BottomRight != null)
				ReportUtilities.WriteSingleAttr(controlNode, "RoundingRadiusBR", (float)_cornersRadius.BottomRight);
			if (_cornersRadius.BottomLeft != null)
				ReportUtilities.WriteSingleAttr(controlNode, "RoundingRadiusBL", (float)_cornersRadius.BottomLeft);
			// Empty and transparent colors are skipped; any other color is stored as its signed
			// ARGB integer in decimal.
			if (BackColor != Color.Empty && BackColor != Color.Transparent)
				ReportUtilities.WriteStringAttr(controlNode, "BackColor", BackColor.ToArgb().ToString());
			if (_closeBorder)
				ReportUtilities.WriteBoolAttr(controlNode, "CloseBorder", _closeBorder);
			return true;
		}

		/// <summary>
		/// Exposes the protected WriteXml to callers inside the assembly.
		/// </summary>
		internal bool NUNIT_WriteXml(XmlElement controlNode) => this.WriteXml(controlNode);

		/// <summary>
		/// Reads the XML.
		/// </summary>
		/// <param name="controlNode">The control node.</param>
		/// <returns></returns>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				// The change notification is raised even when the base read fails, before
				// returning false.
				RaiseOnComponentChanged();
				return false;
			}

			int value = 0;
			float frValue = 0f;

			float r = 0f;
			float? rTL = null;
			float? rTR = null;
			float? rBR = null;
			float? rBL = null;

			// The integer Radius is read first and is then overwritten by RoundingRadius if that
			// is present, so the exact float wins. With neither attribute the default radius
			// becomes 0.
			if (PropertyNames2.ReadInt32(controlNode, "Radius", ref value))
				r = value;
			if (PropertyNames2.ReadSingle(controlNode, "RoundingRadius", ref frValue))
				r = frValue;
			if (PropertyNames2.ReadSingle(controlNode, "RoundingRadiusTL", ref frValue))
				rTL = frValue;
			if (PropertyNames2.ReadSingle(controlNode, "RoundingRadiusTR", ref frValue))
				rTR = frValue;
			if (PropertyNames2.ReadSingle(controlNode, "RoundingRadiusBR", ref frValue))
				rBR = frValue;
			if (PropertyNames2.ReadSingle(controlNode, "RoundingRadiusBL", ref frValue))
				rBL = frValue;
			_cornersRadius = new CornersRadius
			{
				Default = r,
				TopLeft = rTL,
				TopRight = rTR,
				BottomRight = rBR,
				BottomLeft = rBL
			};
			string colorString = string.Empty;
			// Reset first so that a missing or unparsable attribute does not keep an earlier
			// color; a parsed color with zero alpha collapses to Color.Transparent.
			BackColor = Color.Transparent;
			if (PropertyNames2.ReadString(controlNode, "BackColor", ref colorString))
			{
				int res = 0;
				if (int.TryParse(colorString, out res))
				{
					BackColor = Color.FromArgb(res);
					if (BackColor.A == 0)
						BackColor = Color.Transparent;
				}
			}
			bool boolValue = false;
			// CloseBorder changes only when the attribute is present.
			if (PropertyNames2.ReadBool(controlNode, "CloseBorder", ref boolValue))
			{
				CloseBorder = boolValue;
			}
			RaiseOnComponentChanged();
			return (true);
		}

		/// <summary>
		/// Quicks the save.
		/// </summary>
		/// <param name="binWriter">The bin writer.</param>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// Layout after the base data is five floats, one ARGB int and one bool. A null Default
			// is written as 0, and -1 marks an unset corner, which QuickLoad turns back into null.
			binWriter.Write(_cornersRadius.Default ?? 0f);
			binWriter.Write(_cornersRadius.TopLeft ?? -1f);
			binWriter.Write(_cornersRadius.TopRight ?? -1f);
			binWriter.Write(_cornersRadius.BottomRight ?? -1f);
			binWriter.Write(_cornersRadius.BottomLeft ?? -1f);
			// Unlike the XML path, the color is always written, even when transparent.
			binWriter.Write(BackColor.ToArgb());
			binWriter.Write(_closeBorder);
		}

		/// <summary>
		/// Quicks the load.
		/// </summary>
		/// <param name="binReader">The bin reader.</param>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			// Reads in the order QuickSave wrote. After loading, Default is never null and is 0 if
			// it was null when saved.
			var r = binReader.ReadSingle();
			var rTL = binReader.ReadSingle();
			var rTR = binReader.ReadSingle();
			var rBR = binReader.ReadSingle();
			var rBL = binReader.ReadSingle();
			// Assigns the field directly, so the Radius range check is bypassed and no change
			// notification is raised.
			_cornersRadius = new CornersRadius()
			{
				Default = r,
				TopLeft = rTL == -1 ? null : (float?)rTL,
				TopRight = rTR == -1 ? null : (float?)rTR,
				BottomRight = rBR == -1 ? null : (float?)rBR,
				BottomLeft = rBL == -1 ? null : (float?)rBL
			};
			// ReadColor consumes the ARGB integer that QuickSave wrote for BackColor.
			BackColor = ReadColor(binReader);
			_closeBorder = binReader.ReadBoolean();
		}
		#endregion
	}
}
