/*
 * Groups four font settings of a custom report item (family, size, style and color) as
 * ExpressionInfo designer properties. Each setting is a CustomPropertyDescriptor in
 * CustomProperties, bound to the group path plus its own name, with its own converter and editor.
 * The value getters read live from CustomReportItem, and the Default getters read the descriptor
 * default. InitDefaultValues sets the default strings by position before the constructor body
 * turns them into DefaultValueAttribute values. FontPropertiesConverter only reorders the grid
 * entries into family, size, style, color.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Points the property grid at FontPropertiesConverter, which sets the order of the entries.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(FontProperties.FontPropertiesConverter))]
	internal sealed class FontProperties : CustomPropertyGroup
	{

		internal static readonly string FontFamilyPropertyName = "FontFamily";
		internal static readonly string FontSizePropertyName = "FontSize";
		internal static readonly string FontStylePropertyName = "FontStyle";
		internal static readonly string FontColorPropertyName = "FontColor";
		private static readonly string[] PropertySortOrder = new[] { FontFamilyPropertyName, FontSizePropertyName, FontStylePropertyName, FontColorPropertyName };
		/// <summary>
		/// Set by InitDefaultValues and read by the constructor; null if the constructor body reads
		/// them before that runs.
		/// </summary>
		private string _defaultFontFamily;
		private string _defaultFontSize;
		private string _defaultFontStyle;
		private string _defaultFontColor;

		internal sealed class FontPropertiesConverter : CustomPropertyGroupConverter
		{
			public override System.ComponentModel.PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// Unlike the gradient group, every entry is kept and only the order changes.
				return base.GetProperties(context, value, attributes).Sort(PropertySortOrder);
			}
		}

		/// <summary>
		/// Positional override: {"Tahoma", "12pt"} gives Tahoma, 12pt, Regular and Black. Extra
		/// entries are ignored and missing ones keep the built-in values.
		/// </summary>
		protected override void InitDefaultValues(string[] defaultValues)
		{
			var values = new[] {
				"Arial", // FontFamily
				"10pt", // FontSize
				"Regular", // FontStyle
				"Black", // FontColor
			};

			for (int i = 0; i < values.Length && i < defaultValues.Length; i++)
			{
				values[i] = defaultValues[i];
			}

			_defaultFontFamily = values[0];
			_defaultFontSize = values[1];
			_defaultFontStyle = values[2];
			_defaultFontColor = values[3];
		}

		public FontProperties(GrapeCity.ActiveReports.PageReportModel.CustomReportItem context, string path, string name)
			: base(context, name)
		{
			// Family, size and style use ExpressionInfoUITypeEditor, while color uses
			// ColorTypeEditor instead.
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				FontFamilyPropertyName,
				DesignerHelpers.CombinePropertyName(path, "FontFamily"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultFontFamily), new TypeConverterAttribute(typeof(FontFamilyExpressionInfoConverter)), new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)) }));
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				FontSizePropertyName,
				DesignerHelpers.CombinePropertyName(path, "FontSize"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultFontSize), new TypeConverterAttribute(typeof(FontSizeExpressionInfoConverter)), new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)) }));
			// Style values come from System.Drawing.FontStyle through the enum converter, with
			// Regular as the built-in default.
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				FontStylePropertyName,
				DesignerHelpers.CombinePropertyName(path, "FontStyle"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultFontStyle), new ExpressionBaseTypeAttribute(typeof(System.Drawing.FontStyle)), new TypeConverterAttribute(typeof(EnumExpressionInfoConverter)), new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)) }));
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				FontColorPropertyName,
				DesignerHelpers.CombinePropertyName(path, "FontColor"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultFontColor), new TypeConverterAttribute(typeof(ColorExpressionInfoConverter)), new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)) }));
		}

		/// <summary>
		/// Gets the value of a string expression used to specify the font.
		/// </summary>
		public ExpressionInfo FontFamily
		{
			// Reads through the descriptor from the report item at the combined path, not from a
			// stored field.
			get { return (ExpressionInfo)CustomProperties[FontFamilyPropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Gets the value of a string expression used to specify the font size.
		/// </summary>
		public ExpressionInfo FontSize
		{
			get { return (ExpressionInfo)CustomProperties[FontSizePropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Gets the value of a string expression used to specify the font style.
		/// </summary>
		public ExpressionInfo FontStyle
		{
			get { return (ExpressionInfo)CustomProperties[FontStylePropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Gets the value of a string expression used to specify the color of the font.
		/// </summary>
		public ExpressionInfo FontColor
		{
			get { return (ExpressionInfo)CustomProperties[FontColorPropertyName].GetValue(CustomReportItem); }
		}

		#region DefaultValues

		/// <summary>
		/// Gets the default font as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultFontFamily
		{
			// Returns the descriptor default taken from the DefaultValueAttribute made from
			// _defaultFontFamily.
			get { return (ExpressionInfo)CustomProperties[FontFamilyPropertyName].DefaultValue; }
		}

		/// <summary>
		/// Gets the default font size as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultFontSize
		{
			get { return (ExpressionInfo)CustomProperties[FontSizePropertyName].DefaultValue; }
		}

		/// <summary>
		/// Gets the default font style as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultFontStyle
		{
			get { return (ExpressionInfo)CustomProperties[FontStylePropertyName].DefaultValue; }
		}

		/// <summary>
		/// Gets the default font color as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultFontColor
		{
			get { return (ExpressionInfo)CustomProperties[FontColorPropertyName].DefaultValue; }
		}

		#endregion
	}
}
