/*
 * Attribute that tags a property with a validator type and the arguments to give it; at most one
 * per property, and not inherited by overriding members.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ValidatorAttribute : Attribute
    {
        public ValidatorAttribute(Type validatorType, params object[] validatorArguments)
        {
            ValidatorType = validatorType;
            // A null argument array becomes an empty one, so ValidatorArguments is not null after
            // construction.
            ValidatorArguments = validatorArguments != null ? validatorArguments : new object[0];
        }

        public Type ValidatorType { get; private set; }

        public object[] ValidatorArguments { get; private set; }
    }
}
