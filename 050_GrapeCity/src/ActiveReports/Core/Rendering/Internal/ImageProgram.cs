/*
 * Compiles an image item's value, MIME type, alignments and source into evaluators, taking
 * localized overrides for the value, MIME type and source when the item has them. The value
 * converter depends on the rendering options: in the default error mode values go through the
 * plain object converter, otherwise an evaluation error becomes an invalid-image placeholder
 * carrying the generic message. For an otherwise static item the source is evaluated once, and a
 * source other than External or Embedded marks the image as non-static through the IsStatic
 * override.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Program to build/retrieve/update/render for <see cref="T:GrapeCity.ActiveReports.PageReportModel.Image" /> items.
	/// </summary>
	internal sealed class ImageProgram : ReportItemProgram<Image>
	{
		public readonly EvalFunc<object> Value;

		public readonly EvalFunc<string> MimeType;

		public readonly EvalFunc<string> HorizontalAlignment;

		public readonly EvalFunc<string> VerticalAlignment;

		public readonly EvalFunc<ImageSource> Source;

		public readonly ApplyExifOrientation ApplyExifOrientation;

		private IImage staticInstance;

		public IImage StaticInstance
		{
			get
			{
				return staticInstance;
			}
			set
			{
				staticInstance = value;
			}
		}

		public bool HasDrillthroughAction
		{
			get
			{
				return hasDrillthroughAction;
			}
			private set
			{
				hasDrillthroughAction = value;
			}
		}

		private bool hasDrillthroughAction;

		private bool isDynamicSource;

		/// <summary>
		/// In the default (zero-valued) error mode the plain converter is used; any other mode
		/// returns a lambda that maps null and DBNull to null, passes normal values through, and
		/// replaces a VariantError with an InvalidImage showing options.ErrorGenericMessage.
		/// </summary>
		private static Func<object, object> CreateValueConverter(RenderingOptions options)
		{
			if (options.ErrorsRenderingMode == default(ErrorsRenderingMode))
			{
				return new Func<object, object>(ValueConverter.ConvertToObject);
			}
			return value =>
			{
				if (value == null || Equals(value, DBNull.Value))
				{
					return null;
				}
				if (!(value is VariantError))
				{
					return value;
				}
				return new GrapeCity.ActiveReports.Core.Rendering.Components.InvalidImage(options.ErrorGenericMessage);
			};
		}

		public ImageProgram(IProgramServices services, Image item, Content dataContent, RenderingOptions options)
			: base(services, item, dataContent)
		{
			ExpressionInfo localizedValue = RomUtils.GetLocalizedValue(item, "Value", item.Value, ExpressionInfo.FromString);
			Value = CompileExpression<object>(localizedValue, CreateValueConverter(options), null);
			ExpressionInfo localizedValue2 = RomUtils.GetLocalizedValue(item, "MIMEType", item.MIMEType, ExpressionInfo.FromString);
			MimeType = CompileExpression(localizedValue2, string.Empty);
			HorizontalAlignment = CompileExpression(item.HorizontalAlignment, string.Empty);
			VerticalAlignment = CompileExpression(item.VerticalAlignment, string.Empty);
			ApplyExifOrientation = item.ApplyExifOrientation;
			// Source is an enum on the item, so its name is wrapped as a constant expression
			// first, letting a localized string override it like the other properties.
			ExpressionInfo localizedValue3 = RomUtils.GetLocalizedValue(item, "Source", ExpressionInfo.FromString(item.Source.ToString()), ExpressionInfo.FromString);
			Source = CompileExpression(localizedValue3, ImageSource.External);
			// True only when a drillthrough action exists and at least one of its parameters is
			// non-constant; all-constant parameters leave it false.
			HasDrillthroughAction = base.Definition.Action.Drillthrough != null && System.Linq.Enumerable.Any<Parameter>(base.Definition.Action.Drillthrough.Parameters, parameter => !parameter.Value.IsConstant);
			// This runs while isDynamicSource is still false, so IsStatic here reflects only the
			// base check, and Source is evaluated with a null context.
			if (IsStatic)
			{
				ImageSource imageSource = Source(null);
				if (imageSource != ImageSource.External && imageSource != ImageSource.Embedded)
				{
					isDynamicSource = true;
				}
			}
		}

		public override bool IsStatic
		{
			get
			{
				return !isDynamicSource && base.IsStatic;
			}
		}
	}
}
