// Written for the build: the base class of the label units (text, barcode, date, time, combine
// units) that the first commit derives from but does not hold. Only the members that this
// project's files use; the unit's properties live in m_UnitData keyed by SlpLabelProp.
using System;
using System.Collections;
using System.Drawing;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// One unit of a label format: its type and print id, its properties and its rectangle on the
	/// label in tenths of a millimetre.
	/// </summary>
	[Serializable]
	public class SlpLabelUnit
	{
		public int				m_nUnitType;
		public int				m_nPrintId;
		/// <summary>The type byte written to the scale; normally the unit type.</summary>
		public int				m_nLinkedType;
		public bool				m_bIsValid = true;
		public SlpSetupLabel	m_LabelSetup;
		public SlpDataBlock		m_UnitData = new SlpDataBlock();
		public Rectangle		m_Rect;
		public Size				m_MinSize;
		public bool[]			m_aDispSubLabels = new bool[8];
		/// <summary>The title list of the format (non-EMZ scales share the format's list).</summary>
		public ArrayList		m_aEmzTitles = new ArrayList();
		/// <summary>The formats a combine unit can name; set by the caller that draws it.</summary>
		[NonSerialized]
		public ArrayList		m_aLabelFormatList;
		/// <summary>The logos an image unit can name; set by the caller that draws it.</summary>
		[NonSerialized]
		public ArrayList		m_aLogoList;
		/// <summary>Set by the designer while it writes back the rectangle of a newly drawn unit:
		/// ResetRect then lays a line (not a box) along the longer side of the drawn rectangle.</summary>
		[NonSerialized]
		public bool				m_bInitLine;
		/// <summary>Follows the selection of the unit's shape in the designer.</summary>
		[NonSerialized]
		public bool				m_bSelected;
		/// <summary>The print id the unit editor last linked the unit to.</summary>
		public int				m_nLinkedId;

		public SlpLabelUnit()
		{
		}

		public SlpLabelUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
		{
			m_nUnitType = nUnitType;
			m_nLinkedType = nUnitType;
			m_nPrintId = nPrintId;
			m_LabelSetup = setup;
			for (int i = 0; i < m_aDispSubLabels.Length; i++)
				m_aDispSubLabels[i] = true;
		}

		/// <summary>Gives every property of the unit type its default value.</summary>
		public void SetInitProps(SlpUnitType unitType)
		{
			foreach (int nPropId in unitType.m_aProperties)
			{
				SlpField field = m_LabelSetup.GetProperty(nPropId);
				m_UnitData.SetValue(nPropId, field != null ? (int)field.m_nDefaultValue : 0);
			}
		}

		public void SetPropByType(SlpLabelProp nPropId, int nValue)
		{
			m_UnitData.SetValue((int)nPropId, nValue);
		}

		/// <summary>Reads back what SetPropByType stored: the value, also handed out in nValue.</summary>
		public int GetPropByType(SlpLabelProp nPropId, out int nValue)
		{
			nValue = m_UnitData.GetNumericValue((int)nPropId);
			return nValue;
		}

		/// <summary>
		/// The key in m_UnitData of the unit type's property with this id (and the property), or
		/// -1 when the unit type has no such property.
		/// </summary>
		private int FindProperty(SlpLabelProp nPropId, out SlpField propField)
		{
			propField = null;
			SlpUnitType unitType = m_LabelSetup == null ? null : m_LabelSetup.GetUnitType(m_nUnitType);
			if (unitType == null)
				return -1;
			foreach (int nId in unitType.m_aProperties)
			{
				SlpField prop = m_LabelSetup.GetProperty(nId);
				if (prop != null && prop.m_nId == (int)nPropId)
				{
					propField = prop;
					return nId;
				}
			}
			return -1;
		}

		private bool HasProperty(SlpLabelProp nPropId)
		{
			SlpField propField;
			return FindProperty(nPropId, out propField) >= 0;
		}

		/// <summary>The item type (SlpItemType) of a unit type code of the setup, or -1.</summary>
		public int GetSlpItemType(int nUnitType)
		{
			SlpUnitType unitType = m_LabelSetup == null ? null : m_LabelSetup.GetUnitType(nUnitType);
			return unitType == null ? -1 : (int)unitType.m_nItemType;
		}

		/// <summary>The orientation that the unit's Orientation property selects; OrientNormal without one.</summary>
		public Orientation m_nOrientation
		{
			get
			{
				SlpField propField;
				int nKey = FindProperty(SlpLabelProp.Orientation, out propField);
				if (nKey >= 0)
				{
					SlpOrientValue value = propField.GetValue(m_UnitData.GetNumericValue(nKey)) as SlpOrientValue;
					if (value != null)
						return value.m_nOrientation;
				}
				return Orientation.OrientNormal;
			}
		}

		/// <summary>A line unit whose LineBox property is set draws a box; without the property it is a line.</summary>
		private bool IsBox
		{
			get
			{
				SlpField propField;
				int nKey = FindProperty(SlpLabelProp.LineBox, out propField);
				return nKey >= 0 && m_UnitData.GetNumericValue(nKey) != 0;
			}
		}

		/// <summary>A line unit of no height: a horizontal line.</summary>
		public bool IsHorizLine
		{
			get { return this is SlpLineUnit && m_Rect.Height == 0; }
		}

		/// <summary>A line unit of no width (and some height): a vertical line.</summary>
		public bool IsVertLine
		{
			get { return this is SlpLineUnit && m_Rect.Width == 0 && m_Rect.Height != 0; }
		}

		/// <summary>The thickness of a line (its LineWidth property in dots) in tenths of a millimetre, at least 1.</summary>
		public int GetLineWidth()
		{
			SlpField propField;
			int nKey = FindProperty(SlpLabelProp.LineWidth, out propField);
			int nDots = nKey >= 0 ? m_UnitData.GetNumericValue(nKey) : 1;
			float fMmPerDot = m_LabelSetup == null ? 0.1f : m_LabelSetup.YmmPerDot;
			return Math.Max(1, (int)Math.Ceiling(nDots * fMmPerDot * 10.0f));
		}

		/// <summary>
		/// True when the unit can be sized freely on both axes: it has Width and Height properties
		/// and is no barcode (a barcode sizes only along its bar height).
		/// </summary>
		public bool IsResizable()
		{
			if (this is SlpBarcodeUnit)
				return false;
			return HasProperty(SlpLabelProp.Width) && HasProperty(SlpLabelProp.Height);
		}

		/// <summary>Works out the minimum size of the unit and grows the rectangle to it.</summary>
		public void SizeToFit(SlpUnitType unitType)
		{
			SetMinSize(unitType);
			if (m_Rect.Width < m_MinSize.Width)
				m_Rect.Width = m_MinSize.Width;
			if (m_Rect.Height < m_MinSize.Height)
				m_Rect.Height = m_MinSize.Height;
		}

		/// <summary>
		/// What the unit editor adds to the stored bar height to show it: a JAN/EAN barcode that
		/// prints its digits (OCR) shows them under the bars, the 24 (0.1 mm) that SetMinSize also
		/// allows for them; other barcodes add nothing.
		/// </summary>
		public int GetAdjustBarHeightValue(SlpBarcodeUnit.BarcodeType nType)
		{
			switch (nType)
			{
				case SlpBarcodeUnit.BarcodeType.JAN:
				case SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13:
				case SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13:
					SlpField propField;
					int nKey = FindProperty(SlpLabelProp.OCR, out propField);
					return nKey >= 0 && m_UnitData.GetNumericValue(nKey) == 1 ? 24 : 0;
			}
			return 0;
		}

		/// <summary>The logos an image unit can name (m_aLogoList), or null.</summary>
		public ArrayList GetActiveLogoList()
		{
			return m_aLogoList;
		}

		/// <summary>The titles a text unit can name (m_aEmzTitles), or null when there are none.</summary>
		public ArrayList GetActiveTextIdList()
		{
			return m_aEmzTitles != null && m_aEmzTitles.Count > 0 ? m_aEmzTitles : null;
		}

		/// <summary>
		/// A copy of the unit (of the same kind) with its own properties, rectangle and sub-label
		/// flags; the setup and the title and logo lists stay shared.
		/// </summary>
		public SlpLabelUnit Clone()
		{
			SlpLabelUnit unit = (SlpLabelUnit)MemberwiseClone();
			unit.m_UnitData = new SlpDataBlock();
			foreach (DictionaryEntry entry in m_UnitData.m_aData)
			{
				byte[] aBytes = entry.Value as byte[];
				unit.m_UnitData.m_aData[entry.Key] = aBytes != null ? aBytes.Clone() : entry.Value;
			}
			unit.m_aDispSubLabels = (bool[])m_aDispSubLabels.Clone();
			return unit;
		}

		/// <summary>The font that the unit's FontSize property selects, or null.</summary>
		public SlpFontValue GetFontValue()
		{
			SlpField field = m_LabelSetup.GetProperty(SlpLabelProp.FontSize);
			if (field == null)
				return null;
			int nFont = m_UnitData.GetNumericValue((int)SlpLabelProp.FontSize);
			foreach (SlpFieldValue value in field.m_aValues)
			{
				if (value.m_nValue == nFont && value is SlpFontValue)
					return (SlpFontValue)value;
			}
			return null;
		}

		/// <summary>Sets the rectangle from the X, Y, Width and Height properties (dots to 0.1 mm).</summary>
		public void RefreshRect()
		{
			float fX = m_LabelSetup.XmmPerDot * 10.0f;
			float fY = m_LabelSetup.YmmPerDot * 10.0f;
			m_Rect = new Rectangle(
				(int)(m_UnitData.GetNumericValue((int)SlpLabelProp.X) * fX),
				(int)(m_UnitData.GetNumericValue((int)SlpLabelProp.Y) * fY),
				(int)(m_UnitData.GetNumericValue((int)SlpLabelProp.Width) * fX),
				(int)(m_UnitData.GetNumericValue((int)SlpLabelProp.Height) * fY));
		}

		/// <summary>
		/// Writes the rectangle back into the X, Y, Width and Height properties (0.1 mm to dots);
		/// with m_bInitLine set, a line unit first gives up its shorter side.
		/// </summary>
		public void ResetRect()
		{
			float fX = m_LabelSetup.XmmPerDot * 10.0f;
			float fY = m_LabelSetup.YmmPerDot * 10.0f;
			if (fX <= 0 || fY <= 0)
				return;
			if (m_bInitLine && this is SlpLineUnit && !IsBox)
			{
				if (m_Rect.Width >= m_Rect.Height)
					m_Rect.Height = 0;
				else
					m_Rect.Width = 0;
			}
			m_UnitData.SetValue((int)SlpLabelProp.X, (int)Math.Round(m_Rect.X / fX));
			m_UnitData.SetValue((int)SlpLabelProp.Y, (int)Math.Round(m_Rect.Y / fY));
			m_UnitData.SetValue((int)SlpLabelProp.Width, (int)Math.Round(m_Rect.Width / fX));
			m_UnitData.SetValue((int)SlpLabelProp.Height, (int)Math.Round(m_Rect.Height / fY));
		}

		/// <summary>Keeps the rectangle inside the label and at least the unit's minimum size.</summary>
		public void CheckRect(Size labelSize)
		{
			Rectangle r = m_Rect;
			if (r.Width < m_MinSize.Width)
				r.Width = m_MinSize.Width;
			if (r.Height < m_MinSize.Height)
				r.Height = m_MinSize.Height;
			if (r.Width > labelSize.Width)
				r.Width = labelSize.Width;
			if (r.Height > labelSize.Height)
				r.Height = labelSize.Height;
			if (r.X < 0)
				r.X = 0;
			if (r.Y < 0)
				r.Y = 0;
			if (r.Right > labelSize.Width)
				r.X = labelSize.Width - r.Width;
			if (r.Bottom > labelSize.Height)
				r.Y = labelSize.Height - r.Height;
			m_Rect = r;
		}

		/// <summary>Called after the unit has been read from a scale; the base unit has nothing to add.</summary>
		public virtual void OnImport()
		{
		}

		/// <summary>Works out m_MinSize for the unit type; the base unit has no minimum.</summary>
		public virtual Size SetMinSize(SlpUnitType unitType)
		{
			m_MinSize = new Size(0, 0);
			return m_MinSize;
		}

		/// <summary>The text the designer shows in the unit: the name of its unit type.</summary>
		public virtual string GetDrawString()
		{
			SlpUnitType unitType = m_LabelSetup == null ? null : m_LabelSetup.GetUnitType(m_nUnitType);
			return unitType == null ? m_nUnitType.ToString() : unitType.m_sName;
		}

		/// <summary>Draws the unit as a frame with its type name.</summary>
		public virtual bool WinFormDraw(Graphics g, object oValue, float fScaleX, float fScaleY, int nLabelHeight)
		{
			SlpUnitType unitType = m_LabelSetup == null ? null : m_LabelSetup.GetUnitType(m_nUnitType);
			WinFormDrawText(g, m_Rect, fScaleX, fScaleY, nLabelHeight, null, null, null, 0, '\0',
				unitType == null ? m_nUnitType.ToString() : unitType.m_sName);
			return true;
		}

		/// <summary>
		/// Draws text into the unit's rectangle. The rectangle is in tenths of a millimetre with
		/// y counted up from the bottom of the label; the font, type and orientation may be null.
		/// </summary>
		protected void WinFormDrawText(Graphics g, Rectangle rect, float fScaleX, float fScaleY, int nLabelHeight,
			SlpFontValue fontValue, SlpFontTypeValue fontType, SlpOrientValue orientValue, int nPitch, char cDelimiter, string sText)
		{
			RectangleF r = new RectangleF(rect.X * fScaleX, (nLabelHeight - rect.Bottom) * fScaleY,
				rect.Width * fScaleX, rect.Height * fScaleY);
			float fHeight = fontValue != null && m_LabelSetup != null
				? fontValue.m_nHeight * m_LabelSetup.YmmPerDot * 10.0f * fScaleY
				: r.Height;
			if (fHeight <= 0)
				fHeight = 8;
			if (cDelimiter != '\0' && sText != null)
				sText = sText.Replace(cDelimiter.ToString(), Environment.NewLine);
			using (Font font = new Font(FontFamily.GenericSansSerif, fHeight * 0.75f, GraphicsUnit.Pixel))
			{
				g.DrawRectangle(Pens.LightGray, r.X, r.Y, r.Width, r.Height);
				g.DrawString(sText ?? "", font, Brushes.Black, r);
			}
		}
	}
}
