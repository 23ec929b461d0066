using System;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    ///  Exception thrown when image is not found.
    /// </summary>
	public class ImageNotFoundException : Exception
	{
        /// <summary>
        /// Initializes a new instance of ImageNotFoundException.
        /// </summary>
		public ImageNotFoundException(){ }
	}
}
