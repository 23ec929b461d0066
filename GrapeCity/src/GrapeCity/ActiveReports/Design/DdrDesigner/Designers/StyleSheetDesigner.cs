/*
 * Presents a report's style sheet settings, its source kind and its value expression, as designer
 * properties and as a one-step wizard. Source and Value read and write the Report directly.
 * Content is a hidden property that IsDesignTimeOnly flags and that UpdateReport uses as the
 * member in a change notification. The static UpdateReport applies new settings through the
 * report's ReportDesigner and component change service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class StyleSheetDesigner : ItemDesignerBase, IWizardProvider, IDesignTimeOnlyComponent
	{
		public Report Item { get; private set; }

		public StyleSheetSource Source
		{
			get { return Item.StyleSheetSource; }
			set { Item.StyleSheetSource = value; }
		}

		public ExpressionInfo Value
		{
			get { return Item.StyleSheetValue; }
			set { Item.StyleSheetValue = value; }
		}

		public object Content { get; set; }

		public readonly PropertyDescriptor SourceProperty;
		public readonly PropertyDescriptor ValueProperty;
		public readonly PropertyDescriptor ContentProperty;

		/// <summary>
		/// Maps localized labels to enum values, matched case-insensitively under the current
		/// culture. MappedEnumConverter receives it through EnumValueMapAttribute for displaying
		/// and parsing Source.
		/// </summary>
		private static readonly IDictionary<string, object> SourceLabels
			= new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
			{
				{StyleSheetResources.SourceExternal, StyleSheetSource.External},
				{StyleSheetResources.SourceEmbedded, StyleSheetSource.Embedded},
			};

		/// <summary>
		/// Default values; the DefaultValueAttribute on SourceProperty uses External, matching
		/// Defaults.Source.
		/// </summary>
		public static class Defaults
		{
			public const StyleSheetSource Source = StyleSheetSource.External;
			public const string Value = "";
		}

		public StyleSheetDesigner(Report value)
		{
			Item = value;
			SourceProperty = AddProperty<StyleSheetDesigner>(this, x => x.Source,
				Categories.General, RefreshPropertiesAttribute.Repaint,
				Attributes.Get<object, DefaultValueAttribute>(StyleSheetSource.External),
				new EnumValueMapAttribute(SourceLabels),
				Attributes.Get<TypeConverterAttribute>(typeof(MappedEnumConverter)));
			ValueProperty = AddProperty<StyleSheetDesigner>(this, x => x.Value,
				Categories.General, RefreshPropertiesAttribute.Repaint,
				Attributes.Get<object, DefaultValueAttribute>(Defaults.Value),
				Attributes.Get<EditorAttribute>(typeof(StyleSheetValueEditor)),
				Attributes.Get<TypeConverterAttribute>(typeof(StyleSheetNameConverter)),
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(string))
			);
			// Hidden from browsing, and it is the only member IsDesignTimeOnly returns true for.
			ContentProperty = AddProperty<StyleSheetDesigner>(this, x => x.Content,
				BrowsableAttribute.No);
		}

		public override string ToString()
		{
			return string.Empty;
		}

		public bool IsDesignTimeOnly(MemberDescriptor member)
		{
			return member.Name == ContentProperty.Name;
		}

		public void AddStep(WizardGroup group)
		{
			group.AddStep(new StyleSheetPropertyPage(Site).Attach(this, true),
				StyleSheetResources.PanelTitle, StyleSheetResources.StepLabel, StyleSheetResources.General_16);
		}

		/// <summary>
		/// Builds a standalone wizard group with null first two arguments and adds the single
		/// style-sheet step to it.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			var wizard = new WizardGroup(null, null, Site);
			AddStep(wizard);
			return wizard;
		}

		public static void UpdateReport(Report report, StyleSheetSource newSoure, ExpressionInfo newValue)
		{
			if (report == null)
				throw new ArgumentException("report");
			// Computed before any lookup. If the report has no ReportDesigner or no
			// IComponentChangeService, the method returns and nothing is written.
			bool changed = report.StyleSheetSource != newSoure || report.StyleSheetValue != newValue;
			var site = report.Site;
			var host = site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var designer = host?.GetDesigner(report) as ReportDesigner;
			var cs = site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (designer == null || cs == null)
				return;
			// Changed values are set through the designer's Source and Value descriptors instead
			// of being written straight to the report.
			if (changed)
			{
				designer.StyleSheet.SourceProperty.SetValue(designer, newSoure);
				designer.StyleSheet.ValueProperty.SetValue(designer, newValue);
			}
			else
			{
				// When nothing changed, the values are rewritten directly and a change on
				// ContentProperty with null old and new values is raised. Listeners are thus told
				// the sheet content may differ even though Source and Value do not.
				report.StyleSheetSource = newSoure;
				report.StyleSheetValue = newValue;
				cs.OnComponentChanged(designer.StyleSheet, designer.StyleSheet.ContentProperty, null, null);
			}
		}
		/// <summary>
		/// Passes the report's own current values, so changed is false and only the ContentProperty
		/// notification is raised.
		/// </summary>
		public static void UpdateReport(Report report)
		{
			UpdateReport(report, report.StyleSheetSource, report.StyleSheetValue);
		}
	}
}
