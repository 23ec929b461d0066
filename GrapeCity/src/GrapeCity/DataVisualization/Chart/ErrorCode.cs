/*
 * Error codes in numeric blocks: general codes 0 to 10, then core, option, plugin and assert
 * blocks starting at 2000, 3000, 4000 and 5000, plus CyclicDataExisted at 6001.
 */
namespace GrapeCity.DataVisualization.Chart {
	public enum ErrorCode {
		None,
		AssertPrompt,
		OptionPrompt,
		PluginPrompt,
		RuntimePrompt,
		InvalidArgument,
		LegalNumberValueRequired,
		IntegerValueRequired,
		LowerThanOrEqualToNumberValueRequired,
		GreaterThanOrEqualToNumberValueRequired,
		Unknown,
		/// <summary>
		/// Members after a block start count up from it, e.g. CoreUnexpectedValue is 2001 and
		/// CoordinateSystemTypeNotFound 2017; adding a member mid-block shifts every later code in
		/// that block.
		/// </summary>
		CoreBegin = 2000,
		CoreUnexpectedValue,
		NumberRequired,
		BooleanRequired,
		StringRequired,
		DateRequired,
		UnexpectedValueType,
		ParsingXMLError,
		FormatInvalid,
		TooManyPercent,
		TooManyPermill,
		MethodNotImplemented,
		InvalidRectangle,
		InvalidRefParameter,
		MissingTemplatePart,
		CreateControlFailed,
		FunctionExpected,
		CoordinateSystemTypeNotFound,
		OptionBegin = 3000,
		UnexpectedValue,
		UnexpectedNullValue,
		UnexpectedNaNValue,
		DuplicatedRowColumn,
		PositiveOrZeroExpected,
		MaxLessThanMin,
		UnexpectedNegativeValue,
		UnitIntervalExpected,
		PositiveIntegerExpected,
		PositiveNumberExpected,
		UnexpectedLogBaseValue,
		WrongLegendMerge,
		WrongGraphJson,
		TextStyleRequired,
		OverlayStyleRequired,
		StyleRequired,
		PathAnnotationRequired,
		WrongGradientPosition,
		UnexpectedEmptyString,
		PluginBegin = 4000,
		PluginNullType,
		PluginInvalidType,
		PluginNull,
		PluginTypeExist,
		PluginNullName,
		AssertBegin = 5000,
		HslColorRequired,
		WrongDimensionMerge,
		NoMatchedPlace,
		UnexpectedEmptyArray,
		NotEqual,
		OperationIsNotPermitted,
		/// <summary>
		/// Set explicitly, so it stays 6001 whatever the assert block before it holds.
		/// </summary>
		CyclicDataExisted = 6001
	}
}
