/*
 * Packs an image's value, source kind, MIME type and optional report definition into one value,
 * and derives a lookup key from the value when it is built. ImageLocatorService builds one of
 * these per request. It uses HasValue to skip empty images, Key to match embedded images by name,
 * and ReportDef as a second report to search.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using AREngine = GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct ImageSourceLocator
	{
		/// <summary>
		/// Builds from a raw value and source only, so MimeType is empty and ReportDef is null. An
		/// embedded lookup then searches only the service's own report.
		/// </summary>
		public ImageSourceLocator(object value, ImageSource source)
		{
			_mimeType = string.Empty;
			_value = value;
			_source = source;
			_key = ComputeKey(value);
			_reportDef = null;
		}
		/// <summary>
		/// Extracts image properties from IImage instance
		/// </summary>
		/// <param name="image">Image definition.</param>
		public ImageSourceLocator(AREngine.IImage image)
		{
			this._value = image.Value;
			this._source = image.Source;
			this._key = ComputeKey(this._value);
			this._reportDef = null;
			this._mimeType = image.MimeType;
		}

		public string MimeType
		{
			readonly get { return _mimeType; }
			private set { _mimeType = value; }
		}

		public static ImageSourceLocator FromStyle(AREngine.IStyle style, bool isNullImg, Report reportDef)
		{
			return new ImageSourceLocator(style, isNullImg, reportDef);
		}

		/// <summary>
		/// A null evaluator gives an External locator with a null value, so HasValue is false and
		/// the service returns null. When isNullImg is true, only the value is cleared; the source
		/// and MIME type are still read.
		/// </summary>
		public ImageSourceLocator(AREngine.IStyle evaluator, bool isNullImg, Report reportDef)
		{
			_reportDef = reportDef;
			if (evaluator == null)
			{
				this._source = ImageSource.External;
				this._value = null;
				this._key = String.Empty;
				this._mimeType = string.Empty;
				return;
			}

			this._value = isNullImg ? null : evaluator.BackgroundImageValue;
			this._source = evaluator.BackgroundImageSource;
			this._key = ComputeKey(this._value);
			this._mimeType = evaluator.BackgroundImageMimeType;
		}

		public Report ReportDef
		{
			get { return _reportDef; }
		}

		public object Value
		{
			get { return _value; }
		}

		public bool HasValue
		{
			// An empty string counts as no value: "" gives false, while any other non-null object
			// gives true.
			get
			{
				if (this.Value is string)
					return ((string)this.Value).Length > 0;
				else
					return this.Value != null;
			}
		}

		public ImageSource Source
		{
			get { return _source; }
		}

		public string Key
		{
			get { return _key; }
		}
		/// <summary>
		/// A string is used unchanged, so for Embedded images the key is the name compared in
		/// FindEmbeddedImage. A DataVisualizerInfo uses its own hash, a byte array gets a string
		/// hash, and anything else gives an empty key.
		/// </summary>
		private static string ComputeKey(object value)
		{
			string localHash;
			switch (value)
			{
				case string text:
					localHash = text;
					break;
				case DataVisualizerInfo info:
					localHash = info.ComputeHash();
					break;
				case byte[] bytes:
					localHash = HashCalculator.ComputeSimpleStringHash(bytes);
					break;
				default:
					localHash = String.Empty;
					break;
			}

			return localHash;
		}

		private string _mimeType;
		private readonly Report _reportDef;
		private readonly object _value;
		private readonly ImageSource _source;
		private string _key;
	}
}
