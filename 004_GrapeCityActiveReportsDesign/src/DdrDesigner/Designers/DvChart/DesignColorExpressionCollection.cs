/*
 * Builds the collection-editor model for a list of color expressions, creating one
 * ColorExpressionDesigner per item over the same list and report item. New entries start as the
 * Silver default expression. AddItem adds the designer to this collection and then to the host
 * container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class DesignColorExpressionCollection : DesignCollection<ExpressionInfo, ColorExpressionDesigner>
	{
		private readonly IList<ExpressionInfo> _expressions;
		private readonly ReportItem _parent;

		internal DesignColorExpressionCollection(IList<ExpressionInfo> expressions, ReportItem parent)
		{
			_parent = parent;

			// A null list throws here, before Initialize runs.
			_expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));
			Title = Resources.Ddr.Resources.ColorExpressionDesigner_CollectionEditorTitle;
			Initialize(expressions);
		}

		protected override ExpressionInfo CreateItem(System.Type type)
		{
			// The requested type is ignored, and every new item is the default palette color.
			return ExpressionInfo.FromString(ColorExpressionDesigner.DefaultPaletteColor);
		}

		public override ColorExpressionDesigner CreateDesigner(ExpressionInfo item)
		{
			return new ColorExpressionDesigner(_expressions, item, _parent);
		}

		public void AddItem(ExpressionInfo item, IDesignerHost designerHost)
		{
			var designer = CreateDesigner(item);
			Add(designer);
			// Adding to the container sites the designer, and Index needs a site to find the list
			// position.
			designerHost.Container.Add(designer);
		}
	}
}
