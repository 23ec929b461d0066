using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Each value is an ExpressionInfo, so it may be an expression evaluated at run time.
    /// </summary>
    internal interface IBackgroundImage
    {
        ImageSource Source { get; }
        ExpressionInfo Value { get; }
        ExpressionInfo MIMEType { get; }
        ExpressionInfo BackgroundRepeat { get; }
    }

    /// <summary>
    /// Default applies to any side whose own value is not set.
    /// </summary>
    internal interface IBorderColor
    {
        ExpressionInfo Default { get; }
        ExpressionInfo Left { get; }
        ExpressionInfo Right { get; }
        ExpressionInfo Top { get; }
        ExpressionInfo Bottom { get; }
    }

    /// <summary>
    /// Default applies to any side whose own value is not set.
    /// </summary>
    internal interface IBorderStyle
    {
        ExpressionInfo Default { get; }
        ExpressionInfo Left { get; }
        ExpressionInfo Right { get; }
        ExpressionInfo Top { get; }
        ExpressionInfo Bottom { get; }
    }

    /// <summary>
    /// Default applies to any side whose own value is not set.
    /// </summary>
    internal interface IBorderWidth
    {
        ExpressionInfo Default { get; }
        ExpressionInfo Left { get; }
        ExpressionInfo Right { get; }
        ExpressionInfo Top { get; }
        ExpressionInfo Bottom { get; }
    }

    /// <summary>
    /// SkipComponentChanged lets component-changed notifications be skipped.
    /// </summary>
    internal interface IComponentInternal
    {
        ISite Site { get; set; }
        bool SkipComponentChanged { get; }
    }

    /// <summary>
    /// Accepts a dataset dropped at a design location; check CanAccept before calling Add.
    /// </summary>
    internal interface IDataSetItemDropHost
    {
        void Add(IDataSet dataSet, DesignPoint location);
        bool CanAccept();
    }

    /// <summary>
    /// A designer collection with ordering and with creating and removing instances.
    /// </summary>
    internal interface IDesignCollectionInternal : IBindingList, IComponentInternal
    {
        /// <summary>
        /// Callers must pass an index that can still move in that direction.
        /// </summary>
        void MoveDown(int index);
        void MoveUp(int index);
        /// <summary>
        /// itemType should be one of ItemTypes.
        /// </summary>
        object CreateInstance(Type itemType);
        /// <summary>
        /// Pairs with CreateInstance; use it to remove what was made there.
        /// </summary>
        void DestroyInstance(object instance);
        Type[] ItemTypes { get; }
        bool CanRemove(object item);
        IEnumerable<object> Components { get; }
        /// <summary>
        /// Prefix used when naming new items.
        /// </summary>
        string Prefix { get; }
    }

    /// <summary>
    /// Custom item designers, report types and data source types configured for the designer.
    /// </summary>
    public interface IDesignConfiguration
    {
        CustomDesignerConfigurationDictionary CustomItemDesigners { get; }
        ReportTypesConfiguration ReportTypesConfiguration { get; }
        DataSourceTypesConfiguration DataSourceTypesConfiguration { get; }
    }

    /// <summary>
    /// A designer that offers a field picker bound to the schema of the report's data sources.
    /// </summary>
    internal interface IFieldSelectorDesigner
    {
        bool ShowFieldSelector { get; set; }
        bool FieldSelectorEnabled { get; }
        ISchemaStore DataSourceSchemaCacheService { get; }
        IDataObjectNavigatorFactory DataObjectService { get; }
        PageReport GetReportDefinition();
        /// <summary>
        /// Filters the fields the picker shows for this designer.
        /// </summary>
        bool IsFieldTypeAllowed(ISchemaField field);
        /// <summary>
        /// Called when a field is picked, with the expression it produced.
        /// </summary>
        void OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo value);
    }

    /// <summary>
    /// Exposes an owner's filter list; call Update after changing Filters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFiltersPropertyProvider
    {
        IComponent Owner { get; }
        PropertyDescriptor PropertyDescriptor { get; }
        IList<Filter> Filters { get; }
        void Update();
    }

    /// <summary>
    /// Designer with a fixed-size glyph and its current location.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFixedSizeDesigner
    {
        FixedSizeGlyph FixedSizeGlyph { get; }
        DesignPoint CurrentLocation { get; }
    }

    internal interface IFont
    {
        ExpressionInfo FontStyle { get; }
        ExpressionInfo FontFamily { get; }
        ExpressionInfo FontSize { get; }
        ExpressionInfo FontWeight { get; }
    }

    /// <summary>
    /// FontStyleChanged is nullable, so null means not yet determined.
    /// </summary>
    internal interface IFontStyleDesigner
    {
        bool? FontStyleChanged { get; set; }
        bool FontStyleResult { get; set; }
    }

    /// <summary>
    /// The second overload paints through a color matrix, such as for a disabled look.
    /// </summary>
    internal interface IImageGlyph
    {
        void Paint(PaintEventArgs e);
        void Paint(PaintEventArgs e, ColorMatrix colorMatrix);
    }

    internal interface IImageLocator
    {
        /// <summary>
        /// Resolves an image from its source kind and value; context gives the lookup scope.
        /// </summary>
        DesignImage GetImage(ImageSource source, string value, object context);
    }

    internal interface IInteractiveReportItem
    {
        PageReportModel.Action Action { get; set; }
    }

    /// <summary>
    /// Re-declares Site with `new` to hide it from designer serialization.
    /// </summary>
    internal interface IItemDesigner<TComponent> : IComponent, IComponentInternal
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new ISite Site { get; set; }
        TComponent Component { get; }
    }

    internal interface ILocalizationResources
    {
        /// <summary>
        /// While true, the localization resources are held locked.
        /// </summary>
        bool LockResources { get; set; }
    }

    /// <summary>
    /// Maps a style property to its own name and to its parent's name.
    /// </summary>
    internal interface IMappedStyleDesigner
    {
        string GetParentPropertyName(PropertyDescriptor property);
        string GetPropertyName(PropertyDescriptor property);
    }

    internal interface IMarginsDesigner
    {
        DesignMargins Margins { get; set; }
    }

    /// <summary>
    /// Collection changes that raise notifications.
    /// </summary>
    internal interface INotifyingCollection
    {
        void ClearWithNotify();
        void AddWithNotify(object item);
        void RemoveWithNotify(object item);
        /// <summary>
        /// Replaces all items in one call.
        /// </summary>
        void ReplaceAllWithNotify(IEnumerable items);
    }

    internal interface IPadding
    {
        ExpressionInfo Left { get; }
        ExpressionInfo Right { get; }
        ExpressionInfo Top { get; }
        ExpressionInfo Bottom { get; }
    }

    /// <summary>
    /// Returns the designer for a report component.
    /// </summary>
    internal interface IReportDesignerFactory
    {
        ReportComponentDesigner GetDesigner(IReportComponent component);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IReportItemChild : IComponent
    {
        ReportItem Parent { get; }
    }

    /// <summary>
    /// A designer that holds report items; positions are in design units, except the Point
    /// overloads.
    /// </summary>
    internal interface IReportItemCompositeDesigner : IDesigner
    {
        /// <summary>
        /// Returns false when the item is not added.
        /// </summary>
        bool Add(ReportItem item, DesignPoint location);
        ReportItem Add(Type itemType);
        ReportItem Add(Type itemType, DesignPoint location, DesignSize size);
        bool Delete(ReportItem item);
        bool Contains(ReportItemDesigner designer);
        /// <summary>
        /// Says what a drop of data at the location would allow.
        /// </summary>
        CompositionCapabilities CanAccept(Point location, object data);
        CompositionCapabilities CanAccept(object data);
        /// <summary>
        /// copy chooses between copying the items and moving them into this container.
        /// </summary>
        bool TransferItems(ReportItemCollection items, Point location, bool copy);
        void ValidateBounds();
        void SetBounds(DesignPoint location, DesignSize size);
        /// <summary>
        /// A child reports its new bounds so the container can adjust.
        /// </summary>
        void NotifyChildBoundsUpdate(ReportItem child, DesignPoint location, DesignSize size);
        /// <summary>
        /// The out offset gives the gap between designer and component coordinates.
        /// </summary>
        Point GetDesignerPosition(ReportItem item, out Point offset);
        Point GetComponentPosition(ReportItem item, out Point offset);
        /// <summary>
        /// The flags choose which axes are repositioned.
        /// </summary>
        void RePositionInContainer(ReportItem item, bool horizontally, bool vertically);
        void ReplaceItem(ReportItem oldItem, ReportItem newItem);
    }

    /// <summary>
    /// A composite designer that also exposes its child designers.
    /// </summary>
    internal interface IReportItemContainerDesigner : IReportItemCompositeDesigner
    {
        ReportItemDesignerCollection Designers { get; }
    }
}
