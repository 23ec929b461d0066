using System;
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	/// <summary>
	/// Plain data holder for an index, a length and a name, with no behaviour of its own.
	/// </summary>
	internal sealed class SheetLink 
	{
		internal int Index;
		internal int Length;
		internal string Name;

		public SheetLink()
		{
		}
	}
}
