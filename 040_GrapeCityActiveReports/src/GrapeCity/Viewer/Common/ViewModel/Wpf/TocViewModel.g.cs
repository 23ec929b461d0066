using System;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System.Linq.Expressions;

namespace GrapeCity.Viewer.Common.ViewModel.Wpf
{
    /// <summary>
    /// ツリー表示用の <see cref=" TocViewModel"/> を表すクラスです。
    /// <para>
    /// <note>このクラスは <see cref=" Wpf.GrapeCity.ActiveReports.Viewer"/>で使用します。</note>
    /// 直接使用しないでください。
    /// </para>
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TocViewModel : Common.ViewModel.TocViewModel
    {
        private readonly Common.ViewModel.TocViewModel _model;

        /// <summary>
        /// <see cref="Wpf.GrapeCity.ActiveReports.Viewer.TocViewModel"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="model">追加するインスタンス。</param>
        public TocViewModel(Common.ViewModel.TocViewModel model) : base(model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            _model = model;
            _model.Listen(_ =>
                RaisePropertyChanged(() => Bookmarks)
            );
        }

        /// <summary>
        /// 初期化されられている <see cref="TocTreeNode"/>　を取得します。
        /// </summary>
        public TocTreeNode Bookmarks => new TocTreeNode(_model.AllBookmarks);

        /// <summary>
        /// 選択状態にある <see cref="TocTreeNode"/> を取得または設定します。
        /// </summary>
        public TocTreeNode? SelectedNode
        {
            get
            {
                return null;
            }
            set
            {
                base.SelectedBookmark = value?.Node;
            }
        }
    }
}
