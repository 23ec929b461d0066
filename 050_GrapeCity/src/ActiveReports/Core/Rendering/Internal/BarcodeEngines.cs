/*
 * Wraps each barcode encoder in an engine that keeps one built encoder and rebuilds it only after
 * something changed. Engine setters and Init record changes in a dirty flag, and the options
 * objects created by the engine constructors receive the engine through SetNotify so their changes
 * are reported to it. Every member that reads a result, renders or measures first calls
 * EnsureEngine, which asks the subclass's CreateEngine for a fresh encoder configured from the
 * current options, hands it the value and check-digit flag and runs ConvertCode.
 */
using GrapeCity.ActiveReports.Rdl.Json.Design;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using GrapeCity.ActiveReports.BarCodes;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

    /// <summary>
    /// Base of the barcode engines; creates the encoder lazily and rebuilds it after any change.
    /// </summary>
    internal abstract class BarcodeEngineBase : IBarCode, IValueChangeListener
    {
        private string m_Value = string.Empty;
        private byte[] m_BinaryValue;
        private bool m_CheckDigit = true;
        /// <summary>
        /// Set by every change and cleared only when EnsureEngine finishes a build; together with a
        /// null m_Barcode it decides whether a build is needed.
        /// </summary>
        private bool m_IsDirty;
        private BarcodeBase m_Barcode;
        /// <summary>
        /// Null for engines whose constructor creates no options object, such as AsciiEngine and
        /// the numbered Gs1CompositeEngine classes.
        /// </summary>
        protected BarCodeOptionsBase barCodeOptions;
        private GS1CompositeType m_GS1CompositeType;
        private bool m_IsAutoModuleSize = true;
        private double m_FixedModuleSize;
        /// <summary>
        /// Decides in EnsureEngine whether the encoder receives m_BinaryValue or m_Value.
        /// </summary>
        private BarEngine.EncodingMode m_Mode;

        /// <summary>
        /// Creates the encoder for the current settings.
        /// </summary>
        protected abstract BarcodeBase CreateEngine();

        /// <summary>
        /// Each reader builds or rebuilds the encoder first, so the result reflects the latest
        /// value and settings.
        /// </summary>
        public string Data
        {
            get
            {
                EnsureEngine();
                return m_Barcode.ProcessedValue;
            }
        }

        public string CaptionLabel
        {
            get
            {
                EnsureEngine();
                return m_Barcode.Label;
            }
        }

        public bool HasFnc1Support
        {
            get
            {
                EnsureEngine();
                return m_Barcode.HasFnc1Support;
            }
        }

        public BarCodeOptionsBase Options => barCodeOptions;

        public GS1CompositeType GS1CompositeType
        {
            get => m_GS1CompositeType;
            set
            {
                if (m_GS1CompositeType == value)
                    return;

                m_GS1CompositeType = value;
                MarkDirty(this);
            }
        }

        public bool IsAutoModuleSize
        {
            get => m_IsAutoModuleSize;
            set
            {
                if (m_IsAutoModuleSize == value)
                    return;

                m_IsAutoModuleSize = value;
                MarkDirty(this);
            }
        }

        public double FixedModuleSize
        {
            get => m_FixedModuleSize;
            set
            {
                // double.Epsilon is the smallest positive double, so in practice only an exact
                // match counts as unchanged.
                if (Math.Abs(m_FixedModuleSize - value) < double.Epsilon)
                    return;

                m_FixedModuleSize = value;
                MarkDirty(this);
            }
        }

        public BarEngine.EncodingMode Mode
        {
            get => m_Mode;
            set
            {
                if (m_Mode == value)
                    return;

                m_Mode = value;
                MarkDirty(this);
            }
        }

        public byte[] BinaryData
        {
            get
            {
                EnsureEngine();
                return m_Barcode.BinaryValue;
            }
        }

        public void Init(byte[] binaryValue, bool checkDigit)
        {
            // Arrays are compared by reference, so passing the same array instance again with the
            // same flag does not trigger a rebuild even if its contents changed.
            if (m_BinaryValue == binaryValue && m_CheckDigit == checkDigit)
                return;

            m_BinaryValue = binaryValue;
            m_CheckDigit = checkDigit;
            MarkDirty(this);
        }

        public void Init(string value, bool checkDigit)
        {
            if (m_Value == value && m_CheckDigit == checkDigit)
                return;

            m_Value = value;
            m_CheckDigit = checkDigit;
            MarkDirty(this);
        }

        public void Render(IDrawingDevice dc, PointF location)
        {
            EnsureEngine();
            m_Barcode.Render(dc, location);
        }

        /// <summary>
        /// An empty desired size reaches the encoder as a clip size of -1 by -1; a width of -1 from
        /// the encoder is replaced by the desired width, which is 0 when the desired size is empty.
        /// </summary>
        public SizeF CalculateSize(SizeF desiredSize)
        {
            EnsureEngine();
            m_Barcode.ClipSize = desiredSize.IsEmpty ? new SizeF(-1f, -1f) : desiredSize;
            var size = m_Barcode.CalculateSize();
            if (size.Width == -1f)
                size.Width = desiredSize.Width;

            // The desired size is returned only when both dimensions are within 0.005 of the
            // computed size; example: desired 2.0 x 1.0 with computed 2.003 x 1.0 gives 2.0 x 1.0,
            // while computed 2.01 x 1.0 is returned as is.
            if (desiredSize == SizeF.Empty ||
                Math.Abs(desiredSize.Width - size.Width) > 0.005 ||
                Math.Abs(desiredSize.Height - size.Height) > 0.005)
                return size;

            return desiredSize;
        }

        /// <summary>
        /// Receives change reports from the registered options object; the sender is ignored.
        /// </summary>
        void IValueChangeListener.ChangeValue(object sender)
        {
            MarkDirty(this);
        }

        private void MarkDirty(object sender)
        {
            m_IsDirty = true;
        }

        internal void EnsureEngine()
        {
            // Reuses the existing encoder when nothing changed; otherwise the old encoder is
            // discarded and a new one built.
            if (m_Barcode != null && !m_IsDirty)
                return;

            // Kept set while building and cleared only at the end; if a step below throws, the
            // encoder is rebuilt on next use.
            m_IsDirty = true;
            // CreateEngine reads the options at this moment; the module-size settings then come
            // from the engine's own properties.
            m_Barcode = CreateEngine();
            m_Barcode.IsAutoModuleSize = IsAutoModuleSize;
            m_Barcode.FixedMoudleSize = FixedModuleSize;

            // With QR options and Connection on, the text value is split using settings
            // CreateEngine already placed on the encoder, such as ForceBinaryMode; more than 16
            // segments raises OverConnection before any value is set.
            var qrOptions = Options as QRCodeOptions;
            if (qrOptions != null && qrOptions.Connection)
            {
                var qrEngine = m_Barcode as QrCodeEngineBase;
                IList<string> segments = QrSegmentSplitter.SplitSegments(m_Value,
                    (GrapeCity.ActiveReports.BarCodes.GC.QrCodeVersion)qrOptions.Version,
                    qrOptions.ErrorLevel, qrOptions.Encoding, qrEngine.ForceBinaryMode);
                if (segments.Count > 16)
                    throw new BarCodeException(BarCodeException.ErrorCodes.OverConnection);

                qrEngine.Segments = segments;
            }

            // Only one of the two inputs reaches the encoder, chosen by Mode; ConvertCode runs
            // after value and check digit are set.
            if (Mode == BarEngine.EncodingMode.Binary)
                m_Barcode.BinaryValue = m_BinaryValue;
            else
                m_Barcode.Value = m_Value;

            m_Barcode.CheckDigit = m_CheckDigit;
            m_Barcode.ConvertCode();
            m_IsDirty = false;
        }
    }

    internal class Code49Engine : BarcodeEngineBase
    {
        public Code49Engine()
        {
            // The options object reports its setter changes to this engine, so changing Grouping
            // or Group leads to a rebuild; the other constructors follow the same pattern.
            var options = new Code49Options();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var engine = new Code49Encoder();
            var options = (Code49Options)Options;
            engine.Grouping = options.Grouping;
            engine.GroupNo = options.Group;
            // Code49 text is always encoded as ASCII, whatever the options.
            engine.Encoding = Encoding.ASCII;
            return engine;
        }
    }

    internal class AsciiEngine : BarcodeEngineBase
    {
        /// <summary>
        /// No options object is created, so Options stays null here.
        /// </summary>
        protected override BarcodeBase CreateEngine()
            => new AsciiBarcodeEngine { Encoding = Encoding.ASCII };
    }

    internal class Pdf417Engine : BarcodeEngineBase
    {
        public Pdf417Engine()
        {
            var options = new PDF417Options();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        /// <summary>
        /// Copies every PDF417 option as stored, including -1 for an unset column, row or error
        /// level.
        /// </summary>
        protected override BarcodeBase CreateEngine()
        {
            var engine = new Pdf417Barcode();
            var options = (PDF417Options)Options;
            engine.ErrorLevel = options.ErrorLevel;
            engine.Col = options.Column;
            engine.Row = options.Row;
            engine.Type = options.Type;
            engine.Encoding = options.Encoding;
            return engine;
        }
    }

    internal class QrCodeEngine : BarcodeEngineBase
    {
        /// <summary>
        /// Kept with its concrete QR type so GetEncodedBytes can call GetBytes; after a build it is
        /// the same object the base class holds.
        /// </summary>
        private QrCodeEngineBase m_QrEngine;

        public QrCodeEngine()
        {
            var options = new QRCodeOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected void ApplyOptions(QrCodeEngineBase engine, QRCodeOptions options)
        {
            // Does nothing when either argument is null; ForceBinaryMode follows the engine's Mode
            // and is read back by EnsureEngine when splitting segments.
            if (engine == null || options == null)
                return;

            engine.ErrorLevel = options.ErrorLevel;
            engine.Version = options.Version;
            engine.Mask = options.Mask;
            engine.Connection = options.Connection;
            engine.ConnectionNo = options.ConnectionNumber;
            engine.Encoding = options.Encoding;
            engine.ForceBinaryMode = Mode == BarEngine.EncodingMode.Binary;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (QRCodeOptions)Options;
            // Model1 selects the Model 1 encoder; any other model gets the Model 2 encoder.
            if (options.Model == QRCodeModel.Model1)
                m_QrEngine = new QrCodeModel1Engine();
            else
                m_QrEngine = new QrCodeModel2Engine();

            ApplyOptions(m_QrEngine, options);
            return m_QrEngine;
        }

        internal byte[] GetEncodedBytes()
        {
            // Builds or rebuilds the encoder through EnsureEngine, which sets the value and runs
            // ConvertCode.
            EnsureEngine();

            // Non-null here because EnsureEngine has run CreateEngine at least once on this
            // instance.
            return m_QrEngine.GetBytes();
        }
    }

    internal class QrCodeSingleEngine : BarcodeEngineBase
    {
        public QrCodeSingleEngine()
        {
            var options = new QRCodeOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (QRCodeOptions)Options;
            // Connection is forced to false whatever the options say, and no connection number is
            // passed; the other QR settings are copied as in QrCodeEngine.
            return new Gs1Encoder
            {
                ErrorLevel = options.ErrorLevel,
                Version = options.Version,
                Mask = options.Mask,
                Connection = false,
                Encoding = options.Encoding,
                ForceBinaryMode = Mode == BarEngine.EncodingMode.Binary
            };
        }
    }

    internal class MicroQrCodeEngine : BarcodeEngineBase
    {
        public MicroQrCodeEngine()
        {
            var options = new MicroQRCodeOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (MicroQRCodeOptions)Options;
            // The code page is passed as a number rather than an Encoding.
            return new MicroQrEngine
            {
                ErrorLevel = options.ErrorLevel,
                Version = options.Version,
                Mask = options.Mask,
                EncodingCodePage = options.EncodingCodePage
            };
        }
    }

    internal class MaxiCodeEngine : BarcodeEngineBase
    {
        public MaxiCodeEngine()
        {
            var options = new MaxiCodeOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (MaxiCodeOptions)Options;
            return new MaxiCodeBarcodeEngine { Mode = options.Mode };
        }
    }

    internal class Code128Engine : BarcodeEngineBase
    {
        public Code128Engine()
        {
            var options = new Code128Options();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (Code128Options)Options;
            var engine = new Code128BarcodeEngine();
            // Custom resolution applies only when both Dpi and ModuleSize are non-zero, and
            // BarAdjust only with it; example: Dpi 300 with ModuleSize 0 falls back to 96 dpi,
            // InnerModuleSize -1 and BarAdjustX 0.
            if (options.Dpi != 0 && options.ModuleSize != 0)
            {
                engine.DpiX = engine.DpiY = options.Dpi;
                engine.InnerModuleSize = options.ModuleSize;
                engine.BarAdjustX = options.BarAdjust;
            }
            else
            {
                engine.DpiX = engine.DpiY = 96;
                engine.InnerModuleSize = -1d;
                engine.BarAdjustX = 0;
            }
            // MinHeight and ASCII encoding are set the same way in both branches.
            engine.MinHeight = -1d;
            engine.Encoding = Encoding.ASCII;
            return engine;
        }
    }

    internal class Gs1CompositeEngine1 : BarcodeEngineBase
    {
        /// <summary>
        /// The composite type comes from the engine's own GS1CompositeType property, whose setter
        /// marks the engine dirty.
        /// </summary>
        protected override BarcodeBase CreateEngine()
            => new Gs1CompositeEncoder1 { GS1CompositeType = GS1CompositeType, Encoding = Encoding.ASCII };
    }

    internal class Gs1CompositeEngine2 : BarcodeEngineBase
    {
        protected override BarcodeBase CreateEngine()
            => new Gs1CompositeEncoder2 { GS1CompositeType = GS1CompositeType, Encoding = Encoding.ASCII };
    }

    internal class Gs1CompositeEngine3 : BarcodeEngineBase
    {
        protected override BarcodeBase CreateEngine()
            => new Gs1CompositeEncoder3 { GS1CompositeType = GS1CompositeType, Encoding = Encoding.ASCII };
    }

    internal class Gs1CompositeEngine4 : BarcodeEngineBase
    {
        protected override BarcodeBase CreateEngine()
            => new Gs1CompositeEncoder4 { GS1CompositeType = GS1CompositeType, Encoding = Encoding.ASCII };
    }

    internal class Gs1CompositeEngine5 : BarcodeEngineBase
    {
        protected override BarcodeBase CreateEngine()
            => new Gs1CompositeEncoder5 { GS1CompositeType = GS1CompositeType, Encoding = Encoding.ASCII };
    }

    internal class RssExpandedStackedEngine : BarcodeEngineBase
    {
        public RssExpandedStackedEngine()
        {
            var options = new RssExpandedStackedOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (RssExpandedStackedOptions)Options;
            // RowCount comes from the options, with a fixed MinHeight of 1 and ASCII text.
            return new RssExpandedStackedBarcodeEngine
            {
                GS1CompositeType = GS1CompositeType,
                MinHeight = 1d,
                Encoding = Encoding.ASCII,
                RowCount = options.RowCount
            };
        }
    }

    internal class Gs1CompositeEngine6 : BarcodeEngineBase
    {
        protected override BarcodeBase CreateEngine()
            => new Gs1CompositeEncoder6 { GS1CompositeType = GS1CompositeType, Encoding = Encoding.ASCII };
    }

    internal class DataMatrixEngine : BarcodeEngineBase
    {
        public DataMatrixEngine()
        {
            var options = new DataMatrixOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (DataMatrixOptions)Options;
            DataMatrixBaseEncoder engine;
            // Any mode other than ECC200 gets the ECC 000-140 encoder; all settings, including
            // sizes for both modes, are copied either way.
            if (options.EccMode != DataMatrixEccMode.ECC200)
                engine = new DataMatrixEcc000Encoder();
            else
                engine = new DataMatrixEcc200Encoder();

            engine.Ecc200SymbolSize = options.Ecc200SymbolSize;
            engine.Ecc000_140SymbolSize = options.Ecc000_140SymbolSize;
            engine.Ecc200EncodingMode = options.Ecc200EncodingMode;
            engine.EccMode = options.EccMode;
            engine.FileIdentifier = options.FileIdentifier;
            engine.StructuredAppend = options.StructuredAppend;
            engine.StructureNumber = options.StructureNumber;
            engine.Encoding = options.Encoding;
            return engine;
        }
    }

    internal class DataMatrixFixedEngine : BarcodeEngineBase
    {
        public DataMatrixFixedEngine()
        {
            var options = new DataMatrixOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (DataMatrixOptions)Options;
            // Same settings as DataMatrixEngine, but always this single encoder type regardless of
            // EccMode.
            return new DataMatrixFixedEncoder
            {
                Ecc200SymbolSize = options.Ecc200SymbolSize,
                Ecc000_140SymbolSize = options.Ecc000_140SymbolSize,
                Ecc200EncodingMode = options.Ecc200EncodingMode,
                EccMode = options.EccMode,
                FileIdentifier = options.FileIdentifier,
                StructuredAppend = options.StructuredAppend,
                StructureNumber = options.StructureNumber,
                Encoding = options.Encoding
            };
        }
    }

    internal class MicroPdf417Engine : BarcodeEngineBase
    {
        public MicroPdf417Engine()
        {
            var options = new MicroPDF417Options();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var engine = new MicroPdf417Encoder2();
            var options = (MicroPDF417Options)Options;
            engine.CompactionMode = options.CompactionMode;
            engine.FileID = options.FileID;
            engine.SegmentCount = options.SegmentCount;
            engine.SegmentIndex = options.SegmentIndex;
            engine.SymbolVersion = options.Version;
            // The Encoding is looked up from the code page on every build, so an unsupported code
            // page makes EnsureEngine throw.
            engine.Encoding = Encoding.GetEncoding(options.EncodingCodePage);
            return engine;
        }
    }

    internal class Gs1CompositeColumnEngine : BarcodeEngineBase
    {
        /// <summary>
        /// Fixed at construction and passed to the encoder's constructor on every build.
        /// </summary>
        private readonly int m_Column;

        public Gs1CompositeColumnEngine(int column)
        {
            m_Column = column;
            // CreateEngine reads only the column, not the options object created here.
            var options = new GS1CompositeOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
            => new CompositeBarcode(m_Column) { Encoding = Encoding.ASCII };
    }

    internal class Gs1CompositeColumnEngineAlt : BarcodeEngineBase
    {
        private readonly int m_Column;

        public Gs1CompositeColumnEngineAlt(int column)
        {
            m_Column = column;
            var options = new GS1CompositeOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        /// <summary>
        /// Same as Gs1CompositeColumnEngine, but builds a MicroPdf417Barcode for the column.
        /// </summary>
        protected override BarcodeBase CreateEngine()
            => new MicroPdf417Barcode(m_Column) { Encoding = Encoding.ASCII };
    }

    internal class AztecEngine : BarcodeEngineBase
    {
        public AztecEngine()
        {
            var options = new AztecOptions();
            options.SetNotify(this);
            barCodeOptions = options;
        }

        protected override BarcodeBase CreateEngine()
        {
            var options = (AztecOptions)Options;
            // Error correction, layers and encoding are copied from the options on each build.
            return new AztecBarcodeEngine
            {
                ErrorCorrection = options.ErrorCorrection,
                Layers = options.Layers,
                Encoding = options.Encoding
            };
        }
    }
}
