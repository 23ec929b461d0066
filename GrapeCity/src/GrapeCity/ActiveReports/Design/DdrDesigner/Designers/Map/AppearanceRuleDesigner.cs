/*
 * Exposes a map appearance rule to the designer as shadow properties and keeps their read-only and
 * visibility state consistent with the rule's settings. Enabled attaches the rule through the
 * supplied setter, or detaches it by passing null. Three update routines recompute which
 * properties are locked, from Enabled, from DataValue and from DistributionType. Edits to the
 * bucket list are reported through IComponentChangeService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal abstract class AppearanceRuleDesigner : ItemDesignerBase
    {
        public readonly ShadowProperty EnabledProperty;
        public readonly ShadowProperty DistributionTypeProperty;
        public readonly ShadowProperty StartValueProperty;
        public readonly ShadowProperty EndValueProperty;
        public readonly ShadowProperty BucketCountProperty;
        public readonly ShadowProperty DataValueProperty;
        public readonly ShadowProperty LegendNameProperty;
        public readonly ShadowProperty LegendTextProperty;

        protected MapAppearanceRule AppearanceRule;
        private readonly ShadowProperty _bucketsProperty;

        private bool _enabled;
        protected readonly Action<MapAppearanceRule> RuleSetter;

        protected List<ShadowProperty> LegendNameTextProperties = new List<ShadowProperty>();
        protected List<ShadowProperty> StateDependentProperties = new List<ShadowProperty>();

        protected AppearanceRuleDesigner(MapAppearanceRule appearanceRule, Action<MapAppearanceRule> ruleSetter, bool enabled)
        {
            RuleSetter = ruleSetter;
            _enabled = enabled;
            if (appearanceRule == null)
                throw new ArgumentNullException(nameof(appearanceRule));

            AppearanceRule = appearanceRule;

            DataValueProperty = AddProperty(this, x => x.DataValue, new TypeConverterAttribute(typeof(CombinedFieldListTypeConverter)));
            StateDependentProperties.Add(DataValueProperty);
            // Legend name and text are tracked apart because they are locked only by IsReadOnly,
            // not by the broader condition used for the range properties.
            LegendNameTextProperties.Add(LegendNameProperty = AddProperty(appearanceRule, rule => rule.LegendName, new TypeConverterAttribute(typeof(LegendsNamesConverter))));
            LegendNameTextProperties.Add(LegendTextProperty = AddProperty(appearanceRule, rule => rule.LegendText));

            StartValueProperty = AddProperty(appearanceRule, rule => rule.StartValue);
            EndValueProperty = AddProperty(appearanceRule, rule => rule.EndValue);

            Buckets = MapBucketCollection.New(appearanceRule);
            // The handler reads _bucketsProperty when a list change fires, by which point it is
            // already assigned below. With no Site or no change service, the change is not
            // reported.
            Buckets.ListChanged += (sender, e) =>
            {
                if (Site == null)
                    return;
                if (!(Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService ccs))
                    return;
                ccs.OnComponentChanged(this, _bucketsProperty, null, null);
            };
            _bucketsProperty = AddProperty(this, rule => rule.Buckets);
            BucketCountProperty = AddProperty(appearanceRule, rule => rule.BucketCount);
            DistributionTypeProperty = AddProperty(this, rule => rule.DistributionType);
            EnabledProperty = AddProperty(this, rule => rule.Enabled);

            // Order matters: the DataValue update runs after the distribution update and can
            // overwrite the read-only state of StartValue and EndValue set by it.
            UpdateDistributionTypeDependentProperties();
            UpdateDataValueDependentProperties();
            UpdateStateDependentProperties();
        }

        public MapBucketCollection Buckets { get; private set; }

        [RefreshProperties(RefreshProperties.All)]
        [ExpressionBaseType(typeof(MapRuleDistributionType))]
        [DefaultValue(MapRuleDistributionType.Optimal)]
        public ExpressionInfo DistributionType
        {
            get { return AppearanceRule.DistributionType; }
            set
            {
                AppearanceRule.DistributionType = value;
                UpdateDistributionTypeDependentProperties();
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // Disabling passes null so the owner drops the rule, while AppearanceRule stays in
                // this designer, so enabling again restores the same settings.
                RuleSetter(_enabled ? AppearanceRule : null);
                UpdateStateDependentProperties();
            }
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        public ExpressionInfo DataValue
        {
            get { return AppearanceRule.DataValue; }
            set
            {
                AppearanceRule.DataValue = value;
                UpdateDataValueDependentProperties();
            }
        }

        private bool IsScalarDataValue()
        {
            return true;
        }

        private bool IsReadOnly =>
            ExpressionInfo.FromString(string.Empty) == DataValue || !Enabled;

        protected void UpdateStateDependentProperties()
        {
            // Enabled alone decides whether DataValue can be edited; the DataValue-dependent
            // properties are then recomputed.
            foreach (var property in StateDependentProperties)
                property.SetReadonly(!Enabled);
            UpdateDataValueDependentProperties();
        }

        private void UpdateDataValueDependentProperties()
        {
            bool readOnly = IsReadOnly || !IsScalarDataValue() || !Enabled;
            StartValueProperty.SetReadonly(readOnly);
            EndValueProperty.SetReadonly(readOnly);
            BucketCountProperty.SetReadonly(readOnly);
            DistributionTypeProperty.SetReadonly(readOnly);
            foreach (var property in LegendNameTextProperties)
                property.SetReadonly(IsReadOnly);
        }

        private void UpdateDistributionTypeDependentProperties()
        {
            // The match ignores case, so "custom" also counts. With Custom, StartValue and
            // EndValue are locked, the bucket list is shown and BucketCount is hidden; for other
            // types, BucketCount is shown instead.
            bool isCustom = string.Compare(DistributionType.Expression, MapRuleDistributionType.Custom.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0;
            StartValueProperty.SetReadonly(isCustom);
            EndValueProperty.SetReadonly(isCustom);
            _bucketsProperty.SetVisibility(isCustom);
            BucketCountProperty.SetVisibility(!isCustom);
        }
    }
}
