/*
 * Builds the designer collection for a list of tablix members. It creates one TxMemberDesigner per
 * member and hands each the same row and dashboard flags, so every member under one hierarchy
 * shares them.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the member collection.</summary>
	internal sealed class TxMemberCollection : DesignCollection<TablixMember, TxMemberDesigner>
	{
		/// <summary>
		/// These flags are assigned before Initialize(members) runs, so any CreateDesigner call
		/// made during initialization sees their final values.
		/// </summary>
		private readonly bool _isRow;
		private readonly bool _isInDashboard;

		/// <summary>Initializes a new instance of the <see cref="TxMemberCollection" /> class.</summary>
		/// <param name="members">The members.</param>
		/// <param name="site">The site.</param>
		public TxMemberCollection(IList<TablixMember> members, System.ComponentModel.ISite site, bool isRow, bool isInDashboard)
		{
			_isRow = isRow;
			_isInDashboard = isInDashboard;

			if (members == null)
			{
				throw new ArgumentNullException(nameof(members));
			}

			Site = site;
			Initialize(members);
		}

		public override bool SkipComponentChanged => true;

		/// <summary>
		/// Each new member designer builds its own ChildMembers with these same flags, which
		/// carries them down the whole member tree.
		/// </summary>
		public override TxMemberDesigner CreateDesigner(TablixMember item) => new TxMemberDesigner(item, _isRow, _isInDashboard);
	}
}
