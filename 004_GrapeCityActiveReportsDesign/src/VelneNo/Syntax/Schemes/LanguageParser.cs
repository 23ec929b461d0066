using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using VelneNo.Syntax.Lexer;
using VelneNo.Syntax.Schemes;

namespace VelneNo.Syntax.Schemes
{
	[ToolboxItem(false)]
	internal class LanguageParser : dqd
	{
		Languages language;

		// keep track of changes to the scheme that may occur while we're updating because of a change
		// to one of the schemes we're using (for CS and VB)
		private int schemeUpdateCount;

		private void UpdateScheme()
		{
			// Raised before loading and lowered in finally, so a failed resource load never leaves
			// the counter nonzero and blocks later switches to Custom.
			schemeUpdateCount++;
			try
			{
				// Get the scheme from the resources
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager(typeof(LanguageParser));
				string schemeName = string.Format("language {0}", language);
				object s = rm.GetObject(schemeName);
				if (s != null && s is string)
				{
					XmlScheme = (string)s;
				}
				else
				{
					// A language with no embedded scheme string is left with an empty scheme
					// instead of the previous language's.
					Scheme.Clear();
				}
			}
			finally
			{
				schemeUpdateCount--;
			}
		}

		public LanguageParser()
		{
			language = Languages.Custom;
		}

		protected virtual void OnLanguageChanged()
		{
			UpdateScheme();
		}

		[DefaultValue(Languages.Custom)]
		public Languages Language
		{
			get { return language; }
			set
			{
				if (language != value)
				{
					language = value;
					OnLanguageChanged();
				}
			}
		}

		/// <summary>
		/// Built-in schemes come from resources again when the language is set, so only a custom
		/// scheme needs saving.
		/// </summary>
		public bool ShouldSerializeXmlScheme()
		{
			return language == Languages.Custom;
		}

		public override string XmlScheme
		{
			get
			{
				return base.XmlScheme;
			}
			set
			{
				base.XmlScheme = value;
			}
		}

		public override ILexScheme Scheme
		{
			get
			{
				return base.Scheme;
			}
			set
			{
				base.Scheme = value;
				// Loading a built-in scheme also passes through this setter; the counter stops
				// that load from resetting the chosen language to Custom, so only a scheme
				// assigned by hand marks the language as custom.
				if (schemeUpdateCount == 0)
					language = Languages.Custom;
			}
		}
	}
}
