/*
 * Builds the font factory configuration from a font config section in the application config. If
 * the section's Mode attribute is missing, empty or not "file", the GDI default configuration is
 * returned and the child nodes are ignored. Otherwise each child element is read into lists of
 * folders, substitutions, font links and EUDC links, plus a fallback font and a default EUDC file,
 * and all of these go into one FontFactoryConfiguration. Malformed entries throw
 * ConfigurationErrorsException, except SetFallbackFont and DefaultEudcFont, which are skipped when
 * their attribute is missing or empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Xml;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.Config;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FontFactorySectionHandler : IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members

        /// <summary>
        /// Called by the configuration system with the section's XML node; parent and configContext
        /// are not used.
        /// </summary>
        object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode section)
        {
            // check the Mode attribute of the explicit handler section
            // if it's absent or set to something different from 'file', then
            // the default configuration (gdi) should be used
            XmlAttribute mode = section.Attributes["Mode"];
            // "FILE" or "File" also selects file mode, because the comparison ignores case.
            if (!IsValidAttribute(mode) ||
                !mode.Value.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                return FontFactoryConfiguration.CreateGdiConfig();
            }

            //  initialize font factory configuration
            var folders = new List<FontFolderConfigEntry>();
            var substitutions = new List<FontSubstituteEntry>();
            var links = new List<FontLinkEntry>();
            string fallbackFont = string.Empty;
            var eudcLinks = new List<EudcFontLinkEntry>();
            string defaultEudcFontFile = string.Empty;

            //  process configuration child nodes
            foreach (XmlNode node in section.ChildNodes)
            {
                if (node.Name == null) continue;
                // Element names are matched case-insensitively. Names not listed here, including
                // comment nodes ("#comment"), fall through and are ignored.
                switch (node.Name.ToLowerInvariant())
                {
                    case "addfolder":
                        folders.Add(ReadAddFolderEntry(node));
                        break;
                    case "substitute":
                        substitutions.Add(ReadSubstituteEntry(node));
                        break;
                    case "addfontlink":
                        links.Add(ReadFontLinkEntry(node));
                        break;
                    case "setfallbackfont":
                        var fontAttr = node.Attributes["Font"];
                        // A missing or empty Font skips this node and keeps any earlier value.
                        // When several valid SetFallbackFont nodes appear, the last one wins.
                        if (!IsValidAttribute(fontAttr))
                            continue;

                        fallbackFont = fontAttr.Value;
                        break;
                    case "addeudcfont":
                        eudcLinks.Add(ReadEudcFontLinkEntry(node));
                        break;
                    case "defaulteudcfont":
                        var fileAttr = node.Attributes["File"];
                        // Same rule as for the fallback font: invalid nodes are skipped, and the
                        // last valid DefaultEudcFont wins.
                        if (!IsValidAttribute(fileAttr))
                            continue;

                        defaultEudcFontFile = fileAttr.Value;
                        break;
                }
            }
                
            // Collections that had no matching nodes are passed as empty lists, and the two
            // strings as string.Empty.
            return new FontFactoryConfiguration(folders,
                                                substitutions,
                                                links,
                                                fallbackFont,
                                                eudcLinks,
                                                defaultEudcFontFile);
        }

        /// <summary>
        /// Both Font and File must be present and non-empty, or the whole section fails to load.
        /// </summary>
        private static EudcFontLinkEntry ReadEudcFontLinkEntry(XmlNode node)
        {
            var fontAttr = node.Attributes["Font"];
            var fileAttr = node.Attributes["File"];

            if (!(IsValidAttribute(fontAttr) && IsValidAttribute(fileAttr)))
                throw new ConfigurationErrorsException("Font and File are required attributes for AddEudcFont node");

            return new EudcFontLinkEntry(fontAttr.Value, fileAttr.Value);
        }

        private static FontLinkEntry ReadFontLinkEntry(XmlNode node)
        {
            XmlAttribute fontAttr = node.Attributes["Font"];
            XmlAttribute listAttr = node.Attributes["List"];
            XmlAttribute defaultAttr = node.Attributes["IsDefault"];

            // IsDefault is optional and defaults to false. A present value must parse as a boolean
            // ("true"/"false", any case), otherwise Boolean.Parse throws FormatException.
            bool isDefault = IsValidAttribute(defaultAttr) ? Boolean.Parse(defaultAttr.Value) : false;

            if (IsValidAttribute(fontAttr) && IsValidAttribute(listAttr))
            {
                // The split does not trim, so List="a.ttf, b.ttf" yields "a.ttf" and " b.ttf" with
                // a leading space.
                string[] files = listAttr.Value.Split(',');
                return new FontLinkEntry(fontAttr.Value, files, isDefault);
            }
            throw new ConfigurationErrorsException("Font and List are required attributes for AddFontLink node");
        }

        private static FontSubstituteEntry ReadSubstituteEntry(XmlNode node)
        {
            var fontAttr = node.Attributes["Font"];
            var toAttr = node.Attributes["To"];

            if (IsValidAttribute(fontAttr) && IsValidAttribute(toAttr))
                return new FontSubstituteEntry(fontAttr.Value, toAttr.Value);

            throw new ConfigurationErrorsException("Font and To are required attributes for Substitute node");
        }

        /// <summary>
        /// This is an instance method only because it calls the virtual ReadFolderPath. Recurse
        /// follows the same optional-boolean rule as IsDefault.
        /// </summary>
        private FontFolderConfigEntry ReadAddFolderEntry(XmlNode node)
        {
            var recurseAttr = node.Attributes["Recurse"];
            bool recurse = IsValidAttribute(recurseAttr) ? Boolean.Parse(recurseAttr.Value) : false;
            return new FontFolderConfigEntry(ReadFolderPath(node), recurse);
        }

        /// <summary>
        /// An empty attribute value counts the same as a missing attribute.
        /// </summary>
        private static bool IsValidAttribute(XmlAttribute attribute)
        {
            return attribute != null && !String.IsNullOrEmpty(attribute.Value);
        }

        /// <summary>
        /// Derived handlers can override this to change how the AddFolder path is obtained; the
        /// base version requires a non-empty Path attribute.
        /// </summary>
        protected virtual string ReadFolderPath(XmlNode node)
        {
            XmlAttribute pathAttr = node.Attributes["Path"];
            if (!IsValidAttribute(pathAttr))
                throw new ConfigurationErrorsException("No Path specified for AddFolder entry");

            return pathAttr.Value;
        }

        #endregion
    }
}
