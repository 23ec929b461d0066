/*
 * Wraps one tablix hierarchy and exposes its members as a TxMemberCollection, which passes the row
 * and dashboard flags on to every member designer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TxHierarchyDesigner : ItemDesignerBase, IItemDesigner<TablixHierarchy>
    {
        private const string ComponentName = "Members";

        public TxHierarchyDesigner(TablixHierarchy tablixHierarchy, bool isRows, bool isInDashboard)
        {
            Component = tablixHierarchy ?? throw new ArgumentNullException(nameof(tablixHierarchy));
            // The site is given as a lambda, so this designer's Site is read when it is needed
            // rather than captured now.
            Members = new TxMemberCollection(tablixHierarchy.TablixMembers,
                new ItemSite(() => Site, tablixHierarchy, ComponentName), isRows, isInDashboard);
            AddProperty(this, x => x.Members, new Attribute[] { BrowsableAttribute.No });
        }

        public TablixHierarchy Component { get; private set; }

        public TxMemberCollection Members { get; private set; }

        public void Reset()
        {
            // Rebuilds the member designers from the model's current list, or from an empty list
            // when there is no component.
            Members.Initialize(Component?.TablixMembers ?? new List<TablixMember>());
        }

        public override bool SkipComponentChanged => true;
    }
}
