/*
 * Contracts between page-report designers and the services around them. They cover dropping data
 * sets, custom designer and type configuration, field selector support, fixed-size glyphs, image
 * lookup, and margins. IReportItemCompositeDesigner adds, deletes, transfers and positions child
 * report items. IReportItemContainerDesigner extends it with the collection of child designers.
 */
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
    internal interface IDataSetItemDropHost
    {
        void Add(IDataSet dataSet, DesignPoint location);
        bool CanAccept();
    }

    public interface IDesignConfiguration
    {
        CustomDesignerConfigurationDictionary CustomItemDesigners { get; }
        ReportTypesConfiguration ReportTypesConfiguration { get; }
        DataSourceTypesConfiguration DataSourceTypesConfiguration { get; }
    }

    internal interface IFieldSelectorDesigner
    {
        bool ShowFieldSelector { get; set; }
        bool FieldSelectorEnabled { get; }
        ISchemaStore DataSourceSchemaCacheService { get; }
        IDataObjectNavigatorFactory DataObjectService { get; }
        PageReport GetReportDefinition();
        bool IsFieldTypeAllowed(ISchemaField field);
        void OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo value);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFixedSizeDesigner
    {
        FixedSizeGlyph FixedSizeGlyph { get; }
        DesignPoint CurrentLocation { get; }
    }

    internal interface IImageLocator
    {
        DesignImage GetImage(ImageSource source, string value, object context);
    }

    internal interface IMarginsDesigner
    {
        DesignMargins Margins { get; set; }
    }

    internal interface IReportItemCompositeDesigner : IDesigner
    {
        /// <summary>
        /// One overload takes an existing item and a location and returns bool; the other two take
        /// a Type, with an optional location and size, and return a ReportItem.
        /// </summary>
        bool Add(ReportItem item, DesignPoint location);
        ReportItem Add(Type itemType);
        ReportItem Add(Type itemType, DesignPoint location, DesignSize size);
        bool Delete(ReportItem item);
        bool Contains(ReportItemDesigner designer);
        /// <summary>
        /// Both CanAccept forms return CompositionCapabilities; one also takes a point so the
        /// answer can depend on where the data lands.
        /// </summary>
        CompositionCapabilities CanAccept(Point location, object data);
        CompositionCapabilities CanAccept(object data);
        bool TransferItems(ReportItemCollection items, Point location, bool copy);
        void ValidateBounds();
        void SetBounds(DesignPoint location, DesignSize size);
        void NotifyChildBoundsUpdate(ReportItem child, DesignPoint location, DesignSize size);
        /// <summary>
        /// Both position lookups return a point and pass a second point back through the out offset
        /// parameter.
        /// </summary>
        Point GetDesignerPosition(ReportItem item, out Point offset);
        Point GetComponentPosition(ReportItem item, out Point offset);
        /// <summary>
        /// The two flags choose the horizontal axis, the vertical axis, or both.
        /// </summary>
        void RePositionInContainer(ReportItem item, bool horizontally, bool vertically);
        void ReplaceItem(ReportItem oldItem, ReportItem newItem);
    }

    internal interface IReportItemContainerDesigner : IReportItemCompositeDesigner
    {
        /// <summary>
        /// Gives access to the designers of the contained items on top of the composite operations.
        /// </summary>
        ReportItemDesignerCollection Designers { get; }
    }
}
