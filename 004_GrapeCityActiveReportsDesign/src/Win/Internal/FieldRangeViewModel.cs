/*
 * Represents one chart value built from a start and an end schema field, and turns it into a
 * RangeChartValue. Its caption comes from both field names, kept distinct from sibling items
 * supplied by a callback, and is recomputed when either field changes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class FieldRangeViewModel : ValueItemBase
	{
		private ISchemaField _startField;

		private ISchemaField _endField;

		private System.Func<List<ValueItemBase>> _getValuesFunc;

		public FieldRangeViewModel(string caption, ISchemaField startField, ISchemaField endField, System.Func<List<ValueItemBase>> getValuesFunc)
		{
			// Must be assigned before the field setters run, because they may call GetCaption,
			// which invokes this callback.
			_getValuesFunc = getValuesFunc;
			StartField = startField;
			EndField = endField;
			// A caption passed in replaces whatever the setters derived; with null, the caption is
			// derived again once both fields are set.
			Caption = caption ?? GetCaption(startField, endField);
		}

		public ISchemaField StartField
		{
			get
			{
				return _startField;
			}
			set
			{
				SetProperty(ref _startField, value);
				// The caption is recomputed only when the new start field has a name that differs,
				// ignoring case, from the current caption.
				if (!string.IsNullOrEmpty(_startField?.Name) && !string.Equals(_startField?.Name, Caption, System.StringComparison.InvariantCultureIgnoreCase))
				{
					Caption = GetCaption(_startField, _endField);
				}
			}
		}

		public ISchemaField EndField
		{
			get
			{
				return _endField;
			}
			set
			{
				SetProperty(ref _endField, value);
				if (!string.IsNullOrEmpty(_endField?.Name) && !string.Equals(_endField?.Name, Caption, System.StringComparison.InvariantCultureIgnoreCase))
				{
					Caption = Caption = GetCaption(_startField, _endField);
				}
			}
		}

		public override ChartValue CreateValueSettings()
		{
			return new RangeChartValue
			{
				Caption = Caption,
				StartField = StartField,
				EndField = EndField
			};
		}

		public override IEnumerable<ISchemaField> GetSelectedFields()
		{
			// Yields the start field and then the end field as stored, so either may be null.
			yield return this._startField;
			yield return this._endField;
		}

		private string GetCaption(ISchemaField startField, ISchemaField endField)
		{
			string startName = TitleCaseConverter.Convert(startField?.Name);
			string endName = TitleCaseConverter.Convert(endField?.Name);
			string name = $"{startName}, {endName}";
			// Counts other items whose caption begins with the base name, skipping this one. For
			// example, base "A, B" with siblings "A, B" and "A, B1" gives a count of 2 and the
			// caption "A, B2".
			int count = _getValuesFunc().Count((ValueItemBase x) => x.Caption.StartsWith(name) && !object.ReferenceEquals(x, this));
			if (count > 0)
			{
				name += count.ToString();
			}
			return name;
		}
	}
}
