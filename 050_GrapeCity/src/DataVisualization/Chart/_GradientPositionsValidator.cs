/*
 * Normalizes a gradient's position list to two entries. Null or empty input yields two default
 * positions. A single Left, Right, Top or Bottom entry gains a partner on the other axis at offset
 * 0.5. Two entries on the same axis are rejected, and a pair starting with Top or Bottom is
 * reversed.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientPositionsValidator : _BaseValidator<List<IGradientPositionOption>>
	{
		public _GradientPositionsValidator(bool strictMode) : base(strictMode)
		{
		}

		public override List<IGradientPositionOption> validate(List<IGradientPositionOption> value, string propName, object instance)
		{
			switch (value == null || value.Count == 0)
			{
				case true:
					var defaultPositions = new List<IGradientPositionOption>();
					defaultPositions.push(new _GradientPositionOption(null, false), new _GradientPositionOption(null, false));
					return defaultPositions;
			}
			// This is the caller's own list, so the push and reverse below change the list that
			// was passed in.
			var copy = value;
			switch (copy.Count == 1)
			{
				case true:
					// For example, [Left] becomes [Left, Top at 0.5], and [Top] becomes [Top, Left
					// at 0.5], which is later reversed.
					var addedPos = new _GradientPositionOption(null, false);
					switch (copy.get(0).keyword)
					{
						case GradientPositionKeyword.Left:
						case GradientPositionKeyword.Right:
							addedPos.keyword = GradientPositionKeyword.Top;
							addedPos.offset = 0.5;
							break;
						case GradientPositionKeyword.Top:
						case GradientPositionKeyword.Bottom:
							addedPos.keyword = GradientPositionKeyword.Left;
							addedPos.offset = 0.5;
							break;
					}
					copy.push(addedPos);
					break;
			}
			// Three or more entries are reported, and non-strict mode returns them as given.
			switch (copy.Count != 2)
			{
				case true:
					this._processError<List<IGradientPositionOption>>(value, ErrorCode.UnexpectedValue);
					return value;
			}
			var firstKeyword = copy.get(0).keyword;
			var secondKeyword = copy.get(1).keyword;
			// Two horizontal keywords throw regardless of strict mode, and the error names the
			// second keyword.
			switch ((firstKeyword == GradientPositionKeyword.Left || firstKeyword == GradientPositionKeyword.Right) && (secondKeyword == GradientPositionKeyword.Left || secondKeyword == GradientPositionKeyword.Right))
			{
				case true:
					var badPositionStr = _NativeExtension._enumValueToString((int)value.get(1).keyword, typeof(GradientPositionKeyword));
					throw new OptionError(ErrorCode.WrongGradientPosition, badPositionStr);
			}
			switch (firstKeyword == GradientPositionKeyword.Top || firstKeyword == GradientPositionKeyword.Bottom)
			{
				case true:
					switch (secondKeyword == GradientPositionKeyword.Top || secondKeyword == GradientPositionKeyword.Bottom)
					{
						case true:
							var wrongPositionStr = _NativeExtension._enumValueToString((int)value.get(1).keyword, typeof(GradientPositionKeyword));
							throw new OptionError(ErrorCode.WrongGradientPosition, wrongPositionStr);
					}
					// This point is reached only when the first keyword is Top or Bottom and the
					// second is not.
					copy.reverse();
					break;
			}
			return copy;
		}
	}
}
