/*
 * Defines two groups of designer properties for a custom report item: a gradient background and a
 * border line. Each group exposes its values as ExpressionInfo through CustomPropertyDescriptor
 * entries stored in CustomProperties. Every descriptor is keyed by a short name and bound to a
 * storage path made by joining the group path with that name. The value getters read live from
 * CustomReportItem, while the Default getters read the descriptor default. Defaults come from
 * InitDefaultValues, which replaces built-in values by position before the constructor body builds
 * descriptors from them. The gradient group also hides its end color in the property grid when the
 * style is None.
 */
using System;
using System.Collections.Generic;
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
	#region Background

	/// <summary>
	/// Routes the property grid to GradientPropertiesConverter, which decides which of the three
	/// entries are shown.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(GradientProperties.GradientPropertiesConverter))]
	internal sealed class GradientProperties : CustomPropertyGroup
	{

		/// <summary>
		/// These fields are set only by InitDefaultValues and read by the constructor for
		/// DefaultValueAttribute; they are null if read before that runs.
		/// </summary>
		private string _defaultGradientStyle;
		private string _defaultFillColor;
		private string _defaultGradientEndColor;

		public static readonly string GradientStylePropertyName = "GradientStyle";
		public static readonly string FillColorPropertyName = "FillColor";
		public static readonly string GradientEndColorPropertyName = "GradientEndColor";
		/// <summary>
		/// Display order in the grid: style, then fill color, then end color.
		/// </summary>
		private static readonly string[] PropertySortOrder = new[] { GradientStylePropertyName, FillColorPropertyName, GradientEndColorPropertyName };

		internal sealed class GradientPropertiesConverter : CustomPropertyGroupConverter
		{
			public override System.ComponentModel.PropertyDescriptorCollection GetProperties(
				System.ComponentModel.ITypeDescriptorContext context,
				object value,
				Attribute[] attributes)
			{
				var customValue = (GradientProperties)value;
				// GradientEndColor is hidden only when the current style equals the expression
				// made from the text None; any other value keeps it visible.
				var gradientStyleIsNone = ExpressionInfo.FromString("None") == customValue.GradientStyle;
				// Capacity 3 matches the most entries this group can show.
				var customProperties = new List<System.ComponentModel.PropertyDescriptor>(3);
				customProperties.Add(customValue.CustomProperties[GradientStylePropertyName]);
				customProperties.Add(customValue.CustomProperties[FillColorPropertyName]);
				if (!gradientStyleIsNone)
				{
					customProperties.Add(customValue.CustomProperties[GradientEndColorPropertyName]);
				}
				System.ComponentModel.PropertyDescriptorCollection propDescrs = new System.ComponentModel.PropertyDescriptorCollection(customProperties.ToArray());
				// Sorting follows PropertySortOrder rather than alphabetical order; a hidden end
				// color simply drops out of the list.
				return propDescrs.Sort(PropertySortOrder);
			}
		}

		/// <summary>
		/// Built-in defaults are replaced position by position from defaultValues. Extra entries
		/// are ignored and a shorter array keeps the remaining built-ins. Example: {"Linear"} gives
		/// style Linear, fill Black and end color White.
		/// </summary>
		protected override void InitDefaultValues(string[] defaultValues)
		{
			var values = new[] {
				"None", // GradientStyle
				"Black", // FillColor
				"White", // GradientEndColor
			};

			for (int i = 0; i < values.Length && i < defaultValues.Length; i++)
			{
				values[i] = defaultValues[i];
			}

			_defaultGradientStyle = values[0];
			_defaultFillColor = values[1];
			_defaultGradientEndColor = values[2];
		}

		public GradientProperties(GrapeCity.ActiveReports.PageReportModel.CustomReportItem context, string path, string name)
			: base(context, name)
		{
			// RefreshProperties.All makes the grid re-query every property after GradientStyle
			// changes, which lets the converter show or hide GradientEndColor at once. The enum
			// converter offers GradientType values.
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				GradientStylePropertyName,
				DesignerHelpers.CombinePropertyName(path, "GradientStyle"),
				typeof(ExpressionInfo),
				new Attribute[] { new RefreshPropertiesAttribute(RefreshProperties.All), new DefaultValueAttribute(_defaultGradientStyle), new ExpressionBaseTypeAttribute(typeof(GradientType)), new TypeConverterAttribute(typeof(EnumExpressionInfoConverter)) }));
			// Fill color uses the converter and editor that allow Transparent to be chosen.
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				FillColorPropertyName,
				DesignerHelpers.CombinePropertyName(path, "FillColor"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultFillColor), new TypeConverterAttribute(typeof(ColorTransparentExpressionInfoConverter)), new EditorAttribute(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor)) }));
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				GradientEndColorPropertyName,
				DesignerHelpers.CombinePropertyName(path, "GradientEndColor"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultGradientEndColor), new TypeConverterAttribute(typeof(ColorTransparentExpressionInfoConverter)), new EditorAttribute(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor)) }));
		}

		/// <summary>
		/// Gets the value of a string expression that specifies the gradient style of the background.
		/// </summary>
		public ExpressionInfo GradientStyle
		{
			// Reads through the descriptor, so the value comes from the report item at the
			// combined path rather than from a field here.
			get { return (ExpressionInfo)CustomProperties[GradientStylePropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Gets the value of a string expression that specifies the background color to apply.
		/// </summary>
		public ExpressionInfo FillColor
		{
			get { return (ExpressionInfo)CustomProperties[FillColorPropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Gets the value of a string expression that specifies the gradient end color of the background color to apply.
		/// </summary>
		public ExpressionInfo GradientEndColor
		{
			get { return (ExpressionInfo)CustomProperties[GradientEndColorPropertyName].GetValue(CustomReportItem); }
		}
		#region DefaultValues

		/// <summary>
		/// Gets the default background color gradient style as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultGradientStyle
		{
			// Returns the descriptor default, which comes from the DefaultValueAttribute built
			// from _defaultGradientStyle.
			get { return (ExpressionInfo)CustomProperties[GradientStylePropertyName].DefaultValue; }
		}

		/// <summary>
		/// Gets the default background color as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultFillColor
		{
			get { return (ExpressionInfo)CustomProperties[FillColorPropertyName].DefaultValue; }
		}

		/// <summary>
		/// Gets the default gradient end color of the background color as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultGradientEndColor
		{
			get { return (ExpressionInfo)CustomProperties[GradientEndColorPropertyName].DefaultValue; }
		}
		#endregion
	}
	#endregion

	#region Border

	/// <summary>
	/// Border line group with a color and a width. Unlike the gradient and font groups, it carries
	/// no converter attribute of its own.
	/// </summary>
	internal sealed class LineProperties : CustomPropertyGroup
	{
		public static readonly string LineColorPropertyName = "LineColor";
		public static readonly string LineWidthPropertyName = "LineWidth";
		private string _defaultColor;
		private string _defaultWidth;

		/// <summary>
		/// Uses the same positional override as the gradient group: {"Red"} gives color Red and
		/// width 1pt.
		/// </summary>
		protected override void InitDefaultValues(string[] defaultValues)
		{
			var values = new[] {
				"Black", // Color
				"1pt", // Width
			};

			for (int i = 0; i < values.Length && i < defaultValues.Length; i++)
			{
				values[i] = defaultValues[i];
			}

			_defaultColor = values[0];
			_defaultWidth = values[1];
		}

		public LineProperties(GrapeCity.ActiveReports.PageReportModel.CustomReportItem context, string path, string name)
			: base(context, name)
		{
			// This color editor and converter have no transparent option, unlike the gradient
			// colors.
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				LineColorPropertyName,
				DesignerHelpers.CombinePropertyName(path, "LineColor"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute(_defaultColor), new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(ColorExpressionInfoConverter)) }));
			// The width default is turned into an ExpressionInfo with FromString and then cast
			// back to a string before it becomes the attribute value.
			CustomProperties.Add(CustomPropertyDescriptor.Create(
				LineWidthPropertyName,
				DesignerHelpers.CombinePropertyName(path, "LineWidth"),
				typeof(ExpressionInfo),
				new Attribute[] { new DefaultValueAttribute((string)ExpressionInfo.FromString(_defaultWidth)), new TypeConverterAttribute(typeof(LengthExpressionInfoConverter)) }));
		}

		/// <summary>
		/// Gets the value of a string expression that specifies the border color.
		/// </summary>
		public ExpressionInfo LineColor
		{
			// Like the gradient getters, reads the live value from the report item through the
			// descriptor.
			get { return (ExpressionInfo)CustomProperties[LineColorPropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Gets the value of a string expression that specifies the width of the border.
		/// </summary>
		public ExpressionInfo LineWidth
		{
			get { return (ExpressionInfo)CustomProperties[LineWidthPropertyName].GetValue(CustomReportItem); }
		}
		#region DefaultValue

		/// <summary>
		/// Gets the default border color as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultLineColor
		{
			get { return (ExpressionInfo)CustomProperties[LineColorPropertyName].DefaultValue; }
		}

		/// <summary>
		/// Gets the default border width as an ExpressionInfo.
		/// </summary>
		public ExpressionInfo DefaultLineWidth
		{
			get { return (ExpressionInfo)CustomProperties[LineWidthPropertyName].DefaultValue; }
		}

		#endregion
	}
	#endregion
}
