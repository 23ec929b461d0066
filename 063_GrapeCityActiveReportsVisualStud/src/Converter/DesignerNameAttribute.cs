using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Marks the property (or the extender's getter of it) that a name extender adds as the component's designer name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	internal sealed class DesignerNameAttribute : Attribute
	{
		public DesignerNameAttribute(bool isDesignerName)
		{
			IsDesignerName = isDesignerName;
		}

		public bool IsDesignerName { get; }
	}
}
