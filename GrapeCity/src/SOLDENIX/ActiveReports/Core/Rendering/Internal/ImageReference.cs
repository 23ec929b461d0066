/*
 * Describes one image request: its raw value, where it comes from, a lookup key derived from the
 * value, a fallback MIME type and, for style-based requests, a report definition for
 * embedded-image lookup. Every field is set only in the constructors. ImageLocatorService builds
 * these and reads Source, Value and Key to fetch bytes, and it uses MimeType when the bytes reveal
 * no type.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct ImageReference
	{
		private string mimeType;

		private readonly Report _reportDef;

		private readonly object _value;

		private readonly ImageSource _imageSource;

		private string _key;

		/// <summary>
		/// A request built from a raw value carries no report definition and an empty MIME type.
		/// </summary>
		public ImageReference(object value, ImageSource imgsource)
		{
			MimeType = string.Empty;
			_value = value;
			_imageSource = imgsource;
			_key = GetKey(value);
			_reportDef = null;
		}

		/// <summary>
		/// The image's own MIME type is kept as the fallback used when the bytes reveal no type.
		/// </summary>
		public ImageReference(IImage img)
		{
			_value = img.Value;
			_imageSource = img.Source;
			_key = GetKey(_value);
			_reportDef = null;
			MimeType = img.MimeType;
		}

		public string MimeType
		{
			get
			{
				return mimeType;
			}
			private set
			{
				mimeType = value;
			}
		}

		public static ImageReference FromStyle(IStyle style, bool designTimeBackgroundRendering, Report reportDef)
		{
			return new ImageReference(style, designTimeBackgroundRendering, reportDef);
		}

		/// <summary>
		/// A null style gives an External reference with no value, so HasValue is false.
		/// </summary>
		public ImageReference(IStyle style, bool designTimeBackgroundRendering, Report reportDef)
		{
			_reportDef = reportDef;
			if (style == null)
			{
				_imageSource = ImageSource.External;
				_value = null;
				_key = string.Empty;
				MimeType = string.Empty;
				return;
			}

			// Design-time background rendering blanks the value, which makes HasValue false so
			// that no image is fetched.
			_value = designTimeBackgroundRendering ? null : style.BackgroundImageValue;
			_imageSource = style.BackgroundImageSource;
			_key = GetKey(_value);
			MimeType = style.BackgroundImageMimeType;
		}

		public Report ReportDef
		{
			get
			{
				return _reportDef;
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
		}

		/// <summary>
		/// An empty string counts as no value, the same as null.
		/// </summary>
		public bool HasValue
		{
			get
			{
				if (Value is string s)
					return s.Length > 0;
				return Value != null;
			}
		}

		public ImageSource Source
		{
			get
			{
				return _imageSource;
			}
		}

		public string Key
		{
			get
			{
				return _key;
			}
		}

		/// <summary>
		/// A string is its own key, data visualizers and byte arrays are hashed, and null or any
		/// other type gives an empty key; embedded lookups match this key against image names.
		/// </summary>
		private static string GetKey(object value)
		{
			string key = string.Empty;
			if (value == null)
				return key;

			switch (value)
			{
				case string _:
					key = value as string;
					break;
				case DataVisualizerInfo _:
					return (value as DataVisualizerInfo).ComputeHash();
				case byte[] _:
					key = HashCalculator.ComputeSimpleStringHash((byte[])value);
					break;
				default:
					return key;
			}
			return key;
		}
	}
}
