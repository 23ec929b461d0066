/*
 * Exception that also keeps its message in a public field.
 */
using System;

namespace GrapeCity.DataVisualization.TypeScript
{
    public class Error : Exception
    {
        public string message;
        /// <summary>
        /// The parameterless form stores an empty string, not null.
        /// </summary>
        public Error()
            : this("")
        {
        }
        

        public Error(string message)
            : base(message)
        {
            this.message = message;
        }
    }
    
}
