/*
 * Resolves Windows-specific services by reflection from an assembly loaded once in the static
 * constructor. These services cover text metrics, printing, image conversion and rendering, UI,
 * rich text, and chart, OLE and custom-control rendering. This code therefore needs no
 * compile-time reference to the implementing types. Most services are read from a public static
 * field named Instance on a type found by its full name. The printer, printer service and GDI
 * image renderer are instead constructed with Activator. Every lookup swallows exceptions and
 * yields null, or the caller's fallback renderer, so callers must handle a missing service.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Win.Services;

namespace GrapeCity.ActiveReports.Tools
{
    /// <summary>
    /// Defines helper methods to access utility objects in WinCore.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class WinCoreTools
    {
        /// <summary>
        /// Assembly that every lookup searches for service types; set once by the static
        /// constructor.
        /// </summary>
        private static readonly Assembly WinCoreAssembly;

        static WinCoreTools()
        {
            try
            {
                // Loading by full display name binds only to an assembly with exactly that
                // identity; any load failure drops to the catch.
                WinCoreAssembly = Assembly.Load("SOLDENIX.ActiveReports.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff");
            }
            catch
            {
                // Fallback: search the assembly that defines SectionReport, so lookups still run
                // and types absent there resolve to null.
                WinCoreAssembly = typeof(SectionReport).Assembly;
            }
        }

        #region IRTextMetricsFactory

        /// <summary>
        /// Gets the instance of RTextMetricsFactory.
        /// </summary>
        /// <returns>The RTextMetricsFactory.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMetricsProvider GetRTextMetricsFactory()
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            return GetService<IMetricsProvider>("GrapeCity.ActiveReports.Win.Services.RTextMetricsFactory", "Instance", BindingFlags.Public | BindingFlags.Static);
        }
        #endregion

        #region IGdiTextMetrics
        /// <summary>
        /// Text metrics service read from a static Instance field; null if the type or field is
        /// missing or the value is not an IGdiTextMetrics.
        /// </summary>
        internal static IGdiTextMetrics GetTextService()
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            return GetService<IGdiTextMetrics>("GrapeCity.ActiveReports.Win.Services.GdiTextMetricsService", "Instance", BindingFlags.Public | BindingFlags.Static);
        }
        #endregion

        #region IWinPrinter
        /// <summary>
        /// Creates a new printer on each call, passing the three optional callbacks straight to its
        /// constructor; omitted callbacks are forwarded as null.
        /// </summary>
        internal static IWinPrinter GetWinPrinter(Printing.PrintProgressEventHandler printProgress = null, Printing.PrintAbortedEventHandler printAborted = null, Action<Exception> printingThreadErrorEventHandler = null)
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            try
            {
                // With throwOnError false and ignoreCase true, an unknown name gives null instead
                // of an exception, and the name matches regardless of case.
                var type = WinCoreAssembly.GetType("GrapeCity.ActiveReports.Win.Printing.Printer", false, true);
                if (type == null)
                {
                    return null;
                }
                // The (object)null cast supplies a null first constructor argument; a constructor
                // mismatch throws, which the catch turns into null, and a created object that is
                // not an IWinPrinter also gives null.
                return Activator.CreateInstance(type, (object)null, printProgress, printAborted, printingThreadErrorEventHandler) as IWinPrinter;
            }
            catch (Exception) { }
            return null;
        }
        #endregion

        #region EmfConverter
        internal static IImageConverterService GetEmfConverter()
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            return GetService<IImageConverterService>("GrapeCity.ActiveReports.Win.Services.EmfImageConverterService", "Instance", BindingFlags.Public | BindingFlags.Static);
        }
        #endregion

        #region IConvertServiceFactory
        internal static IGdiImageConvertServiceFactory GetGdiImageConvertServiceFactory()
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            return GetService<IGdiImageConvertServiceFactory>("GrapeCity.ActiveReports.Win.Services.GdiImageConverterServiceFactory", "Instance", BindingFlags.Public | BindingFlags.Static);
        }
        #endregion

        #region IGdiTextLayoutServiceFactory
        internal static IGdiTextLayoutServiceFactory GetGdiTextLayoutServiceFactory()
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            return GetService<IGdiTextLayoutServiceFactory>("GrapeCity.ActiveReports.Win.Services.GdiTextLayoutServiceFactory", "Instance", BindingFlags.Public | BindingFlags.Static);
        }
        #endregion

        #region IWinPrinterService
        internal static IWinPrinterService GetPrinterService()
        {
            if (WinCoreAssembly == null)
            {
                return null;
            }
            // ReSharper disable once PossibleNullReferenceException
            try
            {
                var type = WinCoreAssembly.GetType("GrapeCity.ActiveReports.Win.Services.PrinterService", false, true);
                if (type == null)
                {
                    return null;
                }
                // Unlike the Instance-field services, a new PrinterService is built with its
                // parameterless constructor on every call.
                var p = Activator.CreateInstance(type) as IWinPrinterService;
                return p;
            }
            catch (Exception) { }
            return null;
        }
        #endregion

        #region GdiImageRenderer
        /// <summary>
        /// The reflected renderer is constructed around the two factories and fallbackRenderer; on
        /// any failure fallbackRenderer itself is returned, so the result is null only when
        /// fallbackRenderer is.
        /// </summary>
        internal static IImageRenderer GetGdiImageRenderer(IRenderersFactory renderersFactory, IFontsFactory fonts, IImageRenderer fallbackRenderer)
        {
            if (WinCoreAssembly == null)
            {
                return fallbackRenderer;
            }
            // ReSharper disable once PossibleNullReferenceException
            try
            {
                var type = WinCoreAssembly.GetType("GrapeCity.ActiveReports.Win.Services.GdiImageRenderer", false, true);
                if (type == null)
                {
                    return fallbackRenderer;
                }
                return (IImageRenderer)Activator.CreateInstance(type, renderersFactory, fonts, fallbackRenderer);
            }
            catch (Exception) { }
            return fallbackRenderer;
        }
        #endregion

        #region Other
        internal static void GetServices(out IUiService uiService, out IWinFormsService winFormsService, out IRichTextService richTextService, out IGdiChartRenderer gdiChartRenderer, out IOleObjectRenderer oleRenderer, out ICustomControlRenderer customControl)
        {
            // All six outputs are cleared first because out parameters must be assigned on every
            // path, including the early return.
            uiService = null;
            winFormsService = null;
            richTextService = null;
            gdiChartRenderer = null;
            oleRenderer = null;
            customControl = null;
            if (WinCoreAssembly == null)
            {
                return;
            }
            // Each service is resolved independently, so one missing type or field leaves only its
            // own output null.
            uiService = GetService<IUiService>("GrapeCity.ActiveReports.Win.Services.WinFormsUiService", "Instance", BindingFlags.Public | BindingFlags.Static);
            winFormsService = GetService<IWinFormsService>("GrapeCity.ActiveReports.Win.Services.WinFormsService", "Instance", BindingFlags.Public | BindingFlags.Static);
            richTextService = GetService<IRichTextService>("GrapeCity.ActiveReports.Win.Services.RichTextService", "Instance", BindingFlags.Public | BindingFlags.Static);
            gdiChartRenderer = GetService<IGdiChartRenderer>("GrapeCity.ActiveReports.Win.Services.GdiChartRenderer", "Instance", BindingFlags.Public | BindingFlags.Static);
            oleRenderer = GetService<IOleObjectRenderer>("GrapeCity.ActiveReports.Win.Services.OleObjectRenderer", "Instance", BindingFlags.Public | BindingFlags.Static);
            customControl = GetService<ICustomControlRenderer>("GrapeCity.ActiveReports.Win.Services.CustomControlRenderer", "Instance", BindingFlags.Public | BindingFlags.Static);
        }
        #endregion

        /// <summary>
        /// Reads the named field (static for every caller here, so valueObj stays null) from a type
        /// in WinCoreAssembly; an unknown type, a missing field, a value not assignable to T, or
        /// any exception yields null.
        /// </summary>
        private static T GetService<T>(string type, string name, BindingFlags flags, bool throwOnError = false, bool ignoreCase = true, object valueObj = null) where T : class
        {
            try
            {
                return WinCoreAssembly.GetType(type, throwOnError, ignoreCase)?.GetField(name, flags)?.GetValue(valueObj) as T;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
