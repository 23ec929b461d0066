using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
#pragma warning disable SA1201 // Elements should appear in the correct order
#pragma warning disable SA1204 // Static elements should appear before instance elements

	/// <summary>
	/// Describes the Designer's capabilities to accept a drop for specific drag/drop operation.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public readonly struct CompositionCapabilities
	{
		/// <summary>
		/// Both fields default to false in default(CompositionCapabilities), so an unset value
		/// refuses the drop and other formats.
		/// </summary>
		private readonly bool canAccept;
		private readonly bool supportsOthersFormats;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompositionCapabilities"/> structure.
		/// </summary>
		/// <param name="canAccept">Indicates whether the Designer can accept the drop.</param>
		public CompositionCapabilities(bool canAccept)
			: this(canAccept, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompositionCapabilities"/> structure.
		/// </summary>
		/// <param name="canAccept">Indicates whether the Designer can accept the drop.</param>
		/// <param name="supportsOthersFormats">Indicates whether the Designer supports drops of type other than <see cref="ReportingFormats.ReportItemCollectionDragDrop"/>.</param>
		public CompositionCapabilities(bool canAccept, bool supportsOthersFormats)
		{
			this.canAccept = canAccept;
			this.supportsOthersFormats = supportsOthersFormats;
		}

		/// <summary>
		/// Designer can accept the drop.
		/// </summary>
		public bool CanAccept => canAccept;

		/// <summary>
		/// Designer supports drops of type other than <see cref="ReportingFormats.ReportItemCollectionDragDrop"/>.
		/// </summary>
		public bool SupportsOtherFormats => supportsOthersFormats;

		/// <summary>
		/// Implicitly casts the <see cref="CompositionCapabilities"/> to the <see cref="bool"/>.
		/// </summary>
		public static implicit operator bool(CompositionCapabilities capabilties) => capabilties.CanAccept;
	}
#pragma warning restore SA1204 // Static elements should appear before instance elements
#pragma warning restore SA1201 // Elements should appear in the correct order
}
