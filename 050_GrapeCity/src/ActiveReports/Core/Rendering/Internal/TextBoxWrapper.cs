/*
 * Presents any report item as a text box. Layout, identity, visibility, actions, initialization
 * and clicks are forwarded to the wrapped item. Members describing text content return fixed
 * empty, false or zero values. The name is built from an id, and the style is a decorator over the
 * original style with its background image suppressed.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
    internal class TextBoxWrapper : ITextBox
    {
        private readonly IReportItem originalItem;
        /// <summary>
        /// Built once in the constructor around the original item's style; the Style property
        /// returns this decorator rather than the original style.
        /// </summary>
        private readonly StyleDecorator composedStyle;
        private string name;
        private IItemCollection<TabStop> tabStops;

        public IReportItem Original => originalItem;

        /// <summary>
        /// An id of 5 gives the name "#5"; the original item's Key is not used for the name.
        /// </summary>
        public TextBoxWrapper(int id, IReportItem original)
        {
            this.originalItem = original;
            // Tab stops start as an empty collection, and since the setter is private and only
            // called here, they stay empty.
            TabStops = ItemCollectionExtensions.Empty<TabStop>();
            Name = "#" + id;
            var style = original.Style;
            composedStyle = new StyleDecorator(style);
            // The background image is suppressed on the decorator that Style returns.
            composedStyle.SuppressBackgroundImage();
        }

        /// <summary>
        /// Service lookups go to the original item, so services it offers are also available
        /// through the wrapper.
        /// </summary>
        public object GetService(System.Type serviceType) => originalItem.GetService(serviceType);

        public IEnumerable<IRenderComponent> RenderComponents => originalItem.RenderComponents;
        public string Label => originalItem.Label;
        public string DataElementName => originalItem.DataElementName;
        public DataElementOutput DataElementOutput => originalItem.DataElementOutput;
        public Length Top => originalItem.Top;
        public Length Left => originalItem.Left;
        public Length Width => originalItem.Width;
        public Length Height => originalItem.Height;
        public string Bookmark => originalItem.Bookmark;
        public string ToolTip => originalItem.ToolTip;
        public int ZIndex => originalItem.ZIndex;
        public IStyle Style
        {
            get
            {
                IStyle result = composedStyle;
                if (result == null)
                {
                    result = originalItem.Style;
                }
                return result;
            }
        }
        public bool Hidden => originalItem.Hidden;
        public IAction Action => originalItem.Action;
        public string ToggleItem => originalItem.ToggleItem;
        /// <summary>
        /// Data binding happens on the wrapped item, and the wrapper's forwarded properties read
        /// its results.
        /// </summary>
        public void Initialize(IDataScope dataContext, IPropertyBag properties)
        {
            originalItem.Initialize(dataContext, properties);
        }
        /// <summary>
        /// The click is handed to the original item with every argument unchanged, including the
        /// reportItem passed in.
        /// </summary>
        public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            return originalItem.OnClick(reportItem, xPosition, yPosition, imageMapId, button);
        }
        public bool IsDynamicallyHidden => originalItem.IsDynamicallyHidden;
        public string StyleName => originalItem.StyleName;
        public TargetDeviceKind TargetDevice => originalItem.TargetDevice;
        public bool KeepTogether => originalItem.KeepTogether;
        /// <summary>
        /// Key, Value, ContentValue and ValueExpression are empty strings, so the wrapper carries
        /// no text value of its own.
        /// </summary>
        public string Key => string.Empty;
        public string Name {
            get => name;
            private set => name = value;
        }
        public DataElementStyle DataElementStyle => DataElementStyle.ElementNormal;
        public object Value => string.Empty;
        public string ContentValue => string.Empty;
        public IItemCollection<TabStop> TabStops {
            get => tabStops;
            private set => tabStops = value;
        }
        /// <summary>
        /// Growing, shrinking, shrink-to-fit, rotation and heading level are off or zero whatever
        /// the original item specifies.
        /// </summary>
        public bool CanGrow => false;
        public bool CanShrink => false;
        public Characteristics Characteristics => Characteristics.None;
        public string ValueExpression => string.Empty;
        public bool ShrinkToFit => false;
        public float Angle => 0;
        public int HeadingLevel => 0;
    }
}
