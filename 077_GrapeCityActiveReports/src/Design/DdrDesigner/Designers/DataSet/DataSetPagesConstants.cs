/*
 * Supplies the shared strings for the dataset designer pages: localized labels for field kinds,
 * blank values and the default operator, plus the resource key names for each filter operator and
 * a list of localized collation names. filterOperators and OperatorsMap hold the same thirteen
 * operator key names in the same order. The array suits ordered display, and the map looks up a
 * key from a FilterOperator value. Static field initializers run before the static constructor
 * body, so OperatorsMap already exists when the constructor fills it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
	static class DataSetPagesConstants
	{
		/// <summary>
		/// Compile-time constant, unlike the fields below, which are read from resources.
		/// </summary>
		public const string FiltersMappingName = "DesignFilters";
		/// <summary>
		/// These four strings are read from resources once, during type initialization. They are
		/// not readonly, so any code can replace them later.
		/// </summary>
		public static string DbField = Resources.CommonResources.DbField;
		public static string CalculatedField = Resources.CommonResources.CalculatedField;
		public static string EmptyValue = Resources.CommonResources.ValueBlank;
		public static string DefaultOperator = Resources.CommonResources.Op_Equal;
		/// <summary>
		/// Holds resource key names rather than localized text: nameof produces the property name,
		/// such as "Op_Equal". A caller must resolve each entry through the resource manager before
		/// showing it.
		/// </summary>
		public static readonly string[] filterOperators =
		{
			nameof(Resources.CommonResources.Op_Equal),
			nameof(Resources.CommonResources.Op_Like),
			nameof(Resources.CommonResources.Op_NotEqual),
			nameof(Resources.CommonResources.Op_GreaterThan),
			nameof(Resources.CommonResources.Op_GreaterThanOrEqual),
			nameof(Resources.CommonResources.Op_LessThan),
			nameof(Resources.CommonResources.Op_LessThanOrEqual),
			nameof(Resources.CommonResources.Op_TopN),
			nameof(Resources.CommonResources.Op_BottomN),
			nameof(Resources.CommonResources.Op_TopPercent),
			nameof(Resources.CommonResources.Op_BottomPercent),
			nameof(Resources.CommonResources.Op_In),
			nameof(Resources.CommonResources.Op_Between)
		};

		/// <summary>
		/// Starts empty and is filled only by the static constructor. It maps each FilterOperator
		/// to the same key name used in filterOperators.
		/// </summary>
		public static readonly Dictionary<FilterOperator, string> OperatorsMap = new Dictionary<FilterOperator, string>();

		/// <summary>
		/// Holds the localized display strings in a fixed order. Index 0 is the default collation
		/// entry, and the entries after it are specific collations.
		/// </summary>
		public static readonly string[] CollationDesignators =
		{
			Resources.CommonResources.CollationDefault,
			Resources.CommonResources.CollationAlbanian,
			Resources.CommonResources.CollationArabic,
			Resources.CommonResources.CollationChinese_PRC,
			Resources.CommonResources.CollationChinese_PRC_Stroke,
			Resources.CommonResources.CollationChinese_Taiwan_Bopomofo,
			Resources.CommonResources.CollationChinese_Taiwan_Stroke,
			Resources.CommonResources.CollationCroatian,
			Resources.CommonResources.CollationCyrillic_General,
			Resources.CommonResources.CollationCzech,
			Resources.CommonResources.CollationDanish_Norwegian,
			Resources.CommonResources.CollationEstonian,
			Resources.CommonResources.CollationFinish_Swedish,
			Resources.CommonResources.CollationFrench,
			Resources.CommonResources.CollationGeorgian_Modern_Sort,
			Resources.CommonResources.CollationGerman_PhoneBook,
			Resources.CommonResources.CollationGreek,
			Resources.CommonResources.CollationHebrew,
			Resources.CommonResources.CollationHindi,
			Resources.CommonResources.CollationHungarian,
			Resources.CommonResources.CollationHungarian_Technical,
			Resources.CommonResources.CollationIcelandic,
			Resources.CommonResources.CollationJapanese,
			Resources.CommonResources.CollationJapanese_Unicode,
			Resources.CommonResources.CollationKorean_Wansung,
			Resources.CommonResources.CollationKorean_Wansung_Unicode,
			Resources.CommonResources.CollationLatin1_General,
			Resources.CommonResources.CollationLatvian,
			Resources.CommonResources.CollationLithuanian,
			Resources.CommonResources.CollationLithuanian_Classic,
			Resources.CommonResources.CollationFYRO_Macedonian,
			Resources.CommonResources.CollationMexican_Trad_Spanish,
			Resources.CommonResources.CollationModern_Spanish,
			Resources.CommonResources.CollationPolish,
			Resources.CommonResources.CollationRomanian,
			Resources.CommonResources.CollationSlovak,
			Resources.CommonResources.CollationSlovenian,
			Resources.CommonResources.CollationThai,
			Resources.CommonResources.CollationTurkish,
			Resources.CommonResources.CollationUkrainian,
			Resources.CommonResources.CollationVietnamese
		};

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so each FilterOperator may appear only once
		/// here. Adding another operator also means adding its key to filterOperators, or the two
		/// lists drift apart.
		/// </summary>
		static DataSetPagesConstants()
		{
			OperatorsMap.Add(FilterOperator.Equal, nameof(Resources.CommonResources.Op_Equal));
			OperatorsMap.Add(FilterOperator.Like, nameof(Resources.CommonResources.Op_Like));
			OperatorsMap.Add(FilterOperator.NotEqual, nameof(Resources.CommonResources.Op_NotEqual));
			OperatorsMap.Add(FilterOperator.GreaterThan, nameof(Resources.CommonResources.Op_GreaterThan));
			OperatorsMap.Add(FilterOperator.GreaterThanOrEqual, nameof(Resources.CommonResources.Op_GreaterThanOrEqual));
			OperatorsMap.Add(FilterOperator.LessThan, nameof(Resources.CommonResources.Op_LessThan));
			OperatorsMap.Add(FilterOperator.LessThanOrEqual, nameof(Resources.CommonResources.Op_LessThanOrEqual));
			OperatorsMap.Add(FilterOperator.TopN, nameof(Resources.CommonResources.Op_TopN));
			OperatorsMap.Add(FilterOperator.BottomN, nameof(Resources.CommonResources.Op_BottomN));
			OperatorsMap.Add(FilterOperator.TopPercent, nameof(Resources.CommonResources.Op_TopPercent));
			OperatorsMap.Add(FilterOperator.BottomPercent, nameof(Resources.CommonResources.Op_BottomPercent));
			OperatorsMap.Add(FilterOperator.In, nameof(Resources.CommonResources.Op_In));
			OperatorsMap.Add(FilterOperator.Between, nameof(Resources.CommonResources.Op_Between));
		}
	}
}
