/*
 * Wraps a tablix header for the designer. It exposes the header's cell contents through a
 * CellContentsDesigner and hides both the contents and the size from the property grid. Size
 * writes go through the descriptor kept when the property is registered.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <exclude />
	internal sealed class TxHeaderDesigner : ItemDesignerBase, IItemDesigner<TablixHeader>
	{
		#region Fields

		/// <summary>
		/// Descriptor returned when Size is registered in the constructor; SetSize writes through
		/// it instead of assigning the model property.
		/// </summary>
		public readonly PropertyDescriptor SizeProperty;
		#endregion

		#region Properties

		// Gets a value indicating whether to skip the component changed events.
		public override bool SkipComponentChanged
		{
			get { return true; }
		}

		[Browsable(false)]
		public TablixHeader Component { get; private set; }

		public CellContentsDesigner CellContents { get; private set; }

		public void SetSize(Length a)
		{
			SizeProperty.SetValue(Component, a);
		}
		#endregion

		#region Constructors

		public TxHeaderDesigner(TablixHeader a)
		{
			// A null header is rejected before any property is registered.
			if (a == null)
				throw new ArgumentException("tablixHeader");
			Component = a;
			CellContents = new CellContentsDesigner(a.CellContents);
			SizeProperty = AddProperty(a, x => x.Size, BrowsableAttribute.No);
			AddProperty(this, x => x.CellContents, BrowsableAttribute.No);
		}
		#endregion
	}
}
