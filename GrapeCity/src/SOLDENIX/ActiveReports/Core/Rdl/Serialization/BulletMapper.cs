/*
 * Translates a bullet report item between the JSON design model and the page report model. In the
 * page report model a bullet is a CustomReportItem whose settings are stored as named custom
 * properties. ToCustomReportItem runs the shared report-item conversion first, then appends one
 * property per bullet setting, up to two range bounds and a range count. ToBullet goes the other
 * way: it copies each known key into a typed field and removes it, and only then runs the shared
 * conversion. Both directions use the same key constants, so changing a key changes the stored
 * format on both sides.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class BulletMapper
    {
        /// <summary>
        /// Key names of the stored custom properties. ToBullet finds a value written by
        /// ToCustomReportItem only because both use the same constant.
        /// </summary>
        const string WorstValueName = "bullet:Min";
        const string BestValueName = "bullet:Max";
        const string ValueName = "bullet:Value";
        const string TargetValueName = "bullet:MarkerValue";
        /// <summary>
        /// The two range bounds use the indexed keys Ranges[0] and Ranges[1], and their count is
        /// stored separately under RangesCountName.
        /// </summary>
        const string Range1ValueName = "bullet:Ranges[0].Bound";
        const string Range2ValueName = "bullet:Ranges[1].Bound";
        const string RangesCountName = "bullet:Ranges.Count";
        const string IntervalName = "bullet:Interval";
        const string TargetLineColorName = "bullet:MarkerValue.LineColor";
        const string TargetLineWidthName = "bullet:MarkerValue.LineWidth";
        const string TargetShapeName = "bullet:MarkerShape";
        const string TickMarksName = "bullet:TickMark";
        const string TicksLineColorName = "bullet:Ticks.LineColor";
        const string TicksLineWidthName = "bullet:Ticks.LineWidth";
        const string ValueColorName = "bullet:Value.LineColor";
        const string LabelFormatName = "bullet:LabelFormat";
        const string LabelFontStyleName = "bullet:Labels.FontStyle";
        const string LabelFontFamilyName = "bullet:Labels.FontFamily";
        const string LabelFontSizeName = "bullet:Labels.FontSize";
        const string LabelFontColorName = "bullet:Labels.FontColor";
        const string ShowLabelsName = "bullet:ShowLabels";
        const string OrientationName = "bullet:Type";
        
        /// <summary>
        /// Builds the page report item in this order: shared fields, then type and description,
        /// then the bullet settings. The settings are gathered in a separate collection and
        /// appended in one step.
        /// </summary>
        internal static CustomReportItem ToCustomReportItem(GrapeCity.ActiveReports.Rdl.Json.Design.Bullet reportItem)
        {
            // Counts how many range bounds are written, from 0 to 2, for the Ranges.Count
            // property.
            short markersCount = 0;
            var customReportItem = new CustomReportItem();
            ReportModelConverter.ConvertReportItem(customReportItem, reportItem);
            // Type is set after the shared conversion, so this value replaces anything that step
            // assigned to it.
            customReportItem.Type = ReportModelConverter.GetCustomReportItemRomType(reportItem.Type);
            // A null description is stored as the empty expression instead of null.
            customReportItem.AccessibleDescription = reportItem.AccessibleDescription ?? ExpressionInfo.EmptyString;

            var customProperties = new CustomPropertyDefinitionCollection();

            // Each setting goes to the AddIfNotNullOrEmpty helper, which returns the collection so
            // the calls chain. ShowLabels is first turned into its text form, such as True.
            customProperties.AddIfNotNullOrEmpty(WorstValueName, reportItem.WorstValue)
                .AddIfNotNullOrEmpty(BestValueName, reportItem.BestValue)
                .AddIfNotNullOrEmpty(ValueName, reportItem.Value)
                .AddIfNotNullOrEmpty(TargetValueName, reportItem.TargetValue)
                .AddIfNotNullOrEmpty(IntervalName, reportItem.Interval)
                .AddIfNotNullOrEmpty(TargetLineColorName, reportItem.TargetLineColor)
                .AddIfNotNullOrEmpty(TargetLineWidthName, reportItem.TargetLineWidth)
                .AddIfNotNullOrEmpty(TargetShapeName, reportItem.TargetShape)
                .AddIfNotNullOrEmpty(TickMarksName, reportItem.TickMarks)
                .AddIfNotNullOrEmpty(TicksLineColorName, reportItem.TicksLineColor)
                .AddIfNotNullOrEmpty(TicksLineWidthName, reportItem.TicksLineWidth)
                .AddIfNotNullOrEmpty(ValueColorName, reportItem.ValueColor)
                .AddIfNotNullOrEmpty(LabelFormatName, reportItem.LabelFormat)
                .AddIfNotNullOrEmpty(LabelFontStyleName, reportItem.LabelFontStyle)
                .AddIfNotNullOrEmpty(LabelFontFamilyName, reportItem.LabelFontFamily)
                .AddIfNotNullOrEmpty(LabelFontSizeName, reportItem.LabelFontSize)
                .AddIfNotNullOrEmpty(LabelFontColorName, reportItem.LabelFontColor)
                .AddIfNotNullOrEmpty(ShowLabelsName, reportItem.ShowLabels.ToString())
                .AddIfNotNullOrEmpty(OrientationName, reportItem.Orientation);
            
            // Range bounds are handled outside the chain because each one written also raises
            // markersCount. A null bound or an empty-string expression is skipped and not counted.
            if (reportItem.Range1Boundary != null && !reportItem.Range1Boundary.IsEmptyString)
            {
                customProperties.Add(new CustomPropertyDefinition(Range1ValueName, reportItem.Range1Boundary));
                markersCount++;
            }
            
            if(reportItem.Range2Boundary != null  && !reportItem.Range2Boundary.IsEmptyString)
            {
                customProperties.Add(new CustomPropertyDefinition(Range2ValueName, reportItem.Range2Boundary));
                markersCount++;
            }
            
            // The count is written only when at least one bound exists. For example, setting only
            // Range1Boundary gives Ranges[0].Bound plus a Ranges.Count of 1; with neither set, no
            // count key appears.
            if(markersCount > 0)
            {
                customProperties.Add(new CustomPropertyDefinition(RangesCountName, markersCount.ToString()));
            }

            // Appended after whatever the shared conversion already put into CustomProperties.
            customReportItem.CustomProperties.AddRange(customProperties);
            return customReportItem;
        }

        /// <summary>
        /// Reads the bullet back. Each known key is copied into its typed field and taken out of
        /// the collection before the shared conversion runs.
        /// </summary>
        internal static GrapeCity.ActiveReports.Rdl.Json.Design.Bullet ToBullet(CustomReportItem reportItem)
        {
            var bullet = new GrapeCity.ActiveReports.Rdl.Json.Design.Bullet();
            bullet.AccessibleDescription = reportItem.AccessibleDescription;

            // Widths and the label font size pass through NormalizeLengthExpression. ShowLabels is
            // parsed with ToBoolean, with ChartDefaults.BulletShowLabels as the fallback. Range
            // bounds are read from their own keys, and the stored Ranges.Count is dropped, not
            // read.
            reportItem.CustomProperties
                .SetIfNotNullAndRemove(WorstValueName, it => bullet.WorstValue = it)
                .SetIfNotNullAndRemove(BestValueName, it => bullet.BestValue = it)
                .SetIfNotNullAndRemove(ValueName, it => bullet.Value = it)
                .SetIfNotNullAndRemove(TargetValueName, it => bullet.TargetValue = it)
                .SetIfNotNullAndRemove(Range1ValueName, it => bullet.Range1Boundary= it)
                .SetIfNotNullAndRemove(Range2ValueName, it => bullet.Range2Boundary= it)
                .SetIfNotNullAndRemove(IntervalName, it => bullet.Interval = it)
                .SetIfNotNullAndRemove(TargetLineColorName, it => bullet.TargetLineColor = it)
                .SetIfNotNullAndRemove(TargetLineWidthName, it => bullet.TargetLineWidth = it.NormalizeLengthExpression())
                .SetIfNotNullAndRemove(TargetShapeName, it => bullet.TargetShape = it)
                .SetIfNotNullAndRemove(TickMarksName, it => bullet.TickMarks = it)
                .SetIfNotNullAndRemove(TicksLineColorName, it => bullet.TicksLineColor = it)
                .SetIfNotNullAndRemove(TicksLineWidthName, it => bullet.TicksLineWidth = it.NormalizeLengthExpression())
                .SetIfNotNullAndRemove(ValueColorName, it => bullet.ValueColor = it)
                .SetIfNotNullAndRemove(LabelFormatName, it => bullet.LabelFormat = it)
                .SetIfNotNullAndRemove(LabelFontStyleName, it => bullet.LabelFontStyle = it)
                .SetIfNotNullAndRemove(LabelFontFamilyName, it => bullet.LabelFontFamily = it)
                .SetIfNotNullAndRemove(LabelFontSizeName, it => bullet.LabelFontSize = it.NormalizeLengthExpression())
                .SetIfNotNullAndRemove(LabelFontColorName, it => bullet.LabelFontColor = it)
                .SetIfNotNullAndRemove(ShowLabelsName, it => bullet.ShowLabels = it.ToBoolean(ChartDefaults.BulletShowLabels))
                .SetIfNotNullAndRemove(OrientationName, it => bullet.Orientation = it)

                //properties that is not declared in the Bullet class
                // we remove it to avoid adding it to CustomPropertiesUnrecognized
                .SetIfNotNullAndRemove(RangesCountName, _ => { });
            
            // Runs last, so the shared conversion sees only the properties this mapper did not
            // take.
            ReportModelConverter.ConvertReportItem(bullet, reportItem);
            return bullet;
        }
    }
}
