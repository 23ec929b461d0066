/*
 * Declares the join kinds, the kinds of element a query can be built from, collection-change
 * actions and sort directions. It also declares small contracts for objects that raise
 * property-modified, model-changed and collection-changed notifications. These interfaces only
 * declare events, so when to raise them and what to pass is left to implementers.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    internal enum JoinType
    {
        Inner,
        Left,
        Right,
        Full,
        Cross,
    }

    internal enum RelationType
    {
        Query,
        Table,
        Join
    }

    internal enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Reset
    }

    internal enum OrderByDirection
    {
        /// <summary>
        /// None marks a column with no sort applied, which is different from Ascending.
        /// </summary>
        None,
        Ascending,
        Descending
    }
}

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal interface IPropertyModifiable
    {
        event EventHandler<PropertyModifiedEventArgs> PropertyModified;
    }

    internal interface QueryElement
    {
        RelationType RelationType { get; }
    }

    internal interface IModelNotifier
    {
        /// <summary>
        /// An Action carries no sender and no arguments, so listeners learn only that something
        /// changed.
        /// </summary>
        event Action ModelChanged;
    }

    internal delegate void CollectionChangedHandler(object sender, CollectionChangedArgs args);

    internal interface ICollectionNotifier
    {
        event CollectionChangedHandler CollectionChanged;
    }
}
