namespace GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade
{
	/// <summary>
	/// Represents a transformation log entry for diagnostic purposes.
	/// </summary>
	public struct TransformationInfoEntry
	{
		/// <summary>
		/// Gets or sets the name of the transformed item.
		/// </summary>
		/// <value>
		/// The name of the transformed item.
		/// </value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the source type of the transformed item.
		/// </summary>
		/// <value>
		/// The source type of the transformed item.
		/// </value>
		public string SourceType { get; set; }

		/// <summary>
		/// Gets or sets the transformation result type.
		/// </summary>
		/// <value>
		/// The transformation result type.
		/// </value>
		public string ResultType { get; set; }

		/// <summary>
		/// Gets or sets the collection of errors that occurred during transformation.
		/// </summary>
		/// <value>
		/// The collection of errors that occurred during transformation.
		/// </value>
		public TransformationError[] Errors { get; set; }
	}
}
