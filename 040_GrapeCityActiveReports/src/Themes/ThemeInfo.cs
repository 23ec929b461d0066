using System.Windows;

// The WPF viewer's controls (Viewer, MainToolbar, ReportViewer, SinglePageViewer, ZoomView, TocPanel, ThumbnailPanel)
// set DefaultStyleKey to their own type: WPF finds their default styles in this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
