using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Report 보기에서 Column 명과 결과를 TD로 Table 행열 형식으로 사용할 수 있게 제작
	/// </summary>
	public class SpeTable
	{
		//Table 배열 생성
		StringAlignment headAlign;
		/// <summary>
		/// Column widths for the row type being drawn. Each Draw*TR call replaces this list before
		/// using it.
		/// </summary>
		ArrayList _aDataWidth;

		/// <summary>
		/// Table의 기본 폭크기
		/// </summary>
		int nIniWidth = 5;
		
		/// <summary>
		/// Table의 기본 높이크기
		/// </summary>
		int nIniHight = 5;
		
		/// <summary>
		/// 조건의 Table의 기본 폭크기
		/// </summary>
		int nIniHalfWidth = 65;
		
		/// <summary>
		/// 제목의 Font 기본 크기
		/// </summary>
		Font headFont = SlpUtils.GetReportFont(12);
		
		/// <summary>
		/// 제목의 Color
		/// </summary>
		Color headColor = Color.Black;
		
		/// <summary>
		/// Table 높이 계산을 위한 변수
		/// </summary>
		public int nDataHeight = 5;
		
		/// <summary>
		/// Header 및 Footer 높이가 서로 달라 Button를 맞추기 위한 변수
		/// </summary>
		private int nHightCount = 1;
		
		/// <summary>
		/// Data Body의 Width와 나머지 Width가 달라서 발생한 변수
		/// </summary>
		private int nBodyCondChangeCount = 4;

		/// <summary>
		/// 생성자
		/// </summary>
		public SpeTable()
		{
		}

		/// <summary>
		/// Header Condition 
		/// </summary>
		/// <param name="g"></param>
		/// <param name="_aConditions"></param>
		public void DrawHeaderCondition(Graphics g, ArrayList _aConditions)
		{
			// Entry 0 is a full-width 130 mm title cell. Its [0] is the height in 5 mm units and
			// [2] is the text. Every other entry is a condition row.
			int nX = 5;
			int nY = this.nDataHeight;

			for(int i = 0 ; i < _aConditions.Count; i ++)
			{
				Font strFont = SlpUtils.GetReportFont(10,FontStyle.Bold,GraphicsUnit.Point);
				nHightCount = 1;

				if(i == 0)
				{
					nHightCount = Convert.ToInt32(((ArrayList)_aConditions[i])[0]) ;
					StringAlignment _align = StringAlignment.Center;

				    DrawTD(nX,nY,130,nHightCount * nIniHight,headColor,strFont,_align,g, ((ArrayList)_aConditions[i])[2].ToString());
					nY += nIniHight * nHightCount;
				}
				else
				{
					DrawConditionTR(nX,nY, headColor, headFont, headAlign, g, (ArrayList)_aConditions[i],ref nHightCount);
					nY += nIniHight * nHightCount;
				}
			}

			nDataHeight = nY + 2;
		}

		public void DrawFooterCondition(Graphics g, ArrayList _aConditions)
		{
			int nX = 5;
			int nY = nDataHeight;
			Font strFont = SlpUtils.GetReportFont(10,FontStyle.Bold,GraphicsUnit.Point);

			for(int i = 0 ; i < _aConditions.Count; i ++)
			{
				// Here it is the last entry that becomes the full-width cell, with an extra 5 mm
				// gap above it.
				if(i == _aConditions.Count -1)
				{
					nY += 5;
					nHightCount = Convert.ToInt32(((ArrayList)_aConditions[i])[0]) ;
					StringAlignment _align = StringAlignment.Center;

					DrawTD(nX,nY,130,nHightCount * nIniHight,headColor,strFont,_align,g, ((ArrayList)_aConditions[i])[2].ToString());
					nY += nIniHight * nHightCount;
				}
				else
				{
					DrawConditionTR(nX,nY, headColor, headFont, headAlign, g, (ArrayList)_aConditions[i],ref nHightCount);
					nY += nIniHight * nHightCount;
				}
			}

			nDataHeight = nY + 2;

		}

		/// <summary>
		/// Each row is [0] divider, [1] boxed, [2] group, [3] foot, then [4...] the cell values.
		/// Group and foot rows draw only [4] across 130 mm.
		/// </summary>
		public void DrawDataBody(Graphics g, ArrayList _aDataBody)
		{
			int nX = 5;
			int nY = nDataHeight;
			nHightCount = 1;

			bool foot3 = false;

			for(int i = 0 ; i < _aDataBody.Count; i ++)
			{
				ArrayList _aCondition = (ArrayList)_aDataBody[i];
				bool group = Convert.ToBoolean(_aCondition[2]);
				bool foot = Convert.ToBoolean(_aCondition[3]);
				foot3 = Convert.ToBoolean(_aCondition[1]);

				if(group)
				{
					Font _font = SlpUtils.GetReportFont(11,FontStyle.Bold,GraphicsUnit.Point);
					// headFont is a field, so this font change carries over to later rows and
					// later tables drawn by this instance.
					headFont = _font;
				}

				if(foot)
				{
					Font _font = SlpUtils.GetReportFont(10);
					headFont = _font;
				}

				if(group || foot)
				{
					foot3 = false;
					DrawTD(nX,nY,130,nIniHight,headColor,headFont,headAlign,g, _aCondition[4].ToString());
				}
				else
                {
					DrawDataBodyTR(nX,nY, headColor, headFont, headAlign, g, (ArrayList)_aDataBody[i]);
				}

				// Every row advances 5 mm. A boxed row that is not a group or foot row adds 2 mm
				// more so its 6 mm frame is not overlapped.
				nY += 5;
				if(foot3) nY += 2;

			}
			nDataHeight = nY + 2;

		}

		public void DrawDataSummary(Graphics g,ArrayList _aDataSummary)
		{
			//Data Summary의 Width는 총 130
			int nX = 5;
			int nY = nDataHeight;

			StringAlignment _align = StringAlignment.Near;

			for(int i = 0 ; i < _aDataSummary.Count; i ++)
			{
				// The row type is set by the entry's item count: 3 gives a tall three-cell row, 1
				// gives a full-width line, and anything else a four-cell row. Entry 0 draws only a
				// rule line and its items are never drawn.
				int _aCondition = ((ArrayList)_aDataSummary[i]).Count;

				if(i == 0)
				{
					Pen pen = new Pen(new SolidBrush(Color.Black),0);
					g.DrawLine(pen,nX,nY + 2,nX + 125,nY + 2); 
					nY += 10;
				}
				else
				{
					if(_aCondition == 3)//first
					{
						DrawDataSummaryTR(nX,nY, headColor, headFont, _align, g, (ArrayList)_aDataSummary[i],RowModel.RowThree);
						nY += 10;
					}
					else if(_aCondition == 1) //last
					{
						DrawDataSummaryTR(nX,nY, headColor, headFont, _align, g, (ArrayList)_aDataSummary[i],RowModel.RowOne);
						nY += 5;
					}
					else // between
					{
						DrawDataSummaryTR(nX,nY, headColor, headFont, _align, g, (ArrayList)_aDataSummary[i],RowModel.RowTwo);
						nY += 5;
					}
				}
			}

			nDataHeight = nY + 2;
		}

		/// <summary>
		/// HdaderPanel의 조건사항을 그린다.
		/// </summary>
		/// <param name="x">X Cootinate</param>
		/// <param name="y">Y Cootinate</param>
		/// <param name="color">Text Fore Color</param>
		/// <param name="font">Text Font</param>
		/// <param name="align">Align 정렬</param>
		/// <param name="g">Graphic Class</param>
		/// <param name="_aCondition">Arraylist(Header의 한행 Infomation)</param>
		/// <param name="nHeigtCount">Draw할 td Height</param>
		private void DrawConditionTR(int x, int y, Color color, Font font, StringAlignment align, Graphics g, ArrayList _aCondition,ref int nHeigtCount)
		{
			// [0] is the row height in 5 mm units, [1] selects an 11 pt bold sans-serif font, and
			// items from [2] on become 65 mm cells placed side by side.
			nHeigtCount = Convert.ToInt32(_aCondition[0]);

			if(Convert.ToBoolean(_aCondition[1]))
			{
				font = new Font(FontFamily.GenericSansSerif,11,FontStyle.Bold);
			}

			for(int i = 2; i < _aCondition.Count; i++)
			{
				DrawTD(x,y,nIniHalfWidth,nIniHight * nHeigtCount, color, font, align, g, _aCondition[i].ToString());
				x += nIniHalfWidth;
			}
		}

		/// <summary>
		/// Table Body를 그림
		/// </summary>
		/// <param name="_nX"></param>
		/// <param name="_nY"></param>
		/// <param name="_color"></param>
		/// <param name="_font"></param>
		/// <param name="_align"></param>
		/// <param name="_g"></param>
		/// <param name="_aDataBody"></param>
		private void DrawDataBodyTR(int _nX,int _nY, Color _color, Font _font, StringAlignment _align, Graphics _g, ArrayList _aDataBody)
		{
			int tempX = _nX;
			BodyDataWidth();
			StringAlignment _align2 = StringAlignment.Near;

			bool divider = Convert.ToBoolean(_aDataBody[0]);
			bool foot2 = Convert.ToBoolean(_aDataBody[1]);

			int foot2Space = 1;

			if(foot2) _nY += foot2Space;

			// Values start at index 4 (nBodyCondChangeCount). Widths are 40, 30, 30 and 30,
			// totalling 130 mm, so a row takes at most 8 items.
			for(int i = nBodyCondChangeCount; i < _aDataBody.Count; i ++)
			{
				DrawTD(_nX,_nY,Convert.ToInt32(_aDataWidth[i - nBodyCondChangeCount]),nIniHight,_color,_font,_align2,_g, _aDataBody[i].ToString());
				_nX += Convert.ToInt32(_aDataWidth[i - nBodyCondChangeCount]);
			}

			if(divider)
			{
				Pen _pen = new Pen(new SolidBrush(Color.Black),0);
				_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				_g.DrawLine(_pen,tempX,_nY + 2,tempX + 130 - 7,_nY + 2); 
			}

			if(foot2)
			{
				// The frame is drawn at the row's original y, 1 mm above the shifted text, and is
				// 130 x 6 mm.
				_nY -= foot2Space;
				System.Drawing.Pen _pen = new Pen(new SolidBrush(Color.Black),0);
				_g.DrawRectangle(_pen,tempX,_nY,130,6); }
		}

		/// <summary>
		/// Table Data의 합산 부분을 출력
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="color"></param>
		/// <param name="font"></param>
		/// <param name="_align"></param>
		/// <param name="g"></param>
		/// <param name="_aDataSummary"></param>
		/// <param name="rowModel"></param>
		private void DrawDataSummaryTR(int x,int y, Color color, Font font, StringAlignment _align,
			Graphics g, ArrayList _aDataSummary,RowModel rowModel)
		{
			switch(rowModel) 
			{
				case RowModel.RowOne: 
						this.DrawTD(x,y,130,nIniHight,color,font,_align,g,_aDataSummary[0].ToString());
					break;
                        

				// Widths 70 + 23 + 2 + 25 = 120 mm. Only the fourth cell is right-aligned.
				case RowModel.RowTwo: ; OneRowDataWidth();
					for(int i = 0; i < _aDataSummary.Count; i++)
					{
						if(i == 3)
						{
							_align = StringAlignment.Far;
						}
						this.DrawTD(x,y,Convert.ToInt32(_aDataWidth[i]),nIniHight,color,font,_align,g,_aDataSummary[i].ToString());
						x += Convert.ToInt32(_aDataWidth[i]);
					}
					break;

				// Widths 25 + 55 + 40. Cells after the first are drawn 10 mm high in a 20 pt bold
				// font and always right-aligned by DrawFontTD.
				case RowModel.RowThree: ; SummaryDataWidth();
					for(int i = 0; i < _aDataSummary.Count; i++)
					{
                        
						if(i == 0)
						{
							this.DrawTD(x,y,Convert.ToInt32(_aDataWidth[i]),nIniHight,color,font,_align,g,_aDataSummary[i].ToString());
							x += Convert.ToInt32(_aDataWidth[i]);
						}
						else
						{
							if(i == _aDataSummary.Count - 1)
							{
								_align = StringAlignment.Center;
							}
							this.DrawFontTD(x,y,Convert.ToInt32(_aDataWidth[i]),10,color,font,_align,g,_aDataSummary[i].ToString());
							x += Convert.ToInt32(_aDataWidth[i]);
						}
					}
					break;
			}
		}


		/// <summary>
		/// 각각의 Table Body를 그림
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="color"></param>
		/// <param name="font"></param>
		/// <param name="align"></param>
		/// <param name="g"></param>
		private void DrawTD(int x,int y,int width,int height,System.Drawing.Color color, System.Drawing.Font font, System.Drawing.StringAlignment align, Graphics g, string strDraw)
		{
			// Fills the cell white first so the text does not overlap anything drawn beneath it.
			// The text box is 2 mm narrower than the cell to leave a right gap.
			System.Drawing.Brush brush = new SolidBrush(System.Drawing.Color.White);
			g.FillRectangle(brush,x,y,width,height);
			brush = new SolidBrush(color);
			System.Drawing.StringFormat strFolder = new System.Drawing.StringFormat();
			//alignment를 읽어서 String format설정
			strFolder.LineAlignment = StringAlignment.Near;
			strFolder.Alignment = align;
			System.Drawing.RectangleF cRec = new System.Drawing.RectangleF(x,y,width - 2,height);
			g.DrawString(strDraw,font,brush,cRec,strFolder);
			brush.Dispose();
		}

		/// <summary>
		/// Data Footer 부분의 FOnt Style을 변경한다.
		/// </summary>
		private void DrawFontTD(int x,int y,int width,int height,System.Drawing.Color color, System.Drawing.Font font, System.Drawing.StringAlignment align, Graphics g, string strDraw)
		{
            System.Drawing.Brush brush = new SolidBrush(System.Drawing.Color.White);
			g.FillRectangle(brush,x,y,width,height);
			brush = new SolidBrush(color);
			System.Drawing.StringFormat strFolder = new System.Drawing.StringFormat();
			//alignment를 읽어서 String format설정
			strFolder.LineAlignment = StringAlignment.Near;
			// The alignment and font passed in are overridden here.
			align = StringAlignment.Far;

			strFolder.Alignment = align;
			font = SlpUtils.GetReportFont(20,FontStyle.Bold,GraphicsUnit.Point);
			System.Drawing.RectangleF cRec = new System.Drawing.RectangleF(x,y,width - 2,height);
			g.DrawString(strDraw,font,brush,cRec,strFolder);

		    brush.Dispose();
		}

		/// <summary>
		/// 조건 Table의 Height 계산
		/// </summary>
		/// <param name="_aCondition"></param>
		/// <returns></returns>
		private int ConfirmConHeiht(ArrayList _aCondition)
		{
			int nHeight = 1;
			int _nHeight = 1;

			string cuString = null;

			for(int i = 0 ; i < _aCondition.Count ; i ++)
			{
				cuString = _aCondition[i].ToString();
					
				// A line break after the first character counts as two lines. Otherwise every
				// further 22 characters adds a line, so 50 characters give 3.
				if(cuString.IndexOf("\n") > 0)
				{
					_nHeight = 2;
				}
				else if(cuString != null)
				{
					if(cuString.Length > 22)
					{
						for(int j = cuString.Length; j > 22; j-=22)
						{
							_nHeight ++;
						}
					}
				}

				if(_nHeight > nHeight)
				{
					nHeight = _nHeight;
					_nHeight = 1;
				}
			}

			return nHeight;
		}

		/// <summary>
		/// Table Body 한줄의 높이를 계산(사용 않됨)
		/// </summary>
		/// <param name="_strComName"></param>
		/// <returns></returns>
		private int ConfirmComNameHeiht(string strComName)
		{
			int nHeight = 1;

			for(int i = strComName.Length; i > 22; i-=22)
			{
				nHeight ++;
			}

			return nHeight;
		}

		private int ConfirmHeadFootHeiht(string strHeadFoot)
		{
			int nHeight = 1;

			// Allows 53 characters per line, so 110 characters give 3 lines.
			for(int i = strHeadFoot.Length; i > 53; i-=53)
			{
				nHeight ++;
			}

			return nHeight;
		}

		/// <summary>
		/// BodyData Width
		/// </summary>
		/// <returns></returns>
		private ArrayList BodyDataWidth()
		{
			this._aDataWidth = new ArrayList();

            this._aDataWidth.Add(40);	//'-'
            this._aDataWidth.Add(30);	//Start Date
            this._aDataWidth.Add(30);	//Start'Date'div3
            this._aDataWidth.Add(30);	//Last'Date'div3

			return _aDataWidth;
		}

		/// <summary>
		/// SummaryData Width
		/// </summary>
		/// <returns></returns>
		private ArrayList SummaryDataWidth()
		{
			this._aDataWidth = new ArrayList();

            this._aDataWidth.Add(25);
            this._aDataWidth.Add(55);
            this._aDataWidth.Add(40);

			return _aDataWidth;

		}


		/// <summary>
		/// OneRowData Width
		/// </summary>
		/// <returns></returns>
		private ArrayList OneRowDataWidth()
		{
			this._aDataWidth = new ArrayList();

            this._aDataWidth.Add(70);
            this._aDataWidth.Add(23);
            this._aDataWidth.Add(2);
            this._aDataWidth.Add(25);
			
			return _aDataWidth;
		}


	}
}
