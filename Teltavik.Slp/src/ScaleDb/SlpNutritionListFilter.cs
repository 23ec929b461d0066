// Written for the build: table 171, the USA 2018 and Canada 2019 nutrition table (SlpScale.cs
// ExcludedByFilter, SlpScale.CompareAndStatus.cs CheckFilter).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpNutritionListFilter
	{
		NutrientsAndPluNoFilter = 171,
	}
}
