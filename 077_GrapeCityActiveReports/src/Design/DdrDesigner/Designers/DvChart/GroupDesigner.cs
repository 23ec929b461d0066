/*
 * Exposes a chart plot's grouping in the property grid: the grouping's name, its group expressions
 * and filters as editable collections, and several data-output settings. Each group expression
 * gets a designer with a read-only generated name, and the collection editor shows that name as
 * the item's label. Renaming checks the new name against every category and series grouping of the
 * same plot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <summary>
	/// Property-grid designer for one grouping; the plot is kept so that renaming can check names
	/// across the plot's groupings.
	/// </summary>
	internal sealed class GroupDesigner : ItemDesignerBase<PageReportModel::Grouping>
	{
		public GroupDesigner(PageReportModel::Grouping grouping, Plot plot)
			: base(grouping)
		{
			_plot = plot;
			// The wrappers are built before their properties are registered, so the registered
			// getters return ready collections.
			this.AddProperty(this, x => x.Name);
			GroupExpressions = new DesignExpressionCollection(grouping.GroupExpressions);
			Filters = new FilterCollection(grouping.Filters);
			this.AddProperty(this, x => x.GroupExpressions,
				Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyGroupExpressions),
				new EditorAttribute(typeof(GroupCollectionEditor), typeof(UITypeEditor)),
				new DescriptionAttribute(CommonResources.PropertyGroupExpressionsDescription));
			this.AddProperty(this, x => x.Filters,
				Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyFilters),
				new DescriptionAttribute(CommonResources.PropertyFiltersDescription));
			ComponentProperty(x => x.DataCollectionName,
				Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyDetailDataCollectionName),
				new DescriptionAttribute(CommonResources.PropertyDetailDataCollectionNameDescription));
			ComponentProperty(x => x.DataElementName,
				Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyDataElementName),
				new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription));
			ComponentProperty(x => x.DataElementOutput,
				Categories.Data,
				new DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
				new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription));
		}

		public string Name
		{
			get => Component.Name;
			// Checks run in order: an unchanged name returns first, so the uniqueness scan never
			// finds this grouping under its own current name.
			set
			{
				if (Component.Name == value) return;
				if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
				{
					throw new ArgumentException(CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, "name");
				}

				if (!DesignerHelpers.IsValidCLRIdentifier(value))
					throw new Exception(string.Format(CommonSmartPanel.InvalidGeneralGroupName, value));

				// Searches both category and series groupings, so a name used by either kind is
				// rejected.
				if (_plot.CategoryGroupings.FirstOrDefault(a => a.Grouping.Name == value) != null ||
					_plot.SeriesGroupings.FirstOrDefault(a => a.Grouping.Name == value) != null)
				{
					throw new Exception(Ddr.Resources.NotUniqueGroupingName);
				}

				// A name with leading or trailing whitespace leaves the name unchanged and raises
				// no error.
				if (value != value.Trim())
				{
					return;
				}
				Component.Name = value;
			}
		}

		public DesignExpressionCollection GroupExpressions { get; private set; }

		public FilterCollection Filters { get; set; }

		public override string ToString() => Name;

		private Plot _plot;
	}

	internal sealed class GroupCollectionEditor : DesignCollectionEditor
	{
		public GroupCollectionEditor(Type itemType) : base(itemType)
		{
		}

		/// <summary>
		/// Labels each item with its designer's generated name, such as "GroupExpression2", and
		/// falls back to the base text when the name is null.
		/// </summary>
		protected override string GetDisplayText(object value)
		{
			return ((ExpressionDesigner)value).Name ?? base.GetDisplayText(value);
		}
	}

	/// <summary>
	/// Keeps one designer per expression of the grouping's list and numbers each designer as it is
	/// made.
	/// </summary>
	internal sealed class DesignExpressionCollection : DesignCollection<ExpressionInfo, ExpressionDesigner>
	{
		private readonly IList<ExpressionInfo> _expressions = null;
		/// <summary>
		/// Counter for designer names: it rises when a designer is created and falls when an
		/// instance is destroyed, so after three creations and one removal the next designer is
		/// numbered 3.
		/// </summary>
		private int _id = 0;

		internal DesignExpressionCollection(IList<ExpressionInfo> expressions)
		{
			if (expressions == null)
			{
				throw new ArgumentNullException("expressions");
			}

			this._expressions = expressions;
			Initialize(expressions);
		}

		protected override ExpressionInfo CreateItem(Type itemType)
		{
			// A new group expression starts out empty, for the user to fill in.
			return ExpressionInfo.FromString(string.Empty);
		}

		public override ExpressionDesigner CreateDesigner(ExpressionInfo item)
		{
			return new ExpressionDesigner(_expressions, item, ++_id);
		}

		public override void DestroyInstance(object instance)
		{
			--_id;
			base.DestroyInstance(instance);
		}
	}

	internal sealed class ExpressionDesigner : DesignExpression
	{
		public ExpressionDesigner(IList<ExpressionInfo> expressions, ExpressionInfo expression, int id)
			: base(expressions, expression, null)
		{
			// The number comes from the collection's counter, so the first designer made is named
			// "GroupExpression1".
			Name = $"GroupExpression{id}";
			this.AddProperty(this, x => x.Name);
		}

		[ReadOnly(true)]
		public string Name { get; }
	}
}
