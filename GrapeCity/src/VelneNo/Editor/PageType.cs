namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Specifies available types of printed pages.
	///             </para>
	///         </summary>
	internal enum PageType
	{
		/// <summary>Normal text.</summary>
		Normal = 0x0,
		/// <summary>Page breaks are signed.</summary>
		PageBreaks = 0x1,
		/// <summary>Margins, content and paper are represented.</summary>
		PageLayout = 0x2
	}
}
