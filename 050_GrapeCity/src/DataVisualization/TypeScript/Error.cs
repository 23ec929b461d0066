/*
 * Exception with a public message field holding the same text as Message; the parameterless form
 * uses an empty string.
 */
using System;

namespace GrapeCity.DataVisualization.TypeScript
{
    public class Error : Exception
    {
        public string message;

        public Error() : this("")
        {
        }

        public Error(string message) : base(message)
        {
            this.message = message;
        }
    }
}
