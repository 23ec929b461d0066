/*
 * Builds GS1 DataBar Expanded Stacked encoders from RssExpandedStackedOptions, which the
 * constructor registers so that option edits trigger re-encoding; the text is read as ASCII.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>GS1 DataBar - ExpandedStacked構成メソッドクラス</summary>
	internal class RssExpandedStackedRenderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		#region ImplementCode

		public RssExpandedStackedRenderer()
		{
            GrapeCity.ActiveReports.BarCodes.RssExpandedStackedOptions instance = new GrapeCity.ActiveReports.BarCodes.RssExpandedStackedOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			GrapeCity.ActiveReports.BarCodes.RssExpandedStackedOptions op = (GrapeCity.ActiveReports.BarCodes.RssExpandedStackedOptions)Options;
			var gs1es = new ExpandedStackedBarcode();
			gs1es.GS1CompositeType = GS1CompositeType;
			// The minimum height is fixed at 1, and RowCount comes from the options at each
			// rebuild along with the renderer's GS1CompositeType.
			gs1es.MinHeight = 1; // 最低高さを設定
			gs1es.Encoding = System.Text.Encoding.ASCII;
			gs1es.RowCount = op.RowCount;
			return gs1es;
		}

		#endregion
	}
}
