/*
 * Holds the lookup tables used by the data set designer pages. It provides localized labels for
 * field kinds and blank values, the resource key names of the filter operators, a map from each
 * FilterOperator value to its resource key, and the localized collation names. The keys in
 * filterOperators and the values in OperatorsMap are the same names, so a key taken from either
 * one can be looked up in CommonResources to show the operator's text. All tables are filled once
 * when the type initializes; OperatorsMap is filled in the static constructor, after the field
 * initializers have run.
 */
using System.Collections.Generic;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
	internal static class DataSetPagesConstants
	{
		/// <summary>
		/// A fixed name, unlike the fields below it, which are read from resources.
		/// </summary>
		public const string FiltersMappingName = "DesignFilters";
		/// <summary>
		/// These static fields copy the resource text once, when the type initializes, so a later
		/// change of resource culture does not reach them.
		/// </summary>
		public static string DbField = CommonResources.DbField;
		public static string CalculatedField = CommonResources.CalculatedField;
		public static string EmptyValue = CommonResources.ValueBlank;
		/// <summary>
		/// This is the localized text of the equality operator, not its key, so compare it with
		/// resource values rather than with entries of filterOperators.
		/// </summary>
		public static string DefaultOperator = GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_Equal;
		/// <summary>
		/// nameof yields the property names, so this array holds keys such as Op_Equal rather than
		/// localized text, listed in the same order as the OperatorsMap entries.
		/// </summary>
		public static readonly string[] filterOperators = new string[]
		{
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_Equal ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_Like ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_NotEqual ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_GreaterThan ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_GreaterThanOrEqual ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_LessThan ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_LessThanOrEqual ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_TopN ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_BottomN ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_TopPercent ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_BottomPercent ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_In ),
			nameof( GrapeCity.ActiveReports.Design.Resources.CommonResources.Op_Between )
		};

		/// <summary>
		/// Empty until the static constructor below adds one entry per operator.
		/// </summary>
		public static readonly Dictionary<FilterOperator, string> OperatorsMap = new Dictionary<FilterOperator, string>();
		/// <summary>
		/// Localized collation names, with the default entry first.
		/// </summary>
		public static readonly string[] CollationDesignators = new string[]
		{
			CommonResources.CollationDefault,
			CommonResources.CollationAlbanian,
			CommonResources.CollationArabic,
			CommonResources.CollationChinese_PRC,
			CommonResources.CollationChinese_PRC_Stroke,
			CommonResources.CollationChinese_Taiwan_Bopomofo,
			CommonResources.CollationChinese_Taiwan_Stroke,
			CommonResources.CollationCroatian,
			CommonResources.CollationCyrillic_General,
			CommonResources.CollationCzech,
			CommonResources.CollationDanish_Norwegian,
			CommonResources.CollationEstonian,
			CommonResources.CollationFinish_Swedish,
			CommonResources.CollationFrench,
			CommonResources.CollationGeorgian_Modern_Sort,
			CommonResources.CollationGerman_PhoneBook,
			CommonResources.CollationGreek,
			CommonResources.CollationHebrew,
			CommonResources.CollationHindi,
			CommonResources.CollationHungarian,
			CommonResources.CollationHungarian_Technical,
			CommonResources.CollationIcelandic,
			CommonResources.CollationJapanese,
			CommonResources.CollationJapanese_Unicode,
			CommonResources.CollationKorean_Wansung,
			CommonResources.CollationKorean_Wansung_Unicode,
			CommonResources.CollationLatin1_General,
			CommonResources.CollationLatvian,
			CommonResources.CollationLithuanian,
			CommonResources.CollationLithuanian_Classic,
			CommonResources.CollationFYRO_Macedonian,
			CommonResources.CollationMexican_Trad_Spanish,
			CommonResources.CollationModern_Spanish,
			CommonResources.CollationPolish,
			CommonResources.CollationRomanian,
			CommonResources.CollationSlovak,
			CommonResources.CollationSlovenian,
			CommonResources.CollationThai,
			CommonResources.CollationTurkish,
			CommonResources.CollationUkrainian,
			CommonResources.CollationVietnamese
		};

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each FilterOperator value may appear here
		/// only once. An operator added to filterOperators also needs a matching entry here before
		/// it can be reached from the enum.
		/// </summary>
		static DataSetPagesConstants()
		{
			OperatorsMap.Add( FilterOperator.Equal, "Op_Equal" );
			OperatorsMap.Add( FilterOperator.Like, "Op_Like" );
			OperatorsMap.Add( FilterOperator.NotEqual, "Op_NotEqual" );
			OperatorsMap.Add( FilterOperator.GreaterThan, "Op_GreaterThan" );
			OperatorsMap.Add( FilterOperator.GreaterThanOrEqual, "Op_GreaterThanOrEqual" );
			OperatorsMap.Add( FilterOperator.LessThan, "Op_LessThan" );
			OperatorsMap.Add( FilterOperator.LessThanOrEqual, "Op_LessThanOrEqual" );
			OperatorsMap.Add( FilterOperator.TopN, "Op_TopN" );
			OperatorsMap.Add( FilterOperator.BottomN, "Op_BottomN" );
			OperatorsMap.Add( FilterOperator.TopPercent, "Op_TopPercent" );
			OperatorsMap.Add( FilterOperator.BottomPercent, "Op_BottomPercent" );
			OperatorsMap.Add( FilterOperator.In, "Op_In" );
			OperatorsMap.Add( FilterOperator.Between, "Op_Between" );
		}
	}
}
