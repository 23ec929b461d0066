/*
 * Draws a Paid In/Out report page onto a Graphics surface and reads print formatting from an XML
 * format file. PaidInOutTable draws the title and condition lines first through
 * DrawHeaderCondition, which stores in nDataHeight the Y position where the body begins.
 * DrawDataBody then reads nDataHeight, so the header must be drawn first on the same instance, or
 * the body starts at the default 5. Every body row is laid out across four fixed column widths
 * that BodyDataWidth rebuilds for each row. Parser.CreateElement builds a Title or Table element
 * according to the XML node name. It fills in font, color and alignment from matching nodes under
 * root/format in a file whose path it keeps in a static field, and it reloads that file on every
 * lookup.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

using System.Xml;

// ================================================================= //
// =======================   帳票印刷プログラム   ====================== //
// ================================================================= //
namespace Teltavik.Slp.SlpClientTools
{
    /// <summary>
    /// 打印表格类
    /// </summary>
    public class PaidInOutTable
    {
        /// <summary>
        /// Column widths indexed by cell position, so each row passed to DrDataBodyTR may hold at
        /// most four cells.
        /// </summary>
        System.Collections.ArrayList _aDataWidth;

        const int nIniWidth = 10;//起始的X位置
        const int nIniHight = 10;//起始的Y位置
        /// <summary>
        /// Full table width; it equals the sum of the column widths set in BodyDataWidth (70 + 33 +
        /// 68 + 35 = 206).
        /// </summary>
        const int nWidth = 206;//表格的长度
        /// <summary>
        /// Y position where body rows start; DrawHeaderCondition writes it and DrawDataBody reads
        /// it.
        /// </summary>
        public int nDataHeight = 5;

        System.Drawing.Color color = System.Drawing.Color.Black;
        System.Drawing.Font _Headerfont = Teltavik.Slp.Utils.SlpUtils.GetReportFont ( 12.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);

        /// <summary>
        /// 構造器
        /// </summary>
        public PaidInOutTable()
        {
        }

        public void DrawHeaderCondition(System.Drawing.Graphics g, System.Collections.ArrayList _aHeader)
        {
            // Header text starts 5 units up and left of the nominal origin, at (5, 5).
            int _x = nIniWidth - 5;
            int _y = nIniHight - 5;

            System.Drawing.StringAlignment align = System.Drawing.StringAlignment.Near;
            for (int i = 0; i < _aHeader.Count; i++)
            {
                
                // Empty entries are skipped and do not advance Y; if entry 0 is empty, no title is
                // drawn and later entries use the header font.
                if ( _aHeader[i].ToString()=="" )
                {
                    continue;
                }
                // Entry 0 is the title, in 16pt bold in a box 10 high; the rest use a 12pt box 9
                // high but advance only 8. Example: a title plus two lines moves y 5 → 15 → 23 →
                // 31, so nDataHeight becomes 36.
                if (i == 0)
                {
                    System.Drawing.Font Titlefont = Teltavik.Slp.Utils.SlpUtils.GetReportFont(16f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
                    DrawTD(_x, _y, nWidth, 10, this.color, Titlefont, align, g, _aHeader[i].ToString());
                    _y += 10;
                }
                else
                {
                    DrawTD(_x, _y, nWidth, 9, this.color, _Headerfont, align, g, _aHeader[i].ToString());
                    _y += 8;
                }
            }
            // Leaves a 5-unit gap between the header block and the first body row.
            this.nDataHeight = _y + 5;
        }

        /// <summary>
        /// 描画商品信息
        /// </summary>
        /// <param name="g">Graphic对象</param>
        /// <param name="_aDataBody"></param>
        public void DrawDataBody(System.Drawing.Graphics g, System.Collections.ArrayList _aDataBody, bool adHeader)
        {
            int _x = nIniWidth - 5;
            int _y = this.nDataHeight;
            System.Drawing.Font font00 = Teltavik.Slp.Utils.SlpUtils.GetReportFont ( 11.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            System.Drawing.StringAlignment align = System.Drawing.StringAlignment.Near;
            bool bHeader = true;
            foreach (ArrayList data in _aDataBody)
            {
                // Only the first row can be a column-header row, and only when the caller passes
                // adHeader; continuation pages pass false, so every row there uses the body font.
                if (bHeader && adHeader)
                {
                    this.DrDataBodyTR(_x, _y, this.color, _Headerfont, align, g, data);
                    // The column-header row advances 9 units; body rows below advance 8 or 11.
                    _y += 9;
                    bHeader = false;
                }
                else
                {
                    if (this.DrDataBodyTR(_x, _y, this.color, font00, align, g, data))
                    {
                        _y += 11;
                    }
                    else
                    {
                        _y += 8;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one row cell by cell from left to right, moving _x by each column's width. A cell
        /// starting with "--" becomes a dashed rule instead of text and consumes two cell slots.
        /// Example: {"--", x, "abc", "1.00"} draws a rule from 5 to 101, skips x, puts "abc" at 108
        /// (width 68) and "1.00" at 176 (width 35).
        /// </summary>
        private bool DrDataBodyTR(int _x, int _y, System.Drawing.Color color, System.Drawing.Font font, System.Drawing.StringAlignment align, System.Drawing.Graphics g, System.Collections.ArrayList _aDataBody)
        {
            // Keeps the row's starting X so a rule in the first column begins at the left edge,
            // even though _x is moved later.
            int _i = _x;
            this.BodyDataWidth();
            bool iFlag = false;

            for (int i = 0; i < _aDataBody.Count; i++)
            {
                System.Drawing.Font _font = font;

                string strData = _aDataBody[i].ToString();
                // A pen width of 0 makes GDI+ draw the thinnest line the device supports.
                System.Drawing.Pen myPen = new Pen(new SolidBrush(System.Drawing.Color.Black), 0);
                myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                if (strData.IndexOf("--") == 0)
                {
                    if (i == 0)
                    {
                        // A first-column rule runs to a fixed X of 101 and then moves _x past
                        // columns 0 and 1 (5 + 70 + 33 = 108).
                        g.DrawLine (myPen,_i, _y+4, 101, _y+4);
                        _x += System.Convert.ToInt32(this._aDataWidth[i]) + System.Convert.ToInt32(this._aDataWidth[i + 1]);
                    }
                    else
                    {
                        // A rule in a later column runs from the current X to the table's right
                        // edge and does not advance _x.
                        g.DrawLine(myPen, _x, _y + 4, nWidth, _y + 4);
                    }
                    // Skips the next cell, because the rule already covers its slot.
                    i++;
                }
                else
                {
                    DrawTD(_x, _y, System.Convert.ToInt32(this._aDataWidth[i]), 10, color, _font, align, g, strData);
                    _x += System.Convert.ToInt32(this._aDataWidth[i]);
                }
            }
            return iFlag;
        }

        /// <summary>
        /// 描画表格框
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        /// <param name="g"></param>
        private void DrawTD(int x, int y, int width, int height, System.Drawing.Color color, System.Drawing.Font font, System.Drawing.StringAlignment align, System.Drawing.Graphics g, string strDraw)
        {
            // Fills the cell white before drawing text, so anything already under the box is
            // blanked.
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);

            g.FillRectangle(brush, x, y, width, height);
            brush = new System.Drawing.SolidBrush(color);
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            format.LineAlignment = System.Drawing.StringAlignment.Near;
            format.Alignment = align;

            // The layout box is 2 units narrower than the column, which leaves a small gap before
            // the next cell; text that overflows is clipped to this box.
            System.Drawing.RectangleF layoutRect = new System.Drawing.RectangleF(x, y, width - 2, height);
            g.DrawString(strDraw, font, brush, layoutRect, format);
            brush.Dispose();

        }

        // 打印数据数据宽度
        /// <summary>
        /// 设定表格每个框的宽度.总宽度=206
        /// </summary>
        private System.Collections.ArrayList BodyDataWidth()
        {
            // Rebuilt from scratch on each call; the four widths add up to nWidth.
            this._aDataWidth = new System.Collections.ArrayList();
			this._aDataWidth.Add(70);
			this._aDataWidth.Add(33);
			this._aDataWidth.Add(68);
			this._aDataWidth.Add(35);

            return this._aDataWidth;
        }
    }
}
// ================================================================= //
// =====================  XMLファイル解析クラス  ===================== //
// ================================================================= //
namespace Teltavik.Slp.SlpClientTools
{
    /// <summary>
    /// XMLファイルからデータを取得する
    /// </summary>
    public class Parser
    {
        #region " constants "
        /// <summary>
        /// Attribute values are compared exactly, so only lowercase "true" turns a style on.
        /// </summary>
        private const string TRUE = "true";

        /* -------------------------------------------------------- */
        /* フォーマット属性文字列定義                               */
        /* -------------------------------------------------------- */
        private const string FORMAT = "format";
        /// <summary>
        /// Attribute names read from each format node under root/format.
        /// </summary>
        private const string FONT_NAME = "fontname";
        private const string FONT_SIZE = "fontsize";
        private const string FONT_COLOR = "fontcolor";
        private const string I = "i";
        private const string U = "u";
        private const string B = "b";
        private const string ALIGN = "align";
        private const string LEFT = "left";
        private const string RIGHT = "right";
        private const string CENTER = "center";
        #endregion

        /// <summary>
        /// フォームフォーマットファイルのパスを指定
        /// </summary>
        private static string xmlFormat;

        /// <summary>
        /// 構造器
        /// </summary>
        public Parser()
        {

        }

        /// <summary>
        /// 要素の作成
        /// </summary>
        public static PrintElement CreateElement(System.Xml.XmlNode element,
            System.Drawing.Printing.PaperSize paper_size, string xml_format)
        {
            PrintElement printElement = null;
            // The path is stored in a static field that GetFont, GetColor and GetAlign read, so it
            // is shared by every caller and the most recent call decides which file is read.
            xmlFormat = xml_format;

            // Names other than title, count, condition and table return null. Count and condition
            // share the "condition" format node.
            switch (element.Name)
            {
                // -------------------------------------
                // 日付・会社名・プリンター名
                // -------------------------------------
                case "title":
                    printElement = new Title(element, paper_size);
                    // Each Get call loads and scans the XML file again.
                    printElement.PrintFont = GetFont("title");
                    printElement.ForeColor = GetColor("title");
                    break;

                // -------------------------------------
                // 開始・終了行数・件数
                // -------------------------------------
                case "count":
                case "condition":
                    printElement = new Title(element, paper_size);
                    printElement.PrintFont = GetFont("condition");
                    printElement.ForeColor = GetColor("condition");
                    break;

                // -------------------------------------
                // データ
                // -------------------------------------
                case "table":
                    // Tables get separate body and head fonts, colors and alignments, read from
                    // the "tablebody" and "tablehead" nodes.
                    printElement = new Table(element, paper_size);
                    ((Table)printElement).PrintFont = GetFont("tablebody");
                    ((Table)printElement).HeadFont = GetFont("tablehead");
                    ((Table)printElement).ForeColor = GetColor("tablebody");
                    ((Table)printElement).HeadColor = GetColor("tablehead");
                    ((Table)printElement).BodyAlign = GetAlign("tablebody");
                    ((Table)printElement).HeadAlign = GetAlign("tablehead");
                    break;
            }
            return printElement;
        }

        /// <summary>
        /// フォントを取得する
        /// </summary>
        private static Font GetFont(string node_name)
        {
            // Load runs outside the try, so a missing or malformed file raises to the caller
            // instead of falling back.
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities while
            // loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlFormat);

            try
            {
                // If root or format is absent, the indexer yields null, and the resulting
                // exception falls through to the catch fallback.
                foreach (System.Xml.XmlNode xmlNode in xmlDoc["root"][FORMAT].ChildNodes)
                {
                    if (xmlNode.Name == node_name)
                    {
                        string fontName = xmlNode.Attributes[FONT_NAME].InnerText;
                        // The font size must be an integer string; a value such as "10.5" fails to
                        // parse and produces the catch fallback font.
                        int fontSize = int.Parse(xmlNode.Attributes[FONT_SIZE].InnerText);
                        FontStyle fontStyle = FontStyle.Regular;

                        // Styles combine as flags; for example i="false", b="true", u="true" gives
                        // Bold | Underline. Each of the i, b and u attributes must be present, or
                        // the catch fallback applies.
                        if (xmlNode.Attributes[I].InnerText == TRUE)
                            fontStyle = fontStyle | FontStyle.Italic;
                        if (xmlNode.Attributes[B].InnerText == TRUE)
                            fontStyle = fontStyle | FontStyle.Bold;
                        if (xmlNode.Attributes[U].InnerText == TRUE)
                            fontStyle = fontStyle | FontStyle.Underline;

                        return new System.Drawing.Font(fontName, fontSize, fontStyle);
                    }
                }
                // No node with this name gives a 12pt report font, unlike the exception path
                // below.
                return SlpUtils.GetReportFont(12.0f);
            }
            catch
            {
                return new Font("MingLiU_HKSCS-ExtB", 12f);
            }
        }

        /// <summary>
        /// 前景色を取得する
        /// </summary>
        private static Color GetColor(string node_name)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlFormat);

            try
            {
                foreach (System.Xml.XmlNode xmlNode in xmlDoc["root"][FORMAT].ChildNodes)
                {
                    if (xmlNode.Name == node_name)
                    {
                        // Color.FromName returns a color with an ARGB value of zero when the name
                        // is not a known color.
                        return System.Drawing.Color.FromName(xmlNode.Attributes[FONT_COLOR].InnerText);
                    }
                }
                return Color.Black;
            }
            catch
            {
                return Color.Black;
            }
        }

        private static System.Drawing.StringAlignment GetAlign(string node_name)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlFormat);

            try
            {
                foreach (System.Xml.XmlNode xmlNode in xmlDoc["root"][FORMAT].ChildNodes)
                {
                    if (xmlNode.Name == node_name)
                    {
                        // Matching is case-sensitive, so "Left" or an unknown value falls to Near.
                        switch (xmlNode.Attributes[ALIGN].InnerText)
                        {
                            case LEFT:
                                return System.Drawing.StringAlignment.Near;
                            case RIGHT:
                                return System.Drawing.StringAlignment.Far;
                            case CENTER:
                                return System.Drawing.StringAlignment.Center;
                            default:
                                return System.Drawing.StringAlignment.Near;
                        }
                    }
                }
                return StringAlignment.Near;
            }
            catch
            {
                return StringAlignment.Near;
            }
        }
    }
}
