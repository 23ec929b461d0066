/*
 * Wraps one color expression from a shared list so a property grid can edit it as a Color, with a
 * Silver default, a color type converter and a color editor. Edits go to Component and, when the
 * designer's site name ends in a numeric suffix, also back into the shared list at that index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class ColorExpressionDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
	{
		private readonly IList<ExpressionInfo> _expressions;

		internal static string DefaultPaletteColor = "Silver";

		public PropertyDescriptor ExpressionProperty { get; }

		public ReportItem Parent { get; }

		public override string ToString()
		{
			// The name reuses Index, so a designer sited as "Colors.2" shows "Color2", and an
			// unsited one shows "Color-1".
			return $"Color{Index}";
		}

		public ColorExpressionDesigner(IList<ExpressionInfo> expressions, ExpressionInfo expression, ReportItem parent)
		{
			Parent = parent;
			_expressions = expressions;
			Component = expression;

			ExpressionProperty = AddProperty(this, x => x.Color, new DefaultValueAttribute(typeof(Color), DefaultPaletteColor),
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<ColorTypeConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ColorEditor)));
		}

		private int Index
		{
			get
			{
				if (Site == null)
					return -1;

				// The index is the text after the last dot of the site name, so "Colors.3" gives
				// 3; no site or no dot gives -1, and a non-numeric suffix makes int.Parse throw.
				var idx = Site.Name.LastIndexOf('.');

				return idx < 0 ? -1 : int.Parse(Site.Name.Substring(idx + 1));
			}
		}

		[Browsable(false)]
		public ExpressionInfo Component { get; private set; }

		[ExpressionBaseType(typeof(string))]
		public ExpressionInfo Color
		{
			get => Component;
			set
			{
				// An equal value returns early and leaves the shared list untouched.
				if (Equals(Component, value))
					return;
				Component = value;
				var idx = Index;
				// With index -1, only Component changes and the list keeps its old entry.
				if (idx >= 0)
					_expressions[idx] = value;
			}
		}
	}
}
