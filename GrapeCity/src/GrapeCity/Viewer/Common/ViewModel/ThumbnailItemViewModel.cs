/*
 * Represents one thumbnail in the thumbnail list. It renders its page through a delegate given by
 * its owner, and it reads and writes the selection through that owner's current page index.
 */
using System;
using System.Drawing;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common.ViewModel
{
    public class ThumbnailItemViewModel : ActiveModel
    {
        private readonly ThumbnailsViewModel _tvm;
        private readonly Func<int, PageView> _getView;

        private readonly int _pageIndex;

        internal ThumbnailItemViewModel(int pageIndex, ThumbnailsViewModel tvm, Func<int, PageView> getView)
        {
            if (tvm == null) throw new ArgumentNullException("tvm");
            if (getView == null) throw new ArgumentNullException("getView");

            _tvm = tvm;
            _getView = getView;
            _pageIndex = pageIndex;
            // Captions are one-based, so page index 0 shows as "1".
            Caption = (_pageIndex + 1).ToString();
        }

        /// <summary>
        /// Each read calls the render delegate again; nothing is cached here.
        /// </summary>
        public PageView View
        {
            get { return _getView(_pageIndex); }
        }

        public Color PaperColor
        {
            get { return _tvm.GetSectionPaperColor(_pageIndex).ToGcColor(); }
        }

        public string Caption { get; private set; }

        public bool IsSelected
        {
            get
            {
                return _pageIndex == _tvm.CurrentPageIndex;
            }
            // Selecting moves the pane's current page. Deselecting only clears the owner's
            // highlight, and only if this item is the selected one; the pane's current page stays
            // the same.
            set
            {
                if (value) _tvm.CurrentPageIndex = _pageIndex;
                else if (IsSelected) _tvm.UpdateSelectedPageIndex(-1);
            }
        }

        internal void RaiseIsSelectedChange()
        {
            RaisePropertyChanged(() => IsSelected);
        }
    }
}
