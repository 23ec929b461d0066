using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Support;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality that draw's a banner that a graphic or text.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationImage")]
	public sealed class AnnotationImage : AnnotationText
	{
		#region Field
		private Image _backgroundImage;
		private ImageLayout _imageLayout;
		private bool _showBorder = true;
		#endregion

		#region Init
		/// <summary>
		/// Initializes a new instance of the AnnotationImage class.
		/// </summary>
		public AnnotationImage()
			: base()
		{
			// Zoom is the default layout, and the border is shown unless it is turned off.
			_backgroundImage = null;
			_imageLayout = ImageLayout.Zoom;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the Image for the annotation.
		/// </summary>
		public Image BackgroundImage
		{
			get { return _backgroundImage; }
			set
			{
				_backgroundImage = value;
				// The event names Image, not BackgroundImage, and it fires even when the value
				// does not change.
				OnPropertyChanged("Image");
			}
		}

		/// <summary>
		/// Gets or sets the layout for the background image.
		/// </summary>
		/// <value>New layout for the background image</value>
		public ImageLayout BackgroundLayout
		{
			get { return _imageLayout; }
			set
			{
				_imageLayout = value;
				// The event name here is ImageLayout, not the property name BackgroundLayout.
				OnPropertyChanged("ImageLayout");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the border of the annotation should be drawn.
		/// </summary>
		/// <value>True to show, false to hide.</value>
		public bool ShowBorder
		{
			get { return _showBorder; }
			set
			{
				_showBorder = value;
				OnPropertyChanged("ShowBorder");
			}
		}

		#endregion

		#region Save and Load
		internal override void Save(BinaryWriter writer, short version)
		{
			base.Save(writer, version);
			// The byte array is written with a length prefix; a missing image is written as a zero
			// length.
			if (_backgroundImage != null)
			{
				writer.Write(_backgroundImage.Data.Length);
				writer.Write(_backgroundImage.Data);
			}
			else
			{
				writer.Write(0);
			}
			writer.Write((int)_imageLayout);
			writer.Write(_showBorder);
		}

		internal override void Load(BinaryReader reader, short version)
		{
			base.Load(reader, version);
			// RdfRead has to consume exactly the length-prefixed block that Save writes, or the
			// fields after it are misread.
			_backgroundImage = GrapeCity.ActiveReports.Document.Drawing.Image.RdfRead(reader, false);
			_imageLayout = (ImageLayout)reader.ReadInt32();
			_showBorder = reader.ReadBoolean();
		}
		#endregion
	}
}
