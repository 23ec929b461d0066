namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Represents the filter condition.
    /// </summary>
    public enum InteractiveFilterCondition
    {
        /// <summary>
        /// Represents none condition.
        /// </summary>
        None,
        /// <summary>
        /// Represents in condition.
        /// </summary>
        In,
        /// <summary>
        /// Represents empty filter condition.
        /// </summary>
        IsEmpty,
        /// <summary>
        /// Represents not empty filter condition.
        /// </summary>
        IsNotEmpty,
        /// <summary>
        /// Represents the text contains filter condition.
        /// </summary>
        TextContains,
        /// <summary>
        /// Represents the text does not contain filter condition.
        /// </summary>
        TextDoesNotContain,
        /// <summary>
        /// Represents the text starts with filter condition.
        /// </summary>
        TextStartsWith,
        /// <summary>
        /// Represents the text end with filter condition.
        /// </summary>
        TextEndsWith,
        /// <summary>
        /// Represents the text is exactly filter condition.
        /// </summary>
        TextIsExactly,
        /// <summary>
        /// Represents the date is filter condition.
        /// </summary>
        DateIs,
        /// <summary>
        /// Represents the date is before filter condition.
        /// </summary>
        DateIsBefore,
        /// <summary>
        /// Represents the date is after filter condition.
        /// </summary>
        DateIsAfter,
        /// <summary>
        /// Represents the date is between filter condition.
        /// </summary>
        DateIsBetween,
        /// <summary>
        /// Represents the date is not between filter condition.
        /// </summary>
        DateIsNotBetween,
        /// <summary>
        /// Represents the greater than filter condition.
        /// </summary>
        GreaterThan,
        /// <summary>
        /// Represents the greater than or equal to filter condition.
        /// </summary>
        GreaterThanOrEqual,
        /// <summary>
        /// Represents the less than filter condition.
        /// </summary>
        LessThan,
        /// <summary>
        /// Represents the less than or equal to filter condition.
        /// </summary>
        LessThanOrEqual,
        /// <summary>
        /// Represents the number is between filter condition.
        /// </summary>
        IsBetween,
        /// <summary>
        /// Represents the number is not between filter condition.
        /// </summary>
        IsNotBetween,
        /// <summary>
        /// Represents the number is equal filter condition.
        /// </summary>
        IsEqualTo,
        /// <summary>
        /// Represents the number is not equal filter condition.
        /// </summary>
        IsNotEqualTo,
        /// <summary>
        /// Represents top N condition.
        /// </summary>
        TopN,
        /// <summary>
        /// Represents bottom N condition.
        /// </summary>
        BottomN,
        /// <summary>
        /// Represents top Percent condition.
        /// </summary>
        TopPercent,
        /// <summary>
        /// Represents bottom Percent condition.
        /// </summary>
        BottomPercent
    }
}
