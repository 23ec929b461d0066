using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The key of FontResolver2's font cache: one styled element with one pseudo selector. Written from its caller.
	/// </summary>
	internal sealed class FontCacheKey
	{
		private readonly StyledElement element;
		private readonly PseudoSelectors pseudoSelector;

		public FontCacheKey(StyledElement element, PseudoSelectors pseudoSelector)
		{
			this.element = element;
			this.pseudoSelector = pseudoSelector;
		}

		public override bool Equals(object obj)
		{
			return obj is FontCacheKey other && ReferenceEquals(element, other.element) && pseudoSelector.Equals(other.pseudoSelector);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(element) ^ pseudoSelector.GetHashCode();
		}
	}
}
