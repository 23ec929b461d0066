/*
 * Defines the exception thrown while encoding barcodes and the option objects that renderers read
 * when they build encoders. Each options class keeps its settings in private fields and checks
 * ranges in its property setters. After a real change, a setter calls NotifyChangeValue, which
 * tells the owner registered through SetNotify that the barcode must be encoded again. Options
 * also round-trip through strings: the string constructors parse the text that ToString writes,
 * and Equals compares those texts. Clone copies settings into a new instance through the public
 * setters, so the copy has no owner to notify.
 */
using  System;
using  System.Collections.Generic;
using  System.ComponentModel;
using  System.Data;
using  System.Text;
using  System.Xml;
using  GrapeCity.ActiveReports.Core.Rendering.Internal;
using  GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils;
using  System.Runtime.Serialization;
namespace  GrapeCity.ActiveReports.BarCodes
{
    /// <summary>バーコードのエンコード時にスローされる例外</summary>
    [Serializable]
    public sealed class BarCodeException : Exception
    {
        /// <summary>
        /// Each member name is also the resource key that Message looks up, so renaming a member
        /// changes which localized text is shown.
        /// </summary>
        public enum ErrorCodes
        {
            HaveNoValue, //"バーコード値不正(ゼロ長)"
            IncorrectValueLength, // "バーコードデータの長さが異なっています。"
            BadValue, // "バーコードデータエラー"
            TooBigValue, //"エンコードサイズオーバー"
            NoMoreGroup, //"空きグループがありません。"
            ParameterError, //"パラメータが不正です。"
            NoMoreConnection, // "空き連番がありません。"
            OverConnection, //"使用のできない連番値です。"
            Code49GroupNo,
            PDF417ErrorLevel,
            PDF417Col,
            PDF417Row,
            QRCodeModel1Version,
            QRCodeModel2Version,
            QRCodeConnectionNo,
            RSSExpandedStackedCount,
            DataMatrixStructureNumber,
            DataMatrixFileIdentifier,
            MicroPDF417SegmentIndex,
            MicroPDF417SegmentCount,
            MicroPDF417SegmentIndexCount,
            MicroPDF417FileID,
            MicroPDF417CompactionMode,
            Code128Selector,
            NoEncoding,
            AztecErrorCorrection,
            AztecLayers,
        }

        /// <summary>
        /// Reads the code back from the Data dictionary, where the constructors store it as the
        /// member name, and turns that text into the enum value again with Enum.Parse.
        /// </summary>
        public ErrorCodes ErrorCode
        {
            get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), this.Data["ErrorCode"].ToString()); }
        }

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public BarCodeException() { }
        public BarCodeException(ErrorCodes errorCode)
        {
            this.Data["ErrorCode"] = errorCode.ToString();
        }
        /// <summary>
        /// The arguments are kept in Data and applied only when Message is read, so formatting
        /// happens at read time with the resource string found then.
        /// </summary>
        public BarCodeException(ErrorCodes errorCode, params object[] messageFormatArgs)
        {
            this.Data["ErrorCode"] = errorCode.ToString();
            this.Data["MessageFormattingArguments"] = messageFormatArgs;
        }

        protected BarCodeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public override string Message
        {
            get
            {
                // The resource string is found by the error code's name; when it is null or empty,
                // the bare code name is returned and any stored arguments are ignored.
                string msg = GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Barcode.Resources.Resources.ResourceManager.GetString(this.ErrorCode.ToString());
                if (string.IsNullOrEmpty(msg))
                {
                    return this.ErrorCode.ToString();
                }
                else
                {
                    // Stored arguments fill placeholders such as {0} in the resource string;
                    // without them the string is returned unchanged.
                    if (this.Data.Contains("MessageFormattingArguments"))
                    {
                        msg = string.Format(msg, (object[])this.Data["MessageFormattingArguments"]);
                    }
                    return msg;
                }
            }
        }
    }

    /// <summary>
    /// Base for the options classes: it holds the single change listener and the shared default
    /// encoding that PDF417Options compares against to decide whether an encoding is the default
    /// one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never),
    Browsable(false)]
    public abstract class BarCodeOptionsBase : ICloneable
    {
        static BarCodeOptionsBase()
        {
            DEFAULT_ENCODING = BarcodeConstants.BarCodeEncodingDefault;
        }

        public static readonly System.Text.Encoding DEFAULT_ENCODING;

        /// <summary>
        /// Normally the renderer that created the options; while it is null, changes are not
        /// reported to anyone.
        /// </summary>
        private IValueChangeable m_Notify = null;

        internal void SetNotify(IValueChangeable notify)
        {
            m_Notify = notify;
        }

        /// <summary>
        /// The setters shown call this only after the stored value has actually changed, so
        /// assigning the same value does not mark the listener dirty.
        /// </summary>
        protected void NotifyChangeValue()
        {
            if (m_Notify != null)
            {
                m_Notify.ChangeValue(this);
            }
        }

        public abstract object Clone();

    }

    /// <summary>Code49オプション</summary>
    #region ImplementCode

    public class Code49Options : BarCodeOptionsBase
    {
        /// <summary>インスタンスの初期化</summary>
        public Code49Options()
        {
            m_Grouping = false;
            m_GroupNo = 0;
        }
        /// <summary>
        /// Accepts text such as "Group=3", with the prefix matched case-insensitively, which turns
        /// grouping on with group 3. Empty text, text of six characters or fewer, or any other
        /// prefix keeps the defaults. A non-numeric tail makes int.Parse throw, and a number
        /// outside 0 to 8 makes the Group setter throw.
        /// </summary>
        public Code49Options(string str)
            : this()
        {
            if (string.IsNullOrEmpty(str)) return;

            if (str.Length <= 6 || !str.StartsWith("group=", StringComparison.OrdinalIgnoreCase)) return;

            // Grouping must be on before Group is assigned, because the Group setter discards the
            // value and keeps 0 while grouping is off.
            m_Grouping = true;
            this.Group = int.Parse(str.Substring(6), System.Globalization.CultureInfo.CurrentCulture);
        }

        #region プライベート変数

        private bool m_Grouping;
        private int m_GroupNo;
        #endregion

        /// <summary>
        /// Two instances are equal when their ToString texts match, so any two options with
        /// grouping off compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && obj.ToString() == this.ToString();
        }

        /// <summary>
        /// Produces the text that the string constructor parses: grouping on with group 5 gives
        /// "Group=5", and grouping off gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (m_Grouping == false) return string.Empty;

            return "Group=" + m_GroupNo.ToString();
        }

        #region プロパティ

        [NotifyParentProperty(true),
        DefaultValue(false)]
        public bool Grouping
        {
            get { return m_Grouping; }
            set
            {
                if (m_Grouping == value) return;
                m_Grouping = value;
                // Turning grouping off also clears the group number, which keeps the rule that the
                // number can be nonzero only while grouping is on.
                if (m_Grouping == false)
                {
                    m_GroupNo = 0;
                }
                this.NotifyChangeValue();
            }
        }
        /// <summary>グループ番号</summary>
        [NotifyParentProperty(true),
        DefaultValue(0)]
        public int Group
        {
            get { return m_GroupNo; }
            set
            {
                // With grouping on, only 0 to 8 are accepted and anything else throws
                // Code49GroupNo. With grouping off, every assignment collapses to 0; for example,
                // setting 4 leaves 0.
                if (m_Grouping == true)
                {
                    if (m_GroupNo == value) return;
                    if (value < 0 || value > 8)
                    {
                        throw new BarCodeException(BarCodeException.ErrorCodes.Code49GroupNo);
                    }
                    m_GroupNo = value;
                }
                else
                {
                    if (m_GroupNo == 0) return;
                    m_GroupNo = 0;
                }
                this.NotifyChangeValue();
            }
        }

        #endregion

        public override object Clone()
        {
            Code49Options option = this;
            Code49Options result = new Code49Options();
            // Grouping is copied first so that the copy's Group setter accepts the value instead
            // of forcing it to 0.
            result.Grouping = option.Grouping;
            result.Group = option.Group;
            return result;
        }
    }

    #endregion

    /// <summary>Code128オプション</summary>
    #region ImplementCode

    public class Code128Options : BarCodeOptionsBase
    {
        /// <summary>
        /// Name of the XML attribute that WriteXml creates and ReadXml looks for.
        /// </summary>
        internal const string CODE128 = "CODE128";
        internal const char FUNC1 = '\u2000';
        internal const char FUNC2 = '\u2001';
        internal const char FUNC3 = '\u2002';
        internal const char FUNC4 = '\u2003';

        /// <summary>インスタンスの初期化</summary>
        public Code128Options()
        {
            m_Dpi = 0;
            m_BarAdjust = 0;
            m_ModuleSize = 0;
        }

        public Code128Options(string options)
            : this()
        {
            PopulateOptions(options);
        }

        /// <summary>
        /// Stores the options as one attribute holding the ToString text, for example "300;2;5", or
        /// an empty value when all three settings are 0.
        /// </summary>
        public void WriteXml(XmlElement controlNode)
        {
            XmlAttribute attr = controlNode.OwnerDocument.CreateAttribute(CODE128);
            attr.Value = this.ToString();
            controlNode.Attributes.Append(attr);
        }

        /// <summary>
        /// Resets all three settings to 0 before reading, so a null node or an element without the
        /// attribute yields default options. The fields are written directly, so no change
        /// notification is sent.
        /// </summary>
        public void ReadXml(XmlNode controlNode)
        {
            m_Dpi = 0;
            m_BarAdjust = 0;
            m_ModuleSize = 0;
            if ((controlNode == null) || (controlNode.Attributes == null)) return;
            controlNode = controlNode.Attributes.GetNamedItem(CODE128);
            if (controlNode == null) return;
            string str = controlNode.Value as string;
            if (str == null) return;
            this.PopulateOptions(str);
        }

        #region プライベート変数

        /// <summary>
        /// A value of 0 means the setting is not given; ToString returns an empty string only when
        /// all three are 0.
        /// </summary>
        private int m_Dpi;
        private int m_BarAdjust;
        private int m_ModuleSize;

        #endregion

        #region プロパティ

        [DefaultValue(0)]
        public int Dpi
        {
            get { return m_Dpi; }
            set
            {
                if (m_Dpi == value) return;
                m_Dpi = value;
                this.NotifyChangeValue();
            }
        }

        [DefaultValue(0)]
        public int BarAdjust
        {
            get { return m_BarAdjust; }
            set
            {
                if (m_BarAdjust == value) return;
                m_BarAdjust = value;
                this.NotifyChangeValue();
            }
        }
        [DefaultValue(0)]
        public int ModuleSize
        {
            get { return m_ModuleSize; }
            set
            {
                if (m_ModuleSize == value) return;
                m_ModuleSize = value;
                this.NotifyChangeValue();
            }
        }
        /// <summary>
        /// Parses "Dpi;BarAdjust;ModuleSize" in that order with int.Parse under the current
        /// culture, so "300;2;5" sets 300, 2 and 5. Parsing stops at the first missing or
        /// non-numeric part: "300" sets only Dpi and leaves the other two as they were, because the
        /// exception is caught and ignored. No notification is sent.
        /// </summary>
        private void PopulateOptions(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            string[] parts = config.Split(';');
            try
            {
                this.m_Dpi = int.Parse(parts[0]);
                this.m_BarAdjust = int.Parse(parts[1]);
                this.m_ModuleSize = int.Parse(parts[2]);
            }
            catch (Exception)
            {

            }
        }
        #endregion

        /// <summary>
        /// Writes the three values separated by semicolons in the order PopulateOptions reads them;
        /// all zeros give an empty string, so default options write an empty XML value.
        /// </summary>
        public override string ToString()
        {
            if (m_Dpi == 0 && m_BarAdjust == 0 && m_ModuleSize == 0) return string.Empty;

            StringBuilder str = new StringBuilder();
            str.Append(m_Dpi);
            str.Append(";");
            str.Append(m_BarAdjust);
            str.Append(";");
            str.Append(m_ModuleSize);
            return str.ToString();
        }

        /// <summary>
        /// Equality by ToString text, so two all-zero instances are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && obj.ToString() == this.ToString();
        }
        public override object Clone()
        {
            Code128Options option = this;
            Code128Options result = new Code128Options();
            result.BarAdjust = option.BarAdjust;
            result.Dpi = option.Dpi;
            result.ModuleSize = option.ModuleSize;
            return result;
        }
    }

    #endregion

    /// <summary>PDF417オプション</summary>
    #region ImplementCode
    public class PDF417Options : BarCodeOptionsBase
    {
        /// <summary>インスタンスの初期化</summary>
        public PDF417Options()
        {
            // -1 marks Column, Row and ErrorLevel as not set, and ToString leaves unset values
            // out.
            m_Col = m_Row = m_ErrorLevel = -1;
            m_Type = PDF417Type.Normal;
            m_Encoding = DEFAULT_ENCODING;
        }
        /// <summary>
        /// Parses comma-separated entries such as
        /// "Col=5,Row=10,Err=2,Simple,EncodingCodePage=1252". Entries shorter than five characters
        /// are skipped. The first three letters choose the field case-insensitively, and the number
        /// is read from the fifth character on, after the key and one separator. Values go into the
        /// fields directly, without the range checks of the property setters. A non-numeric value
        /// makes int.Parse throw, and an unknown code page makes Encoding.GetEncoding throw.
        /// </summary>
        public PDF417Options(string str)
            : this()
        {
            if (string.IsNullOrEmpty(str)) return;
            string[] strs = str.Split(',');
            foreach (string s in strs)
            {
                if (s.Length < 5) continue;
                switch (s.Substring(0, 3).ToLower())
                {
                    case "col":
                        m_Col = int.Parse(s.Substring(4));
                        break;
                    case "row":
                        m_Row = int.Parse(s.Substring(4));
                        break;
                    case "err":
                        m_ErrorLevel = int.Parse(s.Substring(4));
                        break;
                    default:
                        if (s.Equals("simple", StringComparison.OrdinalIgnoreCase))
                        {
                            m_Type = PDF417Type.Simple;
                        }
                        else if (s.Length > 17 && s.StartsWith("encodingcodepage=", StringComparison.OrdinalIgnoreCase))
                        {
                            m_Encoding = System.Text.Encoding.GetEncoding(int.Parse(s.Substring(17)));
                        }
                        break;
                }
            }
        }

        #region ImplementCode
        #region プライベート変数

        private int m_ErrorLevel;
        private int m_Col;
        private int m_Row;
        private PDF417Type m_Type;
        private System.Text.Encoding m_Encoding;

        // 2006/6/1 修正BEGIN
        public override bool Equals(object obj)
        {
            return obj != null && obj.ToString() == this.ToString();
        }
        // 2006/6/1 修正END

        #endregion

        #region プロパティ

        /// <summary>ErrorLevel</summary>
        [NotifyParentProperty(true),
        DefaultValue(-1)]
        public int ErrorLevel
        {
            get { return m_ErrorLevel; }
            set
            {
                if (m_ErrorLevel == value) return;
                // -1 always passes and resets the level to not set. Any other value must be 0 to
                // 8; otherwise PDF417ErrorLevel is thrown and the old value is kept.
                if (value != -1)
                {
                    if ((value < 0) || (value > 8))
                    {
                        throw new BarCodeException(BarCodeException.ErrorCodes.PDF417ErrorLevel);
                    }
                }
                m_ErrorLevel = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>Column</summary>
        [NotifyParentProperty(true),
        DefaultValue(-1)]
        public int Column
        {
            get { return m_Col; }
            set
            {
                if (m_Col == value) return;
                // Accepts -1 or 1 to 30; for example, 31 throws PDF417Col and leaves the column
                // unchanged.
                if (value != -1)
                {
                    if ((value < 1) || (value > 30))
                    {
                        throw new BarCodeException(BarCodeException.ErrorCodes.PDF417Col);
                    }
                }
                m_Col = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>Row</summary>
        [NotifyParentProperty(true),
        DefaultValue(-1)]
        public int Row
        {
            get { return m_Row; }
            set
            {
                if (m_Row == value) return;
                // Accepts -1 or 3 to 90; for example, 2 throws PDF417Row and leaves the row
                // unchanged.
                if (value != -1)
                {
                    if ((value < 3) || (value > 90))
                    {
                        throw new BarCodeException(BarCodeException.ErrorCodes.PDF417Row);
                    }
                }
                m_Row = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>Type</summary>
        [NotifyParentProperty(true),
        DefaultValue(PDF417Type.Normal)]
        public PDF417Type Type
        {
            get { return m_Type; }
            set
            {
                if (m_Type == value) return;
                m_Type = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Exposes the encoding as a code page number. The setter builds a new Encoding with
        /// Encoding.GetEncoding, which throws for a code page the platform does not know and leaves
        /// the old encoding in place.
        /// </summary>
        [NotifyParentProperty(true),
        DefaultValue(65001)]
        public int EncodingCodePage
        {
            get
            {
                return m_Encoding.CodePage;
            }
            set
            {
                if (m_Encoding.CodePage == value)
                {
                    return;
                }
                m_Encoding = System.Text.Encoding.GetEncoding(value);
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Setting null restores DEFAULT_ENCODING. Encodings are compared by code page, so a
        /// different Encoding object with the same code page counts as no change and sends no
        /// notification.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal System.Text.Encoding Encoding
        {
            get
            {
                return m_Encoding;
            }
            set
            {
                if ((value == null && m_Encoding.CodePage == DEFAULT_ENCODING.CodePage) ||
                 (value != null && m_Encoding.CodePage == value.CodePage))
                {
                    return;
                }
                m_Encoding = value ?? DEFAULT_ENCODING;
                this.NotifyChangeValue();
            }
        }
        #endregion

        public override string ToString()
        {
            // When every value is at its default, including an encoding with the default code
            // page, the result is an empty string.
            if (m_Col == -1 && m_Row == -1 && m_ErrorLevel == -1 && m_Type == PDF417Type.Normal && m_Encoding.CodePage == DEFAULT_ENCODING.CodePage)
            {
                return string.Empty;
            }

            System.Text.StringBuilder str = new System.Text.StringBuilder();
            if (m_Col != -1)
            {
                str.Append(",Col=");
                str.Append(m_Col);
            }
            if (m_Row != -1)
            {
                str.Append(",Row=");
                str.Append(m_Row);
            }
            if (m_ErrorLevel != -1)
            {
                str.Append(",Err=");
                str.Append(m_ErrorLevel);
            }
            // Any type other than Normal is written as "Simple", the only type keyword the string
            // constructor recognizes.
            if (m_Type != PDF417Type.Normal)
            {
                str.Append(",Simple");
            }
            if (m_Encoding.CodePage != DEFAULT_ENCODING.CodePage)
            {
                str.Append(",EncodingCodePage=");
                str.Append(m_Encoding.CodePage);
            }

            // Each present part is written with a leading comma, and this removes the first one:
            // Col 5 with Simple gives ",Col=5,Simple", then "Col=5,Simple". The early return above
            // guarantees at least one part, so the builder is never empty here.
            str.Remove(0, 1);

            return str.ToString();
        }

        #endregion
        #region copy CloneMethod from other project (owner)
        public override object Clone()
        {
            PDF417Options option = this;
            PDF417Options result = new PDF417Options();
            result.Column = option.Column;
            result.ErrorLevel = option.ErrorLevel;
            result.Row = option.Row;
            result.Type = option.Type;
            // With the default code page the copy keeps its own DEFAULT_ENCODING, because the
            // setter sees no change; otherwise the copy holds the source's Encoding object.
            result.Encoding = option.Encoding;
            return result;
        }
        #endregion
    }
    //当社カスタマイズ 2005/09/25 PDF417オプション終了
    #endregion

}
