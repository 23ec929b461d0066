/*
 * Holds one PLU row of a top-10 or lowest-10 sales report and formats its values. The FormatRpt
 * properties feed the printed report, and the FormatExp properties feed export. Integer weight and
 * price become decimal text through SlpConvert using the DecPtDigits properties, so those and
 * CurrencyUnit must be set before any formatted property is read.
 */
using System;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
	public class TopLowestPluSalesDataForScheduler
	{
		public enum GroupType
		{
			Top,
			Lowest
		}

		public string CurrencyUnit { get; set; }

		public int DecPtDigitsWeight { get; set; }
		public int DecPtDigitsPrice { get; set; }
		public GroupType Group { get; set; }
		public string ReportTitle
		{
			get
			{
				// Group picks the localized title; any value other than Lowest gives the top-10
				// title.
				if (Group == GroupType.Lowest)
				{
					return ResourceManage.GetString("Lowest 10 PLU Sales");
				}
				else
				{
					return ResourceManage.GetString("Top 10 PLU Sales");
				}
			}
		}
		public int PluNo { get; set; }
		public string Name { get; set; }
		public int Weight { get; set; }
		public string WeightFormatRpt
		{
			get
			{
				// The report and export weight texts come from the same conversion and are
				// identical.
				return SlpConvert.Int2String(Weight, DecPtDigitsWeight);
			}
		}
		public string WeightFormatExp
		{
			get
			{
				return SlpConvert.Int2String(Weight, DecPtDigitsWeight);
			}
		}
		public int Quantity { get; set; }
		public string QuantityFormatRpt
		{
			get
			{
				return Quantity.ToString();
			}
		}
		public string QuantityFormatExp
		{
			get
			{
				return Quantity.ToString();
			}
		}
		public int Price { get; set; }
		public string PriceFormatRpt
		{
			get
			{
				// The report price adds digit separators and the currency unit, while the export
				// price has neither.
				return SetCurrency(SlpConvert.Int2StringWithDigitSeparator(Price, DecPtDigitsPrice));
			}
		}
		public string PriceFormatExp
		{
			get
			{
				return SlpConvert.Int2String(Price, DecPtDigitsPrice);
			}
		}
		public int SumSubTotalPrice { get; set; }
		public decimal SalesPercent
		{
			get
			{
				// A zero or negative total returns 0, which also prevents a division by zero.
				if (SumSubTotalPrice <= 0)
				{
					return 0;
				}

				// A positive share is truncated to two decimals: Price 1 and total 3 give 33.333…,
				// then 3333.33, floored to 3333, which yields 33.33. Negative shares are not
				// truncated.
				decimal retValue = ((decimal)Price / (decimal)SumSubTotalPrice) * 100;
				if (retValue > 0)
				{
					retValue = retValue * 100;
					retValue = Math.Floor(retValue);
					retValue = retValue / 100;
				}

				return retValue;
			}
		}
		public string SalesPercentFormatRpt
		{
			get
			{
				return string.Format("{0} %", SalesPercent.ToString());
			}
		}
		public string SalesPercentFormatExp
		{
			get
			{
				return SalesPercent.ToString();
			}
		}
		public TopLowestPluSalesDataForScheduler Clone()
		{
			// Gives a shallow copy; every property is a value type or a string.
			return (TopLowestPluSalesDataForScheduler)this.MemberwiseClone();
		}

		private string SetCurrency(string sNumericValue)
		{
			if (string.IsNullOrEmpty(sNumericValue))
			{
				return "";
			}
			else
			{
				// The currency unit goes after the minus sign: "-1,234.50" with unit "$" becomes
				// "-$1,234.50", and "1,234.50" becomes "$1,234.50".
				if (sNumericValue.StartsWith("-"))
				{
					return sNumericValue.Substring(0, 1) + this.CurrencyUnit + sNumericValue.Substring(1, sNumericValue.Length - 1);
				}
				else
				{
					return this.CurrencyUnit + sNumericValue;
				}
			}
		}
	}
}
