/*
 * Holds one chart value bound to a pair of start and end fields and converts it into a
 * ChartStartEndValueModel. Setting either field regenerates the caption from both field names,
 * joined by a comma and made unique against the sibling values from the supplied delegate. This is
 * skipped when the new name already matches the caption, ignoring case.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
	internal class ChartStartEndValueViewModel : ChartValueBaseViewModel
	{
		private ISchemaField _startField;
		private ISchemaField _endField;
		private Func<List<ChartValueBaseViewModel>> _getValuesFunc;

		/// <summary>
		/// The delegate is stored before the field setters run, because they call GetCaption. While
		/// StartField is being set, EndField is still null.
		/// </summary>
		public ChartStartEndValueViewModel(string caption, ISchemaField startField, ISchemaField endField, Func<List<ChartValueBaseViewModel>> getValuesFunc)
		{
			_getValuesFunc = getValuesFunc;
			StartField = startField;
			EndField = endField;
			Caption = caption ?? GetCaption(startField, endField);
		}

		public ISchemaField StartField
		{
			get => _startField;
			set
			{
				SetProperty(ref _startField, value);
				if (!string.IsNullOrEmpty(_startField?.Name))
				{
					if (!string.Equals(_startField?.Name, Caption, StringComparison.InvariantCultureIgnoreCase))
					{
						Caption = GetCaption(_startField, _endField);
					}
				}
			}
		}

		public ISchemaField EndField
		{
			get => _endField;
			set
			{
				SetProperty(ref _endField, value);
				if (!string.IsNullOrEmpty(_endField?.Name))
				{
					if (!string.Equals(_endField?.Name, Caption, StringComparison.InvariantCultureIgnoreCase))
					{
						Caption = Caption = GetCaption(_startField, _endField);
					}
				}
			}
		}

		public override ChartValueBaseModel CreateValueSettings()
		{
			return new ChartStartEndValueModel
			{
				Caption = Caption,
				StartField = StartField,
				EndField = EndField,
			};
		}

		public override IEnumerable<ISchemaField> GetSelectedFields()
		{
			yield return _startField;
			yield return _endField;
		}

		/// <summary>
		/// Joins both converted names as "Start, End", then numbers the result the same way a
		/// simple value does. With siblings "A, B" and "A, B1", the count is 2 and the result is
		/// "A, B2".
		/// </summary>
		private string GetCaption(ISchemaField startField, ISchemaField endField)
		{
			string startFieldCaption = CamelCaseConverter.Convert(startField?.Name);
			string endFieldCaption = CamelCaseConverter.Convert(endField?.Name);
			var s = startFieldCaption + ", " + endFieldCaption;

			var count = _getValuesFunc().Count(x => x.Caption.StartsWith(s) && x != this);
			if (count > 0)
			{
				while (_getValuesFunc().Any(x => x.Caption == s + count.ToString() && x != this))
					count++;
				s += count.ToString();
			}
			return s;
		}
	}
}
