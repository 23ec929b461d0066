namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Image
{
	/// <summary>
	///		Image converstion settings
	/// </summary>
	public class ImageConversionSettings
	{
		#region Fields

		/// <summary>
		///		Exif orientation transform flag
		/// </summary>
		private readonly bool _applyExifOrientation;

		#endregion

		#region Constructor

		/// <summary>
		///		Constructor
		/// </summary>
		/// <param name="applyExifOrientation">Specifies do we need to respect EXIF image orientation information id available</param>
		public ImageConversionSettings(bool applyExifOrientation)
		{
			// Value is fixed at construction; instances are immutable.
			_applyExifOrientation = applyExifOrientation;
		}

		#endregion

		#region Properties

		/// <summary>
		///		Specifies do we need to respect EXIF image orientation information id available
		/// </summary>
		public bool ApplyExifOrientation
		{
			get
			{
				return _applyExifOrientation;
			}
		}


		#endregion
	}
}
