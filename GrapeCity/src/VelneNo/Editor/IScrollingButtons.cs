using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Generic;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Collection of individual <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.ScrollingButton" /> objects inside the <see cref="T:VelneNo.Editor.ScrollingButtons" /> class.
	///             </para>
	///         </summary>
	internal interface IScrollingButtons : IList<ScrollingButton>, ICollection<ScrollingButton>, IEnumerable<ScrollingButton>, System.Collections.IEnumerable
	{
		/// <summary>
		///             <para>
		///                 Sets collection of <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.ScrollingButton" /> objects to be the same as specified.
		///             </para>
		///         </summary>
		/// <param name="ScrollingButtons"><see cref="T:VelneNo.Editor.IScrollingButtons" /> value to be used as source.</param>
		void Assign(IScrollingButtons ScrollingButtons);

		/// <summary>
		///             <para>
		///                 Adds new <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.ScrollingButton" /> object to the collection.
		///             </para>
		///         </summary>
		/// <returns>Zero-based index indicated to the new object.</returns>
		int AddScrollingButton();

		/// <summary>
		/// Overload of AddScrollingButton that also sets the caption, hint text and width of the
		/// new button. Like the parameterless form, it returns the new button's zero-based index in
		/// the collection. Callers can keep that index to reach the button later.
		/// </summary>
		int AddScrollingButton(string Caption, string Hint, int Width);

		/// <summary>
		///             <para>
		///                 Adds the specified <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.ScrollingButton" /> object to the collection.
		///             </para>
		///         </summary>
		/// <param name="value">Object to be added.</param>
		void Add(ScrollingButton value);
	}
}
