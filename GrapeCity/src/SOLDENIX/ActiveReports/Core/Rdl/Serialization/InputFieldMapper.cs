/*
 * Converts an Input custom report item between two forms: the page report model, which stores its
 * settings as named custom properties, and the JSON design InputField, which holds them as typed
 * members. Reading pulls each known property into its matching member, using a ChartDefaults value
 * as the fallback for enums, numbers and flags. It then copies the common report item settings
 * through ReportModelConverter. Writing runs the same steps in reverse and turns each member into
 * a string expression. For check boxes, the check size is carried in the report item's style font
 * size in both directions.
 */
using G = GrapeCity.ActiveReports;
using GE = GrapeCity.Enterprise.Data.Expressions;
using GR = GrapeCity.ActiveReports.Rdl;
using GD = GrapeCity.ActiveReports.Rdl.Json.Design;
using GM = GrapeCity.ActiveReports.Rdl.Json.Mapper;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using static GrapeCity.ActiveReports.Rdl.Json.Mapper.CustomReportItemMappersExt;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// RDL Mapper for Input CustomReportItem
    /// </summary>
    internal static class InputFieldMapper
    {
        /// <summary>
        /// These custom property names are shared by both directions, because reading looks
        /// properties up by the same names that writing stores them under.
        /// </summary>
        internal const string Checked = "Checked";
        internal const string CheckStyle = "CheckStyle";
        internal const string FieldName = "FieldName";
        internal const string InputType = "InputType";
        internal const string TabIndex = "TabIndex";
        internal const string MaxLength = "MaxLength";
        internal const string Multiline = "Multiline";
        internal const string Password = "Password";
        internal const string Readonly = "Readonly";
        internal const string Required = "Required";
        internal const string SpellCheck = "SpellCheck";
        internal const string Value = "Value";
            
        public static GD.InputField Convert(G.PageReportModel.CustomReportItem reportItem)
        {
            var inputField = new GD.InputField();

            // Each callback receives the stored value for its property name. Enum, integer and
            // Boolean values are converted with the matching ChartDefaults value passed as the
            // fallback. Checked and Value are assigned as given.
            reportItem.CustomProperties.
            SetIfNotNullAndRemove(Checked, by => inputField.Checked = by).
            SetIfNotNullAndRemove(CheckStyle, by => inputField.CheckStyle = by.ToEnum<GD.CheckStyle>(ChartDefaults.CheckStyle)).
            SetIfNotNullAndRemove(FieldName, by => inputField.FieldName = (string)by).
            SetIfNotNullAndRemove(InputType, by => inputField.InputType = by.ToEnum<GD.InputType>(ChartDefaults.InputType)).
            SetIfNotNullAndRemove(TabIndex, by => inputField.TabIndex = by.ToInt32(ChartDefaults.TabIndex)).
            SetIfNotNullAndRemove(MaxLength, by => inputField.MaxLength = int.TryParse(by.EvalConstString(), out var v) ? v : (int?)null).
            SetIfNotNullAndRemove(Multiline, by => inputField.Multiline = by.ToBoolean(ChartDefaults.Multiline)).
            SetIfNotNullAndRemove(Password, by => inputField.Password = by.ToBoolean(ChartDefaults.Password)).
            SetIfNotNullAndRemove(Readonly, by => inputField.Readonly = by.ToBoolean(ChartDefaults.Readonly)).
            SetIfNotNullAndRemove(Required, by => inputField.Required = by.ToBoolean(ChartDefaults.Required)).
            SetIfNotNullAndRemove(SpellCheck, by => inputField.SpellCheck = by.ToBoolean(ChartDefaults.SpellCheck)).
            SetIfNotNullAndRemove(Value, by => inputField.Value = by);

            ReportModelConverter.ConvertReportItem(inputField, reportItem);

            // An unset InputType counts as the default type. For a check box, an inherited font
            // size means no explicit size was set, so the default CheckSize is used. Otherwise the
            // font size becomes the check size.
            if((inputField.InputType ?? ChartDefaults.InputType) == GD.InputType.CheckBox)
                inputField.CheckSize = reportItem.Style.FontSize.IsInheritedValue() ? ChartDefaults.CheckSize : reportItem.Style.FontSize;          	

            return inputField;
        }

        public static G.PageReportModel.CustomReportItem Convert(GD.InputField inputField)
        {
            var reportItem = new G.PageReportModel.CustomReportItem();

            // Common settings are copied first, so the check box font size set at the end
            // overrides any style font size written here.
            ReportModelConverter.ConvertReportItem(reportItem, inputField);

            reportItem.Type = ReportModelConverter.GetCustomReportItemRomType(inputField.Type);

            var customProperties = new G.PageReportModel.CustomPropertyDefinitionCollection();

            // Typed members are written as their ToString text. InputType and MaxLength are
            // nullable, so when either is unset, ToString yields an empty string.
            customProperties.
            AddIfNotNullOrEmpty(Checked, inputField.Checked).
            AddIfNotNullOrEmpty(CheckStyle, (GE.ExpressionInfo)inputField.CheckStyle.ToString()).            
            AddIfNotNullOrEmpty(FieldName, (GE.ExpressionInfo)inputField.FieldName).
            AddIfNotNullOrEmpty(InputType, (GE.ExpressionInfo)inputField.InputType.ToString()).
            AddIfNotNullOrEmpty(TabIndex, (GE.ExpressionInfo)inputField.TabIndex.ToString()).
            AddIfNotNullOrEmpty(MaxLength, (GE.ExpressionInfo)inputField.MaxLength.ToString()).
            AddIfNotNullOrEmpty(Multiline, (GE.ExpressionInfo)inputField.Multiline.ToString()).
            AddIfNotNullOrEmpty(Password, (GE.ExpressionInfo)inputField.Password.ToString()).
            AddIfNotNullOrEmpty(Readonly, (GE.ExpressionInfo)inputField.Readonly.ToString()).
            AddIfNotNullOrEmpty(Required, (GE.ExpressionInfo)inputField.Required.ToString()).
            AddIfNotNullOrEmpty(SpellCheck, (GE.ExpressionInfo)inputField.SpellCheck.ToString()).
            AddIfNotNullOrEmpty(Value, inputField.Value);
             
            reportItem.CustomProperties.AddRange(customProperties);
			
            // This mirrors the reading side: the check size is stored as the style font size,
            // falling back to the default CheckSize when it is unset.
            if((inputField.InputType ?? ChartDefaults.InputType) == GD.InputType.CheckBox)
                reportItem.Style.FontSize = inputField.CheckSize ?? ChartDefaults.CheckSize;          	
				
            return reportItem;
        }         
    }
}
