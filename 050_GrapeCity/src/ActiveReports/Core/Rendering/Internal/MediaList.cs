/*
 * Holds a comma-separated media list and tests it against another list. The constructor splits the
 * text once into distinct entries and notes whether 'all' is among them. Matches uses that flag,
 * the entry count and the entries, and MediaText joins them back.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class MediaList : IMediaList
    {
        #region Private Fields

        private bool _containsAll;

        #endregion

        #region Constructors and Destructor

        public MediaList() : this(string.Empty)
        {
        }

        #endregion

        private ArrayList _media = new ArrayList();

        public MediaList(string val)
        {
            ParseMedia(val);
        }

        /// <summary>
        /// A blank string leaves the list empty. A repeated medium is removed and re-added, so
        /// 'screen, print, screen' gives print, screen. 'all' in any letter case sets the flag, but
        /// entries keep their written case.
        /// </summary>
        private void ParseMedia(string mediaText)
        {
            mediaText = mediaText.Trim();
            if (mediaText.Length == 0)
                return;

            foreach (string medium in Splitter.Split(mediaText))
            {
                if ("all".Equals(medium.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    _containsAll = true;
                }

                if (medium.Length > 0)
                {
                    _media.Remove(medium);
                    _media.Add(medium);

                    if (medium.Equals("all"))
                    {
                        _containsAll = true;
                    }
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// An empty argument never matches. Otherwise the lists match when the argument holds all,
        /// when this list is empty or holds all, or when they share an entry compared
        /// case-sensitively.
        /// </summary>
        public bool Matches(MediaList inMedia)
        {
            if (inMedia.Length == 0)
                return false;

            if (inMedia.ContainsAll)
                return true;

            if (Length == 0 || _containsAll)
                return true;

            for (ulong index = 0; index < inMedia.Length; index++)
            {
                if (_media.Contains(inMedia[index]))
                    return true;
            }

            return false;
        }

        #endregion

        #region Public Properties

        public ulong Length
        {
            get { return (ulong)_media.Count; }
        }

        /// <summary>
        /// Entries are joined with bare commas, so 'a , b' returns 'a,b'.
        /// </summary>
        public string MediaText
        {
            get
            {
                string text = string.Empty;
                foreach (string medium in _media)
                {
                    text = text + medium + ",";
                }

                if (text.Length > 0)
                {
                    text = text.Substring(0, text.Length - 1);
                }

                return text;
            }
        }

        public bool ContainsAll
        {
            get { return _containsAll; }
        }

        /// <summary>
        /// Out-of-range indexes return null instead of throwing.
        /// </summary>
        public string this[ulong index]
        {
            get
            {
                if (index >= Length)
                    return null;

                return (string)_media[(int)index];
            }
        }

        #endregion

        private static readonly Regex Splitter = new Regex("\\s*,\\s*", RegexOptions.Compiled);
    }
}
