/*
 * Forwards each rectangle a decoration reports straight to the site's Invalidate; nothing is
 * collected.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal class InvalidAreaContainer : IInvalidAreaContainer
	{
		public InvalidAreaContainer(IDecorationLayerSite site)
		{
			this._site = site;
		}

		public void AddRectangle(Rectangle rect)
		{
			this._site.Invalidate(rect);
		}

		private readonly IDecorationLayerSite _site;
	}
}
