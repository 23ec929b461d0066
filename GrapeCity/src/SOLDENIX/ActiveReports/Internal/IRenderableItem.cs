namespace GrapeCity.ActiveReports.Internal
{
	using System.Drawing;
	using MivoVia;
    using GrapeCity.ActiveReports.Document.Section;

	/// <summary>
	/// This class provides the default renderer for the ReportObject that doesn't have
	/// any implementated of the IRender interface.
	/// </summary>
	internal interface IRenderableItem
	{
		/// <summary>
		/// The style sheet must be set before measuring or rendering, since sizes can depend on
		/// style.
		/// </summary>
		void SetStyleSheet(StyleSheet a_oSS);

		/// <summary>
		/// When this returns false, callers should not expect FlexSize to adjust anything.
		/// </summary>
		bool SupportsFlexSize();

		/// <summary>
		/// size is passed by ref. The implementer may overwrite it with the fitted size.
		/// </summary>
		bool FlexSize(ref SizeF size);

		/// <summary>
		/// fHeight is passed by ref and may be lowered to the height where the item can be split.
		/// </summary>
		bool CalcCut(ref float fHeight);

		/// <summary>
		/// Only checks whether a split at fHeight is allowed. It does not change the height.
		/// </summary>
		bool CanCut(float fHeight);

		/// <summary>
		/// Draws at point using the already scaled width and height, so no further scaling applies.
		/// </summary>
		void Render(DrawCanvas hdc, PointF point, float scaledWidth, float scaledHeight);

		/// <summary>
		/// A functions that helps to view how the internals of the FieldObject during RDL report design
		/// </summary>
		/// <param name="tw">File to write out to.</param>
		void QuickSave(System.IO.BinaryWriter tw);

		/// <summary>
		/// A function that helps load in the FieldObjectModel into the RDL report design
		/// </summary>
		/// <param name="tr">File stream to read </param>
		/// <remarks>Only the data resions in version 2.0 and above are meant to start access
		/// to this object</remarks>
		void QuickLoad(System.IO.BinaryReader tr);

		/// <summary>
		/// Pairs with DisposeIdentity for the same a_iItemIndex.
		/// </summary>
		void NewIdentity(int a_iItemIndex);

		/// <summary>
		/// Frees resources
		/// </summary>
		void DisposeIdentity(int a_iItemIndex);

		/// <summary>
		/// Sets the currently data cached for the current bound value if the renderer is a bound renderer.
		/// </summary>
		/// <param name="boundValue">The cached data for the primary data field</param>
		void SetDefaultBoundValue(object boundValue);

		/// <summary>
		/// Sets the currently data cached for the current bound value if the renderer is a bound renderer.
		/// </summary>
		/// <param name="boundValue">The cached data for the primary data field</param>
		void SetSecondaryBoundValue(object boundValue);

		/// <summary>
		/// Subtract border width from the renderer's actual size.
		/// </summary>
		void CompensateForBorder();
	}
}
