// Shared layout of the field editor panels of the Teltavik.Slp.SlpClientTools controls (written
// from their callers in this part). The panel holds NumColumns column panels; each column holds
// one row panel per field with a caption label first and the editor second; every editor keeps
// its SlpField in Tag. The editor follows the field: a drop-down list for a field with a value
// list, else one chosen by the value the owner returns (date picker, text box, or number box with
// the field's decimals and limits).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	public abstract class FieldEditPanelBase : Panel
	{
		private const int RowHeight = 26;

		public SlpFieldList m_FieldList;
		protected readonly Hashtable m_Editors = new Hashtable();
		private bool m_bLoading;
		private int m_nNumColumns = 1;

		protected FieldEditPanelBase()
		{
			AutoScroll = true;
			ControlBackColor = KnownColor.Window;
		}

		public bool IsUserDefCtrlBackColor { get; set; }
		public KnownColor ControlBackColor { get; set; }
		public bool IsModified { get; set; }

		public int NumColumns
		{
			get { return m_nNumColumns; }
			set { m_nNumColumns = Math.Max(1, value); }
		}

		protected abstract object GetFieldValue(SlpField field);
		protected abstract bool CommitNumeric(SlpField field, ref int nValue);
		protected abstract void CommitText(SlpField field, ref string sValue);
		protected abstract void CommitDateTime(SlpField field, ref DateTime dateValue);
		protected virtual bool IsValueUsed(SlpField field, SlpFieldValue value) => true;

		/// <summary>Creates one editor row per field of m_FieldList and loads the values.</summary>
		public virtual void InitFields()
		{
			SuspendLayout();
			Controls.Clear();
			m_Editors.Clear();
			ArrayList fields = new ArrayList();
			if (m_FieldList != null && m_FieldList.m_aFields != null)
				foreach (SlpField field in m_FieldList.m_aFields) fields.Add(field);

			int nColumns = NumColumns;
			int nColumnWidth = Math.Max(120, (ClientSize.Width - SystemInformation.VerticalScrollBarWidth) / nColumns);
			int nRows = (fields.Count + nColumns - 1) / nColumns;
			for (int c = 0; c < nColumns; c++)
			{
				Panel column = new Panel();
				column.Location = new Point(c * nColumnWidth, 0);
				column.Size = new Size(nColumnWidth, Math.Max(1, nRows * RowHeight));
				for (int r = 0; r < nRows; r++)
				{
					int i = c * nRows + r;
					if (i >= fields.Count) break;
					column.Controls.Add(CreateRow((SlpField)fields[i], r, nColumnWidth));
				}
				Controls.Add(column);
			}
			ResumeLayout();
			RefreshFieldValues();
		}

		private Panel CreateRow(SlpField field, int nRow, int nWidth)
		{
			Panel row = new Panel();
			row.Location = new Point(0, nRow * RowHeight);
			row.Size = new Size(nWidth, RowHeight);

			Label caption = new Label();
			caption.Text = field.m_sName;
			caption.Location = new Point(4, 4);
			caption.Size = new Size(nWidth * 3 / 5 - 8, RowHeight - 6);
			caption.TextAlign = ContentAlignment.MiddleLeft;

			Control editor = CreateEditor(field);
			editor.Tag = field;
			editor.Location = new Point(nWidth * 3 / 5, 2);
			editor.Width = nWidth * 2 / 5 - 8;
			editor.Enabled = field.m_bIsEdit;
			if (IsUserDefCtrlBackColor) editor.BackColor = Color.FromKnownColor(ControlBackColor);
			m_Editors[field] = editor;

			row.Controls.Add(caption);
			row.Controls.Add(editor);
			return row;
		}

		private Control CreateEditor(SlpField field)
		{
			if (field.HasValueList)
			{
				ComboBox combo = new ComboBox();
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				combo.DisplayMember = "m_sName";
				foreach (SlpFieldValue value in field.m_aValues)
					if (IsValueUsed(field, value)) combo.Items.Add(new ValueItem(value));
				combo.SelectedIndexChanged += (s, e) => { if (!m_bLoading) CommitEditor(combo); };
				return combo;
			}
			object value0 = GetFieldValue(field);
			if (value0 is DateTime)
			{
				DateTimePicker picker = new DateTimePicker();
				picker.Format = DateTimePickerFormat.Short;
				picker.ValueChanged += (s, e) => { if (!m_bLoading) CommitEditor(picker); };
				return picker;
			}
			if (value0 is string || value0 is byte[])
			{
				TextBox text = new TextBox();
				if (field.m_nSize > 0 && value0 is string) text.MaxLength = field.m_nSize;
				text.Validated += (s, e) => { if (!m_bLoading) CommitEditor(text); };
				return text;
			}
			NumTextBox num = new NumTextBox();
			num.m_nDecPtDigits = field.m_nDecPtDigits;
			num.m_nMinValue = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, field.m_nMinValue));
			num.m_nMaxValue = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, field.m_nMaxValue));
			num.Validated += (s, e) => { if (!m_bLoading) CommitEditor(num); };
			return num;
		}

		private sealed class ValueItem
		{
			public readonly SlpFieldValue Value;
			public ValueItem(SlpFieldValue value) { Value = value; }
			public string m_sName => Value.m_sName;
			public override string ToString() => Value.m_sName;
		}

		/// <summary>Reloads every editor from the owner's values.</summary>
		public virtual void RefreshFieldValues()
		{
			m_bLoading = true;
			try
			{
				foreach (DictionaryEntry entry in m_Editors)
					LoadEditor((SlpField)entry.Key, (Control)entry.Value);
			}
			finally
			{
				m_bLoading = false;
			}
		}

		private void LoadEditor(SlpField field, Control editor)
		{
			object value = GetFieldValue(field);
			switch (editor)
			{
				case ComboBox combo:
					combo.SelectedIndex = -1;
					int n = ToInt(value);
					for (int i = 0; i < combo.Items.Count; i++)
						if (((ValueItem)combo.Items[i]).Value.m_nValue == n) { combo.SelectedIndex = i; break; }
					break;
				case DateTimePicker picker:
					if (value is DateTime date && date >= picker.MinDate && date <= picker.MaxDate) picker.Value = date;
					break;
				case NumTextBox num:
					num.NumValue = ToInt(value);
					break;
				default:
					editor.Text = value is byte[] bytes ? BitConverter.ToString(bytes) : Convert.ToString(value);
					break;
			}
		}

		private static int ToInt(object value)
		{
			if (value == null) return 0;
			try { return Convert.ToInt32(value); }
			catch (FormatException) { return 0; }
			catch (InvalidCastException) { return 0; }
			catch (OverflowException) { return 0; }
		}

		/// <summary>Hands the editor's value to the owner; a refused number is reloaded.</summary>
		protected void CommitEditor(Control editor)
		{
			SlpField field = (SlpField)editor.Tag;
			switch (editor)
			{
				case ComboBox combo:
					if (combo.SelectedItem == null) return;
					int nSel = ((ValueItem)combo.SelectedItem).Value.m_nValue;
					if (!CommitNumeric(field, ref nSel)) { LoadEditor(field, combo); return; }
					break;
				case DateTimePicker picker:
					DateTime date = picker.Value;
					CommitDateTime(field, ref date);
					break;
				case NumTextBox num:
					int nValue = num.NumValue;
					if (!CommitNumeric(field, ref nValue)) { LoadEditor(field, num); return; }
					num.NumValue = nValue;
					break;
				default:
					string sValue = editor.Text;
					CommitText(field, ref sValue);
					editor.Text = sValue;
					break;
			}
			IsModified = true;
		}

		/// <summary>Hands every editor's value to the owner.</summary>
		public void UpdateFieldValues()
		{
			foreach (DictionaryEntry entry in m_Editors)
				CommitEditor((Control)entry.Value);
		}

		/// <summary>Moves the focus to the editor of the field.</summary>
		public void SetNumTextFocus(SlpField field)
		{
			Control editor = (Control)m_Editors[field];
			if (editor == null) return;
			ScrollControlIntoView(editor);
			editor.Focus();
			if (editor is TextBox text) text.SelectAll();
		}
	}
}
