using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Drawing.Core
{
	public sealed partial class FontsFactory
	{
		/// <summary>
		/// With font caching on, keeps the parsed tables of each matched font so that later layouts do not read its file again.
		/// </summary>
		private void AddFontToTable(Font font)
		{
			_fontTableCache.GetOrAdd(font, f => new FontTables(f));
		}
	}
}
