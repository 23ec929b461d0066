/*
 * Attribute that holds an integer sort position, read by the ordered property converter.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class OrderIndexAttribute : Attribute
	{
		public int Index { get; private set; }

		public OrderIndexAttribute(int index)
		{
			Index = index;
		}
	}
}
