/*
 * Contracts for export generators: a generator is initialised with a report and returns a drawing
 * canvas for each page number and size. It also exposes a metrics provider, a renderer factory and
 * an interactivity renderer. The interactivity renderer records outlines, bookmarks, URL and
 * drillthrough links, toggles and sorting, each tied to source pages and areas. Separate
 * interfaces add actions, interactive go-to areas and watermarks, and two enums select the
 * interactivity type and the page sizing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	public interface IActionRenderingSupported
	{
		bool AddAction(int pageNumber, RectangleF area, ActionBase actionBase);
	}

	public interface IGenerator
	{
		ITextMetricsProvider MetricsProvider { get; }

		IRenderersFactory RenderersFactory { get; }

		IInteractivityRenderer InteractivityRenderer { get; }

		void Init(IReport report);

		IDrawingCanvas NewPage(int pageNumber, SizeF pageSize);
	}

	public interface IInteractiveSupported
	{
		void AddInteractiveGoTo(int pageNumber, RectangleF area, string[] keys);
	}

	public interface IInteractivityRenderer
	{
		void AddOutline(string key, string parentKey, int targetPage, RectangleF targetArea, string name);

		void AddBookmark(string key, int sourcePage, RectangleF sourceArea, int targetPage, RectangleF targetArea);

		void UrlGoTo(string link, int sourcePage, RectangleF sourceArea);

		void DrillthroughGoTo(string reportName, IDictionary<string, object> parameters, int sourcePage, RectangleF sourceArea);

		void AddToggle(string key, int sourcePage, RectangleF sourceArea);

		void AddSorting(string key, int sourcePage, RectangleF sourceArea);
	}

	public interface IWatermarkSupported
	{
		/// <summary>
		/// The callback receives a T, which must be a reference type.
		/// </summary>
		void AddWatermark<T>(WatermarkSettings settings, SizeF pageSize, Action<T> processWatermark) where T : class;
	}

	public enum InteractivityType
	{
		None = 0,
		BuiltinHyperlinks = 1,
		InteractivityAreas = 2
	}

	internal enum PageSizing
	{
		Clip = 0,
		Fit = 1,
		FitProportional = 2
	}
}
