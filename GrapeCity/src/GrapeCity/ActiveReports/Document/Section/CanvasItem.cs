using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.Support;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
    /// <summary>
    /// Represents an object that is drawn on a document page by using drawing commands.
    /// </summary>
    public abstract class CanvasItem : IDisposable, ICloneable
    {
        /// <summary>
        /// Represents the type of the canvas item.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CanvasType Type { get; private set; }

        /// <summary>
        /// Represents whether the disposal of the canvas item has occurred.
        /// </summary>
        protected bool _disposed;
        /// <summary>
        /// Represents the start location of the canvas item selection.
        /// </summary>
        protected int _selectionOffset = -1;
        /// <summary>
        /// Represents the length of the canvas item selection.
        /// </summary>
        protected int _selectionLength = -1;
        /// <summary>
        /// Represents the current location of the canvas item search.
        /// </summary>
        protected int _searchOffset;
        /// <summary>
        /// Represents the search text string contained in the canvas item.
        /// </summary>
        protected string _searchText;

        /// <summary>
        /// Creates a copy of the canvas item.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract CanvasItem Clone();

        /// <summary>
        /// The type given here can later be replaced by the value read in Read.
        /// </summary>
        internal CanvasItem(CanvasType ctType)
        {
            Type = ctType;
        }

        /// <summary>
        /// Disposes of the resources used by the canvas item.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Represents the start location of the canvas item selection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SelectionOffset
        {
            get { return _selectionOffset; }
        }

        /// <summary>
        /// Represents the length of the canvas item selection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SelectionLength
        {
            get { return _selectionLength; }
        }

        /// <summary>
        /// The page to which the canvas item belongs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Core.Document.Page Page { get; internal set; }

        /// <summary>
        /// Gets the vertical offset of the canvas item.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual float PageOffset()
        {
            return 0f;
        }

        internal virtual void Offset(float x, float y)
        {
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            return string.Format("Type: {0}", Type);
        }

        internal virtual bool IsTextSearchable
        {
            get { return false; }
        }

        internal void ClearTextSelection()
        {
            // Resets to the no-selection state, in which offset and length are -1, and forces
            // SearchText to call SearchInit again.
            _searchOffset = 0;
            _selectionOffset = -1;
            _selectionLength = -1;
            _searchText = null;
        }

        internal virtual void SearchInit(bool reverse)
        {
        }


        /// <summary>
        /// Searching resumes from _searchOffset, so repeated calls step through successive matches.
        /// When no match remains, the search state is reset so that the next call starts over.
        /// </summary>
        internal virtual bool SearchText(string searchString, bool matchWholeWord, bool matchCase, bool reverse)
        {
          int matchStart = 0;
          if (_searchText == null)
          {
            SearchInit(reverse);
            // Items without searchable text leave _searchText null and never match.
            if (_searchText == null)
              return false;
          }
          string target = _searchText;
          string pattern = searchString;
          if (!matchCase)
          {
            // Case-insensitive matching upper-cases both strings with the invariant culture, so
            // the result does not depend on the current locale.
            target = target.ToUpper(CultureInfo.InvariantCulture);
            pattern = searchString.ToUpper(CultureInfo.InvariantCulture);
          }
          if (!reverse)
          {
            while (TextSearcher.ForwardSearch(pattern, target, ref matchStart, ref _searchOffset))
            {
              if (matchWholeWord)
              {
                if (TextSearcher.ForwardMatchWholeWord(pattern, target, _searchOffset))
                {
                  // After a forward match, _searchOffset points past the match, so the selection
                  // runs from matchStart to _searchOffset.
                  _selectionLength = _searchOffset - matchStart;
                  _selectionOffset = _searchOffset - _selectionLength;
                  return true;
                }
                // An empty pattern is found again at the same place, so the search ends here.
                if (pattern.Length == 0)
                  break;
              }
              else
              {
                _selectionLength = _searchOffset - matchStart;
                _selectionOffset = _searchOffset - _selectionLength;
                return true;
              }
            }
          }
          else while (TextSearcher.BackwardSearch(pattern, target, ref matchStart, ref _searchOffset))
          {
            if (matchWholeWord)
            {
              // When a backward whole-word check fails, the search continues with the next occurrence;
              // the forward check does the same.
              if (TextSearcher.BackwardMatchWholeWord(pattern, target, _searchOffset))
              {
                _selectionLength = pattern.Length;
                // After a backward match, _searchOffset sits one position before the match, so the
                // selection starts at the next position.
                _selectionOffset = _searchOffset + 1;
                return true;
              }
              if (pattern.Length == 0)
                break;
            }
            else
            {
              _selectionLength = matchStart - _searchOffset;
              _selectionOffset = _searchOffset + 1;
              return true;
            }
          }
          _searchText = null;
          _searchOffset = 0;
          _selectionLength = -1;
          _selectionOffset = -1;
          return false;
        }

        internal virtual void Read(BinaryReader reader, short fileVersion)
        {
            Type = (CanvasType) reader.ReadInt16();
        }

        internal virtual void Write(BinaryWriter writer, short fileVersion)
        {
            writer.Write((short) Type);
        }

        internal static void ReadCanvasItemType(BinaryReader reader, out CanvasType canvasItemType, out int length)
        {
            // Each record is framed by a tagged type and its length, which lets readers skip items
            // they do not recognize.
            TaggedItemCodec.ReadTaggedItemType(reader, out uint canvasType, out length);
            canvasItemType = (CanvasType)canvasType;
        }

        protected static void WriteCanvasItemType(BinaryWriter writer, CanvasType canvasItemType, int recordLength)
        {
            TaggedItemCodec.WriteTaggedItem(writer, (uint)canvasItemType, recordLength);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
