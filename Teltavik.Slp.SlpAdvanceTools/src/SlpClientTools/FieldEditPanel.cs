// Field editor panel of the Teltavik.Slp.SlpClientTools controls, written from its callers in
// this part: the owner supplies each value through OnGetValue, filters the choices of a value
// list through OnCheckValueUsed, checks a number through OnNumericValueChanged and stores it
// through OnSetNumericValue.
using System;
using System.Collections;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	public class FieldEditPanel : FieldEditPanelBase
	{
		public delegate object OnGetValueDelegate(SlpField field);
		public delegate bool OnNumericValueChangedDelegate(FieldEditPanel panel, SlpField field, ref int nValue);
		public delegate bool OnSetNumericValueDelegate(SlpField field, int nValue);
		public delegate bool OnBrowseDelegate(SlpField field, int nOldValue, out int nValue);
		public delegate bool OnCheckValueUsedDelegate(SlpField field, SlpFieldValue fieldValue);

		public event OnGetValueDelegate OnGetValue;
		public event OnNumericValueChangedDelegate OnNumericValueChanged;
		public event OnSetNumericValueDelegate OnSetNumericValue;
		public event OnBrowseDelegate OnBrowse;
		public event OnCheckValueUsedDelegate OnCheckValueUsed;

		/// <summary>Field titles of the label (EMZ scales, m_nFlg 1).</summary>
		public ArrayList m_aFieldTitle;
		/// <summary>Field titles of the configuration (AC4000/Astra scales, m_nFlg 2).</summary>
		public ArrayList m_aFieldTitle1;
		public bool m_bIsAstraScale;
		public int m_nFlg;
		/// <summary>Set when m_FieldList was replaced: the next RefreshFieldValues rebuilds the editors.</summary>
		public bool m_bIsEditField;

		public override void RefreshFieldValues()
		{
			if (m_bIsEditField)
			{
				m_bIsEditField = false;
				InitFields();
				return;
			}
			base.RefreshFieldValues();
		}

		protected override object GetFieldValue(SlpField field) => OnGetValue?.Invoke(field);

		protected override bool IsValueUsed(SlpField field, SlpFieldValue value)
			=> OnCheckValueUsed == null || OnCheckValueUsed(field, value);

		protected override bool CommitNumeric(SlpField field, ref int nValue)
		{
			if (OnNumericValueChanged != null && !OnNumericValueChanged(this, field, ref nValue))
				return false;
			return OnSetNumericValue == null || OnSetNumericValue(field, nValue);
		}

		protected override void CommitText(SlpField field, ref string sValue)
		{
			if (int.TryParse(sValue, out int nValue)) CommitNumeric(field, ref nValue);
		}

		protected override void CommitDateTime(SlpField field, ref DateTime dateValue)
		{
		}
	}
}
