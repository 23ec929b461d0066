using System;

namespace GrapeCity.ActiveReports.Core.Rendering.JpCalendar
{
    /// <summary>
    /// Holds the information about era.
    /// </summary>
    /// <seealso cref="System.ICloneable" />
    public sealed class EraInfo : ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EraInfo"/> class.
        /// </summary>
        /// <param name="era">The era number.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="eraName">The era's name.</param>
        /// <param name="abbreviatedEraName">Abbreviated name of the era.</param>
        /// <param name="englishEraName">The english era's name.</param>
        /// <param name="symbolEraName">The era's name written using symbols.</param>
        public EraInfo(int era, DateTime startTime, DateTime endTime, string eraName, string abbreviatedEraName, string englishEraName, string symbolEraName)
        {
            Era = era;
            StartTime = startTime;
            EndTime = endTime;
            EraName = eraName;
            AbbreviatedEraName = abbreviatedEraName;
            EnglishEraName = englishEraName;
            SymbolEraName = symbolEraName;
        }

        /// <summary>
        /// Gets the era number.
        /// </summary>
        /// <value>The era number.</value>
        public int Era { get; private set; }

        /// <summary>
        /// Gets the start time of the era.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Gets the end time of era.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Gets the era's name.
        /// </summary>
        /// <value>The era's name.</value>
        public string EraName { get; private set; }

        /// <summary>
        /// Gets eras's abbreviated name.
        /// </summary>
        /// <value>The abbreviated name of the era.</value>
        public string AbbreviatedEraName { get; private set; }

        /// <summary>
        /// Gets eras's name with english letters.
        /// </summary>
        /// <value>The english name of the era.</value>
        public string EnglishEraName { get; private set; }

        /// <summary>
        /// Gets era's name written using special characters.
        /// </summary>
        /// <value>The special characters used to write the era's name.</value>
        public string SymbolEraName { get; private set; }

        /// <summary>
        /// Determines whether [is valid] [the specified date time].
        /// </summary>
        /// <param name="dateTime">The date time value.</param>
        /// <returns>true if the date is valid in the era; false otherwise.</returns>
        public bool IsValid(DateTime dateTime)
        {
            // Both bounds are inclusive. If one era's EndTime equals the next era's StartTime,
            // that instant is valid in both. If EndTime is midnight of the last day, later times
            // on that day fall outside.
            return dateTime >= StartTime && dateTime <= EndTime;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>EraInfo.</returns>
        public object Clone()
        {
            // A shallow copy is enough because every member is a value type or an immutable
            // string, and the setters are private.
            return MemberwiseClone();
        }
    }
}
