/*
 * Designer component typed over the component it designs, with its Site hidden from serialization.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IItemDesigner<TComponent> : IComponent, IComponentInternal
	{
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		ISite Site { get; set; }

		TComponent Component { get; }
	}
}
