/*
 * Keeps the designer list of a plot's rules, pairing each rule with a RuleDesigner bound to the
 * owning plot and naming newly added rules.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class RuleCollection : DesignCollection<Rule, RuleDesigner>
    {
        private Plot _parent;
        private string _ruleName = "Rule";

        public RuleCollection(Collection<Rule> items, Plot parent)
        {
            _parent = parent;
            Initialize(items);
        }
        protected override Rule CreateItem(Type item)
        {
            var ruleName = _ruleName;
            // Tries Rule1 up to Rule(Count+1) and stops at the first unused name. With Rule1 and
            // Rule3 present, Count is 2 and the result is Rule2.
            for (var i = 1; i <= Count + 1; i++)
            {
                ruleName = _ruleName + i.ToString();
                if (this.All(t => t.Component.Name != ruleName)) break;
            }
            return new Rule()
            {
                Name = ruleName
            };
        }
        public override RuleDesigner CreateDesigner(Rule item) => new RuleDesigner(item, _parent);
    }
}
