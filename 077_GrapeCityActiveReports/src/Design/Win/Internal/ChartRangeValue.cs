/*
 * Models a chart value spanning a start and an end schema field, with a combined caption kept
 * distinct from the sibling values. Each field setter may rebuild the caption from both fields
 * through GetCaption, which queries the supplied sibling list. CreateValueSettings copies the
 * caption and both fields into a RangeValueSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartRangeValue : ChartValueBase
    {
        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField _startField;
        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField _endField;

        private Func<List<ChartValueBase>> _getValuesFunc;

        public ChartRangeValue(string caption, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField startField, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField endField, Func<List<ChartValueBase>> getFunc)
        {
            // The accessor is stored first because the StartField and EndField setters call
            // GetCaption. The caption computed while only the start field is set is later
            // overwritten by the EndField setter or by the final assignment below.
            _getValuesFunc = getFunc;
            StartField = startField;
            EndField = endField;
            Caption = caption ?? GetCaption(startField, endField);
        }

        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField StartField
        {
            get { return _startField; }
            set
            {
                SetProperty(ref _startField, value, null, nameof(StartField));
                if (!string.IsNullOrEmpty(_startField?.Name))
                {
                    // Regeneration happens only for a named field whose name differs, ignoring
                    // case, from the current caption. This class has no read-only caption flag, so
                    // any such change renames the value.
                    if (!string.Equals(_startField?.Name, Caption, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Caption = GetCaption(_startField, _endField);
                    }
                }
            }
        }

        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField EndField
        {
            get { return _endField; }
            set
            {
                SetProperty(ref _endField, value, null, nameof(EndField));
                if (!string.IsNullOrEmpty(_endField?.Name))
                {
                    if (!string.Equals(_endField?.Name, Caption, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Caption =  Caption = GetCaption(_startField, _endField);
                    }
                }
            }
        }

        public override ChartValueSettingsBase CreateValueSettings()
        {
            return new RangeValueSettings { Caption = Caption, StartField = StartField, EndField = EndField };
        }

        public override IEnumerable<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> GetSelectedFields()
        {
            // Both fields are yielded, start first, even when one of them is null.
            yield return StartField;
            yield return EndField;
        }

        private string GetCaption(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField startSchemaField, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField endSchemaField)
        {
            var startField = CaseSplitter.Convert(startSchemaField?.Name);
            var endField = CaseSplitter.Convert(endSchemaField?.Name);
            // Joins the two converted names with a comma. If they convert to "Low" and "High" the
            // caption is "Low, High", and if one other value is already captioned "Low, High" the
            // caption becomes "Low, High1".
            var caption = startField + ", " + endField;

            var c = _getValuesFunc().Count(v => v.Caption.StartsWith(caption) && !ReferenceEquals(v, this));
            if (c > 0) caption += c.ToString();
            return caption;
        }
    }
}
