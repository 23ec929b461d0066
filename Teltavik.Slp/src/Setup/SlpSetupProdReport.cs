/*
 * Holds the column layouts for a group of production and totals reports, with one SlpFieldList per
 * report and two extension lists for the PLU and traceability reports. Initialization walks a
 * range of database field indexes for each report and calls a per-report builder. Each builder
 * appends a default SlpField only while its list is shorter than the running count, so entries
 * already present are kept. SlpSerialize passes the lists to an SlpArchive in a fixed order and
 * skips later lists when the archive reports a lower version. The two Get...WithExtension methods
 * join a base list and its extension list into a new SlpFieldList.
 */
using System;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// The attribute lets the standard .NET serializers process instances. Every member is an
	/// SlpFieldList created by its field initializer, so none starts out null.
	/// </summary>
	[Serializable]
	public class SlpSetupProdReport : ISlpSetupItem
	{
		/// <summary>
		/// SlpSerialize always processes these five lists, whatever version the archive reports.
		/// Each starts empty and gets its default entries from Initialization.
		/// </summary>
		public SlpFieldList m_aBatchProdFields = new SlpFieldList();     
		public SlpFieldList m_aHourlyProdFields = new SlpFieldList();     
		public SlpFieldList m_aOperatorProdFields = new SlpFieldList();     
		public SlpFieldList m_aPluProdFields = new SlpFieldList();     
		public SlpFieldList m_aTraceabilityProdFields = new SlpFieldList();     

		/// <summary>
		/// Each list from here down to the drawer list is processed by SlpSerialize only when the
		/// archive version passes its own threshold. The thresholds run from above 100 for the
		/// markdown totals up to above 105 for the void and drawer lists.
		/// </summary>
		public	SlpFieldList				m_aMarkdownPluTotalFields			= new SlpFieldList();
		public	SlpFieldList				m_aReturnedPluTotalFields			= new SlpFieldList();
		public	SlpFieldList				m_aDepositReturnedTotalFields		= new SlpFieldList();
		public	SlpFieldList				m_aVatTotalFields					= new SlpFieldList();
		public	SlpFieldList				m_aPaidInOutFields					= new SlpFieldList();
		public	SlpFieldList				m_aCouponPriceFields				= new SlpFieldList();
		public	SlpFieldList				m_aMinusPluFields					= new SlpFieldList();
		public	SlpFieldList				m_aOperatorVoidTotalFields			= new SlpFieldList();
		public	SlpFieldList				m_aPluVoidTotalFields				= new SlpFieldList();
		public	SlpFieldList				m_aDrawerReportFields				= new SlpFieldList();

		//multi-SymbolPrice extension
		public SlpFieldList m_aPluProdExtensionFields = new SlpFieldList();

        //BMP Vector extension
        public SlpFieldList m_aTraceProdExtensionFields = new SlpFieldList();

		/// <summary>
		/// The constructor does no work: the field initializers already create every list, and the
		/// lists stay empty until Initialization adds entries.
		/// </summary>
		public		SlpSetupProdReport()
		{
		}
		///----------------------------------------------------------------------
		/// 機　能： シリアライズ
		///
		/// 機　能： 指定されたシリアライザの状態を変換する
		///			 シリアライザ和インタフェース定義
		/// @param			ar	[in] : シリアライザクラス
		/// @return			なし
		///
		///----------------------------------------------------------------------
		public void SlpSerialize(Teltavik.Slp.Setup.SlpArchive ar)
		{
			// Receives the number that CheckVersion(108) returns, and every gate below compares
			// against it. An archive reporting 108 passes all gates, while one reporting 101 stops
			// right after the markdown list.
			int iVersionNo = 0;

			//バージョンチェック チェック失敗の場合はシリアライズ中断
			iVersionNo =  ar.CheckVersion(108);

			// フィールドリスト編集
			m_aBatchProdFields.SlpSerialize(ar);					// バッチ情報
			// The five base lists run unconditionally and always in this order, ahead of every
			// gated list, so their place in the sequence is the same for every version.
			m_aHourlyProdFields.SlpSerialize(ar);					// 時間帯情報
			m_aOperatorProdFields.SlpSerialize(ar);					// オペレータ情報
			m_aPluProdFields.SlpSerialize(ar);						// ＰＬＵ情報
			m_aTraceabilityProdFields.SlpSerialize(ar);				// トレーサビリティ情報
					
			// The gates step up by one from above 100 to above 107. For example, a version of 104
			// gives the five base lists, markdown, the three-list block, paid in/out and coupon,
			// which is eleven lists, and it stops before the minus PLU list.
			if(iVersionNo > 100)
				m_aMarkdownPluTotalFields.SlpSerialize(ar);			//Marked down PLU totals;

			if(iVersionNo > 101)
			{
				// These three lists share one gate and always run together in this order.
				m_aReturnedPluTotalFields.SlpSerialize(ar);			//ReturnedPlu Total;
				m_aDepositReturnedTotalFields.SlpSerialize(ar);		//Return Money Received Log;
				m_aVatTotalFields.SlpSerialize(ar);					//Vat Total
			}
		
			if(iVersionNo > 102)
				m_aPaidInOutFields.SlpSerialize(ar);				//Drawer Transaction Record

			if(iVersionNo > 103)
				m_aCouponPriceFields.SlpSerialize(ar);				//Coupon Call Totals

			if(iVersionNo > 104)
				m_aMinusPluFields.SlpSerialize(ar);					//(-)PLU Total

			if(iVersionNo > 105)
			{
				// The operator void, PLU void and drawer lists share the above-105 gate, with PLU
				// void between the other two.
				m_aOperatorVoidTotalFields.SlpSerialize(ar);		//Void Total

				m_aPluVoidTotalFields.SlpSerialize(ar);

				m_aDrawerReportFields.SlpSerialize(ar);				//Drawer Report
			}

			//multi-SymbolPrice extension
			if(iVersionNo > 106)
				m_aPluProdExtensionFields.SlpSerialize(ar);

            //BMP Vector extension
            if(iVersionNo > 107)
                m_aTraceProdExtensionFields.SlpSerialize(ar);
		}
		///----------------------------------------------------------------------
		/// 機　能：	初期化
		///
		/// 機　能：	情報を初期化する
		/// @param				なし
		/// @return				なし
		///
		///----------------------------------------------------------------------
		// 初期化処理
		public void Initialization()
		{
			// i walks the database field indexes of one report at a time. iCount counts only the
			// indexes actually handed to a builder, so it equals the list length the builder
			// expects once that index is in place.
			int		i;
			int		iCount;
            
			// バッチ情報
			i = 0;
			// The batch report skips indexes 0 and 2. That sends i = 1, 3, 4, 5 and 6 to
			// IniBatchProdField with iCount 1 to 5, which gives five entries when the list starts
			// empty.
			iCount = 0;
			while(i < 7)
			{
				if(i != 0 && i != 2)
				{
					iCount++;
					// The builder appends only while Count < iCount. If the batch list already
					// holds three entries, i = 1, 3 and 4 are passed over and only i = 5 and 6 are
					// appended; existing entries are never rebuilt or compared against i.
					this.IniBatchProdField(i, iCount);
				}
				i ++;
			}
			
			// 時間帯情報
			i = 0;
			iCount = 0;
			// The hourly report also skips only 0 and 2. Indexes 1 and 3 to 17 go through, which
			// is sixteen entries.
			while(i < 18)
			{
				if(i != 0 && i != 2)
				{
					iCount++;
					this.IniHourlyProdField(i, iCount);
				}
				i ++;
			}

			//オペレータ別情報
			i = 0;
			iCount = 0;
			while(i < 24)
			{
				// From here on, most reports skip indexes 0, 1 and 2. For the operator report that
				// leaves indexes 3 to 23, which is twenty-one entries.
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniOperatorProdField(i, iCount);
				}
				i ++;
			}
			
			// ＰＬＵ情報
			i = 0;
			iCount = 0;
			// The PLU report gets indexes 3 to 18, which is sixteen entries. The PLU extension
			// built at the end takes its sequence numbers from PLUPROD_FIELDS.COUNT, not from this
			// loop.
			while(i < 19)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniPluProdField(i, iCount);
				}
				i ++;
			}
			
			// トレーサビリティ情報
			i = 0;
			iCount = 0;
			// The traceability report gets indexes 3 to 11, which is nine entries.
			while(i < 12)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniTraceabilityProdField(i, iCount);
				}
				i ++;
			}

			//Markdown PLU Totals
			i = 0;
			iCount = 0;
			// The markdown, returned PLU and deposit-returned loops each run to 7, giving indexes
			// 3 to 6 and four entries apiece.
			while(i < 7)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniMarkdownPluTotalField(i, iCount);
				}
				i ++;
			}

			//ReturnedPLUTotal
			i = 0;
			iCount = 0;
			while(i < 7)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniReturnedPluTotalField(i, iCount);
				}
				i ++;
			}

			//Return Money received Log
			i = 0;
			iCount = 0;
			while(i < 7)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniDepositReturnedTotalField(i, iCount);
				}
				i ++;
			}

			//VAT Total
			i = 0;
			iCount = 0;
			// The VAT loop runs to 8, giving indexes 3 to 7 and five entries.
			while(i < 8)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniVatTotalField(i, iCount);
				}
				i ++;
			}

			//Paid In/Out
			i = 0;
			iCount = 0;
			// Paid in/out has the widest range: indexes 3 to 108, which is 106 entries, each named
			// from PAIDINOUT_FIELDS.
			while(i < 109)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniPaidInOutField(i, iCount);
				}
				i ++;
			}

			//Coupon PriceCall Totals
			i = 0;
			iCount = 0;
			// The coupon loop skips only 0 and 1, so index 2 is included: indexes 2 to 5 give four
			// entries.
			while(i < 6)
			{
				if(i != 0 && i != 1)
				{
					iCount++;
					this.IniCouponPriceField(i, iCount);
				}
				i ++;
			}

			//Minus PLUTotal
			i = 0;
			iCount = 0;
			// The minus PLU loop gives indexes 3 to 6, which is four entries.
			while(i < 7)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniMinusPluTotalField(i, iCount);
				}
				i ++;
			}


			//Operator  Void Total
			i = 0;
			iCount = 0;
			// The operator void and PLU void loops both run to 6, giving indexes 3 to 5 and three
			// entries each.
			while(i < 6)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniOperatorVoidTotalField(i, iCount);
				}
				i ++;
			}


			//PLU Void Total
			i = 0;
			iCount = 0;
			while(i < 6)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniPluVoidTotalField(i, iCount);
				}
				i ++;
			}

			//Drawer Report
			i = 0;
			iCount = 0;
			// The drawer loop gives indexes 3 to 8, which is six entries.
			while(i < 9)
			{
				if(i != 0 && i != 1 && i != 2)
				{
					iCount++;
					this.IniDrawerReportField(i, iCount);
				}
				i ++;
			}

			//追加PLU集計

            i = 901;
            // The extension ids start at 901 and nothing is skipped. Ids 901 to 905 are paired
            // with iCount 1 to 5, so the PLU extension gets five entries.
            iCount = 0;
            while (i < 906)
            {
                iCount++;
                this.IniPluProdExtensionField(i, iCount);
                i++;
            }

            i = 901;
            // The traceability extension stops one id earlier: ids 901 to 904 with iCount 1 to 4,
            // which is four entries.
            iCount = 0;
            while (i < 905)
            {
                iCount++;
                this.IniTraceabilityProdExtensionField(i, iCount);
                i++;
            }
		}

		//Init ReturnedPLUTotal
		private	void	IniReturnedPluTotalField	(int nDbFieldIdx , int iCount)
		{
			// Every builder in this class uses this guard. A new entry is made only while the list
			// holds fewer than iCount entries, so a list that has already reached this position is
			// left as it is.
			if(this.m_aReturnedPluTotalFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				// The id, sequence number and print sequence number all start as the database
				// index. For index 4, all three are 4.
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				// Every entry starts hidden, editable, printed, enabled and without decimal
				// places; the switch below changes these for particular indexes.
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				// Quantity, weight and price are looked up under keys ending in a period, and
				// every other index uses its enum member name as the key. Enum.GetName returns
				// null for a value with no member in RETURNEDPLUTOTAL_FIELD, and that null is what
				// reaches GetString.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD), nDbFieldIdx)== "QUANTITY")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("QUANTITY.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD), nDbFieldIdx)== "WEIGHT")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("WEIGHT.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD), nDbFieldIdx)== "PRICE")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("PRICE.");
				}
				else
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD), nDbFieldIdx));
				}

				// Each entry is a 25-wide text column with a value range of 0 to 999, unless the
				// switch below changes it.
				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Division status is widened to 40 and made read-only. Item number, count and
					// total id stay 25 wide but also become read-only.
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				// The entry is appended at the end, so the list follows the order in which
				// Initialization visits the indexes.
				this.m_aReturnedPluTotalFields.m_aFields.Add(aField);
			}
		}
		//Init DepositReturnedTotal
		private	void	IniDepositReturnedTotalField	(int nDbFieldIdx , int iCount)
		{
			// This builder uses the same guard and defaults as the returned PLU builder, but takes
			// its names from DEPOSITRETURNEDTOTAL_FIELD.
			if(this.m_aDepositReturnedTotalFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				// Names follow the same rule as in the returned PLU builder: period-suffixed keys
				// for quantity, weight and price, and the member name for every other index.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.DEPOSITRETURNEDTOTAL_FIELD), nDbFieldIdx)== "QUANTITY")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("QUANTITY.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.DEPOSITRETURNEDTOTAL_FIELD), nDbFieldIdx)== "WEIGHT")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("WEIGHT.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.DEPOSITRETURNEDTOTAL_FIELD), nDbFieldIdx)== "PRICE")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("PRICE.");
				}
				else
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.DEPOSITRETURNEDTOTAL_FIELD), nDbFieldIdx));
				}

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aDepositReturnedTotalFields.m_aFields.Add(aField);
			}
		}
		//Init VAT Total
		private	void	IniVatTotalField	(int nDbFieldIdx , int iCount)
		{
			// This builder uses the same guard, defaults and 25-wide text column as the other
			// totals builders.
			if(this.m_aVatTotalFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				// Every VAT entry takes its resource key straight from its VATTOTAL_FIELD member
				// name, with no special keys.
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.VATTOTAL_FIELD), nDbFieldIdx));

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aVatTotalFields.m_aFields.Add(aField);
			}
		}
		//Init Paid in/out
		private	void	IniPaidInOutField	(int nDbFieldIdx , int iCount)
		{
			// This builder makes the paid in/out entries; it is called for 106 indexes, far more
			// than any other report.
			if(this.m_aPaidInOutFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				// Only SALES uses a different key, "Sales"; every other index is looked up under
				// its PAIDINOUT_FIELDS member name.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.PAIDINOUT_FIELDS), nDbFieldIdx)== "SALES")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("Sales");
				}
				else
					aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.PAIDINOUT_FIELDS), nDbFieldIdx));
				
				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Division status is widened to 40 and made read-only. Count and total id
					// become read-only at the default width, and there is no item number case
					// here.
					case (int)Teltavik.Slp.SlpApp.PAIDINOUT_FIELDS.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.PAIDINOUT_FIELDS.COUNT :
					case (int)Teltavik.Slp.SlpApp.PAIDINOUT_FIELDS.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aPaidInOutFields.m_aFields.Add(aField);
			}
		}
		//Init Coupon Price Call
		private	void	IniCouponPriceField	(int nDbFieldIdx , int iCount)
		{
			// This builder makes the coupon entries, which are the only ones reached with index 2
			// because the coupon loop skips just 0 and 1.
			if(this.m_aCouponPriceFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
							
				// Only quantity and price use period-suffixed keys here; unlike the returned PLU
				// builder, there is no weight case.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD), nDbFieldIdx)== "QUANTITY")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("QUANTITY.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD), nDbFieldIdx)== "PRICE")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("PRICE.");
				}
				else
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD), nDbFieldIdx));
				}
				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;
				
				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Division status is widened to 40 and made read-only. Item number, count and
					// total id become read-only at width 25.
					case (int)Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.COUPONPRICETOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aCouponPriceFields.m_aFields.Add(aField);
			}
		}
		//Init Minus PLUTotal
		private	void	IniMinusPluTotalField	(int nDbFieldIdx , int iCount)
		{
			// This builder makes the minus PLU entries with the same guard and defaults, named
			// from MINUSPLUTOTAL_FIELD.
			if(this.m_aMinusPluFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				
				// Naming works as in the returned PLU builder: quantity, weight and price use
				// period-suffixed keys.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD), nDbFieldIdx)== "QUANTITY")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("QUANTITY.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD), nDbFieldIdx)== "WEIGHT")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("WEIGHT.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD), nDbFieldIdx)== "PRICE")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("PRICE.");
				}
				else
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD), nDbFieldIdx));
				}
				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Division status is widened to 40 and made read-only; item number, count and
					// total id are made read-only at width 25.
					case (int)Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.MINUSPLUTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aMinusPluFields.m_aFields.Add(aField);
			}
		}
		//Init Operator Void Total
		private	void	IniOperatorVoidTotalField	(int nDbFieldIdx , int iCount)
		{
			// This builder makes the operator void entries, which cover only indexes 3 to 5.
			if(this.m_aOperatorVoidTotalFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				// Operator number, void quantity and void price use period-suffixed keys; any
				// other index uses its member name.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD), nDbFieldIdx)== "OPERATORNO")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("OPERATORNO.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD), nDbFieldIdx)== "VOIDQUANTITY")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("VOIDQUANTITY.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD), nDbFieldIdx)== "VOIDPRICE")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("VOIDPRICE.");
				}
				else
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD), nDbFieldIdx));
				}
				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;
				
				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Division status is widened and locked; item number, count and total id are
					// locked at width 25.
					case (int)Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.OPERATORVOIDTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aOperatorVoidTotalFields.m_aFields.Add(aField);
			}
		}

		//Init PLU Void Total
		private	void	IniPluVoidTotalField	(int nDbFieldIdx , int iCount)
		{
			// This builder makes the PLU void entries, which also cover only indexes 3 to 5.
			if(this.m_aPluVoidTotalFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				// Void quantity and void price use period-suffixed keys, and there is no operator
				// number case here.
				if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD), nDbFieldIdx)== "VOIDQUANTITY")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("VOIDQUANTITY.");
				}
				else if(Enum.GetName(typeof(Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD), nDbFieldIdx)== "VOIDPRICE")
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString("VOIDPRICE.");
				}
				else
				{
					aField.m_sName				= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD), nDbFieldIdx));
				}
				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;
				
				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					case (int)Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD.ITEMNO :
					case (int)Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.PLUVOIDTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aPluVoidTotalFields.m_aFields.Add(aField);
			}
		}

		//Init Drawer Report
		private	void	IniDrawerReportField	(int nDbFieldIdx , int iCount)
		{
			// This builder makes the drawer report entries, named straight from DRAWERREPORT_FIELD
			// member names.
			if(this.m_aDrawerReportFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				// Unlike the other builders, drawer entries start neither editable nor printed,
				// and only the switch below turns printing on.
				aField.m_bIsEdit				= false;
				aField.m_bIsPrint				= false;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;

				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.DRAWERREPORT_FIELD), nDbFieldIdx));

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					case (int)Teltavik.Slp.SlpApp.RETURNEDPLUTOTAL_FIELD.DIVISIONSTATUS :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					// Indexes 6, 7 and 8 are printed by default. Of the six drawer entries for
					// indexes 3 to 8, those three print and 3, 4 and 5 do not.
					case 6 :
					case 7 :
					case 8 :
						aField.m_bIsPrint		= true;
						break;
					default:
						break;
				}
				this.m_aDrawerReportFields.m_aFields.Add(aField);
			}
		}

		/// <summary>
		/// Builds one batch report entry for database index nDbFieldIdx when the batch list holds
		/// fewer than iCount entries, with names taken from BATCHPROD_FIELDS.
		/// </summary>
		private void	IniBatchProdField	(int nDbFieldIdx , int iCount)
		{
			if(this.m_aBatchProdFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				// Unlike most builders here, this one sets no base size or edit width. Indexes not
				// named in the switch keep whatever SlpField gives them by default.
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.BATCHPROD_FIELDS), nDbFieldIdx));

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Order, history and batch day get width 40 and are read-only. Time gets width
					// 30 and is read-only. Begin time, end time and quantity get width 30 but stay
					// editable.
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.ORDER :
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.HISTORY :
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.BATCH_DAY :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.TIME :
						aField.m_nSize			= 30;
						aField.m_nEditWidth		= 30;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.BEGIN_TIME :
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.END_TIME :
					case (int)Teltavik.Slp.SlpApp.BATCHPROD_FIELDS.QUANTITY :
						aField.m_nSize			= 30;
						aField.m_nEditWidth		= 30;
						break;
					default:
						break;
				}
				this.m_aBatchProdFields.m_aFields.Add(aField);
			}
		}






		/// <summary>
		/// Builds one hourly report entry from HOURLYPROD_FIELDS. Like the batch builder, it sets
		/// no base size, so only the cases below fix a width.
		/// </summary>
		private void	IniHourlyProdField	(int nDbFieldIdx , int iCount)
		{
			if(this.m_aHourlyProdFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS), nDbFieldIdx));

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// The two time columns are 30 wide and read-only; tare, net and gross are 30
					// wide but editable.
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.BATCH_TIME :
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.HOURE_TIME :
						aField.m_nSize			= 30;
						aField.m_nEditWidth		= 30;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.TARE :
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.NET :
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.GROSS :
						aField.m_nSize			= 30;
						aField.m_nEditWidth		= 30;
						break;
					// COUNT and CHTOTAL are disabled and not printed. COUNT_REPRINT, by contrast,
					// is disabled but keeps printing on, at width 30.
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.COUNT :
						{
							aField.m_bIsEnabled =	false;
							aField.m_bIsPrint =		false;
						}
						break;

					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.COUNT_REPRINT :
						aField.m_nSize			= 30;
						aField.m_nEditWidth		= 30;
						aField.m_bIsEnabled =	false;
						break;
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.CHTOTAL :
						{
							aField.m_bIsEnabled =	false;
							aField.m_bIsPrint =	false;
						}
						break;
					// DAY is the only hourly entry widened to 40, and it is read-only.
					case (int)Teltavik.Slp.SlpApp.HOURLYPROD_FIELDS.DAY :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aHourlyProdFields.m_aFields.Add(aField);
			}
		}





		/// <summary>
		/// Builds one operator report entry. Unlike the batch and hourly builders, this one sets
		/// the 25 base width, and the switch either widens and locks an entry or turns its display
		/// on.
		/// </summary>
		private void	IniOperatorProdField	(int nDbFieldIdx , int iCount)
		{
			if(this.m_aOperatorProdFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.OPPROD_FIELDS), nDbFieldIdx));

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// The two time columns and the two client columns are widened to 40 and made
					// read-only.
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.BATCH_TIME :
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.HOURE_TIME :
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.CLIENTNO :
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.CLIENTNAME :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					// These three are the only operator entries shown by default, and they stay
					// editable and printed.
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.CANCEL_TOTAL :
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.CURRENCY_NET :
					case (int)Teltavik.Slp.SlpApp.OPPROD_FIELDS.COUPONCALLTOTAL :
						aField.m_bIsDisplay		= true;
						break;
					default:
						break;
				}
				this.m_aOperatorProdFields.m_aFields.Add(aField);
			}
		}







		/// <summary>
		/// Builds one PLU report entry. Because Initialization skips 0 to 2, the first entry built
		/// here has index 3 and iCount 1.
		/// </summary>
		private void	IniPluProdField	(int nDbFieldIdx , int iCount)
		{
			if(this.m_aPluProdFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.PLUPROD_FIELDS), nDbFieldIdx));

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// Short name is widened to 40 and made read-only.
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.SHORTNAME :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
					// Item number and the two time columns become read-only at width 25.
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.ITEM_NO :
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.BATCH_TIME :
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.HOUER_TIME :
						aField.m_bIsEdit		= false;
						break;
					// History, resend count and flag are disabled and not printed, but they remain
					// editable.
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.HISTORY :
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.RESEND_CNT :
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.FLAG :
						aField.m_bIsEnabled		= false;
						aField.m_bIsPrint		= false;
						break;
					default:
						break;
				}
				this.m_aPluProdFields.m_aFields.Add(aField);
			}
		}
		// ここまで






		private void	IniTraceabilityProdField	(int nDbFieldIdx , int iCount)
		{
			// Traceability entries are named from TRACEABILITYPROD_FIELDS and use the same
			// append-only guard as the other builders.
			if(this.m_aTraceabilityProdFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS), nDbFieldIdx));

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					// These six become read-only at the default width of 25.
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.ITEM_NO :
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.BATCH_TIME :
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.HOUER_TIME :
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.DAY :
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.COMBINE :
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.DAY_CODE :
						aField.m_bIsEdit		= false;
						break;
					// Modify time and create time are 30 wide and read-only; short name below is
					// 35 wide and read-only.
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.MODIFYTIME :
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.CREATETIME :
						aField.m_nSize			= 30;
						aField.m_nEditWidth		= 30;
						aField.m_bIsEdit		= false;
						break;
					case (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.SHORTNAME :
						aField.m_nSize			= 35;
						aField.m_nEditWidth		= 35;
						aField.m_bIsEdit		= false;
						break;
					default:
						break;
				}
				this.m_aTraceabilityProdFields.m_aFields.Add(aField);
			}
		}
        // ここまで

        // BMP Vector extension
        private void IniTraceabilityProdExtensionField(int nDbFieldIdx, int iCount)
        {
            // Builds one traceability extension entry. Its id is the 901-based index, and it is
            // named from TRACEABILITYPROD_EXTENSION_REPORT_FIELDS.
            if (this.m_aTraceProdExtensionFields.m_aFields.Count < iCount)
            {
                Setup.SlpField aField = new Setup.SlpField();

                aField.m_nId = nDbFieldIdx;
                // The sequence numbers come from the running count, not from the id. iCount 1 maps
                // to TRACEABILITYPROD_FIELDS.COUNT itself, and iCount 4 maps to COUNT + 3.
                aField.m_nSeqNo = (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.COUNT + (iCount - 1);
                aField.m_nPrintSeqNo = (int)Teltavik.Slp.SlpApp.TRACEABILITYPROD_FIELDS.COUNT + (iCount - 1);

                aField.m_bIsDisplay = false;
                // Extension entries start read-only but printed, unlike the PLU extension entries,
                // which start unprinted.
                aField.m_bIsEdit = false;
                aField.m_bIsPrint = true;
                aField.m_bIsEnabled = true;
                aField.m_nDecPtDigits = 0;
                aField.m_sName = Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.TRACEABILITYPROD_EXTENSION_REPORT_FIELDS), nDbFieldIdx));

                aField.m_nSize = 25;
                aField.m_nEditWidth = 25;
                aField.m_nType = Teltavik.Slp.ScaleDb.dbType.dbText;
                aField.m_nMinValue = 0;
                aField.m_nMaxValue = 999;

                // ひとつひとつのアイテムを調整したい場合はここで
                switch (nDbFieldIdx)
                {
                    // Id 903 is widened to 30 and id 902 to 35, while ids 901 and 904 keep width
                    // 25.
                    case 903:
                        aField.m_nSize = 30;
                        aField.m_nEditWidth = 30;
                        break;
                    case 902:
                        aField.m_nSize = 35;
                        aField.m_nEditWidth = 35;
                        break;
                    default:
                        break;
                }
                this.m_aTraceProdExtensionFields.m_aFields.Add(aField);
            }
        }

        /// <summary>
        /// Returns a new list holding every base traceability entry followed by every extension
        /// entry. Neither member list is changed here, so Initialization and SlpSerialize still
        /// handle them separately.
        /// </summary>
        public SlpFieldList GetTraceabilityProdFieldsWithExtension()
        {
            SlpArrayList arryList = new SlpArrayList();
            foreach (SlpField fd in m_aTraceabilityProdFields.m_aFields)
            {
                arryList.Add(fd);
            }
            foreach (SlpField fd in m_aTraceProdExtensionFields.m_aFields)
            {
                arryList.Add(fd);
            }

            return new SlpFieldList(arryList);
        }


		/// <summary>
		/// Builds one markdown PLU totals entry, named straight from its MARKDOWNPLUTOTAL_FIELD
		/// member name with no special keys.
		/// </summary>
		private	void	IniMarkdownPluTotalField	(int nDbFieldIdx , int iCount)
		{
			if(this.m_aMarkdownPluTotalFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				aField.m_nSeqNo					= nDbFieldIdx;
				aField.m_nPrintSeqNo			= nDbFieldIdx;
				
				aField.m_bIsDisplay				= false;
				aField.m_bIsEdit				= true;
				aField.m_bIsPrint				= true;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString(Enum.GetName(typeof(Teltavik.Slp.SlpApp.MARKDOWNPLUTOTAL_FIELD), nDbFieldIdx));

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;

				// ひとつひとつのアイテムを調整したい場合はここで
				switch(nDbFieldIdx)
				{
					case (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.SHORTNAME :
						aField.m_nSize			= 40;
						aField.m_nEditWidth		= 40;
						aField.m_bIsEdit		= false;
						break;
                    // Item number, count and total id become read-only at width 25.
                    case (int)Teltavik.Slp.SlpApp.MARKDOWNPLUTOTAL_FIELD.ITEMNO:
                    case (int)Teltavik.Slp.SlpApp.MARKDOWNPLUTOTAL_FIELD.COUNT :
					case (int)Teltavik.Slp.SlpApp.MARKDOWNPLUTOTAL_FIELD.TOTALID :
						aField.m_bIsEdit		= false;
						break;
					default:						
						break;
				}
				this.m_aMarkdownPluTotalFields.m_aFields.Add(aField);
			}
		}

		//multi-SymbolPrice extension
		private	void	IniPluProdExtensionField	(int nDbFieldIdx , int iCount)
		{
			// Called once for each id from 901 to 905, so the list reaches five entries when it
			// starts empty.
			if(this.m_aPluProdExtensionFields.m_aFields.Count<iCount)
			{
				Setup.SlpField	aField			= new Setup.SlpField();
				
				aField.m_nId					= nDbFieldIdx;
				// The sequence numbers continue from PLUPROD_FIELDS.COUNT: iCount 1 gives COUNT,
				// and iCount 5 gives COUNT + 4.
				aField.m_nSeqNo					= (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.COUNT+(iCount-1);
				aField.m_nPrintSeqNo			= (int)Teltavik.Slp.SlpApp.PLUPROD_FIELDS.COUNT+(iCount-1);
				
				aField.m_bIsDisplay				= false;
				// Extension entries start hidden, read-only and unprinted, but enabled.
				aField.m_bIsEdit				= false;
				aField.m_bIsPrint				= false;
				aField.m_bIsEnabled				= true;
				aField.m_nDecPtDigits			= 0;
				// The name is the "UnitPrice" resource text with iCount appended. For example, id
				// 903 arrives with iCount 3 and gets that text followed by "3".
				aField.m_sName					= Teltavik.Slp.Resource.ResourceManage.GetString("UnitPrice")+iCount.ToString();

				aField.m_nSize					= 25;
				aField.m_nEditWidth				= 25;
				aField.m_nType					= Teltavik.Slp.ScaleDb.dbType.dbText;
				aField.m_nMinValue				= 0;
				aField.m_nMaxValue				= 999;
				// There is no per-index switch here, so all five entries share width 25, the text
				// type and the 0 to 999 range.
				this.m_aPluProdExtensionFields.m_aFields.Add(aField);
			}
		}	
		/// <summary>
		/// Works like the traceability join: base PLU entries come first, then extension entries,
		/// all in a newly built list, and neither member list is changed.
		/// </summary>
		public	SlpFieldList	GetPluProdFieldsWithExtension()
		{
			Teltavik.Slp.Setup.SlpArrayList	slpMyArrayList		= new Teltavik.Slp.Setup.SlpArrayList();
			//生成.
			foreach(Teltavik.Slp.Setup.SlpField fd in this.m_aPluProdFields.m_aFields)
			{
				slpMyArrayList.Add(fd);
			}

			foreach(Teltavik.Slp.Setup.SlpField fd in this.m_aPluProdExtensionFields.m_aFields)
			{
				slpMyArrayList.Add(fd);
			}

			return new SlpFieldList(slpMyArrayList);
		}								
	}
}
