using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents an InputFieldCheckBox on a ActiveReports Section.
	/// </summary>
	[ToolboxBitmap(typeof(Resources), "Resources.InputFieldCheckBox.bmp")]
	[DefaultSize(1, 0.2f), ToolboxItem(false)]
	[LocalizedDescription("Desc_InputField")]
	[LocalizedDisplayName("InputFieldCheckBoxDisplayName")]
	public class InputFieldCheckBox : InputField, IRenderableItem
	{
		protected override ControlType ControlType
		{
			get { return ControlType.InputFieldCheckBox; }
		}

		void IRenderableItem.SetDefaultBoundValue(object boundValue)
		{
			if (boundValue is bool)
				Checked = (bool)boundValue;
			else
			{
				try
				{
					Checked = System.Convert.ToBoolean(boundValue);
				}
				catch (System.Exception)
				{
				}
			}
		}

		void IRenderableItem.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			RectangleF bounds = new RectangleF(m_location, m_size);
			bounds.Offset(pageOffset);

			page.TextAlignment = TextAlignment.Center;
			page.BackColor = BackColor;
			page.PenStyle = PenStyles.Solid;
			page.PenWidth = 2;
			page.ForeColor = ForeColor;
			page.Font = new GrapeCity.ActiveReports.Document.Drawing.Font("Arial", CheckSize);
			page.DrawCheckBoxInputField(bounds, FieldName, ReadOnly, Required, BorderStyle,
				BorderWidth, BorderColor, Checked, CheckSize / 72.0f * page.DeviceInfo.DpiX, CheckStyle, TabIndex);
		}

		private float _checkSize = DefaultCheckSize;
		private static readonly float DefaultCheckSize = 10f;

		public InputFieldCheckBox()
		{
		}
		#region Designer Properties

		//CheckBox specific properties

		/// <summary>
		/// Gets or sets the size in pixels of the check (or X or radio) on the check box.
		/// </summary>
		/// <value>Check size in points. The default value is 10.</value>
		[DefaultValue(10f)]
		[LocalizedDescription("Desc_InputField_CheckSize")]
		[Category("Appearance")]
		public float CheckSize
		{
			get { return _checkSize; }
			set { _checkSize = value; }
		}

		/// <summary>
		/// Gets or sets whether the check box is selected and a check mark is displayed.
		/// </summary>
		/// <value><b>True</b> indicates that the check needs to be displayed in the check box.</value>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_InputField_Checked")]
		[Category("Data")]
		public bool Checked
		{
			get { return _checked; }
			set { _checked = value; }
		}
		private bool _checked;

		/// <summary>
		/// Gets or sets the symbol that is displayed in the control when the Checked property is true.
		/// </summary>
		/// <value>Checkbox symbol.</value>
		[DefaultValue(InputCheckStyle.Check)]
		[LocalizedDescription("Desc_InputField_CheckStyle")]
		[Category("PDF")]
		public InputCheckStyle CheckStyle
		{
			get { return _checkStyle; }
			set { _checkStyle = value; }
		}
		private InputCheckStyle _checkStyle;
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

			if (Checked)
				flags |= (uint)QuickSaveFlags.CHECKED;

			if (CheckSize != DefaultCheckSize)
				flags |= (uint)QuickSaveFlags.CHECKSIZE;

			if (CheckStyle != 0)
				flags |= (uint)QuickSaveFlags.CHECKSTYLE;

			binWriter.Write(flags);

			if ((flags & (uint)QuickSaveFlags.CHECKED) == (uint)QuickSaveFlags.CHECKED)
				binWriter.Write(Checked);
			if ((flags & (uint)QuickSaveFlags.CHECKSIZE) == (uint)QuickSaveFlags.CHECKSIZE)
				binWriter.Write(CheckSize);
			if ((flags & (uint)QuickSaveFlags.CHECKSTYLE) == (uint)QuickSaveFlags.CHECKSTYLE)
				binWriter.Write((int)CheckStyle);
		}
		/// <summary>
		/// Method to implement to be able to QuickLoad derived classes.
		/// </summary>
		/// <param name="binReader">The binary reader to use for loading</param>
		protected override void QuickLoad(System.IO.BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			uint flags = binReader.ReadUInt32();

			if ((flags & (uint)QuickSaveFlags.CHECKED) == (uint)QuickSaveFlags.CHECKED)
				Checked = binReader.ReadBoolean();

			if ((flags & (uint)QuickSaveFlags.CHECKSIZE) == (uint)QuickSaveFlags.CHECKSIZE)
				CheckSize = binReader.ReadSingle();

			if ((flags & (uint)QuickSaveFlags.CHECKSTYLE) == (uint)QuickSaveFlags.CHECKSTYLE)
				CheckStyle = (InputCheckStyle)binReader.ReadInt32();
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
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.InputFieldCheckBox");

			if (!base.WriteXml(controlNode))
				return false;

			if (_checked)
				ReportUtilities.WriteBoolAttr(controlNode, "Checked", _checked);
			if (_checkSize != DefaultCheckSize)
				ReportUtilities.WriteSingleAttr(controlNode, "CheckSize", _checkSize);
			if (_checkStyle != 0)
				ReportUtilities.WriteI4Attr(controlNode, "CheckStyle", (int)CheckStyle);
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
			_checked = false;
			PropertyNames2.ReadBool(controlNode, "Checked", ref _checked);
			_checkSize = DefaultCheckSize;
			PropertyNames2.ReadSingle(controlNode, "CheckSize", ref _checkSize);
			CheckStyle = InputCheckStyle.Check;
			if (PropertyNames2.ReadInt32(controlNode, "CheckStyle", ref colorVal))
			{
				CheckStyle = (InputCheckStyle)colorVal;
			}
			RaiseOnComponentChanged();
			return true;
		}
		#endregion XML
	}
}
