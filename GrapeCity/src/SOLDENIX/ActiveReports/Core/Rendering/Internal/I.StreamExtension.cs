using System;
using System.Collections.Generic;
using System.Linq;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.Expressions;
    using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    using Filter = GrapeCity.ActiveReports.PageReportModel.Filter;
    using G = GrapeCity.Enterprise.Data.DataEngine.Definitions;
    using D = GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.FormattedText;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.Barcode;
    using GrapeCity.ActiveReports.Rendering.Components.Bullet;
    using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
    using GrapeCity.ActiveReports.Rendering.Components.Table;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.InputField;
    using BandedList = GrapeCity.ActiveReports.Rendering.Components.BandedList;
    using GrapeCity.ActiveReports.PageReportModel;
    using Report = GrapeCity.ActiveReports.PageReportModel.Report;
    using Rdl.Validation;
    using PageReportModel;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.Rdl.Tools;
    using System.Collections.Generic;
    using System.Linq;
    using Rendering.Subreports;
    using System.IO;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    public static class StreamExtension
    {
        /// <summary>
        /// Converts Stream into byte array avoiding redundant copy operation.
        /// </summary>
        /// <returns>byte array</returns>
        public static byte[] ToArray(this Stream stream)
        {
            // MemoryStream.ToArray returns the whole contents regardless of Position. Other
            // streams are copied from their current position to the end.
            if (stream is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            using (memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public static string ReadToEnd(this Stream stream)
        {
            // Disposing the reader also closes the stream, so the caller cannot use it afterwards.
            // Wrap it with MakeUndisposable first to keep it open.
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Gets wrapper that prevents stream from being disposed
        /// </summary>
        /// <param name="stream">Stream to prevent from being disposed</param>
        /// <returns>Wrapper</returns>
        public static Stream MakeUndisposable(this Stream stream)
        {
            return new DelegatingStream(stream);
        }
    }
}
