// Written for the build: the page report's mail message rendering that EmailRenderingExtension drives (declared in no
// version of the tree), on HtmlRendering's mail mode: the pages as tables, each picture a part named by its content id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    public sealed class EmailRendering
    {
        private readonly HtmlRendering _rendering;

        public EmailRendering(ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory)
        {
            _rendering = new HtmlRendering(metricsProvider, renderersFactory, true);
        }

        /// <summary>The message of the last rendering with MailMessageOutput (null before).</summary>
        public MailMessage MailMessage { get; private set; }

        /// <summary>
        /// Renders the report's mail body, hands the body and its pictures to getStream (the body first) and, with
        /// MailMessageOutput, makes the mail message: the HTML body with each picture linked under its content id.
        /// </summary>
        public void Render(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, EmailSettings settings, CancellationToken cancel = default)
        {
            if (getStream == null)
                throw new ArgumentNullException(nameof(getStream));
            settings = settings ?? new EmailSettings();
            var parts = new List<KeyValuePair<HtmlStreamInfo, MemoryStream>>();
            _rendering.Render(report, info =>
            {
                var buffer = new MemoryStream();
                parts.Add(new KeyValuePair<HtmlStreamInfo, MemoryStream>(info, buffer));
                return new HtmlStream(buffer, new Uri(info.Name, UriKind.Relative));
            }, settings.ToHtmlSettings(), cancel);

            MailMessage message = null;
            if (settings.MailMessageOutput)
            {
                message = new MailMessage { IsBodyHtml = true, BodyEncoding = Encoding.UTF8 };
                AlternateView body = null;
                foreach (var part in parts)
                {
                    var bytes = part.Value.ToArray();
                    if (body == null && part.Key.MimeType == "text/html")
                    {
                        body = AlternateView.CreateAlternateViewFromString(Encoding.UTF8.GetString(bytes), Encoding.UTF8, MediaTypeNames.Text.Html);
                        message.AlternateViews.Add(body);
                    }
                    else if (body != null)
                        body.LinkedResources.Add(new LinkedResource(new MemoryStream(bytes), part.Key.MimeType) { ContentId = part.Key.Name });
                }
            }
            foreach (var part in parts)
            {
                var output = getStream(part.Key);
                using (var stream = output.Stream)
                {
                    var bytes = part.Value.ToArray();
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            MailMessage = message;
        }
    }
}
