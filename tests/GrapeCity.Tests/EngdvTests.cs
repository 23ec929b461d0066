using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using Xunit;
using ZXing.Common;
using ZXing.QrCode.Internal;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The engine's visual components that run outside the engine group: the QR code encoder
    /// (Model 2, BarCodeEncoderBase on IQrCodeEncoder) gives the module matrix of a value, which
    /// ZXing.Net's QR decoder reads back.
    /// </summary>
    public class EngdvTests
    {
        [Fact]
        public void QrCode_EncodesATextThatADecoderReadsBack()
        {
            var encoder = Encoder("HELLO WORLD", QRCodeErrorLevel.M, -1);
            var modules = (byte[])Invoke(encoder, "GetBitmapData");

            // Eleven alphanumeric characters fit version 1 (21 x 21) at level M.
            Assert.Equal(21 * 21, modules.Length);
            Assert.Equal(1, Get(encoder, "Version"));
            Assert.Equal("HELLO WORLD", Decode(modules));
        }

        [Fact]
        public void QrCode_LongValueUsesTwoBlockGroupsAndTheVersionInformation()
        {
            var text = "the quick brown fox jumps over the lazy dog, " + new string('x', 120);
            var encoder = Encoder(text, QRCodeErrorLevel.Q, -1);
            Set(encoder, "Mask", QRCodeMask.Mask011);
            var modules = (byte[])Invoke(encoder, "GetBitmapData");

            // Byte mode, 165 bytes at level Q: version 11 (version 10 holds 154), whose blocks come in two sizes.
            Assert.Equal(11, Get(encoder, "Version"));
            Assert.Equal(text, Decode(modules));
        }

        [Fact]
        public void QrCode_ValueTooLongForTheFixedVersionIsRefused()
        {
            var encoder = Encoder(new string('7', 60), QRCodeErrorLevel.H, 1);
            var error = Assert.Throws<TargetInvocationException>(() => Invoke(encoder, "GetBitmapData"));
            Assert.Equal(BarCodeException.ErrorCodes.TooBigValue, Assert.IsType<BarCodeException>(error.InnerException).ErrorCode);
        }

        [Fact]
        public void Gs1Composite_LotNumberStartingWith10KeepsItsFirstDigits()
        {
            // AI 10 with lot 10AB and AI 10 with lot AB are two different values.
            Assert.NotEqual(CompositeBars("1010AB"), CompositeBars("10AB"));
        }

        [Fact]
        public void BonneMapProjection_CenteredOnTheEquatorGivesDegrees()
        {
            var assembly = typeof(BarcodeUtils).Assembly;
            var projections = assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.Projections", true);
            var transform = projections.GetMethod("Create").Invoke(null, new object[] { GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapProjection.Bonne, 0f, 0f });
            var points = (System.Collections.Generic.IEnumerable<System.Drawing.PointF>)assembly
                .GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.IPointTransform", true)
                .GetMethod("Transform").Invoke(transform, new object[] { new[] { new System.Drawing.PointF(90, 0) } });

            // On the equator the sinusoidal form keeps the longitude: 90 degrees east stays 90.
            Assert.Equal(90f, System.Linq.Enumerable.First(points).X, 3);
        }

        [Fact]
        public void CurveLength_OfAStraightLineTakesTheLastSampleAtTheRangeEnd()
        {
            var assembly = typeof(BarcodeUtils).Assembly;
            var length = assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.CurveExtremums", true)
                .GetMethod("Length", new[] { typeof(Func<float, System.Drawing.PointF>), typeof(float), typeof(float), typeof(int) })
                .Invoke(null, new object[] { (Func<float, System.Drawing.PointF>)(x => new System.Drawing.PointF(x, 0)), 0f, 1f, 9 });

            // Nine inner samples split 0 to 1 into ten steps of 0.1; the line sampled up to 1 is 1 long.
            Assert.Equal(1f, (float)length, 4);
        }

        [Fact]
        public void RenkoBoxes_TooManyBoxesGrowTheBoxSizeToTheLimit()
        {
            var assembly = typeof(BarcodeUtils).Assembly;
            var series = Activator.CreateInstance(assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.RangeSeries", true), 0d, 20000d, 20000d);
            var arguments = new object[] { series, 10f, null, null };
            assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.PointAndFigureRenderer", true)
                .GetMethod("ComputeBoxes", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, arguments);

            // A rise of 20000 in boxes of 10 makes 2000 boxes, past the limit of 1000: the box size doubles to 20.
            Assert.Equal(1000, ((System.Collections.ICollection)arguments[2]).Count);
        }

        [Fact]
        public void NiceNumber_RoundedStepGrowsWithTheFraction()
        {
            var nice = typeof(BarcodeUtils).Assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.RenderHelpers", true)
                .GetMethod("CalculateNiceNumber");

            // A fraction of 1.6 rounds to 2 and the larger 2.7 to 2.5, not the other way round.
            Assert.Equal(2.0, (double)nice.Invoke(null, new object[] { 1.6, true }), 6);
            Assert.Equal(2.5, (double)nice.Invoke(null, new object[] { 2.7, true }), 6);
        }

        [Fact]
        public void ScaledMapPolygon_MovesByItsOffsetUnscaled()
        {
            var assembly = typeof(BarcodeUtils).Assembly;
            var square = new GeoPolygon(new[] { new GeoLinearRing(new[] { new GeoPoint(0, 0), new GeoPoint(10, 0), new GeoPoint(10, 10), new GeoPoint(0, 10), new GeoPoint(0, 0) }) });
            var shadow = new Length("1pt");
            var style = Fake<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle>.Of(new Dictionary<string, Func<object[], object>> { ["ShadowOffset"] = a => shadow });
            var element = Fake<IMapPolygonElement>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["Shape"] = a => square, ["ScaleFactor"] = a => 2d, ["OffsetX"] = a => 5d, ["OffsetY"] = a => 0d,
                ["Style"] = a => style, ["ShadowIntensity"] = a => 50d, ["Transparency"] = a => 0d,
            });
            PathEx drawn = null;
            var canvas = Fake<GrapeCity.ActiveReports.Drawing.IDrawingCanvas>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["CreateSolidBrush"] = a => null, ["DrawAndFillPath"] = a => { drawn = (PathEx)a[2]; return null; },
            });
            var device = Fake<GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice>.Of(new Dictionary<string, Func<object[], object>> { ["Canvas"] = a => canvas });
            var identity = Activator.CreateInstance(assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.MatrixTransform", true), System.Numerics.Matrix3x2.Identity);
            var renderer = Activator.CreateInstance(assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.PolygonElementRenderer", true), element);
            var shadowLevel = Enum.ToObject(assembly.GetType("GrapeCity.ActiveReports.Rendering.Components.Map.MapLayerLevel", true), 0);
            renderer.GetType().GetMethod("Render").Invoke(renderer, new[] { device, identity, shadowLevel });

            // Scaled by 2 about its centre the square spans -5 to 15; moved by 5 it spans 0 to 20, and the shadow shifts that.
            Assert.Equal(0f + shadow.ToTwips(), drawn.PathPoints.Min(p => p.X), 3);
            Assert.Equal(20f + shadow.ToTwips(), drawn.PathPoints.Max(p => p.X), 3);
        }

        // An interface whose members answer from a table by name (a property by its name, without "get_").
        private sealed class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> _members;
            private Fake(Dictionary<string, Func<object[], object>> members) : base(typeof(T)) => _members = members;
            public static T Of(Dictionary<string, Func<object[], object>> members) => (T)new Fake<T>(members).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
                return _members.TryGetValue(name, out var member)
                    ? new ReturnMessage(member(call.Args), null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }

        private static string CompositeBars(string value)
        {
            var type = typeof(BarcodeUtils).Assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.Gs1CompositeEncoder", true);
            var encoder = Activator.CreateInstance(type, true);
            type.GetProperty("Encoding").SetValue(encoder, System.Text.Encoding.ASCII);
            type.GetProperty("CCA_Value").SetValue(encoder, value);
            Invoke(encoder, "CodeConv");
            var bars = (bool[,])Invoke(encoder, "DrawBar");
            var text = new System.Text.StringBuilder();
            foreach (var bar in bars)
                text.Append(bar ? '1' : '0');
            return text.ToString();
        }

        private static object Encoder(string value, QRCodeErrorLevel level, int version)
        {
            var type = typeof(BarcodeUtils).Assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.BarCodeEncoderBase", true);
            var encoder = Activator.CreateInstance(type, true);
            Set(encoder, "ErrorLevel", level);
            Set(encoder, "Version", version);
            type.GetProperty("Value").SetValue(encoder, value);
            return encoder;
        }

        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field).SetValue(target, value);

        private static object Get(object target, string field) => target.GetType().GetField(field).GetValue(target);

        private static object Invoke(object target, string method) => target.GetType().GetMethod(method).Invoke(target, null);

        private static string Decode(byte[] modules)
        {
            int size = (int)Math.Sqrt(modules.Length);
            var matrix = new BitMatrix(size);
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    if (modules[y * size + x] == 1)
                        matrix[x, y] = true;
            return new Decoder().decode(matrix, null).Text;
        }
    }
}
