using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the Tablix hierarchy.</summary>
	internal sealed class TxHierarchyDesigner : ItemDesignerBase, IItemDesigner<TablixHierarchy>
	{
		#region Constants

		/// <summary>The name of the component</summary>
		private const string ComponentName = "Members";

		#endregion Constants

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TxHierarchyDesigner" /> class.
		/// </summary>
		/// <param name="tablixHierarchy">The tablix hierarchy.</param>
		/// <param name="isRow"/>
		/// <param name="isInDashboard"/>
		public TxHierarchyDesigner(TablixHierarchy tablixHierarchy, bool isRow, bool isInDashboard)
		{
			// A null hierarchy fails here, before the member collection is built.
			Component = tablixHierarchy ?? throw new System.ArgumentNullException(nameof(tablixHierarchy));

			// The site is read through a lambda, so members always see this designer's current
			// Site, even when it is assigned later.
			Members = new TxMemberCollection(
				tablixHierarchy.TablixMembers,
				new ItemSite(() => Site, tablixHierarchy, ComponentName),
				isRow,
				isInDashboard);

			AddProperty(this, x => x.Members, BrowsableAttribute.No);
		}

		#endregion Constructors

		#region Methods
		/// <summary>
		/// Rebuilds the member designers from the current model list; a null Component gives an
		/// empty collection.
		/// </summary>
		public void Reset()
		{
			Members.Initialize(Component?.TablixMembers ?? new List<TablixMember>());
		}
		#endregion

		#region Properties

		/// <summary>Gets a value indicating whether skip component changed.</summary>
		/// <value>Skip component changed.</value>
		public override bool SkipComponentChanged => true;

		/// <summary>Gets or sets the <see cref="TablixHierarchy" />.</summary>
		public TablixHierarchy Component { get; private set; }

		/// <summary>Gets the members.</summary>
		/// <value>The members.</value>
		public TxMemberCollection Members { get; private set; }

		#endregion Properties
	}
}
