using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage
{
    /// <summary>
    /// This control can not be used on its own as it is meant for internal framework usage
    /// </summary>
    /// <remarks>
    /// All the implementations of this class should contain the concept of 'Selected'.
    /// All selectable implementations are such that
    /// only one instance of it can ever be in Selection in a single View.
    /// Internally, it controls many other similar items and maintain different mode of special modes
    /// eg: Only one SearchResult can be selected at any point of time.
    ///     Only one header/footer in a page can be selected at any point of time.
    ///     Only one page in a collection can be selected at any point of time.
    ///     Only one GrowingBar in a single VisualGroup can be selected.
    /// </remarks>
    [System.ComponentModel.DesignTimeVisible(false)]
    public abstract class VirtualViewsControlItem : Control, System.IDisposable
    {
        #region fields
        /// <summary>
        /// Defaults to false, so a new item starts unselected and raises no event until the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(VirtualViewsControlItem), new PropertyMetadata(false, IsSelectedChanged));

        #endregion fields

        #region properties

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Raises Selected when the new value is true and Unselected when it is false. Nothing is
        /// raised while InternalSelection is set, though the stored value still changes.
        /// </summary>
        private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (VirtualViewsControlItem)d;
            if (me.InternalSelection)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                if (me.Selected != null)
                {
                    me.Selected(me, System.EventArgs.Empty);
                }
            }
            else // IsSelected is false
            {
                if (me.Unselected != null)
                {
                    me.Unselected(me, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Empty in this class. It is virtual so derived items can add their own cleanup.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// While true, setting IsSelected updates the value but raises neither Selected nor
        /// Unselected.
        /// </summary>
        internal bool InternalSelection { get; set; }

        /// <summary>
        /// These are plain delegate fields, not events. They are invoked with this item as sender
        /// and EventArgs.Empty, and a null field means no listener.
        /// </summary>
        internal System.EventHandler Selected;
        internal System.EventHandler Unselected;

        internal virtual int Index { get; set; }

        #endregion properties
    }
}
