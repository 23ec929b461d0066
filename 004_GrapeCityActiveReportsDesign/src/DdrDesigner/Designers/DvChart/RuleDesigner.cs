/*
 * Edits one chart plot rule in the property grid: its condition expression, its collection of rule
 * properties, and its name. The name is kept unique among the rules in the owning plot's config. A
 * rule without a name gets one based on its position in that list.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

    internal class RuleDesigner : ItemDesignerBase<Rule>
    {
        private Plot _parent;

        public RuleDesigner(Rule item, Plot parent) : base(item)
        {
            if (string.IsNullOrEmpty(item.Name))
                item.Name = $"Rule{parent.Config.Rules.IndexOf(item) + 1}";
            _parent = parent;

            this.AddProperty(item, x => x.Condition, Categories.Misc, new DescriptionAttribute(Resources.DvCondition),
                new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(UITypeEditor)));
            RuleProperties = new RulePropertyCollection(item.RuleProperties, item);
            this.AddProperty(this, x => x.RuleProperties, Categories.Misc, new DescriptionAttribute(Resources.DvRuleProperties),
                new EditorAttribute(typeof(RulePropertyCollectionEditor), typeof(UITypeEditor)));

            this.AddProperty(this, x => x.Name, Categories.General,
                new TypeConverterAttribute(typeof(NameConverter)));
        }

        public string Name
        {
            get => Component.Name;
            set
            {
                // A name with leading or trailing whitespace is ignored and the current name
                // stays, with no error raised.
                if (value != value.Trim()) return;
                if (_parent != null)
                {
                    // Names are compared exactly, case included, against every rule in the plot's
                    // config list; without a parent plot no check is made.
                    foreach (var rule in _parent.Config.Rules)
                    {
                        if (rule.Name == value)
                            throw new System.Exception(Resources.NotUniqueItemName);
                    }
                }

                Component.Name = value;
            }
        }

        public RulePropertyCollection RuleProperties { get; }

        public override string ToString() => Name;

    }
}
