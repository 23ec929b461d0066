/*
 * Carries an error code and a description. The text is not passed to the base constructor, so
 * Exception.Message keeps its default text and callers must read Description.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes;

namespace GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions
{
    public sealed class AIDataRegionException : Exception
    {
        public AIDataRegionException(AIDataRegionErrorCode errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public AIDataRegionErrorCode ErrorCode { get; }

        public string Description { get; }
    }
}
