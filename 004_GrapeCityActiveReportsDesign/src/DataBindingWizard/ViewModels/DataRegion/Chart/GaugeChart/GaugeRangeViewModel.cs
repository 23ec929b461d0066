/*
 * Edits one gauge range: its schema field, aggregate and color. Its display name is derived from
 * the field and kept distinct from sibling ranges. The sibling list comes from a callback supplied
 * at construction, and CreateGaugeRangeSettings copies the current state into a RangeSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart
{
	/// <summary>
	/// View model for gauge range design. 
	/// </summary>
	internal class GaugeRangeViewModel : ActiveModel

	{
		/// <summary>
		/// Constructor for GaugeRangeViewModel object.
		/// </summary>
		/// <param name="field">Schema field to attach.</param>
        /// <param name="getValuesFunc">Function for get values from outside.</param>
		public GaugeRangeViewModel(ISchemaField field, Func<List<GaugeRangeViewModel>> getValuesFunc)
		{
			// This must be set before Field, because the Field setter builds the name through
			// GetName, which calls this function.
			_getValuesFunc = getValuesFunc;
			Field = field;
			_name = GetName(field);
			_allColors = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox.GetColors(false);
			SetDefaults();
		}
		
		private void SetDefaults()
		{
			// The first color in the list is the default.
			_color = _allColors.First();
		}

        /// <summary>
        /// Name of the Gauge Range.
        /// </summary>
        public string Name
		{
			get { return _name ?? string.Empty; }
		}

		/// <summary>
		/// Aggregate connected with SchemaField.
		/// </summary>
		public AggregateType Aggregate
		{
			get => _aggregate;
			set => SetProperty(ref _aggregate, value,
				null);
		}

		/// <summary>
		/// Color name.
		/// </summary>
		public string Color
		{
			get => _color.Name;
			set
			{
				// A name that is not in the list yields default(Color) rather than an error.
				var temp = GetColor(value);
				SetProperty(ref _color, temp);
			}
		}

		private Color GetColor(string name)
		{
			return _allColors.FirstOrDefault(x => x.Name == name);
		}

		internal string[] GetColorList()
		{
			return _allColors.Select(x => x.Name).ToArray();
		}

		/// <summary>
		/// Schema field to attach.
		/// </summary>
		public ISchemaField Field
		{
			get => _field;
			set
			{
				SetProperty(ref _field, value);
				_name = GetName(value);
				// Setting a non-null field resets the aggregate. Clearing the field keeps the
				// current aggregate and empties the name.
				if (_field != null)
					UpdateAggregation();
			}
		}

		internal IEnumerable<AggregateType> GetAggregations()
		{
			return ChartAggregationResolver.GetAggregations(SourceFieldType, IsNumericFieldType);
		}

		private Type SourceFieldType => _field?.DataType ?? typeof(string);

		private bool IsNumericFieldType => SchemaFieldTypeResolver.IsNumericFieldType(SourceFieldType);

		private void UpdateAggregation()
		{
			// Numeric fields default to Sum and all others to Count. With no field, the type is
			// taken as string.
			Aggregate = IsNumericFieldType ? AggregateType.Sum : AggregateType.Count;
		}

		private string GetName(ISchemaField field)
		{
			if (field == null)
				return string.Empty;
			var name = CamelCaseConverter.Convert(field?.Name);
			var otherValues = _getValuesFunc().Where(x => x != this).ToList();
			// This counts every sibling name that starts with this one, not only exact numbered
			// copies. Example: if the converted name is Amount and the siblings are Amount and
			// Amount1, the count is 2; Amount2 is free, so the result is Amount2. With only
			// Amount1, the count of 1 is already taken, so it rises to 2.
			var countValuesWithThisName = otherValues.Count(x => x.Name.StartsWith(name));
			if (countValuesWithThisName > 0)
			{
				while (otherValues.Any(x => x.Name == name + countValuesWithThisName.ToString()))
					countValuesWithThisName++;
				name += countValuesWithThisName.ToString();
			}
			return name;
		}

		public RangeSettings CreateGaugeRangeSettings()
        {
			return new RangeSettings
			{
				SchemaField = Field,
				Aggregate = Aggregate,
				Color = _color,
				Name = Name,
			};
        }

		private AggregateType _aggregate;

		private ISchemaField _field;

		private Color _color;

		private IEnumerable<Color> _allColors;

		private string _name;

		private Func<List<GaugeRangeViewModel>> _getValuesFunc;
	}
}
