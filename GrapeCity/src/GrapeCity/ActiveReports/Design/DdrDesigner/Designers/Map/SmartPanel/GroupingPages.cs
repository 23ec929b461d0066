/*
 * Builds the smart-panel pages that edit a map group. The general page holds a name editor and a
 * collection editor for the group's grouping expressions. The filter page reuses the layer-data
 * filters panel. It does so through a provider that exposes the group designer as owner, its
 * Filters list and the matching property descriptor. Each page builds its controls in
 * InitializeControls from the group designer it is given.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.VectorLayerDesigner.LayerDataDesigner;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	internal static class GroupingPages
	{
		public class GeneralPage : ItemBasePage<GroupDesigner>
		{
			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection containerControls, GroupDesigner groupDesigner)
			{
				//nameEditor
				AddEditor(MapSmartPanel.GroupNameLabel, groupDesigner, groupDesigner.NameProperty.Name);

				//groupExpressions
				Controls.Add(new GroupExpressionsCollectionEditor(ServiceProvider, groupDesigner.GroupExpressions, MapSmartPanel.GroupinGroupOn));
			}
		}

		private class GroupExpressionsCollectionEditor : CollectionEditor<ExpressionInfo, GroupExpressionDesigner>
		{
			public GroupExpressionsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<ExpressionInfo, GroupExpressionDesigner> groupExpressions, string groupBoxText) : base(serviceProvider, groupExpressions, groupBoxText)
			{
				Initialize();
			}

			protected override IEnumerable<Control> CreateItemEditors()
			{
				// A fresh designer over a new, empty ExpressionInfoCollection backs the
				// typed-value editor, which is bound by name to that designer's GroupingExpression
				// property.
				var newGroupExpression = new GroupExpressionDesigner(new ExpressionInfoCollection());
				yield return new DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, DesignerActionUI.Controls.LayoutStyle.LabelAbove, string.Empty, newGroupExpression, newGroupExpression.GroupingExpressionProperty.Name);
			}

			/// <summary>
			/// Each listed group expression shows the string form of its grouping expression.
			/// </summary>
			protected override ListViewItem ToNestedViewItem(GroupExpressionDesigner groupExpression) => new ListViewItem(groupExpression.GroupingExpression.ToString());
		}

		public class FilterPage : ItemBasePage<GroupDesigner>
		{
			public FilterPage(IServiceProvider serviceProvider) : base(serviceProvider, "Filter_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection containerControls, GroupDesigner groupDesigner)
			{
				//filters
				Controls.Add(new LayerDataPages.FiltersPagePanel(ServiceProvider, new GroupFiltersPropertyProvider(groupDesigner)));
			}
		}

		/// <summary>
		/// Adapts a group designer to the shape the shared filters panel expects, so group filters
		/// are edited with the same panel as layer filters.
		/// </summary>
		private sealed class GroupFiltersPropertyProvider : IFiltersPropertyProvider
		{
			private readonly GroupDesigner _groupDesigner;
			public GroupFiltersPropertyProvider(GroupDesigner groupDesigner) => _groupDesigner = groupDesigner;
			public IComponent Owner => _groupDesigner;
			/// <summary>
			/// The descriptor is looked up each time by the literal name Filters on the designer's
			/// runtime type; the collection indexer returns null if no such property exists.
			/// </summary>
			public PropertyDescriptor PropertyDescriptor => TypeDescriptor.GetProperties(_groupDesigner.GetType())["Filters"];
			public IList<Filter> Filters => _groupDesigner.Filters;

			public void Update() { }
		}
	}
}
