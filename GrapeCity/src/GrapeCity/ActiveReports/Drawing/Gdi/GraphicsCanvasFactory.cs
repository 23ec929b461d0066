using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal;
using FontHinting = GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting;

namespace GrapeCity.ActiveReports.Drawing.Gdi;

/// <summary>
/// Creates <see cref="IDrawingCanvas"/> from <see cref="Graphics"/> instance.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class GraphicsCanvasFactory
{
	/// <summary>
	/// Evaluated once per process; the canvas kind chosen in Create depends only on this.
	/// </summary>
	internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

	/// <summary>
	/// Canvas settings.
	/// </summary>
	public struct CanvasSettings
	{
		/// <summary>
		/// Line breaking algorithm:
		/// <list type="bullet">
		/// <item>
		/// <description><strong><see href="https://www.unicode.org/reports/tr14/">Unicode</see></strong> - applies only simplified algorithm, can cause incorrect words splitting in some cases, but it is really fast</description>
		/// </item>
		/// <item>
		/// <description><strong><see href="https://www.microsoft.com/typography/otspec/LigatureClosure.htm">Deep analysis</see></strong> - performs deep analysis
		/// of the in-line runs to close ligatures. It is much slower than Unicode one and can spend from 10% up to 60% of rendering time - depends on the content complexity,
		/// but it produces the best result in almost all cases.</description>
		/// </item>
		/// </list>
		/// </summary>
		public LineBreakingAlgorithm LineBreaking;

		/// <summary>
		/// <see cref="GraphicsUnit"/> to use when creating canvas from <see cref="Graphics"/> instance.
		/// You can pass <c>null</c> to keep the <see cref="Graphics.PageUnit"/> the same.
		/// </summary>
		public GraphicsUnit? GraphicsUnit;

		/// <summary>
		/// <see cref="IImageConverterService"/> is used to convert <see cref="EmfScript.EmfScriptDocument"/> images, it can be null if <see cref="IDrawingCanvas"/> is not used with emf scripts.
		/// </summary>
		public IImageConverterService ImageConverterService;

		/// <summary>
		/// How text is hinted: TrueType draws it ClearType grid-fitted, Default keeps anti-aliased grid-fitted text.
		/// </summary>
		public FontHinting FontHinting;
	}

	/// <summary>
	/// Default <see cref="CanvasSettings"/>.
	/// </summary>
	public static readonly CanvasSettings DefaultSettings = new CanvasSettings {LineBreaking = LineBreakingAlgorithm.Unicode};

	/// <summary>
	/// Creates new instance of <see cref="IDrawingCanvas"/> from given <paramref name="graphics"/>.
	/// </summary>
	/// <param name="graphics">Destination graphics instance.</param>
	/// <param name="graphicsUnit"><see cref="GraphicsUnit"/> to use for given <paramref name="graphics"/>, pass <c>null</c> to keep <see cref="Graphics.PageUnit"/> the same without conversions.</param>
	/// <param name="imageConverterService"><see cref="IImageConverterService"/> is used to convert <see cref="EmfScript.EmfScriptDocument"/> images.</param>
	/// <param name="fontsFactory"><see cref="IFontsFactory"/> to use for this canvas, you can pass <c>null</c> if you want to use global default one.</param>
	[Obsolete("Use Create(Graphics, IFontsFactory, CanvasSettings) and don't forget to specify word breaking algorithm.")]
	public static IDrawingCanvas Create(Graphics graphics, GraphicsUnit? graphicsUnit = default, IImageConverterService imageConverterService = null, IFontsFactory fontsFactory = null)
	{
		// Settings built here leave LineBreaking at its default enum value, not the Unicode value
		// set in DefaultSettings.
		return Create(graphics, fontsFactory, new CanvasSettings {GraphicsUnit = graphicsUnit, ImageConverterService = imageConverterService});
	}

	/// <summary>
	/// Creates new instance of <see cref="IDrawingCanvas"/> from given <paramref name="graphics"/>.
	/// </summary>
	/// <param name="graphics">Destination graphics instance.</param>
	/// <param name="fontsFactory"><see cref="IFontsFactory"/> to use for this canvas, you can pass <c>null</c> if you want to use global default one.</param>
	/// <param name="settings">Canvas settings.</param>
	public static IDrawingCanvas Create(Graphics graphics, IFontsFactory fontsFactory, CanvasSettings settings)
	{
		var graphicsUnit = settings.GraphicsUnit;
		// These hints are set on the caller's graphics before the canvas is built, so they stay in
		// effect on that object after the canvas is gone.
		graphics.TextRenderingHint = settings.FontHinting == FontHinting.TrueType ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
		graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
		// Unit and scale are changed only when a unit is given and differs from the current one;
		// passing null keeps the caller's PageUnit and PageScale untouched.
		if (graphicsUnit is { } u && graphics.PageUnit != u)
		{
			graphics.PageUnit = u;
			// Page scale is the reciprocal of twips per unit, so one page unit equals one twip and
			// callers can draw in twips whatever the chosen unit is.
			graphics.PageScale = 1 / GdiDrawingCanvas.GetTwipsPerUnit(graphics, u);
		}
		// On Windows the GDI canvas draws in the page unit directly; elsewhere the graphics is
		// switched to pixels and every coordinate is scaled by the wrapper.
		if (IsWindows)
			return new GdiDrawingCanvas(graphics, fontsFactory, settings.ImageConverterService, settings.LineBreaking);

		return new ScaledDrawingCanvas(graphics, fontsFactory, settings.ImageConverterService, settings.LineBreaking);
	}
}
