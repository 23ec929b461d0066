using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Product identity as read from the product info file. The fields stay at their defaults when
	/// that file is missing or does not match.
	/// </summary>
	internal class ProductInfo
	{
		private Guid guid;

		private string code;

		private string name;

		public Guid Guid
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
	}
}
