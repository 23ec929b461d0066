// Written for the build: table 105, whose filter ranges tables 169 and 171 use (SlpScale.cs
// ExcludedByFilter, SlpScale.CompareAndStatus.cs CheckFilter).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpDiscountListFilter
	{
		FilterRecord = 105,
	}
}
