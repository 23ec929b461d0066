/*
 * Holds the design-time names used by the data set pages. These are resource strings for field
 * kinds, the blank value and the default operator, the filters mapping name, the operator names
 * and the collation display names. Every static field is set once, when the class is first
 * touched. The static constructor then fills OperatorsMap so that each listed FilterOperator is
 * paired with the same name that appears in filterOperators, in the same order.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
    /// <summary>
    /// Static field initializers run in textual order before the static constructor body. So
    /// OperatorsMap already exists, empty, when the constructor adds to it, and the CommonResources
    /// values are read once rather than on each access.
    /// </summary>
    internal static class DataSetPagesConstants
    {
        /// <summary>
        /// Db field design name for design purpose only 
        /// </summary>
        public static string DbField = CommonResources.DbField;
        /// <summary>
        /// Calculated field design name  for design purpose only
        /// </summary>
        public static string CalculatedField = CommonResources.CalculatedField;
        /// <summary>
        /// Empty value design name for design purpose only
        /// </summary>
        public static string EmptyValue = CommonResources.ValueBlank;
        /// <summary>
        /// Default operator design notation
        /// </summary>
        public static string DefaultOperator = CommonResources.Op_Equal;
        /// <summary>
        /// Field that identify mapping representation to the report
        /// </summary>
        public const string FiltersMappingName = "DesignFilters";
        /// <summary>
        /// Notations of the filter operator translating them to design-time view.
        /// </summary>
        public static readonly string[] filterOperators = new[] { "Op_Equal", "Op_Like", "Op_NotEqual", "Op_GreaterThan",
            "Op_GreaterThanOrEqual", "Op_LessThan", "Op_LessThanOrEqual", "Op_TopN",
            "Op_BottomN", "Op_TopPercent", "Op_BottomPercent", "Op_In", "Op_Between"};
        /// <summary>
        /// Map between english named Filter Operators and real filter operators representation 
        /// </summary>
        public static readonly Dictionary<FilterOperator, string> OperatorsMap = new Dictionary<FilterOperator, string>();

        /// <summary>
        /// List of Design names of collation
        /// </summary>
        public static readonly string[] CollationDesignators =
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
        /// Pairs each of the thirteen FilterOperator values listed here with its operator name. The
        /// names and their order mirror filterOperators, so a change to one list needs the same
        /// change to the other.
        /// </summary>
        static DataSetPagesConstants()
        {
            // Dictionary.Add throws on a repeated key. Listing one FilterOperator twice would make
            // the type initializer fail, and the class would then be unusable for the rest of the
            // process.
            OperatorsMap.Add(FilterOperator.Equal, "Op_Equal");
            // For example, OperatorsMap[FilterOperator.Like] yields "Op_Like", which is also
            // filterOperators[1].
            OperatorsMap.Add(FilterOperator.Like, "Op_Like");
            OperatorsMap.Add(FilterOperator.NotEqual, "Op_NotEqual");
            OperatorsMap.Add(FilterOperator.GreaterThan, "Op_GreaterThan");
            OperatorsMap.Add(FilterOperator.GreaterThanOrEqual, "Op_GreaterThanOrEqual");
            OperatorsMap.Add(FilterOperator.LessThan, "Op_LessThan");
            OperatorsMap.Add(FilterOperator.LessThanOrEqual, "Op_LessThanOrEqual");
            OperatorsMap.Add(FilterOperator.TopN, "Op_TopN");
            OperatorsMap.Add(FilterOperator.BottomN, "Op_BottomN");
            OperatorsMap.Add(FilterOperator.TopPercent, "Op_TopPercent");
            OperatorsMap.Add(FilterOperator.BottomPercent, "Op_BottomPercent");
            OperatorsMap.Add(FilterOperator.In, "Op_In");
            // A FilterOperator value not added here has no entry, so indexing OperatorsMap with it
            // throws KeyNotFoundException; TryGetValue avoids that.
            OperatorsMap.Add(FilterOperator.Between, "Op_Between");
        }
    }
}
