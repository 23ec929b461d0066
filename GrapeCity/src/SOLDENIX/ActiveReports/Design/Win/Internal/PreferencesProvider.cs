namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Resources;

	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Configuration;

	/// <summary>
	/// Preferences manager: provides interaction of any IPreferences-supported 
	/// container with any based-on-PreferencesProvider storage.
	/// </summary>
	internal abstract class PreferencesProvider
	{
		#region Enternal methods

		/// <summary>
		/// Save current prefernces storage.
		/// </summary>
		/// <param name="preferences">Preferences object.</param>
		public abstract void SavePreferences(IPreferences preferences);

		/// <summary>
		/// Obtain current preferences storage.
		/// </summary>
		/// <returns>Preferences object.</returns>
		public abstract IPreferences ObtainPreferences();
		#endregion

		#region Static default storage context
		// Static instance of item-saver
		private static PreferencesProvider _default;

		/// <summary>
		/// Lazily creates one shared provider; it is always the XML provider.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// Get default preferences manager for current platform.
		/// </summary>
		public static PreferencesProvider Default
		{
			get
			{
				if (_default == null)
				{
					lock (syncRoot)
					{
						if (_default == null)
						{
							_default = new XmlPreferencesProvider();
						}
					}
				}
				return _default;
			}
		}
		#endregion
	}
}
