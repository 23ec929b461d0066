/*
 * Carries a tag name, its argument list and a value slot to TagNotFound handlers; a handler can
 * set Value, and TagArguments is created empty on first read.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class TagEventArgs : EventArgs
	{
		private string tagName;
		private ArrayList tagArguments;
		private object value;

		public string TagName
		{
			get { return tagName;}
			set { tagName = value;}
		}

		public ArrayList TagArguments
		{
			get
			{
				if(tagArguments == null)
				{
					tagArguments = new ArrayList();
				}
				return tagArguments;
			}
		}

		public object Value
		{
			get { return this.value;}
			set { this.value = value;}
		}
	}
}
