namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LayoutOptions : ILockableControls
	{
		/// <summary>
		/// True if the controls are locked; false otherwise.
		/// </summary>
		public bool LockControls { get; set; }

		/// <summary>
		/// True if the data source icon is alvays visible, false if the icon displays on focus only.
		/// </summary>
		public bool ShowDataSourceIcon { get; set; }

		/// <summary>
		/// The data source icon is shown by default; locking starts off.
		/// </summary>
		public LayoutOptions()
		{
			ShowDataSourceIcon = true;
		}
	}
}
