using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Xml;
using System.Drawing.Printing;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// 프린트되는 Element의 Infomation을 가진 Class(Abstract Class)
	/// </summary>
	public abstract class PrintElement
	{
		/// <summary>
		/// Background Image 구분자
		/// </summary>
		public const string IMAGE_FLAG = "@~@";

        /// <summary>
		/// Id Text
		/// </summary>
		public const string ROOT = "root";

		/// <summary>
		/// Report Title Text
		/// </summary>
		public const string TITLE = "title";

		/// <summary>
		/// 전체 Page를 계산
		/// </summary>
		public const string COUNT = "count";

		/// <summary>
		/// Filter 조건 항목
		/// </summary>
		public const string CONDITION = "condition";

		/// <summary>
		/// 상품 List 항목
		/// </summary>
		public const string TABLE = "table";

		/// <summary>
		/// 상품 List의 Column Name 항목
		/// </summary>
		public const string TABLE_HEAD = "tablehead";

		/// <summary>
		/// 상품 List의 Data 항목
		/// </summary>
		public const string TABLE_BODY = "tablebody";

		/// <summary>
		/// X Coordinate Component의 Attribute
		/// </summary>
		protected const string X = "x";

		/// <summary>
		/// Y Coordinate Component의 Attribute 
		/// </summary>
		protected const string Y = "y";

		/// <summary>
		/// Width Component의 Attribute
		/// </summary>
		protected const string WIDTH = "width";

		/// <summary>
		/// Height Component의 Attribute
		/// </summary>
		protected const string HEIGHT = "height";

		/// <summary>
		/// Align Component의 Attribute
		/// </summary>
		protected const string ALIGN = "align";

        /// <summary>
        /// Page의 위치에 따라 Setting 되는 ToolBar의 기본 Border
        /// </summary>
        protected const int PAGE_FOOTER = 15;

        /// <summary>
        /// Millimetres per inch. Used to turn hundredths of an inch into millimetres.
        /// </summary>
        public const double INCH_MM = 25.4;

		/// <summary>
		/// XML Tag의 Infomation
		/// </summary>
		protected XmlNode xmlNode;

		/// <summary>
		/// PrintDocument의 Paper Size
		/// </summary>
		protected Size paperSize;

		/// <summary>
		/// Print font
		/// </summary>
		protected Font printFont = SlpUtils.GetReportFont(12);

		/// <summary>
		/// Print font와 Image의 Color - Defalut : Back
		/// </summary>
		protected Color foreColor = Color.Black;

		/// <summary>
		/// Ibox에 사용되는 Static Image
		/// </summary>
		public ArrayList imageData = null;

		/// <summary>
		/// Print font
		/// </summary>
		public Font PrintFont 
		{ 
			get { return printFont; }
			set { printFont = value; }
		}

		/// <summary>
		/// Print font와 Image의 Color - Defalut : Back
		/// </summary>
		public Color ForeColor 
		{ 
			get { return foreColor; }
			set { foreColor = value; }
		}

		/// <summary>
		/// 전체 페이지를 계산 
		/// </summary>
		public int totalPage = 1;

		/// <summary>
		/// Under Mono, libgdiplus places a string at its origin in the surface's own unit (points on paper, pixels
		/// on a preview page) whatever PageUnit says, and clips it to its rectangle taken in PageUnit, so text
		/// given in millimetres lands elsewhere or not at all. While PrintControl draws a page under Mono these
		/// hold that unit and how many of it make a millimetre, and DrawString draws in it; else (0) as given.
		/// </summary>
		public static float monoUnitsPerMm = 0;
		public static GraphicsUnit monoUnit = GraphicsUnit.Pixel;

		public static void DrawString(Graphics g, string s, Font font, Brush brush, RectangleF rect, StringFormat format)
		{
			if (monoUnitsPerMm == 0)
			{
				g.DrawString(s, font, brush, rect, format);
				return;
			}
			GraphicsUnit unit = g.PageUnit;
			g.PageUnit = monoUnit;
			g.DrawString(s, font, brush, new RectangleF(rect.X * monoUnitsPerMm, rect.Y * monoUnitsPerMm, rect.Width * monoUnitsPerMm, rect.Height * monoUnitsPerMm), format);
			g.PageUnit = unit;
		}

		public static void DrawString(Graphics g, string s, Font font, Brush brush, float x, float y)
		{
			if (monoUnitsPerMm == 0)
			{
				g.DrawString(s, font, brush, x, y);
				return;
			}
			GraphicsUnit unit = g.PageUnit;
			g.PageUnit = monoUnit;
			g.DrawString(s, font, brush, x * monoUnitsPerMm, y * monoUnitsPerMm);
			g.PageUnit = unit;
		}

		/// <summary>
		/// 생성자
		/// </summary>
		/// <param name="xml_node">해당 Element의 Xml 정보</param>
        /// <param name="paper_size">PrintDocument Width and Height</param>
		public PrintElement(XmlNode xml_node, PaperSize paper_size)
		{
			xmlNode = xml_node;

            // paper_size is in hundredths of an inch, so a width of 850 becomes 8.5 * 25.4 = 215.9,
            // rounded to 216 mm. The height is taken in whole inches, as the footer that PrintControl,
            // PreviewControl and PaidInOutPreControl draw 5 mm above it is: the rows stay above the footer.
            paperSize = new Size(
                Convert.ToInt32(paper_size.Width / 100.0 * INCH_MM),
				Convert.ToInt32(paper_size.Height / 100 * INCH_MM));
		}


		/// <summary>
		/// 실제 Printer로 Printing하는 Method(각 Sub-Class별로 재정의 됨)
		/// </summary>
		public abstract bool Draw(Graphics g);

		/// <summary>
		/// byte data를 image로 변환
		/// </summary>
		/// <param name="bytes">imag 로 변환할 byte data</param>
		/// <returns></returns>
		protected Image GetImageFromBytes(byte[] bytes)
		{
			// Returns null instead of throwing when the bytes are not a readable image. The memory
			// stream stays open for the life of the returned image.
			MemoryStream ms = null;

			try
			{
				ms = new MemoryStream(bytes);
				Image image = Image.FromStream(ms);
				ms = null;
				return image;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
				}
			}
		}

	}
}
