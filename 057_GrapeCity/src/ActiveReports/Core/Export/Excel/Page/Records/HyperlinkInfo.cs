/*
 * Holds hyperlink details for a cell range on a worksheet. The range and worksheet are fixed at
 * construction. Every string starts empty rather than null, and Name has only a getter and is
 * never assigned in this class, so it stays empty.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class HyperlinkInfo
	{
		private Worksheet4 worksheet;
		private string address = string.Empty;
		private string emailSubject = string.Empty;
		private string name = string.Empty;
		private string screenTip = string.Empty;
		private string subAddress = string.Empty;
		private string textToDisplay = string.Empty;
		private CellRange4 location;

		public HyperlinkInfo(Worksheet4 ws, CellRange4 location)
		{
			this.location = location;
			worksheet = ws;
		}

		public string Address
		{
			get
			{
				return address;
			}
			set
			{
				address = value;
			}
		}

		public string EmailSubject
		{
			get
			{
				return emailSubject;
			}
			set
			{
				emailSubject = value;
			}
		}

		public string Name => name;

	    public CellRange4 Location => location;

	    public string ScreenTip
		{
			get
			{
				return screenTip;
			}
			set
			{
				screenTip = value;
			}
		}

		public string SubAddress
		{
			get
			{
				return subAddress;
			}
			set
			{
				subAddress = value;
			}
		}

		public string TextToDisplay
		{
			get
			{
				return textToDisplay;
			}
			set
			{
				textToDisplay = value;
			}
		}

		public Worksheet4 Worksheet => worksheet;
	}
}
