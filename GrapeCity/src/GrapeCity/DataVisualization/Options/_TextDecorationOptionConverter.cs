using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Text.Json;


namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// <see cref="JsonConverter"/> to convert to/from text decoration option.
	/// </summary>
	public class _TextDecorationOptionConverter : _BaseOptionConverter<ITextDecorationOption>
	{
		/// <summary>
		/// Type converter constructor.
		/// </summary>
		/// <param name="strictMode">
		/// True to deserialize option strictly
		/// </param>
		public _TextDecorationOptionConverter(bool strictMode) : base(strictMode)
		{
		}

		/// <summary>
		/// Converts json element into typescript object.
		/// </summary>
		/// <param name="json">
		/// <see cref="JsonElement"/> to convert.
		/// </param>
		/// <param name="settings">
		/// <see cref="JsonSerializerSettings"/> parameter for nested converters.
		/// </param>
		/// <returns>
		/// Converted typescript object.
		/// </returns>
		public override ITextDecorationOption fromJson(JsonElement json, JsonSerializerSettings settings)
		{
			{
				// An object is read property by property into a fresh option; other JSON kinds are
				// handled below.
				if (_JsonElementUtility._isObject(json))
				{
					return OptionSerializer.deserialize<_TextDecorationOption>(new _TextDecorationOption(null, false), json, settings);
				}
				else
				{
					if (_JsonElementUtility._isNull(json))
					{
						return null;
					}
					else if (_JsonElementUtility._isString(json))
					{
						return _fromText(_JsonElementUtility._getAsString(json), settings);
					}
					else if (_JsonElementUtility._isNumber(json))
					{
						// Bit flags: 1 is overline, 2 is line-through, 4 is underline. For example
						// 5 sets overline and underline and leaves line-through false.
						bool overline = (_JsonElementUtility._getAsInt(json) & 1) != 0;
						bool lineThrough = (_JsonElementUtility._getAsInt(json) & 2) != 0;
						bool underline = (_JsonElementUtility._getAsInt(json) & 4) != 0;
						return new _TextDecorationOption(null, settings.strictMode == true)
						{
							overline = overline,
							lineThrough = lineThrough,
							underline = underline
						};
					}
					else
					{
						_processError(json, ErrorCode.UnexpectedValue);
						return null;
					}
				}
			}
		}
		/// <summary>
		/// Reads a comma-separated list such as "Underline, Overline". Names are matched exactly
		/// after trimming; unknown names are ignored, and flags not listed stay null rather than
		/// false.
		/// </summary>
		ITextDecorationOption _fromText(string s, JsonSerializerSettings settings)
		{
			{
				bool? overline = null;
				bool? lineThrough = null;
				bool? underline = null;
				// Only the first three comma-separated items are considered.
				foreach (string item in s.split(",", 3d))
				{
					switch (item.trim())
					{
						case "Overline":
							overline = true;
							break;
						case "LineThrough":
							lineThrough = true;
							break;
						case "Underline":
							underline = true;
							break;
					}
				}
				return new _TextDecorationOption(null, settings.strictMode == true) { overline = overline, lineThrough = lineThrough, underline = underline };
			}
		}
	}
}
