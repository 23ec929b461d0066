/*
 * Describes an image output device to the page-report layout engine, using a name/value
 * configuration. The constructor fills a capability array indexed by feature: resolution, target
 * kind, header and footer, plus the optional interactive and page-tear features. SetPageInfo must
 * then be called with the report to fix page size, margins and paper support, and it may switch
 * headers and footers off. The indexer returns the entry for a feature, or null if that feature
 * was never set.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Export.Image.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Export.Image.Page
{
	internal sealed class TargetDeviceCapabilities : ITargetDevice
	{
		private readonly DeviceCapabilities[] _supportedFeatures;
		private readonly string _name;
		private float _dpiX;
		private float _dpiY;
		private SupportedPageInfo _pageInfo;


		public TargetDeviceCapabilities(NameValueCollection config)
		{
			var target = config[ConfigKeys.Target];
			var targetDevice=config[ConfigKeys.TargetDevice];
			var interactivity=config[ConfigKeys.Interactivity];

			// The array is sized from the largest enum value rather than the member count, so
			// every Features member cast to int stays in range even if the values are not
			// contiguous.
			int maximumValue = Enum.GetValues(typeof(Features)).Cast<int>().Max();
			_supportedFeatures = new DeviceCapabilities[maximumValue + 1];
		
			_name = string.IsNullOrEmpty(targetDevice)? ConfigKeys.ImageDevice: targetDevice;
			//Supported features
			var resolution = GetResolution(config);
			_supportedFeatures[(int) Features.Resolution] = new DeviceCapabilities(true, new SizeF(resolution.Width, resolution.Height));
			var comparer=StringComparer.InvariantCultureIgnoreCase;
			// Interactivity is enabled for "on" or "true" in any letter case; any other value,
			// including null, leaves those slots null.
			if (comparer.Equals(interactivity, "on") || comparer.Equals(interactivity, bool.TrueString))
			{
				_supportedFeatures[(int) Features.TableOfContents] = new DeviceCapabilities(true, null);
				_supportedFeatures[(int) Features.ExecutionTime] = new DeviceCapabilities(true, null);
				_supportedFeatures[(int) Features.TextHyperlink] = new DeviceCapabilities(true, null);
			}

			var isEval = config["ProfessionalEdition"];
			// Page tear is enabled only when ProfessionalEdition equals "true", ignoring case.
			if (!string.IsNullOrEmpty(isEval) && string.Compare(isEval, bool.TrueString, true, CultureInfo.InvariantCulture) == 0)
			{
				_supportedFeatures[(int) Features.PageTear] = new DeviceCapabilities(true, null);
			}

			_supportedFeatures[(int)Features.Header]=new DeviceCapabilities(true, null);
			_supportedFeatures[(int)Features.Footer]=new DeviceCapabilities(true, null);

			if (!string.IsNullOrEmpty(target))
			{
				try
				{
					// Enum.Parse is case-sensitive here. A target that does not parse is swallowed
					// and leaves the Target slot null, while a missing target defaults to Paper.
					var t = (TargetDeviceKind) Enum.Parse(typeof(TargetDeviceKind), target);
					_supportedFeatures[(int)Features.Target]=new DeviceCapabilities(true,t);
				}
				catch
				{
				}
			}
			else
			{
				_supportedFeatures[(int)Features.Target]=new DeviceCapabilities(true, TargetDeviceKind.Paper);
			}
		}

		public DeviceCapabilities this[Features feature]
		{
			get { return _supportedFeatures[(int) feature]; }
		}

		public void SetPageInfo(IReport report, NameValueCollection config, bool isPaginated)
		{
			var header = config[ConfigKeys.Header];
			var footer = config[ConfigKeys.Footer];

			var pgWidth = config[ConfigKeys.PageWidth];
			var pgHeight = config[ConfigKeys.PageHeight];


			var rpx = report.PageWidth;
			var rpy = report.PageHeight;

			// Sizes are kept in twips. The configured width and height replace the report's values
			// only when they parse to a valid Length.
			float pageWidth = rpx.ToTwips();
			float pageHeight = rpy.ToTwips();

			if (!string.IsNullOrEmpty(pgWidth))
			{
				var width = (Length) pgWidth;
				if (width.IsValid)
				{
					pageWidth = width.ToTwips();
				}
			}
			if (!string.IsNullOrEmpty(pgHeight))
			{
				var height = (Length) pgHeight;
				if (height.IsValid)
				{
					pageHeight = height.ToTwips();
				}
			}

			bool flipped = false;
			if (!string.IsNullOrEmpty(config[ConfigKeys.Orientation]))
			{
				flipped = config[ConfigKeys.Orientation] == "Landscape";
			}

			// Landscape (an exact, case-sensitive match) swaps the two sizes without a temporary
			// variable: for 12240 by 15840, width becomes 28080, then height 12240, then width
			// 15840.
			if (flipped)
			{
				pageWidth = pageWidth + pageHeight;
				pageHeight = pageWidth - pageHeight;
				pageWidth = pageWidth - pageHeight;
			}

			// Each margin uses the configured value when it parses to a valid Length, and the
			// report's margin otherwise.
			int leftMargin = SetMarging(config[ConfigKeys.MarginLeft], report.LeftMargin.ToTwips(), "Left");
			int rightMargin = SetMarging(config[ConfigKeys.MarginRight], report.RightMargin.ToTwips(), "Right");
			int topMargin = SetMarging(config[ConfigKeys.MarginTop], report.TopMargin.ToTwips(), "Top");
			int bottomMargin = SetMarging(config[ConfigKeys.MarginBottom], report.BottomMargin.ToTwips(), "Bottom");
			float width2 = report.Width.ToTwips();
			// Size-to-fit applies only when the value is exactly "True", matched case-sensitively.
			bool sizeToFit = config[ConfigKeys.SizeToFit] == bool.TrueString;

			SizeF resolution = GetResolution(config);
			_dpiX = resolution.Width;
			_dpiY = resolution.Height;
			// Page sizes round up to whole twips, so 12240.4 becomes 12241.
			_pageInfo = new SupportedPageInfo((int) Math.Ceiling(pageWidth), (int) Math.Ceiling(pageHeight), leftMargin,
				topMargin,
				rightMargin, bottomMargin);
			// For a paginated single-column body, the page takes the report width and the report's
			// own page height, ignoring any configured size or landscape swap, and the left and
			// right margins become zero.
			if (sizeToFit & isPaginated)
			{
				if (report.Body.Columns == 1)
				{
					_pageInfo = new SupportedPageInfo((int)Math.Ceiling(width2), (int)Math.Ceiling(rpy.ToTwips()), 0, topMargin,
						0, bottomMargin);
				}
			}


			_supportedFeatures[(int) Features.Paper] = new DeviceCapabilities(true, _pageInfo);

			// Non-paginated output marks paper as unsupported and clears PageInfo, overriding the
			// values set above.
			if (!isPaginated)
			{
				_supportedFeatures[(int)Features.Paper] = new DeviceCapabilities(false, null);
				_pageInfo = null;
			}

			// The header and footer slots enabled in the constructor can only be switched off
			// here, never on.
			if (!GetMode(header))
				_supportedFeatures[(int) Features.Header] = new DeviceCapabilities(false, null);

			if (!GetMode(footer))
				_supportedFeatures[(int) Features.Footer] = new DeviceCapabilities(false, null);
		}


		/// <summary>
		/// Truncates rather than rounds, so 1440.9 twips become 1440.
		/// </summary>
		private static int SetMarging(string margin, float reportMargin, string marginPos)
		{
			int top = (int) reportMargin;
			var lenTop = (Length) margin;
			if (lenTop.IsValid)
			{
				top = (int) lenTop.ToTwips();
			}
			return top;
		}

		public SupportedPageInfo PageInfo
		{
			get { return _pageInfo; }
		}

		/// <summary>
		/// Only "off", in any letter case, disables the feature.
		/// </summary>
		private static bool GetMode(string param)
		{
			//the default value for headers and footers is enable
			return (param == null) || string.Compare(param, "off", true, CultureInfo.InvariantCulture) != 0;
		}


		/// <summary>
		/// There are 1440 twips per inch, so 1440 twips at 96 dpi give 96 pixels; Convert.ToInt32
		/// rounds to the nearest integer, with halves going to the even number.
		/// </summary>
		public static int TwipsToPixels(float twips, float dpi)
		{
			return Convert.ToInt32((twips*dpi)/1440.0F);
		}

		/// <summary>
		/// Both axes default to 96 dpi. If DpiX fails to parse, DpiY is never read, so both stay at
		/// 96; if only DpiY fails, the parsed DpiX is kept.
		/// </summary>
		internal static SizeF GetResolution(NameValueCollection config)
		{
			float dpiHor = 96;
			float dpiVer = 96;
			var param = config[ConfigKeys.DpiX];
			try
			{
				if (param != null)
				{
					dpiHor = float.Parse(param, CultureInfo.InvariantCulture);
				}
				param = config[ConfigKeys.DpiY];
				if (param != null)
				{
					dpiVer = float.Parse(param, CultureInfo.InvariantCulture);
				}
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			return new SizeF(dpiHor, dpiVer );
		}
	}
}
