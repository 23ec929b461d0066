/*
 * Contracts for graphical renderers: border sides, data visualizer kinds, accessible elements,
 * action rendering and interactive area rendering. In string patching, a collector issues ids and
 * registers patch factories, while a canvas draws strings under those ids and applies patches to
 * them. IReportDrawingCanvas extends the drawing canvas with pre and post hooks for each layout
 * area and with action rendering.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
	internal enum BorderType
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3
	}

	public enum DataVisualizerType
	{
		DataBar = 0,
		RangeBar = 1,
		RangeBarProgress = 2,
		IconSet = 3,
		Gradient = 4,
		Hatch = 5
	}

	public interface IAccessibleCanvas
	{
		void StartElement(AccessibleElement element);

		/// <summary>
		/// Takes no argument, so it cannot name the element it closes.
		/// </summary>
		void EndElement();
	}

	public interface IActionRenderer
	{
		bool RenderAction(IAction action, RectangleF area, int pageNumber);
	}

	public interface IInteractiveAreaRenderer
	{
		void RenderInteractiveArea(Components.InteractiveArea area);
	}

	public interface IPatchCollector
	{
		void AddStringPatch(PatchTargetId id, Func<PatchContext, StringPatch> createPatch);

		PatchTargetId NewId();
	}

	public interface IPatchableCanvas
	{
		void DrawPatchableString(PatchTargetId id, string text, FontInfo font, BrushEx brush, RectangleF bounds, StringFormatEx format);

		void ApplyPatchToString(PatchTargetId id, StringPatch patch);
	}

	public interface IReportDrawingCanvas : IDrawingCanvas
	{
		bool PreRender(ILayoutArea layoutArea);

		void PostRender(ILayoutArea layoutArea);

		/// <summary>
		/// These three members are marked Obsolete without the error flag, so any code that uses
		/// them compiles with a warning.
		/// </summary>
		[Obsolete]
		void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox);

		[Obsolete]
		void DrawDelayedString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox);

		[Obsolete]
		bool IsDrawStringWithDelayedContentSupported { get; }

		void RenderAction(IAction action, RectangleF area, int pageNumber);
	}
}
