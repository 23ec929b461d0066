using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Represents a collection of <see cref="TablixMember"/> objects.
    /// </summary>
    internal sealed class TxMemberCollection : DesignCollection<TablixMember, TxMemberDesigner>
    {
        private readonly bool _isRow;
        /// <summary>
        /// Initializes a new instance of the <see cref="TxMemberCollection"/> class with the specified components.
        /// </summary>
        /// <param name="members">
        /// The <see cref="IList{TablixMember}"/> that will be encapsulated by new <see cref="TxMemberCollection"/> instance.
        /// </param>
        /// <param name="site">The <see cref="ISite"/> that will be assigned to new <see cref="DesignCollection{TComponent, TDesigner}"/> instance.</param>
        public TxMemberCollection(IList<TablixMember> members, ISite site, bool isRow)
        {
            // Each child designer made by this collection gets this orientation, so a whole nested
            // member tree shares one row or column setting.
            _isRow = isRow;
            // A missing list fails here and never reaches Initialize; an empty list is accepted
            // and simply gives no child designers.
            if (members == null)
                throw new ArgumentNullException(nameof(members));
            // The site is assigned before Initialize so the designers created during it can
            // already see it.
            Site = site;
            Initialize(members);
        }

        public override bool SkipComponentChanged => true;

        /// <inheritdoc/>
        public override TxMemberDesigner CreateDesigner(TablixMember component)
        {
            return new TxMemberDesigner(component, _isRow);
        }
    }
}
