/*
 * Designer for a tablix body that wraps its column and row lists in design collections and
 * registers both as hidden properties.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class TxBodyDesigner: ItemDesignerBase, IItemDesigner<TablixBody>
	{
		public TxBodyDesigner(TablixBody tablixBody)
		{
			if (tablixBody == null)
				throw new ArgumentException(nameof(tablixBody));
			Component = tablixBody;
			// The site lambda reads this designer's Site each time it is called, so the
			// collections also see a Site that is assigned after construction.
			BodyColumns = new TxBodyColumnCollection(tablixBody.TablixColumns, new ItemSite(() => Site, tablixBody, nameof(BodyColumns)));
			BodyRows = new TxBodyRowCollection(tablixBody.TablixRows, new ItemSite(() => Site, tablixBody, nameof(BodyRows)));
			AddProperty(this, x => x.BodyColumns, BrowsableAttribute.No);
			AddProperty(this, x => x.BodyRows, BrowsableAttribute.No);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixBody Component { get; private set; }

		public TxBodyColumnCollection BodyColumns { get; private set; }

		public TxBodyRowCollection BodyRows { get; private set; }
	}
}
