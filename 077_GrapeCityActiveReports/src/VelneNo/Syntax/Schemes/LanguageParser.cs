/*
 * Loads a syntax scheme from embedded resources for the chosen language, and drops back to Custom
 * when a scheme is assigned from outside. Setting Language calls UpdateScheme, which looks up a
 * string resource keyed by the language and assigns it as XmlScheme, or clears the scheme if none
 * is found. A counter marks that reload so that the Scheme setter leaves the language alone while
 * it runs.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

using VelneNo.Syntax.Lexer;

namespace VelneNo.Syntax.Schemes
{
    [System.Drawing.ToolboxBitmap(typeof(VelneNo.Editor.Images.ImageResources), "Images.LanguageParser.bmp")]
    [System.ComponentModel.ToolboxItem(false)]
    internal class LanguageParser : SyntaxSchemeBase
    {
        private Languages language;
        /// <summary>
        /// Above zero only while UpdateScheme runs, which is how the Scheme setter tells a reload
        /// from an outside assignment.
        /// </summary>
        private int schemeUpdateCount;

        private void UpdateScheme()
        {
            schemeUpdateCount++;
            try
            {
                System.Resources.ResourceManager resman = new System.Resources.ResourceManager(typeof(LanguageParser));
                // An enum interpolates as its member name, so Languages.Custom gives the key
                // "language Custom".
                string key = $"language {this.language}";
                object o = resman.GetObject(key);
                // A missing key or a non-string resource falls through to clearing the scheme.
                if (o != null && o is string)
                {
                    this.XmlScheme = (string)o;
                    return;
                }

                Scheme.Clear();
            }
            finally
            {
                // This runs in finally, so the counter returns to zero after the early return or
                // an exception.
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

        [System.ComponentModel.DefaultValue(Languages.Custom)]
        public Languages Language
        {
            get
            {
                return this.language;
            }

            set
            {
                // Reloading happens only on a real change, so assigning the current language does
                // nothing.
                if (this.language != value)
                {
                    this.language = value;
                    OnLanguageChanged();
                }
            }
        }

        public bool ShouldSerializeXmlScheme()
        {
            // XML is persisted only for Custom, because named languages reload their scheme from
            // resources.
            return this.language == Languages.Custom;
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
                // A direct assignment no longer matches a built-in language, so Language reverts
                // to Custom without calling OnLanguageChanged.
                if (schemeUpdateCount == 0)
                {
                    this.language = Languages.Custom;
                }
            }
        }
    }
}
