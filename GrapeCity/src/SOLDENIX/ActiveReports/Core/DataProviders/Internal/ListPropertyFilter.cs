/*
 * Yields the values of the children of each target element whose name matches any entry in
 * nameParts, compared ordinally and case-sensitively. A child is yielded once per matching entry,
 * so a name listed twice yields its value twice.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// 特定の下位参照名に含まれる JSON 要素を列挙する JsonFilterBase オブジェクトを表します。
	/// </summary>
	internal class ListPropertyFilter : JsonFilterBase
	{
		private List<string> nameParts;

		public ListPropertyFilter( List<string> nameParts )
		{
			this.nameParts = nameParts;
		}

		public override IEnumerable<JsonElement> FilterProperties( JsonElement element, IEnumerable<JsonElement> target, bool extend )
		{
			foreach ( var childElement in target )
			{
				foreach ( var ( name, value ) in EnumerateChildElements( childElement ) )
				{
					// Children without a name are skipped.
					if ( name == null )
						continue;
					foreach ( var path in nameParts )
					{
						if ( name == path )
							yield return value;
					}
				}
			}
		}
	}
}
