/*
 * Exposes a report's style sheet settings as designer properties. The Source and Value properties
 * read and write the wrapped Report directly, while Content has no backing in the report and
 * serves only as a hidden target for change notifications. The constructor registers all three
 * property descriptors with their editors and converters. The wizard members build a one-step
 * wizard around a StyleSheetPropertyPage attached to this designer. The static UpdateReport pushes
 * new settings through the report's designer when both a designer host and a change service are
 * reachable from the report's site, and otherwise does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using GrapeCity.ActiveReports.Rdl;
    using ReportViewerWinForms;
    using Services.UI.DesignerActionUI.Controls;
    using Extensibility.Design;
    using Design.Controls;
    using ReportViewerWinForms.UI;
using Win.Internal;

    /// <summary>
    /// Item must be set before the Source and Value accessors are used, since both dereference it
    /// with no null check.
    /// </summary>
    sealed class StyleSheetDesigner : ItemDesignerBase, IWizardProvider, IStyleSheetDesignerContext
    {
        /// <summary>
        /// Descriptors created in the constructor; other code reaches the properties through them,
        /// by name or with SetValue.
        /// </summary>
        public readonly PropertyDescriptor SourceProperty;
        public readonly PropertyDescriptor ValueProperty;
        public readonly PropertyDescriptor ContentProperty;

        /// <summary>
        /// Values fed into DefaultValueAttribute, so a property at its default is treated as
        /// unchanged, for example a Source of External or an empty Value.
        /// </summary>
        public static class Defaults
        {
            public const StyleSheetSource Source = StyleSheetSource.External;
            public const string Value = "";
        }

        /// <summary>
        /// Maps the localized display labels to enum values for ValueMapAttribute and
        /// MappedEnumConverter; lookup ignores case under the current culture, so either label
        /// matches typed text in any casing.
        /// </summary>
        private static readonly IDictionary<string, object> SourceLabels = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
        {
            { StyleSheetResources.SourceExternal, StyleSheetSource.External },
            { StyleSheetResources.SourceEmbedded, StyleSheetSource.Embedded }
        };

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Report Item { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public StyleSheetSource Source
        {
            get { return Item.StyleSheetSource; }
            set { Item.StyleSheetSource = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Value
        {
            get { return Item.StyleSheetValue; }
            set { Item.StyleSheetValue = value; }
        }

        /// <summary>
        /// Plain auto-property with no link to the report. It is hidden from browsing and reported
        /// as design-time-only, and UpdateReport names it in change events to signal that the style
        /// sheet content needs refreshing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public object Content { get; set; }

        /// <summary>
        /// Item is assigned first because the lambdas passed to AddProperty describe getters that
        /// forward to it.
        /// </summary>
        public StyleSheetDesigner(Report item)
        {
            Item = item;
            SourceProperty = AddProperty(this, x => x.Source,
                Categories.General,
                RefreshPropertiesAttribute.Repaint,
                Attributes.Get<object, DefaultValueAttribute>(Defaults.Source),
                new ValueMapAttribute(SourceLabels),
                Attributes.Get<TypeConverterAttribute>(typeof(MappedEnumConverter)));
            ValueProperty = AddProperty(this, x => x.Value,
                Categories.General,
                RefreshPropertiesAttribute.Repaint,
                Attributes.Get<object, DefaultValueAttribute>(Defaults.Value),
                Attributes.Get<EditorAttribute>(typeof(StyleSheetValueEditor)),
                Attributes.Get<TypeConverterAttribute>(typeof(StyleSheetNameConverter)),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(string)));

            ContentProperty = AddProperty(this, x => x.Content,
                BrowsableAttribute.No);
        }

        /// <summary>
        /// Returns an empty string instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Matches by name alone, so only a member named like Content counts as design-time-only.
        /// </summary>
        public bool IsDesignTimeOnly(MemberDescriptor memberInfo)
        {
            return memberInfo.Name == ContentProperty.Name;
        }

        /// <summary>
        /// The page is attached to this designer, so its editors act on this designer's Source and
        /// Value descriptors.
        /// </summary>
        public void AddStep(WizardGroup group)
        {
            group.AddStep(new StyleSheetPropertyPage(Site).Attach(this, true),
                StyleSheetResources.PanelTitle, StyleSheetResources.StepLabel, Design.Resources.SmartPanels.Common.General_16);
        }

        /// <summary>
        /// Builds a wizard group with no parent and a single step, created by AddStep.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            var cues = new WizardGroup(null, null, Site);
            AddStep(cues);
            return cues;
        }

        /// <summary>
        /// When the values differ, they go through the report designer's style sheet descriptors,
        /// so the change passes through the designer's property machinery. When they are equal,
        /// they are reassigned and a change event is raised on Content with null old and new
        /// values, so listeners still refresh.
        /// </summary>
        public static void UpdateReport(Report report, StyleSheetSource styleSheetSource,
            ExpressionInfo styleSheetValue)
        {
            if (report == null)
            {
                throw new ArgumentException("report");
            }
            var report_changed = report.StyleSheetSource != styleSheetSource ||
                                 report.StyleSheetValue != styleSheetValue;
            var site = report.Site;
            var reportDesignerHost = site != null ? site.GetService(typeof(IDesignerHost)) as IDesignerHost : null;
            var reportDesigner = reportDesignerHost != null
                ? reportDesignerHost.GetDesigner(report) as ReportDesigner
                : null;
            var changeService = site != null ?
                site.GetService(typeof (IComponentChangeService)) as IComponentChangeService : null;
            // With no designer or change service there is no way to notify listeners, so the
            // method returns and leaves the report unchanged.
            if (reportDesigner == null || changeService == null)
                return;
            if (report_changed)
            {
                reportDesigner.StyleSheet.SourceProperty.SetValue(reportDesigner, styleSheetSource);
                reportDesigner.StyleSheet.ValueProperty.SetValue(reportDesigner, styleSheetValue);
            }
            else
            {
                report.StyleSheetSource = styleSheetSource;
                report.StyleSheetValue = styleSheetValue;
                changeService.OnComponentChanged(reportDesigner.StyleSheet, 
                    reportDesigner.StyleSheet.ContentProperty, null, null);
            }
        }

        /// <summary>
        /// Passes the report's current values, so report_changed is false and only the Content
        /// change notification is raised. This signals a content refresh without altering the
        /// settings. Unlike the other overload, it dereferences report before any null check.
        /// </summary>
        public static void UpdateReport(Report report)
        {
            UpdateReport(report, report.StyleSheetSource, report.StyleSheetValue);
        }
    }
}
