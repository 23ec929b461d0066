// Field editor panel of the Teltavik.Slp.SlpClientTools controls, written from its callers in
// this part: the owner supplies each value through OnGetValue and receives each edit through
// OnNumericValueChanged (which may refuse it), OnTextValueChanged or OnDateTimeValueChanged.
using System;
using System.Collections;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	public class FieldEditPanelCustom : FieldEditPanelBase
	{
		public delegate object OnGetValueDelegate(SlpField field);
		public delegate bool OnNumericValueChangedDelegate(SlpField field, ref int nValue);
		public delegate void OnTextValueChangedDelegate(SlpField field, ref string sValue);
		public delegate void OnDateTimeValueChangedDelegate(SlpField field, ref DateTime dateValue);

		public event OnGetValueDelegate OnGetValue;
		public event OnNumericValueChangedDelegate OnNumericValueChanged;
		public event OnTextValueChangedDelegate OnTextValueChanged;
		public event OnDateTimeValueChangedDelegate OnDateTimeValueChanged;

		/// <summary>Offsets (SlpFieldOffset) of the fields generated from one configuration entry.</summary>
		public ArrayList m_aFieldOffset;

		protected override object GetFieldValue(SlpField field) => OnGetValue?.Invoke(field);

		protected override bool CommitNumeric(SlpField field, ref int nValue)
			=> OnNumericValueChanged == null || OnNumericValueChanged(field, ref nValue);

		protected override void CommitText(SlpField field, ref string sValue)
			=> OnTextValueChanged?.Invoke(field, ref sValue);

		protected override void CommitDateTime(SlpField field, ref DateTime dateValue)
			=> OnDateTimeValueChanged?.Invoke(field, ref dateValue);
	}
}
