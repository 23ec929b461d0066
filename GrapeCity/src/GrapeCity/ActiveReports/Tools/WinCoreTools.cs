/*
 * Finds optional Windows-specific services by reflection in an assembly that the static
 * constructor loads once. Callers get these implementations without a compile-time reference to
 * that assembly. Each getter looks up a type by its full name, without throwing and ignoring case.
 * It then either reads the type's public static Instance field or creates a new instance. Any
 * missing type, missing field, wrong interface or exception yields null, so every caller must
 * handle a null result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class WinCoreTools
    {
        /// <summary>
        /// Set once in the static constructor and shared by every getter below.
        /// </summary>
        private static readonly Assembly WinCoreAssembly;

        static WinCoreTools()
        {
            try
            {
                // The assembly is loaded by its full strong name, and any load failure is caught
                // below instead of escaping the type initializer.
                WinCoreAssembly = Assembly.Load("SOLDENIX.ActiveReports.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff");
            }
            catch
            {
                // If loading fails, lookups run against the assembly that contains SectionReport,
                // and types not found there make the getters return null.
                WinCoreAssembly = typeof(SectionReport).Assembly;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMetricsProvider GetRTextMetricsFactory()
        {
            if (WinCoreAssembly == null)
                return null;

            // The service is the value of the type's public static Instance field, so repeated
            // calls return the same object the field holds.
            return GetService<IMetricsProvider>("GrapeCity.ActiveReports.Win.Services.RTextMetricsFactory", "Instance",
                BindingFlags.Static | BindingFlags.Public);
        }

        internal static IGdiTextMetrics GetTextService()
        {
            return GetService<IGdiTextMetrics>("GrapeCity.ActiveReports.Win.Services.GdiTextMetricsService", "Instance",
                BindingFlags.Static | BindingFlags.Public);
        }

        /// <summary>
        /// The three optional handlers go straight to the printer's constructor, and any of them
        /// may be null.
        /// </summary>
        internal static IWinPrinter GetWinPrinter(PrintProgressEventHandler printProgress = null, PrintAbortedEventHandler printAborted = null, Action<Exception> printingThreadErrorEventHandler = null)
        {
            if (WinCoreAssembly == null)
                return null;

            try
            {
                // Passing false and true means a missing type returns null instead of throwing,
                // and the name is matched regardless of case.
                var printerType = WinCoreAssembly.GetType("GrapeCity.ActiveReports.Win.Printing.Printer", false, true);
                if (printerType == null)
                    return null;

                // The argument array is null followed by the three handlers, so the type needs a
                // four-argument constructor whose first parameter accepts null. An object that
                // does not implement IWinPrinter becomes null.
                return Activator.CreateInstance(printerType, null, printProgress, printAborted, printingThreadErrorEventHandler) as IWinPrinter;
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached after a constructor or lookup exception was swallowed.
            return null;
        }

        internal static IImageConverterService GetEmfConverter()
        {
            if (WinCoreAssembly == null)
                return null;

            return GetService<IImageConverterService>("GrapeCity.ActiveReports.Win.Services.EmfImageConverterService",
                "Instance", BindingFlags.Static | BindingFlags.Public);
        }

        internal static IGdiImageConvertServiceFactory GetGdiImageConvertServiceFactory()
        {
            if (WinCoreAssembly == null)
                return null;

            return GetService<IGdiImageConvertServiceFactory>(
                "GrapeCity.ActiveReports.Win.Services.GdiImageConverterServiceFactory", "Instance",
                BindingFlags.Static | BindingFlags.Public);
        }

        internal static IGdiTextLayoutServiceFactory GetGdiTextLayoutServiceFactory()
        {
            if (WinCoreAssembly == null)
                return null;

            return GetService<IGdiTextLayoutServiceFactory>(
                "GrapeCity.ActiveReports.Win.Services.GdiTextLayoutServiceFactory", "Instance",
                BindingFlags.Static | BindingFlags.Public);
        }

        internal static IWinPrinterService GetPrinterService()
        {
            if (WinCoreAssembly == null)
                return null;

            try
            {
                var type = WinCoreAssembly.GetType("GrapeCity.ActiveReports.Win.Services.PrinterService", false, true);
                if (type == null)
                    return null;

                // This uses the parameterless constructor, so each call creates a new service,
                // unlike the getters that read a shared Instance field.
                return Activator.CreateInstance(type) as IWinPrinterService;
            }
            catch (Exception)
            {
                // ignored
            }
            return null;
        }

        internal static GrapeCity.ActiveReports.Extensibility.Rendering.IImageRenderer GetGdiImageRenderer(
                GrapeCity.ActiveReports.Extensibility.Rendering.IRenderersFactory renderersFactory, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
        {
            if (WinCoreAssembly == null)
                return null;

            try
            {
                var type = WinCoreAssembly.GetType("GrapeCity.ActiveReports.Win.Services.GdiImageRenderer", false, true);
                if (type == null)
                    return null;

                // A new renderer is built on each call and is bound to the given renderer and font
                // factories.
                return Activator.CreateInstance(type, renderersFactory, fonts) as GrapeCity.ActiveReports.Extensibility.Rendering.IImageRenderer;
            }
            catch (Exception)
            {
                // ignored
            }
            return null;
        }

        internal static void GetServices(out IUiService uiService, out IWinFormsService winFormsService, out IRichTextService richTextService, out IGdiChartRenderer gdiChartRenderer, out IOleObjectRenderer oleRenderer, out ICustomControlRenderer customControl)
        {
            // All outputs are assigned first so the early return is legal and any service that
            // cannot be resolved stays null.
            uiService = null;
            winFormsService = null;
            richTextService = null;
            gdiChartRenderer = null;
            oleRenderer = null;
            customControl = null;

            if (WinCoreAssembly == null)
                return;

            // Each service is resolved on its own, so a failure leaves only that output null and
            // does not affect the others.
            uiService = GetService<IUiService>("GrapeCity.ActiveReports.Win.Services.WinFormsUiService", "Instance",
                    BindingFlags.Static | BindingFlags.Public);
            winFormsService = GetService<IWinFormsService>("GrapeCity.ActiveReports.Win.Services.WinFormsService",
                "Instance", BindingFlags.Static | BindingFlags.Public);
            richTextService = GetService<IRichTextService>("GrapeCity.ActiveReports.Win.Services.RichTextService",
                "Instance", BindingFlags.Static | BindingFlags.Public);
            gdiChartRenderer = GetService<IGdiChartRenderer>("GrapeCity.ActiveReports.Win.Services.GdiChartRenderer",
                "Instance", BindingFlags.Static | BindingFlags.Public);
            oleRenderer = GetService<IOleObjectRenderer>("GrapeCity.ActiveReports.Win.Services.OleObjectRenderer",
                "Instance", BindingFlags.Static | BindingFlags.Public);
            customControl = GetService<ICustomControlRenderer>("GrapeCity.ActiveReports.Win.Services.CustomControlRenderer",
                "Instance", BindingFlags.Static | BindingFlags.Public);
        }

        /// <summary>
        /// With the defaults, a missing type gives null instead of an exception, names match
        /// regardless of case, and a null target reads a static field.
        /// </summary>
        private static T GetService<T>(string type, string name, BindingFlags flags, bool throwOnError = false, bool ignoreCase = true, object valueObj = null)
            where T : class
        {
            try
            {
                var obj = WinCoreAssembly.GetType(type, throwOnError, ignoreCase);
                // A missing type or field short-circuits to null, and a field value that is not a
                // T also becomes null through the as cast.
                return obj?.GetField(name, flags)?.GetValue(valueObj) as T;
            }
            catch (Exception)
            {
                // ignored
            }
            // Reached when reflection throws, for example when a caller passes throwOnError as
            // true and the type is missing.
            return null;
        }
    }
}
