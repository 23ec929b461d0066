/*
 * Turns each rectangle an item reports into a direct invalidate call on the site, one call per
 * rectangle, without merging or clipping.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	/// <summary>
	/// A <see cref="IInvalidAreaContainer"/> implementation.
	/// </summary>
	internal class InvalidAreaContainer : IInvalidAreaContainer
	{
		private readonly IDecorationLayerSite _site;
		public InvalidAreaContainer(IDecorationLayerSite site)
		{
			_site = site;
		}
		#region IInvalidAreaContainer Members

		public void AddRectangle(Rectangle bounds)
		{
			_site.Invalidate(bounds);
		}
		#endregion
	}
}
