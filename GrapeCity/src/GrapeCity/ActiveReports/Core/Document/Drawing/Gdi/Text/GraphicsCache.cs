using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text
{
	/// <summary>
	/// Holds a Graphics with its resolution and the string format that text measuring and drawing start from.
	/// </summary>
	public sealed class GraphicsCache : IDisposable
	{
		private StringFormat _stringFormat;

		public GraphicsCache(Graphics graphics)
		{
			if (graphics == null)
				throw new ArgumentNullException(nameof(graphics));
			Graphics = graphics;
			DpiX = graphics.DpiX;
			DpiY = graphics.DpiY;
		}

		public Graphics Graphics { get; }

		public float DpiX { get; }

		public float DpiY { get; }

		public StringFormat StringFormat => _stringFormat ?? (_stringFormat = new StringFormat(StringFormat.GenericDefault));

		public void Dispose()
		{
			_stringFormat?.Dispose();
			_stringFormat = null;
		}
	}
}
