using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Carries only the kind of layout change that has already happened.
	/// </summary>
	public class LayoutChangedArgs : EventArgs
	{
		private readonly LayoutChangeType _type;

		public LayoutChangedArgs(LayoutChangeType type)
		{
			_type = type;
		}

		public LayoutChangeType Type => _type;
	}
}
