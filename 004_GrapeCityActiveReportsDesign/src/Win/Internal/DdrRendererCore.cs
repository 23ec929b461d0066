/*
 * Produces preview bitmaps of chart, table and tablix report items. The factory picks a renderer
 * by item type. Each renderer captures its item and original styles in Setup, restores them and
 * applies a style tree in Render, then hands two delegates to a shared designer-host renderer.
 * Under a lock, that renderer makes the item the only body item of a reused page report and
 * initializes the item's designer. It then calls back to paint the designer into a bitmap and
 * scales the result into the preview size with a margin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportItemRendererFactory : RendererFactoryBase
	{
		private PreviewRenderer2 _rendererCore;

		public ReportItemRendererFactory(PreviewRenderer2 RendererCore)
		{
			_rendererCore = RendererCore;
		}

		/// <summary>
		/// Only Chart, Tablix and Table are mapped; any other item type throws
		/// NotSupportedException. Each call creates a new renderer that shares the same rendering
		/// core.
		/// </summary>
		public ItemRenderer GetRenderer(ReportItemType itemType, StyleCollection defaultStyle)
		{
			switch (itemType)
			{
				case ReportItemType.Chart:
					return new ChartItemRenderer(defaultStyle, _rendererCore);
				case ReportItemType.Tablix:
					return new TablixItemRenderer(defaultStyle, _rendererCore);
				case ReportItemType.Table:
					return new TableItemRenderer(defaultStyle, _rendererCore);
			}

			throw new NotSupportedException($"Not supported type \"{itemType}\"");
		}
	}

	internal static class PreviewImageRenderer
	{
		/// <summary>
		/// Fits the control image inside the preview minus a margin on every side, keeps its aspect
		/// ratio and centres it on a transparent canvas. For example, a 200x150 preview with a
		/// margin of 5 gives 190x140. A 380x140 control then scales by 0.5 to 190x70, drawn at left
		/// 5 and top 40.
		/// </summary>
		internal static Bitmap Render(Bitmap controlBitmap, Size previewSize, int previewMargin)
		{
			var renderBitmap = new Bitmap(previewSize.Width, previewSize.Height);
			using (var renderGraphics = Graphics.FromImage(renderBitmap))
			{
				renderGraphics.Clear(Color.Transparent);
				var renderSize = new Size(previewSize.Width - previewMargin * 2,
										  previewSize.Height - previewMargin * 2);
				var scaleFactor = GetScaleFactor(controlBitmap.Size, renderSize);

				var width = (int)(controlBitmap.Width * scaleFactor);
				var height = (int)(controlBitmap.Height * scaleFactor);
				var left = (previewSize.Width - width) / 2;
				var top = (previewSize.Height - height) / 2;

				var rectangle = new Rectangle(left, top, width, height);

				renderGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
				renderGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				renderGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

				renderGraphics.DrawImage(controlBitmap, rectangle);
			}

			return renderBitmap;
		}

		/// <summary>
		/// Takes the smaller of the two axis ratios so that both sides fit, and caps it at 1 so
		/// that small controls are never enlarged. For example, a 100x50 control in 190x140 gives
		/// ratios 1.9 and 2.8, so it returns 1 and the control is drawn at its own size.
		/// </summary>
		private static float GetScaleFactor(Size controlSize, Size availableSize)
		{
			var widthFactor = (float)availableSize.Width / controlSize.Width;
			var heightFactor = (float)availableSize.Height / controlSize.Height;
			var factor = Math.Min(widthFactor, heightFactor);

			if (!(factor >= 1))
			{
				return factor;
			}

			return 1f;
		}
	}

	/// <summary>
	/// Carries callbacks rather than a ready item or bitmap, so the core can call them at the right
	/// points while it holds its lock.
	/// </summary>
	internal record RenderOptions(Func<ReportItem> GetReportItemFunc, Func<IDesigner, Bitmap> CreateBitmapFunc, Size PreviewSize);

	internal sealed class DesignerHostRenderer : PreviewRenderer2
	{
		private const int PreviewMargin = 5;

		/// <summary>
		/// Serializes renders, because every call reuses the same designer host and report body.
		/// </summary>
		private readonly object _renderLock = new();

		private DesignerHost2 _designerHost;

		public DesignerHostRenderer(DesignerHost2 designerHost)
		{
			_designerHost = designerHost;
		}

		/// <summary>
		/// Steps must run in this order. The report is loaded first, then the item is destroyed and
		/// re-added to the host under its Name, and then it becomes the sole body item. Only after
		/// that does its designer exist to be initialized and painted. A null host or a null bitmap
		/// from the callback yields a blank 100x100 bitmap instead.
		/// </summary>
		public Bitmap Render(RenderOptions renderOptions)
		{
			lock (_renderLock)
			{
				if (_designerHost == null)
				{
					return this.CreateEmptyBitmap();
				}

				var report = GetLoadedReport();
				var reportDesigner = _designerHost.GetDesigner(_designerHost.RootComponent) as ReportDefinitionDesigner;
				// Gives the report designer a fixed 1000x1000 size before the item designer is
				// created.
				reportDesigner.Width = 1000;
				reportDesigner.Height = 1000;
				var reportItem = renderOptions.GetReportItemFunc();
				_designerHost.DestroyComponent(reportItem);
				_designerHost.Add(reportItem, reportItem.Name);
				this.SetReportItemToReport(report, reportItem);
				var designer = _designerHost.GetDesigner(reportItem);
				designer.Initialize(reportItem);
				var controlBitmap = renderOptions.CreateBitmapFunc(designer);
				if (controlBitmap is null)
				{
					return CreateEmptyBitmap();
				}
				return PreviewImageRenderer.Render(controlBitmap, renderOptions.PreviewSize, PreviewMargin);
			}
		}
		private Bitmap CreateEmptyBitmap()
		{
			return new Bitmap(100, 100);
		}

		/// <summary>
		/// Loads the default multi-section report only when the host has no root component yet, so
		/// later calls reuse the same document. The page width and first-section body height are
		/// reset on every call.
		/// </summary>
		internal PageReport GetLoadedReport()
		{
			var previewReport = (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService).GetDefaultReport(DdrDesigner.ReportType.CplMultiSection, string.Empty);
			if (_designerHost.RootComponent == null)
			{
				_designerHost.LoadDocument(new ReportLoader(null, Guid.NewGuid().ToString(),
					new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(previewReport))));
			}
			var report = _designerHost.RootComponent as PageReport;
			report.Report.Width = new Length("12in");
			var reportSection = report.Report.ReportSections.First();
			reportSection.Body.Height = new Length("17in");
			return report;
		}

		/// <summary>
		/// Clears the first section's body so that the previewed item is its only content.
		/// </summary>
		private void SetReportItemToReport(PageReport report, ReportItem reportItem)
		{
			var items = ((ReportComponentContainer)report.Report.ReportSections.First().Body).ReportItems;
			if (items.Any())
			{
				items.Clear();
			}
			items.Add(reportItem);
		}
	}

	/// <summary>
	/// Supplies the two callbacks that the designer-host renderer needs. Subclasses return the item
	/// captured in Setup and paint its designer into a bitmap.
	/// </summary>
	internal abstract class ItemRendererBase : RendererBase<ReportItemRenderOptions>
	{
		private readonly PreviewRenderer2 _rendererCore;

		public abstract ReportItem GetReportItem();

		public abstract Bitmap CreateBitmap(IDesigner designer);

		public ItemRendererBase(
			StyleCollection styleValues,
			PreviewRenderer2 rendererCore
		) : base(styleValues)
		{
			_rendererCore = rendererCore ?? throw new ArgumentNullException(nameof(rendererCore));
		}

		public StyleNode GetStyleNode(StyleTree styleTree, string type)
		{
			return styleTree != null && styleTree.TryFindNode(type, out var node) ? node : null;
		}

		/// <summary>
		/// Overwrites PreviewSize only when the options carry one; otherwise the earlier value
		/// stays.
		/// </summary>
		public override void Setup(ReportItemRenderOptions options)
		{
			if (options.PreviewSize.HasValue)
			{
				PreviewSize = options.PreviewSize.Value;
			}
		}

		/// <summary>
		/// Passes GetReportItem and CreateBitmap as method groups, so both run inside the core's
		/// render call.
		/// </summary>
		public Bitmap Render()
		{
			var options = new RenderOptions(GetReportItem, CreateBitmap, PreviewSize);
			return _rendererCore.Render(options);
		}
	}

	internal sealed class ChartItemRenderer : ItemRendererBase
	{
		private GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart _reportItem;

		/// <summary>
		/// Styles of the chart as they were at Setup. Every Render restores them first, so style
		/// trees applied one after another do not build up.
		/// </summary>
		private Dictionary<ReportItem, Style> _savedStyles;

		public ChartItemRenderer(
			StyleCollection defaultStyle,
			PreviewRenderer2 rendererCore
		) : base(defaultStyle, rendererCore) { }

		public override void Setup(ReportItemRenderOptions options)
		{
			base.Setup(options);

			_reportItem = options.Descriptor.ReportItem as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
			_savedStyles = _reportItem != null ? StyleTree.SaveStyles(_reportItem) : null;
		}

		/// <summary>
		/// Clears the custom palette and restores the saved styles, then applies the chart node's
		/// palette when the style tree has one. Without a matching node, the chart renders with its
		/// original styles.
		/// </summary>
		public override Bitmap Render(StyleTree styleTree)
		{
			var chartNode = GetStyleNode(styleTree, ReportItemType.Chart.ToString());

			if (_savedStyles != null)
			{
				_reportItem.CustomPalette.Clear();
				StyleTree.RestoreStyles(_savedStyles);
			}
			if (chartNode != null)
			{
				ChartBuilder.ApplyCustomPalette(chartNode.Value, GetPalette(chartNode), _reportItem);
			}

			return Render();
		}

		/// <summary>
		/// Collects the evaluated colours of the ChartStyleNode children, ordered by their Color
		/// property. When none are found, it falls back to the default palette of the first such
		/// child, or to null when there are no children.
		/// </summary>
		private static string[] GetPalette(StyleNode chartNode)
		{
			var defaultPalette = (chartNode?.Children?.FirstOrDefault(i => i is ChartStyleNode) as ChartStyleNode)?.DefaultPalette;
			var newPalette = chartNode?.Children?.Where(n => n is ChartStyleNode)?.OrderBy(n => (n as ChartStyleNode).Color)?.Select(n => n.GetEvaluatedValue().Color)?.ToArray();
			return newPalette is { Length: > 0 } ? newPalette : defaultPalette;
		}

		/// <summary>
		/// Any designer that is not a chart designer yields a blank 100x100 bitmap. Otherwise the
		/// whole glyph is painted at the designer's size over a white background, and the glyph's
		/// fallback colour is set to match that background.
		/// </summary>
		public override Bitmap CreateBitmap(IDesigner designer)
		{
			if (designer is not DvChartDesigner chartDesigner)
			{
				return new Bitmap(100, 100);
			}

			var controlBitmap = new Bitmap(chartDesigner.Width, chartDesigner.Height);
			using (var graphics = Graphics.FromImage(controlBitmap))
			{
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.Clear(Color.White);

				if (chartDesigner.ControlGlyph is ChartBodyGlyph glyph)
				{
					glyph.BackgroundFallbackColor = Color.White;
				}

				chartDesigner.ControlGlyph.Paint(new PaintEventArgs(graphics, new Rectangle(0, 0, controlBitmap.Width, controlBitmap.Height)));
				return controlBitmap;
			}
		}

		public override ReportItem GetReportItem()
		{
			return _reportItem;
		}
	}

	internal sealed class TableItemRenderer : ItemRendererBase
	{
		private Table _reportItem;

		/// <summary>
		/// Original table styles, restored before each style tree is applied.
		/// </summary>
		private Dictionary<ReportItem, Style> _savedStyles;

		public TableItemRenderer(
			StyleCollection defaultStyle,
			PreviewRenderer2 rendererCore
		) : base(defaultStyle, rendererCore) { }

		public override void Setup(ReportItemRenderOptions options)
		{
			base.Setup(options);

			_reportItem = options.Descriptor.ReportItem as Table;
			_savedStyles = _reportItem != null ? StyleTree.SaveStyles(_reportItem) : null;
		}

		/// <summary>
		/// Restores the saved styles before applying the Table node, so that each preview starts
		/// from the item's Setup state.
		/// </summary>
		public override Bitmap Render(StyleTree styleTree)
		{
			if (_savedStyles != null)
			{
				StyleTree.RestoreStyles(_savedStyles);
			}

			var tableNode = GetStyleNode(styleTree, ReportItemType.Table.ToString());
			if (tableNode != null)
			{
				tableNode.ApplyStyle(_reportItem);
			}
			return Render();
		}

		public override ReportItem GetReportItem()
		{
			return _reportItem;
		}

		/// <summary>
		/// Paints the table cell by cell. Each cell's background is filled first and its glyph is
		/// drawn on top within the cell's bounds. Every cell designer must be a TextBoxDesigner, or
		/// the cast throws.
		/// </summary>
		public override Bitmap CreateBitmap(IDesigner designer)
		{
			if (designer is not TableDesigner tableDesigner)
			{
				return new Bitmap(100, 100);
			}
			var controlBitmap = new Bitmap(tableDesigner.Width, tableDesigner.Height);
			using (var graphics = Graphics.FromImage(controlBitmap))
			{
				var cells = ((IGridAdapter)tableDesigner).Cells.Select(x => (TextBoxDesigner)x.Designer);
				foreach (var cell in cells)
				{
					graphics.FillRectangle(cell.BackgroundBrush, cell.Bounds);
					cell.ControlGlyph.Paint(new PaintEventArgs(graphics, cell.Bounds));
				}
				return controlBitmap;
			}
		}
	}

	internal class TablixItemRenderer : ItemRendererBase
	{
		private Tablix _reportItem;

		private Dictionary<ReportItem, Style> _savedStyles;

		public TablixItemRenderer(
			StyleCollection defaultStyle,
			PreviewRenderer2 rendererCore
		) : base(defaultStyle, rendererCore) { }

		public override void Setup(ReportItemRenderOptions options)
		{
			base.Setup(options);

			_reportItem = options.Descriptor.ReportItem as Tablix;
			_savedStyles = _reportItem != null ? StyleTree.SaveStyles(_reportItem) : null;
		}

		/// <summary>
		/// Same restore-then-apply order as the table renderer, using the Tablix node of the style
		/// tree.
		/// </summary>
		public override Bitmap Render(StyleTree styleTree)
		{
			if (_savedStyles != null)
			{
				StyleTree.RestoreStyles(_savedStyles);
			}

			var tablixNode = GetStyleNode(styleTree, ReportItemType.Tablix.ToString());
			if (tablixNode != null)
			{
				tablixNode.ApplyStyle(_reportItem);
			}
			return Render();
		}

		public override ReportItem GetReportItem()
		{
			return _reportItem;
		}

		/// <summary>
		/// Reads the cells through the designer's view model rather than the grid adapter. Each
		/// cell is painted as background then glyph, and each cell's designer must be a
		/// TextBoxDesigner.
		/// </summary>
		public override Bitmap CreateBitmap(IDesigner designer)
		{
			if (designer is not TablixDesigner tablixDesigner)
			{
				return new Bitmap(100, 100);
			}

			var controlBitmap = new Bitmap(tablixDesigner.Width, tablixDesigner.Height);
			using (var graphics = Graphics.FromImage(controlBitmap))
			{
				var cells = tablixDesigner.ViewModel.Cells.Select(x => (TextBoxDesigner)x.ReportItemDesigner);
				foreach (var cell in cells)
				{
					graphics.FillRectangle(cell.BackgroundBrush, cell.Bounds);
					cell.ControlGlyph.Paint(new PaintEventArgs(graphics, cell.Bounds));
				}
				return controlBitmap;
			}
		}
	}
}
