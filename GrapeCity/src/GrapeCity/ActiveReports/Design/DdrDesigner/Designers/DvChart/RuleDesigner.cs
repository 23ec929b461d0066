/*
 * Presents the rules of a chart plot in a property grid. RuleDesigner exposes a rule's condition,
 * its nested rule properties and its name, and gives an unnamed rule a name taken from its
 * position in the plot's rule list. RuleCollection creates one RuleDesigner per rule, passing the
 * same plot to each, and names new rules with the first free "RuleN". RuleCollectionEditor labels
 * each entry with its rule's name.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class RuleDesigner : ItemDesignerBase<Rule>
	{
		private Plot _parent;

		public RuleDesigner(Rule item, Plot parent)
			: base(item)
		{
			if (string.IsNullOrEmpty(item.Name))
			{
				var collection = parent.Config.Rules;
				// One-based position, so the third rule becomes "Rule3"; a rule not yet in the
				// list gives IndexOf -1 and the name "Rule0".
				item.Name = string.Format("Rule{0}", collection.IndexOf(item) + 1);
			}

			_parent = parent;

			AddProperty(item, x => x.Condition, Categories.Misc, new DescriptionAttribute(Resources.Ddr.Resources.DvCondition), new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(UITypeEditor)));
			RuleProperties = new RulePropertyCollection(item.RuleProperties, item);
			AddProperty(this, x => x.RuleProperties, Categories.Misc, new DescriptionAttribute(Resources.Ddr.Resources.DvRuleProperties), new EditorAttribute(typeof(RulePropertyCollectionEditor), typeof(UITypeEditor)));
			AddProperty(this, x => x.Name, Categories.General, new TypeConverterAttribute(typeof(NameConverter)));
		}

		public string Name
		{
			get
			{
				return Component.Name;
			}
			set
			{
				// A name with leading or trailing spaces is dropped without error and the old name
				// stays; a null value throws here.
				if (value != value.Trim())
					return; // checked in NameConverter

				if (_parent != null)
				{
					// Any rule of the plot that already holds the name, this one included, makes
					// the set throw before the name changes.
					foreach (var rule in _parent.Config.Rules)
					{
						if (rule.Name == value)
						{
							throw new Exception(Resources.Ddr.Resources.NotUniqueItemName);
						}
					}
				}

				Component.Name = value;
			}
		}

		public RulePropertyCollection RuleProperties { get; }

		public override string ToString()
		{
			return Name;
		}
	}

	internal sealed class RuleCollection : DesignCollection<Rule, RuleDesigner>
	{
		private Plot _parent;
		private string _ruleName = "Rule";
		public RuleCollection(Collection<Rule> source, Plot parent)
		{
			_parent = parent;
			Initialize(source); // sets the base source
		}

		protected override Rule CreateItem(Type itemType)
		{
			string newName = _ruleName;
			// Count + 1 candidates cannot all be taken by Count rules, so a free name is found:
			// with Rule1 and Rule2 present, Rule1 and Rule2 are skipped and Rule3 is used.
			for (int i = 1; i <= Count + 1; i++)
			{
				newName = _ruleName + i.ToString();
				if (this.All(a => a.Component.Name != newName))
				{
					break;
				}
			}
			var rule = new Rule() { Name = newName };
			return rule;
		}

		public override RuleDesigner CreateDesigner(Rule item)
		{
			return new RuleDesigner(item, _parent);
		}
	}

	internal sealed class RuleCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
	{
		public RuleCollectionEditor(Type type) :
			base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			// Values that are not RuleDesigner instances show no text (null).
			return (value as RuleDesigner)?.Component.Name;
		}
	}
}
