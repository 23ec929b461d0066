/*
 * For each element of target in turn, yields the values of its children whose name equals
 * propertyName exactly, compared ordinally and case-sensitively, keeping duplicates. The children
 * come from the base class's EnumerateChildElements.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// 指定した名前を持つ子要素の値を列挙する JsonFilterBase オブジェクトを表します。
	/// </summary>
	internal class JsonPropertyFilter : JsonFilterBase
	{
		internal string propertyName;

		public JsonPropertyFilter( string propertyName )
		{
			this.propertyName = propertyName;
		}

		public override IEnumerable<JsonElement> FilterProperties( JsonElement element, IEnumerable<JsonElement> target, bool extend )
		{
			foreach ( var childElement in target )
			{
				foreach ( var ( name, value ) in EnumerateChildElements( childElement ) )
				{
					if ( name == this.propertyName )
						yield return value;
				}
			}
		}
	}
}
