/*
 * Table and Title both derive from PrintElement and draw parts of a report, described by XML
 * nodes, onto a Graphics surface. The Table constructor counts pages by fitting body row heights
 * into the paper height. Each Table.Draw call paints the header rows, then as many body rows as
 * fit, starting from a static row index, and returns true while rows remain, so repeated calls
 * page through the body. DrawTR lays a row's cells left to right and collects their widths, and
 * DrawTD fills each cell and draws its text or an indexed image. Because the paging fields and
 * line flags are static, every Table instance shares them. Title draws each child node's text at
 * that node's x/y position.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using System.Xml;
using System.Collections;
using Teltavik.Slp.Resource;
using System.Data;

namespace Teltavik.Slp.SlpClientTools
{
	//
	// 概 要：帳票の各要素を表将するTableクラス
	//
	public class Table : PrintElement
	{
		//
		// メンバー変数
		//
		private System.Drawing.Font			headFont = Teltavik.Slp.Utils.SlpUtils.GetReportFont(12f);		// ベース用フォント
		private System.Drawing.Color		headColor = System.Drawing.Color.Black;	// 文字色
		private System.Drawing.StringAlignment	headAlign = StringAlignment.Center;			// 文字寄
		/// <summary>
		/// Copied from the inherited totalPage at the end of GetTotalPageCount; Draw uses a value
		/// of 1 to choose the one-page frame layout.
		/// </summary>
		private int				pageCount;								// 全頁数
		/// <summary>
		/// Left unset it is Near (enum value 0); it is the fallback alignment for body cells that
		/// have no ALIGN attribute.
		/// </summary>
		private StringAlignment	bodyAlign;

		public Font HeadFont
		{
			set { headFont = value; }
            get { return headFont; }
		}
		public Color HeadColor
		{
			set { headColor = value; }
            get { return headColor; }
		}
		public System.Drawing.StringAlignment HeadAlign
		{
			set { headAlign = value; }
            get { return headAlign; }
		}

		public StringAlignment BodyAlign
		{
			set { bodyAlign = value; }
			get { return bodyAlign; }
		}

        /// <summary>
        /// Goes up by one on each Draw and is reset to 1 once the last body row has been drawn.
        /// </summary>
        public static int pageCounter = 1;
		/// <summary>
		/// Index of the next body row to draw; it persists between Draw calls, which is how a later
		/// page resumes where the previous one stopped.
		/// </summary>
		private static int myCount = 0;
		/// <summary>
		/// Set to myCount when a page ends with rows left, so on the final page it holds that
		/// page's first row index, used to sum the remaining row heights.
		/// </summary>
		private static int currentCount = 0;
        //计算总行是否存在
        public static bool isHasTotalRow = false;
        /// <summary>
        /// Grid lines and the frame are drawn only when both isDrawLine and isNowDraw are true.
        /// </summary>
        public static bool isDrawLine = false;
        public static bool isNowDraw = false;

        public int MyCount
        {
            get { return myCount; }
            set { myCount = value; }
        }
		//
		// 付 言：コンストラクタ
		//
		public Table( XmlNode xml_node, PaperSize paper_size ) : base( xml_node, paper_size )
		{
			// The page count is computed once here, so body rows added to the node later are not
			// counted.
			GetTotalPageCount();
		}

		//
		// 現ノードの全頁を取得する
		//
		public void GetTotalPageCount()
		{
			// With no node, pageCount stays 0.
			if( xmlNode == null ){ return; }
			bool isHasImage = false;
			ArrayList tdHeight = new ArrayList();
			int localHeight = 0;
			// Every body row must have a numeric HEIGHT attribute; int.Parse throws otherwise.
			foreach( XmlNode tr in xmlNode[ TABLE_BODY ].ChildNodes )
			{
				tdHeight.Add( int.Parse( tr.Attributes[ HEIGHT ].InnerText ));
                // A row whose BaseURI contains "ImageReport.xml" at any position after the first
                // character marks the table as an image report, which gains 15 more units of
                // usable height.
                if (tr.BaseURI.IndexOf("ImageReport.xml") > 0)
                {
                    isHasImage = true;
                }
			}
			int pageHeight = 0;
            if (isHasImage)
            {
                // For example, a paper height of 1100 gives 1065 usable units with images and 1050
                // without.
                pageHeight = paperSize.Height - 35;
            }
            else
            {
                pageHeight = paperSize.Height - 35 - 15;
            }
			// The first row always counts against the first page; an empty body leaves the whole
			// page free and no pages are added.
			localHeight = tdHeight.Count == 0 ? pageHeight : pageHeight - System.Convert.ToInt32( tdHeight[0] );
			// Greedy fill: when a row no longer fits, the inherited totalPage goes up by one and
			// that row starts the new page. With pageHeight 100 and heights 40, 40, 40, the space
			// left goes 60, 20, then -20, so a page is added and 60 remains.
			for( int i = 1; i < tdHeight.Count; i++ )
			{
				localHeight -= System.Convert.ToInt32( tdHeight[i] );
				if( localHeight < 0 )
				{
					totalPage++;
					localHeight = pageHeight - System.Convert.ToInt32( tdHeight[i] );
				}
			}

			pageCount = totalPage;
		}

		//
		// 概 要：指定Graphicsオブジェクトに表を描画する
		// 引 数：g		Graphicsオブジェクト
		//
		public override bool Draw( Graphics g )
		{
            
			//元の値を保存
            int ox = int.Parse(xmlNode.Attributes["x"].InnerText);
			// oldX and oldY keep the table's origin for the frame drawing, because x and y move
			// while rows are laid out.
			int oy = int.Parse( xmlNode.Attributes[ "y" ].InnerText );
			int x = ox;
			int y = oy;

			Pen pen = new Pen( Color.Black, 0.5f );
			int oldX   = x;
			int oldY   = y;
			bool isHasImage = false;
			int drawWidth = 0;
			int drawWidthData = 0;
			ArrayList walls_X = new ArrayList();
			ArrayList walls_X2 = new ArrayList();
			ArrayList walls_H = new ArrayList();
			int trHeight = 0;

            //head
			foreach( XmlNode tr in xmlNode[ TABLE_HEAD ].ChildNodes )
			{
				// 行の高さ
				trHeight = int.Parse( tr.Attributes[ HEIGHT ].InnerText );

				// 見出し行
				DrawTR( x, y, tr, headColor, headFont, headAlign, g, ref drawWidth, ref walls_X );

				// 次の行
				y += trHeight;
			}
			//body
            drawWidthData = drawWidth;
			// walls_X2 keeps the header's list of cell widths; the body loop assigns fresh lists
			// to walls_X, so only header widths place the vertical lines.
			walls_X2 = walls_X;
            while (y <= paperSize.Height-15)
			{
                drawWidth = 0;
                walls_X = new ArrayList();
				// An empty body returns false right after the header, before the paging counters
				// are touched.
				if(xmlNode[ TABLE_BODY ].ChildNodes.Count == 0){ return false; }
				XmlNode tr = xmlNode[ TABLE_BODY ].ChildNodes[ myCount ];
                
				// 行の高さ
				trHeight = int.Parse( tr.Attributes[ HEIGHT ].InnerText );
				// walls_H also records the height of a row that then breaks out of the loop
				// without being drawn.
				walls_H.Add(trHeight);
                if (tr.BaseURI.IndexOf("ImageReport.xml") > 0)
                {
                    // Image rows may reach the full paper height; other rows must end 15 units
                    // sooner.
                    if (y + trHeight >= paperSize.Height )
                    {
                        break;
                    }
                    isHasImage = true;

                }
                else
                {
                    if (y + trHeight >= paperSize.Height - 15)
                    {
                        break;
                    }
                }
				// 行描画
				DrawTR( x, y, tr, foreColor, printFont, bodyAlign, g, ref drawWidth, ref walls_X );

				// The static index advances before the end check, so it equals the row count once
				// the last row is drawn.
				myCount++;
				y += trHeight;

				if( myCount == xmlNode[ TABLE_BODY ].ChildNodes.Count )
				{
					break;
				}
			}
			x = ox;
			
			pageCounter++;
			bool bIsContinue = false;
			// Rows remain, so the next Draw call continues from currentCount.
			if( myCount <= xmlNode[ TABLE_BODY ].ChildNodes.Count - 1 )
			{
				bIsContinue = true;						// 次頁あり
				currentCount = myCount;
			}
			else
			{
                // Resetting the shared counters lets the next print run start again at row 0, page
                // 1.
                myCount = 0;
				pageCounter = 1;
				bIsContinue = false;
			}
			// 罫線を描画
            if (isNowDraw && isDrawLine)
            {
                if (bIsContinue)
                {
                    if (isHasImage)
                    {
                        // On a page that continues, the frame reaches a fixed height near the page
                        // bottom instead of following the rows, and the header separator sits at a
                        // fixed offset of 12.
                        g.DrawRectangle(pen, oldX, oldY, drawWidthData, paperSize.Height - 23);
                        g.DrawLine(pen, oldX, oldY + 12, oldX + drawWidthData, oldY + 12);

                        int lineY = oldY;
                        for (int i = 0; i < walls_H.Count - 2; i++)
                        {
                            // 水平線
                            g.DrawLine(pen, oldX, lineY + 12 + System.Convert.ToInt32(walls_H[i]), oldX + drawWidthData, lineY + 12 + System.Convert.ToInt32(walls_H[i]));
                            // Each horizontal line lies below the previous one by that row's
                            // height, measured from the 12-unit header offset.
                            lineY += System.Convert.ToInt32(walls_H[i]);
                        }

                        for (int i = 0; i < walls_X2.Count; i++)
                        {
                            // 垂線
                            g.DrawLine(pen, oldX + System.Convert.ToInt32(walls_X2[i]), oldY, oldX + System.Convert.ToInt32(walls_X2[i]), oldY + (paperSize.Height - 23));
                            // oldX is moved by each width, so every vertical line falls on a
                            // cell's right edge: with widths 50 and 30, lines fall at origin+50
                            // and origin+80.
                            oldX += System.Convert.ToInt32(walls_X2[i]);
                        }
                    }
                    else
                    {
                        g.DrawRectangle(pen, oldX, oldY, drawWidthData, paperSize.Height - 23 - 15);
                        g.DrawLine(pen, oldX, oldY + 12, oldX + drawWidthData, oldY + 12);

                        int lineY = oldY;
                        for (int i = 0; i < walls_H.Count - 2; i++)
                        {
                            // 水平線
                            g.DrawLine(pen, oldX, lineY + 12 + System.Convert.ToInt32(walls_H[i]), oldX + drawWidthData, lineY + 12 + System.Convert.ToInt32(walls_H[i]));
                            lineY += System.Convert.ToInt32(walls_H[i]);
                        }

                        for (int i = 0; i < walls_X2.Count; i++)
                        {
                            // 垂線
                            g.DrawLine(pen, oldX + System.Convert.ToInt32(walls_X2[i]), oldY, oldX + System.Convert.ToInt32(walls_X2[i]), oldY + (paperSize.Height - 23 - 15));
                            oldX += System.Convert.ToInt32(walls_X2[i]);
                        }
                    }
                }
                else
                {
                    // When a total row exists, it is left out of the framed height.
                    int drawRows = 0;
                    if (isHasTotalRow)
                    {
                        drawRows = xmlNode[TABLE_BODY].ChildNodes.Count - 1;
                    }
                    else
                    {
                        drawRows = xmlNode[TABLE_BODY].ChildNodes.Count;
                    }
                    if (pageCount == 1)
                    {
                        int restRowsHeightTalIn1stPage = 0;
                        for (int i = 0; i < drawRows; i++)
                        {
                            int height = int.Parse(xmlNode[TABLE_BODY].ChildNodes[i].Attributes[HEIGHT].InnerText);
                            restRowsHeightTalIn1stPage += height;
                        }
                        // A one-page table frames all counted rows from row 0 plus the 12-unit
                        // header.
                        g.DrawRectangle(pen, oldX, oldY, drawWidthData, restRowsHeightTalIn1stPage + 12);
                        g.DrawLine(pen, oldX, oldY + 12, oldX + drawWidthData, oldY + 12);

                        int lineY = oldY;
                        for (int i = 0; i < walls_H.Count - 1; i++)
                        {
                            // 水平線
                            g.DrawLine(pen, oldX, lineY + 12 + System.Convert.ToInt32(walls_H[i]), oldX + drawWidthData, lineY + 12 + System.Convert.ToInt32(walls_H[i]));
                            lineY += System.Convert.ToInt32(walls_H[i]);
                        }

                        for (int i = 0; i < walls_X2.Count; i++)
                        {
                            // 垂線
                            g.DrawLine(pen, oldX + System.Convert.ToInt32(walls_X2[i]), oldY, oldX + System.Convert.ToInt32(walls_X2[i]), oldY + restRowsHeightTalIn1stPage + 12);
                            oldX += System.Convert.ToInt32(walls_X2[i]);
                        }
                    }
                    else
                    {
                        int restRowsHeight = 0;
                        // On the final page of a longer table, only rows from this page's first
                        // row onward are summed: five rows of 20 give a frame of 100 + 12 = 112.
                        for (int i = currentCount; i < drawRows; i++)
                        {
                            int height = int.Parse(xmlNode[TABLE_BODY].ChildNodes[i].Attributes[HEIGHT].InnerText);
                            restRowsHeight += height;
                        }
                        g.DrawRectangle(pen, oldX, oldY, drawWidthData, restRowsHeight + 12);
                        g.DrawLine(pen, oldX, oldY + 12, oldX + drawWidthData, oldY + 12);

                        int lineY = oldY;
                        for (int i = 0; i < walls_H.Count - 1; i++)
                        {
                            // 水平線
                            g.DrawLine(pen, oldX, lineY + 12 + System.Convert.ToInt32(walls_H[i]), oldX + drawWidthData, lineY + 12 + System.Convert.ToInt32(walls_H[i]));
                            lineY += System.Convert.ToInt32(walls_H[i]);
                        }

                        for (int i = 0; i < walls_X2.Count; i++)
                        {
                            // 垂線
                            g.DrawLine(pen, oldX + System.Convert.ToInt32(walls_X2[i]), oldY, oldX + System.Convert.ToInt32(walls_X2[i]), oldY + restRowsHeight + 12);
                            oldX += System.Convert.ToInt32(walls_X2[i]);
                        } 
                    }
                }
            }
			// True tells the caller another page is needed.
			return bIsContinue;
		}

		//
		// 概 要：指定Graphicsオブジェクトに表の行を描画する
		// 引 数：x			X座標
		//		  y			Y座標
		//		  tr		行
		//		  font		文字フォント
		//		  g			Graphicsオブジェクト
		//
		private void DrawTR( int x, int y, XmlNode tr,
					Color color, Font font, StringAlignment align, Graphics g,
					ref int _totalWidth, ref ArrayList widthList )
		{
			// 行の高さ
			int trHeight = int.Parse( tr.Attributes[ HEIGHT ].InnerText );

			// Each cell's width is added to the caller's running total and width list, which Draw
			// uses for the frame's width and vertical lines.
			int tdWidth;
			StringAlignment myAlign = StringAlignment.Near;
			foreach( XmlNode td in tr )
			{
				tdWidth = int.Parse( td.Attributes[ WIDTH ].InnerText );
				_totalWidth = _totalWidth + tdWidth;
				widthList.Add(tdWidth );
                // A missing ALIGN attribute throws on access and falls back to the passed
                // alignment; an unknown value keeps the previous cell's alignment, starting from
                // Near.
                try
                {
                    switch (td.Attributes[ALIGN].InnerText.ToUpper())
                    {
                        case "FAR":
                            myAlign = StringAlignment.Far;
                            break;
                        case "NEAR":
                            myAlign = StringAlignment.Near;
                            break;
                        case "CENTER":
                            myAlign = StringAlignment.Center;
                            break;
                    }
                }
                catch
                {
                    myAlign = align;
                }
				// セル描画
				DrawTD( x, y, tdWidth, trHeight, td, color, font, myAlign, g );
				// Cells sit side by side, so the next cell starts at this cell's right edge.
				x += tdWidth;
			}
		}

		//
		// 概 要：指定Graphicsオブジェクトに表のセルを描画する
		// 引 数：x			X座標
		//		  y			Y座標
		//		  width		幅
		//		  height	高さ
		//		  td		セル
		//		  font		文字フォント
		//		  g			Graphicsオブジェクト
		//
		private void DrawTD( int x, int y, int width,int height, XmlNode td, 
								Color color, Font font, StringAlignment align, Graphics g )
		{
			Utils.SlpUtils.ModifyFonts( ref font,0 );

			// セル背景色
			Brush brushBack = new SolidBrush( Color.White );
			// Painting the cell white first covers whatever lay underneath before the content is
			// drawn.
			g.FillRectangle( brushBack, x, y, width, height );

			// テキストとテキスト位置
			Brush brushFore = new SolidBrush( color );
			StringFormat sFormat = new StringFormat();
			sFormat.LineAlignment = StringAlignment.Near;
			sFormat.Alignment = align;
			sFormat.FormatFlags = StringFormatFlags.NoWrap;
			// The text box is 2 units narrower than the cell, leaving a small right margin.
			RectangleF sRectangle = new RectangleF( x, y, width - 2, height );

			// Text with more than 3 characters that starts with IMAGE_FLAG refers to an image: the
			// rest is parsed as an index into imageData, whose entry holds the image bytes as its
			// first element.
			if( td.InnerText.Length > 3)
			{
				if( td.InnerText.Substring( 0, 3 ) == IMAGE_FLAG )
				{
					int index = Convert.ToInt32(td.InnerText.Substring( 3, td.InnerText.Length - 3 ));
					byte[] data = (byte[])((ArrayList)(imageData[ index ]))[0];
					Image image = GetImageFromBytes( data );
					if( image != null )
					{
						// Images are drawn at a quarter of their pixel size, clamped to the cell
						// and centred horizontally when narrower. A 200×80 image in a 60×30 cell
						// becomes 50×20 at x + 5.
						if( ( image.Width / 4 ) > width && ( image.Height / 4 ) > height )
						{
							sRectangle = new RectangleF( x, y, width, height );
						}
						else if( ( image.Width / 4 ) > width )
						{
							sRectangle = new RectangleF( x, y, width, image.Height / 4 );
						}
						else if( ( image.Height / 4 ) > height )
						{
							sRectangle = new RectangleF( x + ( width - image.Width / 4 ) / 2, y, image.Width / 4, height );
						}
						else
						{
							sRectangle = new RectangleF( x + ( width - image.Width / 4 ) / 2, y, image.Width / 4, image.Height / 4 );
						}
						g.DrawImage( image, sRectangle );
					}
				}
				else
				{
					DrawString( g, td.InnerText, font, brushFore, sRectangle, sFormat );
				}
			}
			else
			{
				DrawString( g, td.InnerText, font, brushFore, sRectangle, sFormat );
			}
			
			brushFore.Dispose();
		}

	}


	//
	// 概 要：帳票の各要素を表将するTitleクラス
	//
	public class Title : PrintElement
	{
        /// <summary>
        /// When true, Draw gives nodes containing the localized "Total Amount" text a split layout.
        /// </summary>
        public static bool bIsSalePrintList = false;
		//
		// 付 言：コンストラクタ
		//
		public Title( XmlNode xml_node, PaperSize paper_size ) : base( xml_node, paper_size )
		{
		}

		//
		// 概 要：指定Graphicsオブジェクトにタイトルを描画する
		// 引 数：g			Graphicsオブジェクト
		//
		public override bool Draw( Graphics g )
		{
			Brush brush = new SolidBrush( foreColor );
			foreach( XmlNode node in xmlNode.ChildNodes )
			{
				// Each child node must carry numeric x and y attributes.
				int x = int.Parse( node.Attributes[ "x" ].InnerText );
				int y = int.Parse( node.Attributes[ "y" ].InnerText );

                if (bIsSalePrintList)
                {
                    if (node.InnerText.Contains(ResourceManage.GetString("Total Amount")))
                    {
                        string chStr = "#";
                        // The text must contain '#': the part before it uses the normal font, and
                        // the part after is drawn in a 24-point font, 80 units right and 4 units
                        // up.
                        string[] strings = node.InnerText.Split(chStr.ToCharArray());
                        DrawString(g, strings[0], printFont, brush, x, y);
                        DrawString(g, "               ", printFont, brush, x + 50, y);
                        DrawString(g, strings[1], Teltavik.Slp.Utils.SlpUtils.GetReportFont(24f), brush, x + 80, y - 4);
                    }
                    else
                    {
                        DrawString(g, node.InnerText, printFont, brush, x, y);
                    }
                }
                else
                {
                    DrawString(g, node.InnerText, printFont, brush, x, y);
                }
			}
			brush.Dispose();
			// A title always fits on one page, so it never asks for another.
			return true;
		}
	}

    
}
