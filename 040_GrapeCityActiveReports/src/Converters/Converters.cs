/*
 * Provides WPF binding helpers for the report viewer: value converters that pick icons, visibility
 * and page images, a Freezable command wrapper usable from XAML, and collection adapters that
 * mirror a source collection as converted items. AdapterConverter turns a typed factory into a
 * one-way IValueConverter, and PagesCollectionConverter uses it to wrap a page collection in a
 * NotificationCollectionAdapter of PageModel objects. The adapters subscribe to the source's
 * change events in their constructors and translate each change into a matching change or
 * notification of their own, so they stay live for as long as the source raises events.
 */
using System;
using System.Windows.Media.Imaging;
using GrapeCity.ActiveReports.ViewModel;
using GrapeCity.ActiveReports.Viewer.Wpf;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.Viewer.Common.ViewModel;
using System.Windows.Data;
using System.Windows;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using System.Globalization;
using System.ComponentModel;
#nullable disable
namespace GrapeCity.ActiveReports.Converters
{
    /// <summary>
    /// One-way converter base: a derived class supplies only the factory that maps a TSource to a
    /// TTarget.
    /// </summary>
    public abstract class AdapterConverter<TSource, TTarget> : IValueConverter
    {

        private readonly Func<TSource, TTarget> _creator;

        protected AdapterConverter(Func<TSource, TTarget> creator)
        {
            _creator = creator;
        }

        /// <summary>
        /// A null value or one of another type fails the pattern test and yields null instead of
        /// calling the factory.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TSource)
            {
                return _creator((TSource)value);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    /// <summary>
    /// Wrapper for Command interface to use it in xaml.
    /// </summary>
    public class CommandAdapter : Freezable, System.Windows.Input.ICommand
    {
        /// <summary>
        /// The change callback moves the CanExecuteChanged subscription whenever Command is set,
        /// including through a binding.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
          "Command", typeof(ICommand), typeof(CommandAdapter), new PropertyMetadata(OnCommandChanged));

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public CommandAdapter(){}

        public CommandAdapter(ICommand command)
        {
            Command = command ?? throw new ArgumentException(nameof(command));
        }

        /// <summary>
        /// Command must be set before this is called.
        /// </summary>
        internal void UnSubscribeEvents() => Command.CanExecuteChanged -= OnCanExecuteChanged;

        /// <summary>
        /// With no command the adapter reports that it cannot execute, so bound controls stay
        /// disabled.
        /// </summary>
        public bool CanExecute(object parameter) => Command != null && Command.CanExecute(parameter);
        
        /// <summary>
        /// Unlike CanExecute, this requires Command to be set.
        /// </summary>
        public void Execute(object parameter) => Command.Execute(parameter);

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Detaches from the old command before attaching to the new one, so a replaced command no
        /// longer triggers this adapter's CanExecuteChanged event.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommandAdapter ctrl)
            {
                if (e.OldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= ctrl.OnCanExecuteChanged;
                }

                if (e.NewValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += ctrl.OnCanExecuteChanged;
                }
            }
        }

        /// <summary>
        /// Re-raises the wrapped command's notification with this adapter as sender.
        /// </summary>
        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            CanExecuteChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Freezable needs this factory to create copies and clones of the adapter.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CommandAdapter();
        }
    }

    public class ErrorInfoCollectionConverter :
        AdapterConverter<ObservableCollection<GrapeCity.Viewer.Common.Model.ErrorInfo>,ObservableCollection<GrapeCity.Viewer.Common.Model.ErrorInfo>>
    {
        /// <summary>
        /// The identity factory passes the collection through unchanged, but only when it has
        /// exactly the expected collection type; anything else becomes null.
        /// </summary>
        public ErrorInfoCollectionConverter() : base(s=>s)
        {
        }
    }

    public sealed class ErrorInfoIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an ErrorInfo.Level, including null, shows the error icon, as
            // does any level other than Info or Warning.
            System.IO.Stream strm = value is GrapeCity.Viewer.Common.Model.ErrorInfo.Level level
                ? level switch
                {
                    GrapeCity.Viewer.Common.Model.ErrorInfo.Level.Info => WpfResources.Info,
                    GrapeCity.Viewer.Common.Model.ErrorInfo.Level.Warning => WpfResources.Attention,
                    _ => WpfResources.Error,
                }
                : WpfResources.Error;
            // When no resource stream is available the converter returns an empty, uninitialised
            // BitmapImage instead of null.
            var imgSource = new BitmapImage();
            if (strm != null)
            {
                imgSource.BeginInit();
                // OnLoad reads the whole image into memory at EndInit, so the bitmap no longer
                // depends on the stream afterwards.
                imgSource.CacheOption = BitmapCacheOption.OnLoad;
                imgSource.StreamSource = strm;
                imgSource.EndInit();
            }
            return imgSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            DependencyProperty.UnsetValue;
    }

    public sealed class MultiValueVisibilityConverter : IMultiValueConverter
    {
        private readonly VisibilityConverter _visibilityConverter = new VisibilityConverter();

        /// <summary>
        /// Works as a logical OR: the first value that converts to Visible wins, e.g. three values
        /// where only the second is visible give Visible; an empty array or no visible value gives
        /// Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var val in values)
            {
                var visibility =
                    (Visibility) _visibilityConverter.Convert(val, targetType, parameter, culture);
                if (visibility == Visibility.Visible)
                {
                    return visibility;
                }
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Each target gets the same value converted back for its own target type.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var converted = new object[targetTypes.Length];
            for (int i = 0; i < converted.Length; i++)
            {
                converted[i] = _visibilityConverter.ConvertBack(value, targetTypes[i], parameter, culture);
            }
            return converted;
        }
    }

    /// <summary>
    /// Keeps a converted copy of a notifying source collection, built item by item in the
    /// constructor and then updated from the source's change events.
    /// </summary>
    public class NotificationCollectionAdapter<TSource, TTarget> : ObservableCollection<TTarget>
    {
        private readonly INotificationCollection<TSource> _wrappedCollection;
        private readonly Func<TSource, int, TTarget> _convert;

        /// <summary>
        /// Each existing item is converted with its index, so a source of three items yields
        /// targets converted with indices 0, 1 and 2.
        /// </summary>
        public NotificationCollectionAdapter(INotificationCollection<TSource> collection,
            Func<TSource, int, TTarget> convert)
        {
            _wrappedCollection = collection;
            _convert = convert;

            for (int i = 0; i < collection.Count; i++)
                Add(_convert(collection[i], i));

            _wrappedCollection.CollectionChanged += OnWrappedSourceCollectionChanged;
        }

        private void OnWrappedSourceCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var target = default(TTarget);

            switch (args.Action)
            {
                // With a known index, only the source element at NewStartingIndex is converted,
                // and the result is appended to this collection.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (args.NewStartingIndex >= 0)
                    {
                        target = _convert(_wrappedCollection[args.NewStartingIndex], args.NewStartingIndex);
                        Add(target);
                    }
                    else
                    {
                        // With no index, each new item is converted with the current Count as its
                        // index, so the first item appended to a collection of five gets index 5.
                        args.NewItems?.Cast<TSource>().ForEach(it =>
                        {
                            target = _convert(it, Count);
                            Add(target);
                        });
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // With a known index the target is removed by position; otherwise each old
                    // item is converted again and removed by value, which relies on TTarget
                    // equality such as PageModel.Equals.
                    if (args.OldStartingIndex >= 0)
                    {
                        RemoveAt(args.OldStartingIndex);
                    }
                    else
                    {
                        args.OldItems?.Cast<TSource>().ForEach(it =>
                        {
                            target = _convert(it, Count);
                            Remove(target);
                        });
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    if (args.NewStartingIndex >= 0)
                    {
                        // The converted replacement is inserted at NewStartingIndex.
                        target = _convert(_wrappedCollection[args.NewStartingIndex], args.NewStartingIndex);
                        Insert(args.NewStartingIndex, target);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // Clears the inner list directly, which bypasses ClearItems and raises no
                    // Reset notification from this collection.
                    Items.Clear();
                    break;

                default:
                    // Move actions end up here.
                    throw new InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Mirrors an ObservableCollection whose items notify property changes, forwarding both item
    /// property changes and translated collection changes through its own overridden events.
    /// </summary>
    public class ObservableCollectionAdapter<TSource, TTarget> : ObservableCollection<TTarget>
        where TSource : INotifyPropertyChanged
    {
        private readonly ObservableCollection<TSource> _collection;
        private readonly Func<TSource, int, TTarget> _convert;

        public ObservableCollectionAdapter(ObservableCollection<TSource> collection,
            Func<TSource, int, TTarget> convert)
        {
            _collection = collection;
            _convert = convert;

            for (int i = 0; i < collection.Count; i++)
                Add(_convert(collection[i], i));

            _collection.CollectionChanged += OnWrappedCollectionChanged;
            // Every current item is watched so its property changes are re-raised by this adapter.
            foreach (INotifyPropertyChanged item in _collection)
                item.PropertyChanged += OnPropertyChanged;
        }

        private void OnWrappedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers move from removed items to added ones before anything else, so this
            // bookkeeping runs even when nobody listens to this adapter.
            if (e.OldItems != null)
                foreach (INotifyPropertyChanged item in e.OldItems)
                    item.PropertyChanged -= OnPropertyChanged;

            if (e.NewItems != null)
                foreach (INotifyPropertyChanged item in e.NewItems)
                    item.PropertyChanged += OnPropertyChanged;

            var handler = CollectionChanged;
            // Returning here when no one subscribes means the action switch is skipped, so Remove
            // or Move changes do not throw when the event has no subscribers.
            if (handler == null)
                return;

            // Only Add and Reset are translated; for Add the converted items go into the event
            // arguments with the source's starting index, and this collection's own list is not
            // changed here.
            var args = e.Action switch
            {
                NotifyCollectionChangedAction.Add => new NotifyCollectionChangedEventArgs(e.Action,
                    e.NewItems?.Cast<TSource>().Select(i =>
                    {
                        i.PropertyChanged += OnPropertyChanged;
                        return _convert(i, Count);
                    }).ToList(), e.NewStartingIndex),
                NotifyCollectionChangedAction.Reset => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset),
                _ => throw new InvalidOperationException(),
            };
            // The event is raised with the wrapped collection as sender, not this adapter.
            handler(sender, args);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The item that changed stays the sender, so listeners see which source item changed.
            PropertyChanged?.Invoke(sender, e);
        }

        protected override event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public override event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Both kinds of handler are detached around the clear, but only the collection handler is
        /// attached again afterwards, so item property changes stop being forwarded.
        /// </summary>
        protected override void ClearItems()
        {
            _collection.CollectionChanged -= OnWrappedCollectionChanged;
            foreach (var item in _collection)
                item.PropertyChanged -= OnPropertyChanged;

            base.ClearItems();

            _collection.CollectionChanged += OnWrappedCollectionChanged;
        }

        /// <summary>
        /// The wrapped-collection handler is detached for the duration of the insert and attached
        /// again after it.
        /// </summary>
        protected override void InsertItem(int index, TTarget item)
        {
            _collection.CollectionChanged -= OnWrappedCollectionChanged;
            base.InsertItem(index, item);
            _collection.CollectionChanged += OnWrappedCollectionChanged;
        }

        protected override void RemoveItem(int index)
        {
            throw new NotImplementedException();
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            throw new NotImplementedException();
        }

        protected override void SetItem(int index, TTarget item)
        {
            throw new NotImplementedException();
        }
    }

    public class PagesCollectionConverter :AdapterConverter<INotificationCollection<PageView>, ObservableCollection<IPageModel>>
    {
        public PagesCollectionConverter() : base(Convert)
        {
        }

        /// <summary>
        /// Every PageView becomes a PageModel with an empty caption; the index argument is not
        /// used.
        /// </summary>
        private static NotificationCollectionAdapter<PageView, IPageModel> Convert(INotificationCollection<PageView> views)
        {
            return new NotificationCollectionAdapter<PageView, IPageModel>(views, (view, i) =>
                new PageModel
                {
                    Caption = string.Empty,
                    PageView = view,
                });
        }

        /// <summary>
        /// Equality is by value so the adapter's remove-by-value path can find the model built for
        /// a given PageView.
        /// </summary>
        private class PageModel : GrapeCity.Viewer.Common.Model.ActiveModel, IPageModel
        {
            private GrapeCity.Viewer.Common.PageView _pageView;

            public GrapeCity.Viewer.Common.PageView PageView
            {
                get
                {
                    return _pageView;
                }
                set
                {
                    _pageView = value;
                    base.RaisePropertyChanged(() => PageView);
                }
            }

            public string Caption { get; set; }

            /// <summary>
            /// Two models are equal only when their captions match and their PageViews are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is PageModel pm)
                {
                    if (pm.Caption == Caption)
                        return pm.PageView.Equals(PageView);
                }
                return false;

            }

            public override int GetHashCode()
            {
                // A null caption hashes like an empty one, and 397 takes the place of a missing
                // PageView's hash.
                return (Caption ?? string.Empty).GetHashCode() ^ (PageView != null ? PageView.GetHashCode() : 397);
            }
        }
    }

    public class PageViewToCanvasConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects the content source, the render context, an optional view type model and an
        /// optional zoom, in that order; a double in the fourth slot overrides the model's Zoom.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var content = values[0] as DpiPageRenderer.IBitmapImageSource;
                var renderContext = values[1] as PageViewerRenderContext;
                var viewTypeModel = values.Length > 2 ? values[2] as ViewTypeViewModel : null;
                // If the fourth value is not a double, the zoom comes from the view type model, so
                // a missing model throws here and ends in the catch below.
                var currZoom = values.Length > 3 && values[3] is double ? (double) values[3] : viewTypeModel.Zoom;
                if (content != null && renderContext != null && viewTypeModel != null)
                {
                    // The view type decides whether the image is created for the multi-page view,
                    // and errors are reported through the model's HandleError.
                    return content.CreateImage(renderContext, currZoom,
                        viewTypeModel is MultiPageViewModel, viewTypeModel.HandleError);
                }
            }
            catch (Exception) { }
            // Missing inputs, short arrays and any exception all give an empty Canvas rather than
            // a failed binding.
            return new System.Windows.Controls.Canvas();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ParameterTypeToVisibilityConverter : IValueConverter
    {
        private const string BooleanEditorParam = "booleanEditor";
        private const string TextEditorParam = "textEditor";
        private const string DateEditorParam = "dateEditor";

        /// <summary>
        /// The parameter names the editor the element hosts, and the result is Visible only when it
        /// matches the parameter type, e.g. Integer with "textEditor" gives Visible while Integer
        /// with "dateEditor" gives Collapsed; types not listed give UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var strParam = (string)parameter;
            // String, Integer and Float all share the text editor; Boolean and Date each have
            // their own.
            return (GrapeCity.Viewer.Common.Model.ReportParameterType)value switch
            {
                GrapeCity.Viewer.Common.Model.ReportParameterType.Boolean => strParam switch
                {
                    BooleanEditorParam => Visibility.Visible,
                    _ => Visibility.Collapsed,
                },
                GrapeCity.Viewer.Common.Model.ReportParameterType.String or
                GrapeCity.Viewer.Common.Model.ReportParameterType.Integer or
                GrapeCity.Viewer.Common.Model.ReportParameterType.Float => strParam == TextEditorParam ? Visibility.Visible : Visibility.Collapsed,
                GrapeCity.Viewer.Common.Model.ReportParameterType.Date => strParam switch
                {
                    DateEditorParam => Visibility.Visible,
                    _ => Visibility.Collapsed,
                },
                _ => DependencyProperty.UnsetValue,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
