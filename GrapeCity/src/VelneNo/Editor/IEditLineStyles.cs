using System.Collections.Generic;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Collection of individual <see cref="T:VelneNo.Editor.IEditLineStyle" />
	///                 objects inside the <see cref="T:VelneNo.Editor.EditLineStyles" />
	///                 class.
	///             </para>
	///         </summary>
	internal interface IEditLineStyles : IList<IEditLineStyle>, ICollection<IEditLineStyle>, IEnumerable<IEditLineStyle>, System.Collections.IEnumerable
	{
		/// <summary>
		///                 Sets collection of <see cref="T:VelneNo.Editor.IEditLineStyle" />
		///                 objects to be the same as specified.
		///             </summary>
		/// <param name="Styles"><see cref="T:VelneNo.Editor.IEditLineStyles" />
		///                 value to be used as source.
		///             </param>
		void Assign(IEditLineStyles Styles);

		///<summary>
		/// Returns index of ILineStyle with given name.<para/>
		/// NOTE: Return value is -1 if style is not found.
		/// </summary>
		/// <param name="Name">Style name.</param>
		/// <returns>Zero-based index.</returns>
		int IndexOfName(string Name);

		/// <summary>
		///                 Creates a new <see cref="T:VelneNo.Editor.IEditLineStyle" />
		///                 object with the default settings.
		///             </summary>
		int AddLineStyle();

		/// <summary>
		///                 Creates a new <see cref="T:VelneNo.Editor.IEditLineStyle" />
		///                 object, based on specified values.
		///             </summary>
		/// <param name="Name">A Name that identifies the collection of edit line properties.</param>
		/// <param name="TextColor">A <see cref="T:System.Drawing.Color" />
		///                 structure in which the foreground color of the line is specified.
		///             </param>
		/// <param name="BackColor">A <see cref="T:System.Drawing.Color" />
		///                 structure in which the background color of the line is specified.
		///             </param>
		/// <param name="BorderColor">A <see cref="T:System.Drawing.Color" />
		///                 structure in which the border color of the line is specified.
		///             </param>
		/// <param name="Style">Style of the line.</param>
		/// <param name="Options">Additional drawing options of the line.</param>
		int AddLineStyle(string Name, System.Drawing.Color TextColor, System.Drawing.Color BackColor, System.Drawing.Color BorderColor, int Style, LineStyleOptions Options);

		/// <summary>
		///                 References object implementing the <see cref="T:VelneNo.Common.ISerializationInfo" />
		///                 interface that controls
		///                 its binary serialization and deserialization.
		///             </summary>
		/// <value>Object implementing the <see cref="T:VelneNo.Common.ISerializationInfo" />.</value>
		VelneNo.Common.ISerializationInfo SerializationInfo { get; set; }
	}    
}
