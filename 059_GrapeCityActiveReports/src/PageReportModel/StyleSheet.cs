using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Represents a collection of named <see cref="Style"/> values for report items.
    /// </summary>
    [Serializable]
    public sealed class StyleSheet : List<Style>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StyleSheet"/> class.
        /// </summary>
        public StyleSheet()
        {
        }

        /// <summary>
        /// Auto upgradation to the latest version.
        /// </summary>
        public bool AutoUpgrade { get; set; }

        /// <summary>
        /// Gets <see cref="Style"/> value with the specified name.
        /// </summary>
        /// <param name="styleName">
        /// Name of the <see cref="Style"/>.
        /// </param>
        /// <returns>
        /// <see cref="Style"/> value. <see langword="null"/> if there is no corresponding value exists.
        /// </returns>
        public Style this[string styleName] => this.FirstOrDefault(x => x.Name == styleName);

        /// <summary>
        /// Loads instance of the <see cref="StyleSheet"/> value from a XML format data in an input stream.
        /// </summary>
        /// <param name="stream">
        /// Input XML format data stream.
        /// </param>
        /// <returns>
        /// <see cref="StyleSheet"/> value.
        /// </returns>
        public static StyleSheet Load(System.IO.Stream stream)
        {
            // A null stream throws before any reader is created.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            ImportManager sc = new ImportManager();
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are refused and no resolver is set, so external entities are never fetched
            // while reading.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            // The caller keeps ownership of the stream; it stays open after the readers are
            // disposed.
            settings.CloseInput = false;
            using (XmlReader xmlReader = XmlReader.Create(stream, settings))
            using (RdlXmlReader context = new RdlXmlReader(xmlReader, sc))
            {
                StyleSheet value = ((StyleSheet)sc.Surrogates.GetSurrogate(typeof(StyleSheet)).Read(context));
                foreach (var style in value)
                {
                    // Every name must be unique before parents are linked; a duplicate throws and
                    // no sheet is returned.
                    value.CheckStyleName(style.Name, style);
                }
                // Parents are linked only after all styles are read, so a parent may come after
                // its child in the file.
                value.SetParents();
                foreach (var style in value)
                {
                    // Runs after SetParents because the cycle check follows ParentStyle links.
                    CheckStyleHierarchy(style);
                }
                return value;
            }
        }

        /// <summary>
        /// Saves an instance of <see cref="StyleSheet"/> value as XML format data to an output stream.
        /// </summary>
        /// <param name="stream">
        /// Output stream.
        /// </param>
        public void Save(System.IO.Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // Disposing the writer also closes the caller's stream. The output is written as
            // UTF-16.
            using (XmlTextWriter w = new XmlTextWriter(stream, Encoding.Unicode))
            {
                w.Formatting = Formatting.Indented;
                ImportManager sc = new ImportManager();
                sc.Surrogates
                    .GetSurrogate(typeof(StyleSheet))
                    .Write(this, w);
            }
        }

        private void SetParents()
        {
            foreach (Style style in this)
            {
                string parentName = style.ParentName;
                // An empty ParentName means no parent. A name that matches no style sets
                // ParentStyle to null.
                if (parentName != string.Empty)
                {
                    // The first style with that name is used, since names have already been
                    // checked for uniqueness.
                    style.ParentStyle = this.FirstOrDefault(x => x.Name == parentName);
                }
            }
        }

        private void CheckStyleName(string styleName, Style ignoringStyle)
        {
            if (styleName == null)
            {
                throw new ArgumentNullException("styleName");
            }
            if (ignoringStyle == null)
            {
                throw new ArgumentNullException("ignoringStyle");
            }
            // Matching is by reference, so the style being checked is not counted as a duplicate
            // of itself.
            if (this.Any(style => !ReferenceEquals(style, ignoringStyle) && style.Name == styleName))
            {
                throw new Exception("Another style with same name already exists");
            }
        }
        /// <summary>
        /// Walks up the parent chain and throws if it reaches the starting style again or revisits
        /// a style.
        /// </summary>
        private static void CheckStyleHierarchy(Style style)
        {
            Style currentStyle = style;
            List<Style> visited = new List<Style>();
            while ((currentStyle = currentStyle.ParentStyle) != null)
            {
                // The visited check also stops a loop higher in the chain that does not pass back
                // through the starting style.
                if (ReferenceEquals(style, currentStyle) || visited.Exists(s => ReferenceEquals(s, currentStyle)))
                {
                    throw new Exception("Cyclic hierarchy of styles!");
                }
                visited.Add(currentStyle);
            }
        }
    }
}
