/*
 * Renders SVG content onto a report drawing canvas through an imaging library that is found and
 * called only by reflection. The static constructor looks up the library's SVG document and bitmap
 * types once. If any lookup fails, those types stay null: FromStream then returns an image with no
 * data and an empty size, and Draw draws nothing. FromStream parses and measures the document, and
 * Draw rasterizes it into an in-memory PNG and hands that to the canvas.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Svg
{
    [Obsolete]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SvgImage
    {
        private const string LicenseKey = "YOUR_LICENSE_KEY";

        private static readonly Type SvgDocumentType;
        private static readonly Type BitmapType;

        private readonly object _data;
        private readonly SizeF _size;

        static SvgImage()
        {
            //use reflection to not reference ActiveReports.Core.Drawing.Gc assembly.
            var proj = typeof(SvgImage).Assembly.FullName.Split('.').First();
            // The drawing assembly's name is built from this assembly's full name by replacing the
            // rendering segment with the drawing one, using the first dot-separated part as the
            // prefix, so version and key parts carry over unchanged.
            var coreDrawing = GetAssembly(typeof(SvgImage).Assembly.FullName.Replace(proj + ".ActiveReports.Core.Rendering", proj + ".ActiveReports.Core.Drawing.Gc"));
            if (coreDrawing == null)
                return;

            // search for the correct Imaging assembly version
            AssemblyName imaging = null;
            // The first referenced assembly whose name starts with any of the three listed
            // prefixes is taken, and the search stops there.
            foreach (var assemblyName in coreDrawing.GetReferencedAssemblies())
            {
                if (assemblyName.FullName.StartsWith("DS.Documents.Imaging") ||
                    assemblyName.FullName.StartsWith("GcDocs.Imaging") ||
                    assemblyName.FullName.StartsWith("GrapeCity.Documents.Imaging"))
                {
                    imaging = assemblyName;
                    break;
                }
            }

            if (imaging == null)
                return;

            var assembly = GetAssembly(imaging.FullName);
            if (assembly == null)
                return;

            // Both lookups ignore case and return null rather than throwing when the type is
            // absent.
            SvgDocumentType = assembly.GetType("GrapeCity.Documents.Svg.GcSvgDocument", false, true);
            BitmapType = assembly.GetType("GrapeCity.Documents.Imaging.GcBitmap", false, true);
        }

        /// <summary>
        /// Already-loaded assemblies are matched on the exact full name first, and only then is
        /// Assembly.Load tried; any exception from either step leaves the result null.
        /// </summary>
        private static Assembly GetAssembly(string name)
        {
            Assembly assembly = null;
            try
            {
                // Walk through each loaded assembly and check the name (use Assembly.Load to load only if something does not work).
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var loaded in assemblies)
                {
                    if (loaded.FullName == name)
                    {
                        assembly = loaded;
                        break;
                    }
                }
                if (assembly == null)
                {
                    // Try to load the assembly manually.
                    try
                    {
                        assembly = Assembly.Load(name);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return assembly;
        }

        private SvgImage(object data, SizeF size)
        {
            _data = data;
            _size = size;
        }

        public SizeF Size => _size;

        public void Draw(IDrawingCanvas canvas, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetricsProvider, RectangleF rect)
        {
            if (canvas == null)
                throw new ArgumentNullException(nameof(canvas));

            if (_data == null || SvgDocumentType == null)
                return;

            var stream = new MemoryStream();

            // The bitmap size is the target rectangle divided by 15 and truncated, so a 1500 by
            // 750 rect gives a 100 by 50 bitmap at 96 dpi.
            var bmp = Activator.CreateInstance(
                BitmapType,
                new object[] { (int)(rect.Width / 15), (int)(rect.Height / 15), false, 96f, 96f, false });
            BitmapType.GetMethod("ApplyLicenseKey", new[] { typeof(string) }).Invoke(bmp, new object[] { LicenseKey });

            var graphics = BitmapType.GetMethod("CreateGraphics", new[] { typeof(Color?) }).Invoke(bmp, new object[] { Color.Transparent });
            // The SVG is drawn at scale 1 into a rectangle taken from the measured size divided by
            // 15, not from the target rect; the canvas stretches the resulting PNG to rect
            // afterwards.
            graphics.GetType().GetMethod("DrawSvg", new[] { SvgDocumentType, typeof(RectangleF), typeof(float) })
                .Invoke(graphics, new object[] { _data, new RectangleF(0, 0, _size.Width / 15, _size.Height / 15), 1 });
            graphics.GetType().GetMethod("Dispose", Type.EmptyTypes).Invoke(graphics, new object[] { });
            BitmapType.GetMethod("SaveAsPng", new[] { typeof(Stream), typeof(Rectangle?) })
                .Invoke(bmp, new object[] { stream, null });
            BitmapType.GetMethod("Dispose", Type.EmptyTypes).Invoke(bmp, new object[] { });

            // The stream is rewound so the canvas reads the PNG from its start.
            stream.Position = 0;
            using (var image = canvas.CreateImage(new ImageInfo(stream, "image/png")))
            {
                canvas.DrawImage(image, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }

        public static SvgImage FromStream(ResourceLocator resourceLocator, Stream streamData)
        {
            // The resource locator is ignored and no font collection is set.
            return FromStream(streamData, null);
        }

        public static SvgImage FromStream(Stream streamData, object fonts)
        {
            if (SvgDocumentType == null)
                return new SvgImage(null, SizeF.Empty);

            // Only a public static FromStream method taking a single Stream is accepted; First
            // throws if the type has none.
            var document = SvgDocumentType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .First(method => method.Name == "FromStream" &&
                        method.GetParameters().Length == 1 &&
                        method.GetParameters()[0].ParameterType == typeof(Stream))
                .Invoke(null, new object[] { streamData.MakeUndisposable() });
            // The caller's stream is rewound after parsing so it can be read again.
            streamData.Position = 0;
            if (fonts != null)
            {
                SvgDocumentType.GetProperty("FontCollection").GetSetMethod()
                    .Invoke(document, new object[] { fonts });
                SvgDocumentType.GetProperty("RestrictedFontLookup").GetSetMethod()
                    .Invoke(document, new object[] { true });
                // When fonts are supplied, font lookup is restricted to that collection, and the
                // fallback scope is set to the second value that Enum.GetValues returns for its
                // enum type.
                var array = Enum.GetValues(SvgDocumentType.GetProperty("FontFallbackScope").PropertyType);
                SvgDocumentType.GetProperty("FontFallbackScope").GetSetMethod()
                    .Invoke(document, new object[] { array.GetValue(1) });
            }

            // Measurement starts at the origin with 1440 as the second argument, and the resulting
            // box size becomes Size.
            var measureBox = (RectangleF)SvgDocumentType.GetMethod("Measure", new[] { typeof(PointF), typeof(float) })
                .Invoke(document, new object[] { PointF.Empty, 1440 });
            return new SvgImage(document, measureBox.Size);
        }
    }
}
