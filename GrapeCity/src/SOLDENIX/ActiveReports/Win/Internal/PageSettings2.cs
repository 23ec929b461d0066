/*
 * Page layout numbers with defaults of 12240 by 15480 for the page and 720 for the tab width;
 * Clone gives a shallow memberwise copy.
 */
using System;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class PageSettings2 : ICloneable
	{
		public int defaultTabWidth = 720;

		public int dxLeft;

		public int dxPage = 12240;

		public int dxRight;

		public int dyBottom;

		public int dyPage = 15480;

		public int dyTop;

		public int pgnStart;

		public bool bShowHiddenText;

		public bool bWidowCtrl;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
