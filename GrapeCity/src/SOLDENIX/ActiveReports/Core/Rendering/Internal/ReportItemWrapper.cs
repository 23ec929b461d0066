/*
 * Presents any report item as a text box with no text of its own: position, size, visibility,
 * actions, services, render components and clicks are forwarded to the wrapped item. Text-specific
 * members return empty or default values, the name is built from an index, and the style comes
 * from a StyleWrapper around the original style with its background image hidden.
 */
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
    internal class ReportItemWrapper : ITextBox, ITextItem, IReportItem, IRenderComponent, System.IServiceProvider, IDocumentMapItem
    {
        private readonly IReportItem originalItem;
        private readonly StyleWrapper styleWrapper;
        private string name;
        private IItemCollection<TabStop> tabStops;

        public IReportItem Original => this.originalItem;

        /// <summary>
        /// Builds the name from the index, e.g. findex 3 gives "#3", and starts with an empty
        /// tab-stop collection.
        /// </summary>
        public ReportItemWrapper(int findex, IReportItem freportItem)
        {
            this.originalItem = freportItem;
            this.TabStops = ItemCollectionExtensions.Empty<TabStop>();
            this.Name = "#" + findex.ToString();
            // Reading Style here means a null freportItem throws a NullReferenceException during
            // construction.
            IStyle style = freportItem.Style;
            this.styleWrapper = new StyleWrapper(style);
            // Hiding is done once on the wrapper, so every later Style read sees the background
            // image hidden.
            this.styleWrapper.HideBackgroundImage();
        }

        public object GetService(Type serviceType) => this.originalItem.GetService(serviceType);

        public IEnumerable<IRenderComponent> RenderComponents => this.originalItem.RenderComponents;

        public string Label => this.originalItem.Label;

        public string DataElementName => this.originalItem.DataElementName;

        public DataElementOutput DataElementOutput => this.originalItem.DataElementOutput;

        public Length Top => this.originalItem.Top;

        public Length Left => this.originalItem.Left;

        public Length Width => this.originalItem.Width;

        public Length Height => this.originalItem.Height;

        public string Bookmark => this.originalItem.Bookmark;

        public string ToolTip => this.originalItem.ToolTip;

        public int ZIndex => this.originalItem.ZIndex;

        /// <summary>
        /// Returns the StyleWrapper built in the constructor.
        /// </summary>
        public IStyle Style => this.styleWrapper ?? this.originalItem.Style;

        public bool Hidden => this.originalItem.Hidden;

        public IAction Action => this.originalItem.Action;

        public string ToggleItem => this.originalItem.ToggleItem;

        public void Initialize(IDataScope dataScope, IPropertyBag propertyBag) => this.originalItem.Initialize(dataScope, propertyBag);

        public ChangeResult OnClick(
            IReportItem reportItem,
            int x,
            int y,
            string key,
            MouseButton button)
        {
            // The incoming reportItem is forwarded unchanged; this wrapper is not substituted for
            // it.
            return this.originalItem.OnClick(reportItem, x, y, key, button);
        }

        public bool IsDynamicallyHidden => this.originalItem.IsDynamicallyHidden;

        public string StyleName => this.originalItem.StyleName;

        public TargetDeviceKind TargetDevice => this.originalItem.TargetDevice;

        public bool KeepTogether => this.originalItem.KeepTogether;

        /// <summary>
        /// Key, value, content and value expression all report empty strings, so the wrapper shows
        /// no text.
        /// </summary>
        public string Key => string.Empty;

        public string Name
        {
            get => this.name;
            private set => this.name = value;
        }

        public DataElementStyle DataElementStyle => DataElementStyle.ElementNormal;

        public object Value => (object) string.Empty;

        public string ContentValue => string.Empty;

        public IItemCollection<TabStop> TabStops
        {
            get => this.tabStops;
            private set => this.tabStops = value;
        }

        /// <summary>
        /// Growing, shrinking and shrink-to-fit are off, so the wrapper keeps the size reported by
        /// the original item.
        /// </summary>
        public bool CanGrow => false;

        public bool CanShrink => false;

        public Characteristics Characteristics => Characteristics.None;

        public string ValueExpression => string.Empty;

        public bool ShrinkToFit => false;

        /// <summary>
        /// Zero angle and heading level 0 leave the text unrotated and outside any heading
        /// hierarchy.
        /// </summary>
        public float Angle => 0.0f;

        public int HeadingLevel => 0;
    }
}
