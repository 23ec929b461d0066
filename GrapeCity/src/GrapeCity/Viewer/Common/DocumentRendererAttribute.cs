using System;

namespace GrapeCity.Viewer.Common
{
    /// <summary>
    /// Register document renderer for document preview control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class DocumentRendererAttribute : Attribute
    {
        /// <summary>
        /// Stored as given; a null type is not rejected here.
        /// </summary>
        private readonly Type _rendererType;

        /// <summary>
        /// Constructor for attribute
        /// </summary>
        /// <param name="rendererType">Type of document renderer</param>
        public DocumentRendererAttribute(Type rendererType)
        {
            _rendererType = rendererType;
        }

        /// <summary>
        /// Renderer type to create.
        /// </summary>
        public Type RendererType
        {
            get { return _rendererType; }
        }


    }
}
