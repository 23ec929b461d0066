using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents an InputField on a ActiveReports <see cref="Section">Section</see>.
	/// </summary>
	public abstract class InputField : ARControl
	{
		//Default attribute values
		private static readonly Color DefaultForeColor = Color.Black;
		private static readonly Color DefaultBorderColor = Color.Black;
		private static readonly Color DefaultBackColor = Color.Transparent;
		private static readonly float DefaultBorderWidth = 1;

		/// <summary>
		/// Flags we need to write to the binary stream if they are used.
		/// </summary>
		[System.Flags]
		protected enum QuickSaveFlags : uint
		{
			/// <summary>
			/// Fieldname is not empty
			/// </summary>
			FIELDNAME = 0x0001,
			/// <summary>
			/// Readonly == TRUE
			/// </summary>
			READONLY = 0x0002,
			/// <summary>
			/// Required == TRUE
			/// </summary>
			REQUIRED = 0x0004,
			/// <summary>
			/// BorderStyle != None
			/// </summary>
			BORDERSTYLE = 0x0008,
			/// <summary>
			/// BorderWidth != DefaultBorderWidth
			/// </summary>
			BORDERWIDTH = 0x0010,
			/// <summary>
			/// BorderColor != Black
			/// </summary>
			BORDERCOLOR = 0x0020,
			/// <summary>
			/// MaxLength != Int32.MaxValue
			/// </summary>
			MAXLENGTH = 0x0040,
			/// <summary>
			/// Multiline == TRUE
			/// </summary>
			MULTILINE = 0x0080,
			/// <summary>
			/// Password == TRUE
			/// </summary>
			PASSWORD = 0x0100,
			/// <summary>
			/// SpellCheck != true
			/// </summary>
			SPELLCHECK = 0x0200,
			/// <summary>
			/// Alignment != HALeft
			/// </summary>
			ALIGNMENT = 0x0400,
			/// <summary>
			/// Text is not empty
			/// </summary>
			TEXT = 0x0800,
			/// <summary>
			/// Checked == true
			/// </summary>
			CHECKED = 0x1000,
			/// <summary>
			/// CheckSize != 10f
			/// </summary>
			CHECKSIZE = 0x2000,
			/// <summary>
			/// CheckStyle != Check
			/// </summary>
			CHECKSTYLE = 0x4000,
			/// <summary>
			/// TabIndex != 0
			/// </summary>
			TABINDEX = 0x8000
		};

		#region constructor
		/// <summary>
		/// Initializes a new instance of the InputField class.
		/// </summary>
		public InputField()
		{
			_foreColor = DefaultForeColor;
			_backColor = DefaultBackColor;
			_borderColor = DefaultBorderColor;
			_borderWidth = DefaultBorderWidth;
		}
		#endregion

		private int _tabIndex;
		private string _fieldName;
		private bool _readOnly;
		private bool _required;
		private Color _backColor;
		private Color _foreColor;
		private float _borderWidth;
		private Color _borderColor;
		private InputBorderStyle _borderStyle;


		#region Designer Properties

		//TabIndex

		/// <summary>
		/// Gets or sets the control order .
		/// </summary>
		/// <value>The tab index.</value>
		[DefaultValue(0)]
		[LocalizedDescription("Desc_InputField_TabIndex")]
		[Category("PDF")]
		public int TabIndex
		{
			get { return _tabIndex; }
			set { _tabIndex = value; }
		}

		/// <summary>
		/// Gets or sets the name of the InputField.
		/// </summary>
		/// <value>Name of the field.</value>
		[LocalizedDescription("Desc_InputField_FieldName")]
		[Category("PDF")]
		public string FieldName
		{
			get { return _fieldName; }
			set { _fieldName = value; }
		}

		/// <summary>
		/// Gets or sets whether the user can change the value of the InputField.
		/// </summary>
		/// <value><b>True</b> indicates that the user cannot change the value.</value>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_InputField_Readonly")]
		[Category("PDF")]
		public bool ReadOnly
		{
			get { return _readOnly; }
			set { _readOnly = value; }
		}

		/// <summary>
		/// Gets or sets whether the field value must be filled.
		/// </summary>
		/// <value><b>True</b> indicates that the user must enter a value for this field.</value>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_InputField_Required")]
		[Category("PDF")]
		public bool Required
		{
			get { return _required; }
			set { _required = value; }
		}

		/// <summary>
		/// Gets or sets the background color of the control.
		/// </summary>
		/// <value>The background color.</value>
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Transparent")]
		[LocalizedDescription("Desc_Label_BackColor")]
		[Category("Appearance")]
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		/// <summary>
		/// Gets or sets the text color of the control.
		/// </summary>
		/// <value>The foreground color.</value>
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_Label_ForeColor")]
		[Category("Appearance")]
		public Color ForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; }
		}

		/// <summary>
		/// Gets or sets the InputField's border width .
		/// </summary>
		/// <value>Border width in inches.</value>
		[DefaultValue(1f)]
		[LocalizedDescription("Desc_InputField_BorderWidth")]
		[Category("Appearance")]
		public float BorderWidth
		{
			get { return _borderWidth; }
			set { _borderWidth = value; }
		}

		/// <summary>
		/// Gets or sets the control border color .
		/// </summary>
		/// <value>The border color.</value>
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_InputField_BorderColor")]
		[Category("Appearance")]
		public Color BorderColor
		{
			get { return _borderColor; }
			set { _borderColor = value; }
		}

		/// <summary>
		/// Gets or sets the control border style .
		/// </summary>
		/// <value>The border style.</value>
		[DefaultValue(InputBorderStyle.None)]
		[LocalizedDescription("Desc_InputField_BorderStyle")]
		[Category("Appearance")]
		public InputBorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; }
		}

		#endregion Designer Properties

		#region QuickLoad/Save

		/// <summary>
		/// Method to implement to be able to QuickSave derived classes.
		/// </summary>
		/// <param name="binWriter">BinaryWriter to use for the quick save</param>
		protected override void QuickSave(System.IO.BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			uint flags = 0;

			if (!string.IsNullOrEmpty(FieldName))
				flags |= (uint)QuickSaveFlags.FIELDNAME;

			if (ReadOnly)
				flags |= (uint)QuickSaveFlags.READONLY;

			if (Required)
				flags |= (uint)QuickSaveFlags.REQUIRED;

			if (BorderStyle != InputBorderStyle.None)
				flags |= (uint)QuickSaveFlags.BORDERSTYLE;

			if (BorderWidth != DefaultBorderWidth)
				flags |= (uint)QuickSaveFlags.BORDERWIDTH;

			if (BorderColor != DefaultBorderColor)
				flags |= (uint)QuickSaveFlags.BORDERCOLOR;

			if (TabIndex != 0)
				flags |= (uint)QuickSaveFlags.TABINDEX;

			binWriter.Write(flags);

			if ((flags & (uint)QuickSaveFlags.FIELDNAME) == (uint)QuickSaveFlags.FIELDNAME)
				binWriter.Write(FieldName);
			if ((flags & (uint)QuickSaveFlags.READONLY) == (uint)QuickSaveFlags.READONLY)
				binWriter.Write(ReadOnly);
			if ((flags & (uint)QuickSaveFlags.REQUIRED) == (uint)QuickSaveFlags.REQUIRED)
				binWriter.Write(Required);
			if ((flags & (uint)QuickSaveFlags.BORDERSTYLE) == (uint)QuickSaveFlags.BORDERSTYLE)
				binWriter.Write((int)BorderStyle);
			if ((flags & (uint)QuickSaveFlags.BORDERWIDTH) == (uint)QuickSaveFlags.BORDERWIDTH)
				binWriter.Write(BorderWidth);
			if ((flags & (uint)QuickSaveFlags.BORDERCOLOR) == (uint)QuickSaveFlags.BORDERCOLOR)
				binWriter.Write(BorderColor.ToArgb());
			if ((flags & (uint) QuickSaveFlags.TABINDEX) == (uint) QuickSaveFlags.TABINDEX)
				binWriter.Write(TabIndex);
		}
		/// <summary>
		/// Method to implement to be able to QuickLoad derived classes.
		/// </summary>
		/// <param name="binReader">The binary reader to use for loading</param>
		protected override void QuickLoad(System.IO.BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			uint flags = binReader.ReadUInt32();

			if ((flags & (uint)QuickSaveFlags.FIELDNAME) == (uint)QuickSaveFlags.FIELDNAME)
				FieldName = binReader.ReadString();

			if ((flags & (uint)QuickSaveFlags.READONLY) == (uint)QuickSaveFlags.READONLY)
				ReadOnly = binReader.ReadBoolean();

			if ((flags & (uint)QuickSaveFlags.REQUIRED) == (uint)QuickSaveFlags.REQUIRED)
				Required = binReader.ReadBoolean();

			if ((flags & (uint)QuickSaveFlags.BORDERSTYLE) == (uint)QuickSaveFlags.BORDERSTYLE)
				BorderStyle = (InputBorderStyle)binReader.ReadInt32();

			if ((flags & (uint)QuickSaveFlags.BORDERWIDTH) == (uint)QuickSaveFlags.BORDERWIDTH)
				BorderWidth = binReader.ReadSingle();

			if ((flags & (uint)QuickSaveFlags.BORDERCOLOR) == (uint)QuickSaveFlags.BORDERCOLOR)
				BorderColor = Color.FromArgb(binReader.ReadInt32());

			if ((flags & (uint)QuickSaveFlags.TABINDEX) == (uint)QuickSaveFlags.TABINDEX)
				TabIndex = binReader.ReadInt32();
		}

		#endregion QuickLoad/Save

		#region XML

		/// <summary>
		/// Write Specific Objects attributes and child nodes
		/// </summary>
		/// <param name="controlNode"> XmlNode instance to write to.</param>
		/// <returns></returns>
		protected override bool WriteXml(System.Xml.XmlElement controlNode)
		{
			if (!base.WriteXml(controlNode))
				return false;

			if (_fieldName != null)
				ReportUtilities.WriteStringAttr(controlNode, "FieldName", _fieldName);
			if (_readOnly)
				ReportUtilities.WriteBoolAttr(controlNode, "ReadOnly", _readOnly);
			if (_required)
				ReportUtilities.WriteBoolAttr(controlNode, "Required", _required);
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
				ReportUtilities.WriteColorAttr(controlNode, "BackColor", BackColor);
			if (ForeColor != DefaultForeColor)
				ReportUtilities.WriteColorAttr(controlNode, "ForeColor", ForeColor);
			if (BorderColor != DefaultBorderColor)
				ReportUtilities.WriteColorAttr(controlNode, "BorderColor", BorderColor);
			if ((int)BorderStyle != 0)
				ReportUtilities.WriteI4Attr(controlNode, "BorderStyle", (int)BorderStyle);
			if (BorderWidth != DefaultBorderWidth)
				ReportUtilities.WriteSingleAttr(controlNode, "BorderWidth", _borderWidth);
			if (TabIndex != 0)
				ReportUtilities.WriteI4Attr(controlNode, "TabIndex", _tabIndex);
			return true;
		}


		/// <summary>
		/// Reads and Parses the control from xml
		/// </summary>
		/// <param name="controlNode"></param>
		/// <returns></returns>
		protected override bool ReadXml(System.Xml.XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}
			int colorVal = 0;

			_fieldName = null;
			PropertyNames2.ReadString(controlNode, "FieldName", ref _fieldName);
			_readOnly = false;
			PropertyNames2.ReadBool(controlNode, "ReadOnly", ref _readOnly);
			_required = false;
			PropertyNames2.ReadBool(controlNode, "Required", ref _required);
			if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref colorVal))
			{
				BackColor = ReportUtilities.RGBIntToColor(colorVal);
			}
			else
			{
				BackColor = DefaultBackColor;
			}
			ForeColor = DefaultForeColor;
			if (PropertyNames2.ReadInt32(controlNode, "ForeColor", ref colorVal))
			{
				ForeColor = ReportUtilities.RGBIntToColor(colorVal);
			}
			if (PropertyNames2.ReadInt32(controlNode, "BorderColor", ref colorVal))
			{
				BorderColor = ReportUtilities.RGBIntToColor(colorVal);
			}
			else
			{
				BorderColor = DefaultBorderColor;
			}
			BorderStyle = InputBorderStyle.None;
			if (PropertyNames2.ReadInt32(controlNode, "BorderStyle", ref colorVal))
			{
				BorderStyle = (InputBorderStyle)colorVal;
			}
			_borderWidth = DefaultBorderWidth;
			PropertyNames2.ReadSingle(controlNode, "BorderWidth", ref _borderWidth);
			_tabIndex = 0;
			PropertyNames2.ReadInt32(controlNode, "TabIndex", ref _tabIndex);

			RaiseOnComponentChanged();
			return true;
		}
		#endregion XML
	}
}
