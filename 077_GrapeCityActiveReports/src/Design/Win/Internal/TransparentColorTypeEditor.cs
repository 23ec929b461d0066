/*
 * Color drop-down editor that behaves like its base but also offers a transparent choice.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class TransparentColorTypeEditor : ColorTypeEditor
	{
		public TransparentColorTypeEditor() : base(true)
		{
		}
	}
}
