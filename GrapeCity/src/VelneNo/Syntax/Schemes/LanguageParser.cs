using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using VelneNo.Common;
using VelneNo.Editor.Images;
using VelneNo.Syntax.Lexer;
using VelneNo.Syntax.Lexer.Converters;
using VelneNo.Syntax.Volumes;

namespace VelneNo.Syntax.Schemes
{
	/// <summary>
	/// Component that provides syntax highlighting schemes.
	/// Set Language property with predefined language kind or use custom syntax.
	/// </summary>
 [ToolboxItem(false)]
	[ToolboxBitmap(typeof(ImageResources), "Images.LanguageParser.bmp")]
	internal class LanguageParser : SchemeHostBase
	{
		// Current language value
		private Languages language;

		// This value indicates nesting of coloring scheme load 
		private int schemeUpdateCount;

		// Load language volume from resources and set it to XmlScheme property
		private void UpdateScheme()
		{
			// While this counter is above zero, assigning Scheme keeps the selected language
			// instead of switching back to Custom.
			schemeUpdateCount++;
			try
			{
				System.Resources.ResourceManager res = new System.Resources.ResourceManager(
					typeof(LanguageParser));
                // The resource key comes from the enum name, for example "language Custom".
                string resname = string.Format("language {0}", language);
				object scheme = res.GetObject(resname);
				// A missing or non-string resource falls through to clearing the scheme.
				if (scheme != null && scheme is string)
				{
					XmlScheme = (string) scheme;
					return;
				}
				Scheme.Clear();
			}
			finally
			{
				// This runs even when loading throws, so later direct Scheme assignments still
				// reset the language.
				schemeUpdateCount--;
			}
		}

		// Default constructor
		public LanguageParser()
		{
			// No scheme is loaded here; the scheme stays as the base leaves it until Language
			// changes.
			language = Languages.Custom;
		}

		// Override this method to turn on refresh on language change
		protected virtual void OnLanguageChanged()
		{
			UpdateScheme();
		}

		/// <summary>
		/// Gets or sets selected language
		/// </summary>
		[DefaultValue(Languages.Custom)]
		public Languages Language
		{
			get { return language; }
			set
			{
				// Setting the same value again does not reload the scheme.
				if (language != value)
				{
					language = value;
					OnLanguageChanged();
				}
			}
		}

		/// <summary>
		/// Serializes XmlScheme property only if Language is Custom.
		/// </summary>
		public bool ShouldSerializeXmlScheme()
		{
			// Predefined languages are reloaded from resources, so only custom XML needs saving.
			return language == Languages.Custom;
		}

		/// <summary>
		/// Gets or sets the document scheme from xml code. Use Language property instead.
		/// </summary>
		public override string XmlScheme
		{
			get { return base.XmlScheme; }
			set
			{
				base.XmlScheme = value;
			}
		}

        /// <summary>
		/// Gets or sets the document scheme as object. Use Language property instead.
		/// </summary>
		public override ILexScheme Scheme
		{
			get { return base.Scheme; }
			set
			{
				base.Scheme = value;
				if (schemeUpdateCount == 0)
					language = Languages.Custom;
			}
		}
	}
}
