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
}
