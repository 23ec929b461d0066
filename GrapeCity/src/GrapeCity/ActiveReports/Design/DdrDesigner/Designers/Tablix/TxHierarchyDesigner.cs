/*
 * Wraps a tablix row or column hierarchy, exposing its members as a TxMemberCollection hidden from
 * the property grid. The row/column flag is passed on unchanged to the collection.
 */
using System;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <exclude />
	internal sealed class TxHierarchyDesigner : ItemDesignerBase, IItemDesigner<TablixHierarchy>
	{
		#region Properties

		// Gets a value indicating whether to skip the component changed events.
		public override bool SkipComponentChanged
		{
			get { return true; }
		}

		public TablixHierarchy Component { get; private set; }

		public TxMemberCollection Members { get; private set; }
		#endregion

		#region Constructors

		public TxHierarchyDesigner(TablixHierarchy a, bool b)
		{
			if (a == null)
				throw new ArgumentNullException("tablixHierarchy");
			Component = a;
			// The site is passed as a lambda, so the collection reads this designer's Site when it
			// needs it, not the value it has during construction.
			Members = new TxMemberCollection(a.TablixMembers, new ItemSite(() => Site, a, "Members"), b);
			AddProperty(this, x => x.Members, System.ComponentModel.BrowsableAttribute.No);
		}
		#endregion
	}
}
