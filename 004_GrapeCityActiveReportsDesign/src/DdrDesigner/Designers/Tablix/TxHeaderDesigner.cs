using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the Tablix header.</summary>
	internal sealed class TxHeaderDesigner : ItemDesignerBase, IItemDesigner<TablixHeader>
	{
		#region Fields

		/// <summary>The size property descriptor</summary>
		public readonly PropertyDescriptor SizeProperty;

		/// <summary>The hidden property descriptor</summary>
		public readonly PropertyDescriptor HiddenProperty;

		#endregion Fields

		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="TxHeaderDesigner"/> class.</summary>
		/// <param name="tablixHeader">The tablix header.</param>
		public TxHeaderDesigner(TablixHeader tablixHeader)
		{
			if (tablixHeader == null)
			{
				// Null is rejected with ArgumentException, not ArgumentNullException.
				throw new ArgumentException(nameof(tablixHeader));
			}

			Component = tablixHeader;

			CellContents = new CellContentsDesigner(tablixHeader.CellContents);

			SizeProperty = AddProperty(tablixHeader, x => x.Size, BrowsableAttribute.No);
			AddProperty(this, x => x.CellContents, BrowsableAttribute.No);

			// A missing Visibility is created on the model here, so building this designer changes
			// the header and HiddenProperty always has a target.
			if (tablixHeader.Visibility == null)
			{
				tablixHeader.Visibility = new Visibility();
			}

			HiddenProperty = AddProperty(tablixHeader.Visibility, x => x.Hidden, BrowsableAttribute.No);
		}

		#endregion Constructors

		#region Properties

		/// <summary>Gets a value indicating whether skip component changed.</summary>
		/// <value>Skip component changed.</value>
		public override bool SkipComponentChanged => true;

		/// <summary>Gets or sets the <see cref="TablixHeader" />.</summary>
		[Browsable(false)]
		public TablixHeader Component { get; private set; }

		/// <summary>Gets the cell contents.</summary>
		/// <value>The cell contents.</value>
		public CellContentsDesigner CellContents { get; private set; }

		/// <summary>Sets the size.</summary>
		/// <param name="size">The size.</param>
		public void SetSize(Length size)
		{
			// Setting through the descriptor, not the model property, lets property-change
			// handling see the edit.
			SizeProperty.SetValue(Component, size);
		}

		/// <summary>
		/// Writes Hidden on the header's Visibility, which the constructor ensured exists.
		/// </summary>
		public void SetHidden(ExpressionInfo hidden)
		{
			HiddenProperty.SetValue(Component.Visibility, hidden);
		}

		#endregion Properties
	}
}
