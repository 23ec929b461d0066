/*
 * Renders a report into a single JSON snapshot by fetching its PageDocument service and writing it
 * to the primary stream of the given provider. The default and NameValueCollection overloads each
 * build a Settings object and forward to the main Render. The main Render writes nothing when the
 * report offers no PageDocument. Settings starts from defaults, then takes values from a
 * name-value collection, and GetSettings turns it back into one.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal sealed class SnapshotRenderingExtension : IRenderingExtension
    {
        public void Render(IReport report, StreamProvider streams)
        {
            Render(report, streams, new Settings(), CancellationToken.None);
        }

        public void Render(IReport report, StreamProvider streams, NameValueCollection settings)
        {
            Render(report, streams, new Settings(settings), CancellationToken.None);
        }

        public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
        {
            Render(report, streams, new Settings(settings), cancel);
        }

        public void Render(IReport report, StreamProvider streams, Settings settings, CancellationToken cancel)
        {
            // The as cast turns a missing or differently typed service into null, which skips the
            // render without creating any stream.
            var document = report.GetService(typeof(PageDocument)) as PageDocument;

            if (document != null)
            {
                // The using disposes the opened stream after the snapshot is written. When the
                // provider is a SingleStreamStreamProvider, that only flushes the caller's stream.
                using (var stream = streams.CreatePrimaryStream("application/json", "json").OpenStream())
                {
                    // The built PageDocument writes its snapshot in one form (no root or indentation choice).
                    document.SaveSnapshot(stream);
                }
            }
        }

        internal class Settings : ISettings
        {
            public Settings()
            {
                // Defaults are applied first, so the collection constructor starts from them
                // before applying its values.
                ObjectExtensions.ApplyDefaults(this);
            }

            public Settings(NameValueCollection settings) : this()
            {
                ApplySettings(settings);
            }

            /// <summary>
            /// Gets or sets a value indicating whether the snapshot should be formatted.
            /// </summary>
            [DefaultValue(false)]
            [LocalizedDescription("SnapshotRenderingExtension_Settings_Formatted_Description")]
            [LocalizedDisplayName("SnapshotRenderingExtension_Settings_Formatted_Name")]
            public bool Formatted { get; set; }

            public NameValueCollection GetSettings()
            {
                var result = new NameValueCollection();
                result.UpdateSettings(this);
                return result;
            }

            public void ApplySettings(NameValueCollection settings)
            {
                // A null collection is replaced with an empty one before applying, so ApplyTo
                // never receives null.
                settings = settings ?? new NameValueCollection();
                settings.ApplyTo(this, true, true);
            }
        }
    }
}
