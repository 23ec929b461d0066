namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Defines location of the text indent area.
	///             </para>
	///         </summary>
	internal enum IndentOrientation
	{
		/// <summary>Indent is to the left.</summary>
		Near = 0x0,
        /// <summary>Indent is to the right.</summary>
		Far = 0x1
	}
}
