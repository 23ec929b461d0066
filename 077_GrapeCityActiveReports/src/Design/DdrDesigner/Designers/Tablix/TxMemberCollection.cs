/*
 * Holds the member designers for one level of a tablix hierarchy. CreateDesigner turns each
 * TablixMember into a TxMemberDesigner with the same row and dashboard flags, so every nested
 * level shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TxMemberCollection : DesignCollection<TablixMember, TxMemberDesigner>
    {
        private readonly bool _isRow;
        private readonly bool _isInDashboard;

        public TxMemberCollection(IList<TablixMember> members, ISite site, bool isRow, bool isInDashboard)
        {
            _isRow = isRow;
            _isInDashboard = isInDashboard;
            if (members == null)
                throw new ArgumentNullException(nameof(members));
            Site = site;
            // The flags are assigned first, so they already hold their values when Initialize
            // runs.
            Initialize(members);
        }

        public override bool SkipComponentChanged => true;

        public override TxMemberDesigner CreateDesigner(TablixMember item)
        {
            return new TxMemberDesigner(item, _isRow, _isInDashboard);
        }
    }
}
