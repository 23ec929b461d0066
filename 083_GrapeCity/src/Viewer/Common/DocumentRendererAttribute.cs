using System;
using System.ComponentModel;


namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// The attribute indicating the base factory for the renderer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class DocumentRendererAttribute: Attribute {
		/// <summary>
		/// The type is stored as given. Nothing checks that it is a renderer or factory.
		/// </summary>
		private readonly Type _rendererType;

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentRendererAttribute"/> class.
		/// </summary>
		/// <param name="rendererType">Renderer type.</param>
		public DocumentRendererAttribute(System.Type rendererType) {
			// Null is accepted here. Code that reads the attribute gets null back.
			_rendererType = rendererType;
		}
		/// <summary>
		/// Gets the type of the renderer.
		/// </summary>
		/// <value>The type of the renderer.</value>
		public Type RendererType => _rendererType;
	}
}
