/*
 * Supplies the XML namespace declarations for VML, Office, Word and HTML 4.0 that are written on
 * the root of the generated HTML document. They are kept in one shared ListDictionary that is
 * created on first access, and ListDictionary enumerates entries in the order they were added.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
    #region DocumentNamespaces
    /// <summary>
    /// Namespaces in the html document string as document header,
    /// provides formatting of styles in the rendered html document.
    /// </summary>
    internal static class DocumentNamespaces
    {
        #region fields

        /// <summary>
        /// Shared by every reader; a caller that changes the returned dictionary changes it for
        /// every later document.
        /// </summary>
        private static ListDictionary _namespaces;
        private static readonly object _sync = new object();

        #endregion fields

        #region properties

        public static ListDictionary List
        {
            get
            {
                if (_namespaces == null)
                {
                    // The second null check inside the lock stops two threads that both passed the
                    // outer check from each building a dictionary.
                    lock (_sync)
                    {
                        if (_namespaces == null)
                        {
                            _namespaces = new ListDictionary
                            {
                                {"xmlns:v", "urn:schemas-microsoft-com:vml"},
                                {"xmlns:o", "urn:schemas-microsoft-com:office:office"},
                                {"xmlns:w", "urn:schemas-microsoft-com:office:word"},
                                {"xmlns", "http://www.w3.org/TR/REC-html40"}
                            };
                        }
                    }
                }
                return _namespaces;
            }
        }

        #endregion properties
    }
    #endregion
}
