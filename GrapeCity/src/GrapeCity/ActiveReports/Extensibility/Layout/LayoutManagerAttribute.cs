using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Decorates an object to provide the type of layout manager to wrap it for a given device, height, width, and the layout direction.
    /// </summary>
    /// <remarks>This class cannot be inherited.</remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class LayoutManagerAttribute : Attribute
    {
        private Type _layoutManagerType;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutManagerAttribute"/> class.
        /// </summary>
        /// <param name="layoutManagerType">Type of the layout manager.</param>
        /// <exception cref="ArgumentNullException">layoutManagerType</exception>
        public LayoutManagerAttribute(Type layoutManagerType)
        {
            // Fails at construction time, so an attribute can never hold a null manager type.
            if (layoutManagerType == null)
            {
                throw new ArgumentNullException("layoutManagerType");
            }
            _layoutManagerType = layoutManagerType;
        }

        /// <summary>
        /// Gets the type of the layout manager.
        /// </summary>
        public Type LayoutManagerType
        {
            get
            {
                return _layoutManagerType;
            }
        }
    }
}
