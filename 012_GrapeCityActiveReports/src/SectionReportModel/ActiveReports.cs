using System.Drawing;

namespace GrapeCity.ActiveReports.SectionReportModel
{

				public abstract class InputField
												: ARControl
				{

								/// <summary>
								/// Bit flags for the binary layout: each set bit means the matching
								/// value follows in the stream. The values are part of the saved
								/// format, so an existing bit must never be renumbered or reused.
								/// Several bits are not used by the classes here.
								/// </summary>
								[System.Flags]
								[System.CLSCompliant(false)]
								protected enum QuickSaveFlags : uint
								{
												FIELDNAME = 0x00000001,
												READONLY = 0x00000002,
												REQUIRED = 0x00000004,
												BORDERSTYLE = 0x00000008,
												BORDERWIDTH = 0x00000010,
												BORDERCOLOR = 0x00000020,
												MAXLENGTH = 0x00000040,
												MULTILINE = 0x00000080,
												PASSWORD = 0x00000100,
												SPELLCHECK = 0x00000200,
												ALIGNMENT = 0x00000400,
												TEXT = 0x00000800,
												CHECKED = 0x00001000,
												CHECKSIZE = 0x00002000,
												CHECKSTYLE = 0x00004000,
												TABINDEX = 0x00008000,
								}

								private int _tabIndex;
								private string _fieldName;
								private bool _readOnly;
								private bool _required;
								private Color _backColor;
								private Color _foreColor;
								private float _borderWidth;
								private Color _borderColor;
								private GrapeCity.ActiveReports.Document.Section.InputBorderStyle _borderStyle;
								private static readonly Color DefaultForeColor = Color.Black;
								private static readonly Color DefaultBorderColor = Color.Black;
								private static readonly Color DefaultBackColor = Color.Transparent;
								private static readonly float DefaultBorderWidth = 1f;

								/// <summary>
								/// Creates a new instance of the
								/// InputField class.
								/// </summary>
								public InputField()
								{
												_foreColor = DefaultForeColor;
												_backColor = DefaultBackColor;
												_borderColor = DefaultBorderColor;
												_borderWidth = DefaultBorderWidth;
								}

								/// <summary>
								/// Gets or sets the tab stop order index of the
								///  input field within the element's immediate parent.
								/// </summary>
								/// <value>
								/// <para>The integer specifying the tab sequence number for this
								/// InputField.</para>
								/// </value>
								[System.ComponentModel.DefaultValue(0)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_TabIndex")]
								[System.ComponentModel.Category("PDF")]
								public int TabIndex
								{
												get { return _tabIndex; }
												set
												{
																_tabIndex = value;
												}
								}

								/// <summary>
								/// Gets or sets the text that represents the field data
								/// in the document when the document is exported.
								/// </summary>
								/// <value>
								/// <para>The string that specifies the field name assigned to this
								/// InputField.</para>
								/// </value>
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_FieldName")]
								[System.ComponentModel.Category("PDF")]
								public string FieldName
								{
												get { return _fieldName; }
												set
												{
																_fieldName = value;
												}
								}

								/// <summary>
								/// Gets or sets the flag that specifies whether the
								/// field is fixed.
								/// </summary>
								/// <value>
								/// <para>The Boolean value that indicates whether the value of this
								/// InputField is fixed and cannot be edited by the user if
								/// the generated report file is opened in a viewer that
								/// supports entering input into input fields.</para>
								/// </value>
								[System.ComponentModel.DefaultValue(false)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_Readonly")]
								[System.ComponentModel.Category("PDF")]
								public bool ReadOnly
								{
												get { return _readOnly; }
												set
												{
																_readOnly = value;
												}
								}

								/// <summary>
								/// Gets or sets the flag that specifies whether
								/// this field is required for processing.
								/// </summary>
								/// <value>
								/// True if the Input Field is required;
								/// otherwise, False. The default is False.
								/// </value>
								[System.ComponentModel.DefaultValue(false)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_Required")]
								[System.ComponentModel.Category("PDF")]
								public bool Required
								{
												get { return _required; }
												set
												{
																_required = value;
												}
								}

								[System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter))]
								[System.ComponentModel.Editor(
	"GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
								[System.ComponentModel.DefaultValue(typeof(Color), "Transparent")]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_Label_BackColor")]
								[System.ComponentModel.Category("Appearance")]
								public Color BackColor
								{
												get { return _backColor; }
												set
												{
																_backColor = value;
												}
								}

								[System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.ColorTypeConverter))]
								[System.ComponentModel.Editor(
	"GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
								[System.ComponentModel.DefaultValue(typeof(Color), "Black")]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_Label_ForeColor")]
								[System.ComponentModel.Category("Appearance")]
								public Color ForeColor
								{
												get { return _foreColor; }
												set
												{
																_foreColor = value;
												}
								}

								/// <summary>
								/// Gets or sets the width of the indicator, in points.
								/// </summary>
								/// <value>
								/// <para>The width of the visual indicator on an InputField, in
								/// points.</para>
								/// </value>
								[System.ComponentModel.DefaultValue(1f)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_BorderWidth")]
								[System.ComponentModel.Category("Appearance")]
								public float BorderWidth
								{
												get { return _borderWidth; }
												set
												{
																_borderWidth = value;
												}
								}

								/// <summary>
								/// Gets or sets the color for the specified
								/// input field.
								/// </summary>
								/// <value>
								/// <para>A Color that sets the Color of the field to
								/// a color, or Color.Empty if the field is colorless</para>
								/// </value>
								[System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.ColorTypeConverter))]
								[System.ComponentModel.Editor(
	"GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
								[System.ComponentModel.DefaultValue(typeof(Color), "Black")]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_BorderColor")]
								[System.ComponentModel.Category("Appearance")]
								public Color BorderColor
								{
												get { return _borderColor; }
												set
												{
																_borderColor = value;
												}
								}

								/// <summary>
								/// Gets or sets the style of the input field.
								/// </summary>
								/// <value>
								/// One of the <see cref="GrapeCity.ActiveReports.Document.Section.InputBorderStyle"/>
								/// values. The default is InputBorderStyle.Solid.
								/// </value>
								[System.ComponentModel.DefaultValue(GrapeCity.ActiveReports.Document.Section.InputBorderStyle.Solid)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_BorderStyle")]
								[System.ComponentModel.Category("Appearance")]
								public GrapeCity.ActiveReports.Document.Section.InputBorderStyle BorderStyle
								{
												get { return _borderStyle; }
												set
												{
																_borderStyle = value;
												}
								}

								/// <summary>
								/// Writes InputField properties to a
								/// binary file.
								/// </summary>
								/// <param name="binWriter">
								/// The binary writer used to serialize the InputField properties.
								/// </param>
								protected override void QuickSave(System.IO.BinaryWriter binWriter)
								{
												// serialize local fields to stream
												base.QuickSave(binWriter);
												// Flags start at zero so any property at its default
												// is left out of the stream, and QuickLoad then
												// keeps whatever value the instance already holds.
												uint flags = 0;
												// An empty name is treated like null and is not
												// written, so it loads back as null on a fresh
												// instance.
												if (!string.IsNullOrEmpty(FieldName))
																flags |= (uint)QuickSaveFlags.FIELDNAME;
												if (ReadOnly)
																flags |= (uint)QuickSaveFlags.READONLY;
												if (Required)
																flags |= (uint)QuickSaveFlags.REQUIRED;
												if (BorderStyle != GrapeCity.ActiveReports.Document.Section.InputBorderStyle.Solid)
																flags |= (uint)QuickSaveFlags.BORDERSTYLE;
												// Exact float comparison; any value other than
												// exactly 1 is written.
												if (BorderWidth != DefaultBorderWidth)
																flags |= (uint)QuickSaveFlags.BORDERWIDTH;
												if (BorderColor != DefaultBorderColor)
																flags |= (uint)QuickSaveFlags.BORDERCOLOR;

												if (TabIndex != 0)
																flags |= (uint)QuickSaveFlags.TABINDEX;

												// Only flagged values are written after the flag
												// word, and in bit order. A field at its default
												// costs nothing but its bit, e.g. a control with
												// only a field name and TabIndex 3 writes the flags
												// 0x00008001, then the string, then the int.
												binWriter.Write(flags);
												if ((flags & (uint)QuickSaveFlags.FIELDNAME) != 0)
																binWriter.Write(FieldName);
												if ((flags & (uint)QuickSaveFlags.READONLY) != 0)
																binWriter.Write(ReadOnly);
												if ((flags & (uint)QuickSaveFlags.REQUIRED) != 0)
																binWriter.Write(Required);
												if ((flags & (uint)QuickSaveFlags.BORDERSTYLE) != 0)
																binWriter.Write((int)BorderStyle);
												if ((flags & (uint)QuickSaveFlags.BORDERWIDTH) != 0)
																binWriter.Write(BorderWidth);
												// The color is stored as a 32-bit ARGB value, so
												// alpha is kept and named colors load back as plain
												// ARGB colors.
												if ((flags & (uint)QuickSaveFlags.BORDERCOLOR) != 0)
																binWriter.Write(BorderColor.ToArgb());

												if ((flags & (uint)QuickSaveFlags.TABINDEX) != 0)
																binWriter.Write(TabIndex);
								}

								/// <summary>
								/// Reads InputField properties from a binary file.
								/// </summary>
								/// <param name="binReader">
								/// The binary reader used to deserialize the InputField properties.
								/// </param>
								protected override void QuickLoad(System.IO.BinaryReader binReader)
								{
												// serialize local fields from stream
												base.QuickLoad(binReader);
												// The flag word is read first and decides which
												// values follow, so every read below must match the
												// write order in QuickSave exactly; a skipped or
												// reordered read shifts every later value in the
												// stream.
												uint flags = binReader.ReadUInt32();
												if ((flags & (uint)QuickSaveFlags.FIELDNAME) != 0)
																FieldName = binReader.ReadString();
												if ((flags & (uint)QuickSaveFlags.READONLY) != 0)
																ReadOnly = binReader.ReadBoolean();
												if ((flags & (uint)QuickSaveFlags.REQUIRED) != 0)
																Required = binReader.ReadBoolean();
												if ((flags & (uint)QuickSaveFlags.BORDERSTYLE) != 0)
																BorderStyle = (GrapeCity.ActiveReports.Document.Section.InputBorderStyle)binReader.ReadInt32();
												if ((flags & (uint)QuickSaveFlags.BORDERWIDTH) != 0)
																BorderWidth = binReader.ReadSingle();
												if ((flags & (uint)QuickSaveFlags.BORDERCOLOR) != 0)
																BorderColor = Color.FromArgb(binReader.ReadInt32());

												if ((flags & (uint)QuickSaveFlags.TABINDEX) != 0)
																TabIndex = binReader.ReadInt32();
								}

								/// <summary>
								/// Writes InputField properties to a xml document.
								/// </summary>
								/// <param name="controlNode">XmlElement representing the control</param>
								protected override bool WriteXml(System.Xml.XmlElement controlNode)
								{
												if (!base.WriteXml(controlNode))
																return (false);

												// Unlike QuickSave, an empty but non-null name is
												// still written here.
												if (_fieldName != null)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteStringAttr(controlNode, "FieldName", _fieldName);
												if (_readOnly)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteBoolAttr(controlNode, "ReadOnly", _readOnly);
												if (_required)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteBoolAttr(controlNode, "Required", _required);
												// Both Transparent and Empty count as default here,
												// so an Empty back color reads back as Transparent.
												if (BackColor != Color.Transparent && BackColor != Color.Empty)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteColorAttr(controlNode, "BackColor", BackColor);
												if (ForeColor != DefaultForeColor)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteColorAttr(controlNode, "ForeColor", ForeColor);
												if (BorderColor != DefaultBorderColor)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteColorAttr(controlNode, "BorderColor", BorderColor);
												if (BorderStyle != GrapeCity.ActiveReports.Document.Section.InputBorderStyle.Solid)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteI4Attr(controlNode, "BorderStyle", (int)BorderStyle);
												if (BorderWidth != DefaultBorderWidth)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteSingleAttr(controlNode, "BorderWidth", _borderWidth);
												if (TabIndex != 0)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteI4Attr(controlNode, "TabIndex", _tabIndex);
												return true;
								}

								/// <summary>
								/// Reads InputField properties from a xml document.
								/// </summary>
								/// <param name="controlNode">XmlElement representing the control</param>
								protected override bool ReadXml(System.Xml.XmlNode controlNode)
								{
												// The change event is raised even when the base read
												// fails, so listeners see the partly loaded state.
												if (!base.ReadXml(controlNode))
												{
																RaiseOnComponentChanged();
																return (false);
												}
												// One scratch int is shared by all color and style
												// reads; each use relies on the ReadInt32 result,
												// not on the leftover value.
												int color = 0;
												// Each field is reset before its attribute is read,
												// so an attribute missing from the node gives the
												// default instead of the value the control had
												// before.
												_fieldName = null;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadString(controlNode, "FieldName", ref _fieldName);
												_readOnly = false;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadBool(controlNode, "ReadOnly", ref _readOnly);
												_required = false;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadBool(controlNode, "Required", ref _required);

												// Colors are kept as RGB integers in this layout and
												// turned back with RGBIntToColor, unlike the ARGB
												// form of the binary layout.
												if (GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref color))
																BackColor = GrapeCity.ActiveReports.Internal.PlatformInfo.RGBIntToColor(color);
												else
																BackColor = DefaultBackColor;
												ForeColor = DefaultForeColor;
												if (GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadInt32(controlNode, "ForeColor", ref color))
																ForeColor = GrapeCity.ActiveReports.Internal.PlatformInfo.RGBIntToColor(color);

												if (GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadInt32(controlNode, "BorderColor", ref color))
																BorderColor = GrapeCity.ActiveReports.Internal.PlatformInfo.RGBIntToColor(color);
												else
																BorderColor = DefaultBorderColor;
												BorderStyle = GrapeCity.ActiveReports.Document.Section.InputBorderStyle.Solid;
												if (GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadInt32(controlNode, "BorderStyle", ref color))
																BorderStyle = (GrapeCity.ActiveReports.Document.Section.InputBorderStyle)color;
												// The width is reset to 1 so a node without the
												// attribute does not keep an old width.
												_borderWidth = DefaultBorderWidth;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadSingle(controlNode, "BorderWidth", ref _borderWidth);

												_tabIndex = 0;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadInt32(controlNode, "TabIndex", ref _tabIndex);
												RaiseOnComponentChanged();
												return true;
								}
				}

				/// <summary>
				/// This report item represents a CheckBox input field in the section report.
				/// </summary>
				[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField")]
				[GrapeCity.ActiveReports.Internal.DisplayNameKeyAttribute("InputFieldCheckBoxDisplayName")]
				[System.ComponentModel.ToolboxItem(false)]

				[System.Drawing.ToolboxBitmap(typeof(InputFieldCheckBox),
	"GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldCheckBox.bmp")]
				[System.ComponentModel.Designer(
	"GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportInputFieldCheckBoxDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
				[GrapeCity.ActiveReports.Controls.Design.DefaultSize(1f, 0.2f)]
				public class InputFieldCheckBox
								: InputField, GrapeCity.ActiveReports.Internal.IRenderableControl
				{

								/// <summary>
								/// Writes InputFieldCheckBox properties to a
								/// binary file.
								/// </summary>
								/// <param name="binWriter">
								/// The binary writer used to serialize the InputFieldCheckBox properties.
								/// </param>
								protected override void QuickSave(System.IO.BinaryWriter binWriter)
								{
												// serialize local fields to stream
												base.QuickSave(binWriter);
												uint flags = 0;
												if (Checked)
																flags |= (uint)QuickSaveFlags.CHECKED;
												if (CheckSize != DefaultCheckSize)
																flags |= (uint)QuickSaveFlags.CHECKSIZE;
												if (CheckStyle != GrapeCity.ActiveReports.Document.Section.InputCheckStyle.Check)
																flags |= (uint)QuickSaveFlags.CHECKSTYLE;

												// The checkbox writes its own flag word after the
												// base block, so a reader must consume the base
												// flags and values before this one.
												binWriter.Write(flags);
												if ((flags & (uint)QuickSaveFlags.CHECKED) != 0)
																binWriter.Write(Checked);
												if ((flags & (uint)QuickSaveFlags.CHECKSIZE) != 0)
																binWriter.Write(CheckSize);
												if ((flags & (uint)QuickSaveFlags.CHECKSTYLE) != 0)
																binWriter.Write((int)CheckStyle);
								}

								/// <summary>
								/// Reads InputFieldCheckBox properties from a binary file.
								/// </summary>
								/// <param name="binReader">
								/// The binary reader used to deserialize the InputFieldCheckBox properties.
								/// </param>
								protected override void QuickLoad(System.IO.BinaryReader binReader)
								{
												// serialize local fields from stream
												base.QuickLoad(binReader);
												// This second flag word belongs to the checkbox and
												// follows everything the base class wrote; checkbox
												// bits are tested only here, so their values never
												// clash with the base flags even though both share
												// one enum.
												uint flags = binReader.ReadUInt32();
												if ((flags & (uint)QuickSaveFlags.CHECKED) != 0)
																Checked = binReader.ReadBoolean();
												if ((flags & (uint)QuickSaveFlags.CHECKSIZE) != 0)
																CheckSize = binReader.ReadSingle();
												if ((flags & (uint)QuickSaveFlags.CHECKSTYLE) != 0)
																CheckStyle = (GrapeCity.ActiveReports.Document.Section.InputCheckStyle)binReader.ReadInt32();
								}

								/// <summary>
								/// Writes AR.InputFieldCheckBox report item to a xml document.
								/// </summary>
								/// <param name="controlNode">XmlElement representing the control</param>
								protected override bool WriteXml(System.Xml.XmlElement controlNode)
								{
												// The type attribute is written before the base
												// attributes and even if the base write then fails.
												GrapeCity.ActiveReports.Internal.PlatformInfo.WriteStringAttr(controlNode,
																"Type", "AR.InputFieldCheckBox");
												if (!base.WriteXml(controlNode))
																return (false);
												if (_checked)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteBoolAttr(controlNode, "Checked", _checked);
												if (_checkSize != DefaultCheckSize)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteSingleAttr(controlNode, "CheckSize", _checkSize);
												if (_checkStyle != GrapeCity.ActiveReports.Document.Section.InputCheckStyle.Check)
																GrapeCity.ActiveReports.Internal.PlatformInfo.WriteI4Attr(controlNode, "CheckStyle", (int)CheckStyle);
												return true;
								}

								/// <summary>
								/// Reads AR.InputFieldCheckBox report item from a xml document.
								/// </summary>
								/// <param name="controlNode">XmlElement representing the control</param>
								protected override bool ReadXml(System.Xml.XmlNode controlNode)
								{
												if (!base.ReadXml(controlNode))
												{
																RaiseOnComponentChanged();
																return (false);
												}
												int checkStyle = 0;
												_checked = false;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadBool(controlNode, "Checked", ref _checked);
												// The size is reset to 10 points before the read, so
												// a missing attribute gives the default.
												_checkSize = DefaultCheckSize;
												GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadSingle(controlNode, "CheckSize", ref _checkSize);
												CheckStyle = GrapeCity.ActiveReports.Document.Section.InputCheckStyle.Check;
												if (GrapeCity.ActiveReports.Internal.XmlAttributeReader.ReadInt32(controlNode, "CheckStyle", ref checkStyle))
																CheckStyle = (GrapeCity.ActiveReports.Document.Section.InputCheckStyle)checkStyle;
												RaiseOnComponentChanged();
												return true;
								}

								/// <summary>
								/// This initializer reads a static field declared below; static
								/// fields are set before any instance exists, so it sees 10, not 0.
								/// </summary>
								private float _checkSize = DefaultCheckSize;
								private static readonly float DefaultCheckSize = 10;
								private bool _checked;
								private GrapeCity.ActiveReports.Document.Section.InputCheckStyle _checkStyle;

								/// <summary>
								/// Gets the control type of the report item.
								/// </summary>
								protected override GrapeCity.ActiveReports.Document.Section.ControlType ControlType
								{
												get { return GrapeCity.ActiveReports.Document.Section.ControlType.CheckBoxInputField; }
								}

								/// <summary>
								/// Creates a new instance of the
								/// ActiveReports.InputFieldCheckBox class.
								/// </summary>
								public InputFieldCheckBox()
								{
								}

								/// <summary>
								/// Gets or sets the size of the visual indicator, in points.
								/// </summary>
								/// <value>
								/// <para>The size of the visual indicator on an InputFieldCheckBox, in
								/// points.</para>
								/// </value>
								[System.ComponentModel.DefaultValue(10f)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_CheckSize")]
								[System.ComponentModel.Category("Appearance")]
								public float CheckSize
								{
												get { return _checkSize; }
												set
												{
																_checkSize = value;
												}
								}

								/// <summary>
								/// Gets or sets a flag that specifies whether
								/// the field is checked by default.
								/// </summary>
								/// <value>
								/// <para>The Boolean value that indicates whether the CheckBox is
								/// checked by default.</para>
								/// </value>
								[System.ComponentModel.DefaultValue(false)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_Checked")]
								[System.ComponentModel.Category("Data")]
								public bool Checked
								{
												get { return _checked; }
												set
												{
																_checked = value;
												}
								}

								/// <summary>
								/// Gets or sets the indicator of a CheckBox on
								/// a form.
								/// </summary>
								/// <value>
								/// <para>The style of the CheckBox on a form.</para>
								/// </value>
								[System.ComponentModel.DefaultValue(GrapeCity.ActiveReports.Document.Section.InputCheckStyle.Check)]
								[GrapeCity.ActiveReports.Internal.DescriptionKeyAttribute("Desc_InputField_CheckStyle")]
								[System.ComponentModel.Category("PDF")]
								public GrapeCity.ActiveReports.Document.Section.InputCheckStyle CheckStyle
								{
												get { return _checkStyle; }
												set
												{
																_checkStyle = value;
												}
								}

								/// <summary>
								/// A bool is taken as is; any other value goes through
								/// Convert.ToBoolean, e.g. "true" or 1 gives true. When the
								/// conversion throws, as for null strings that are not boolean or
								/// for unconvertible objects, Checked keeps its value.
								/// </summary>
								void GrapeCity.ActiveReports.Internal.IRenderableControl.SetDefaultBoundValue(object val)
								{
												if (val is bool)
												{
																Checked = (bool)val;
												}
												else
												{
																try
																{
																				Checked = System.Convert.ToBoolean(val);
																}
																catch
																{
																}
												}
								}

								void GrapeCity.ActiveReports.Internal.IRenderableControl.Render(GrapeCity.ActiveReports.Document.Section.DrawCanvas page,
												System.Drawing.PointF pageOffset, float startPos, float endPos)
								{
												// The control box is moved by the page offset so it
												// is drawn relative to the page, not the section.
												RectangleF drawLocation = new RectangleF(m_location, m_size);
												drawLocation.Offset(pageOffset);
												page.TextAlignment = Document.Section.TextAlignment.Center;
												page.BackColor = BackColor;
												page.PenStyle = Document.Section.PenStyles.Solid;
												page.PenWidth = 2;
												page.ForeColor = ForeColor;
												// The font size follows CheckSize so the check mark
												// glyph scales with the indicator.
												page.Font = new GrapeCity.ActiveReports.Document.Drawing.Font("Arial", CheckSize);
												// CheckSize is in points and is turned into device
												// pixels here: at 96 dpi the default 10 points gives
												// 10 / 72 * 96, about 13.3 pixels.
												page.DrawCheckBoxInputField(drawLocation, FieldName, ReadOnly, Required, BorderStyle, BorderWidth, BorderColor, Checked,
																CheckSize / 72 * page.DeviceInfo.DpiX, CheckStyle, TabIndex);
								}
				}
}
