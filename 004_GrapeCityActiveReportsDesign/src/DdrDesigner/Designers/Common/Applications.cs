/*
 * Wraps an apply-parameters action and its parameter list in designer objects so a property grid
 * can edit them. The action wrapper builds one collection wrapper from the action's parameters,
 * and that collection makes one DesignApplyParameter per item. TargetBookmark is a pass-through to
 * the wrapped component, so edits change the action directly.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;

internal class DesignApplyParametersAction : ItemDesignerBase<ApplyParametersAction?>
{
    public DesignApplyParametersAction(ApplyParametersAction component) : base(component)
    {
        // The wrapped component is used right away to build the parameter collection, so a null
        // component is rejected before anything is registered.
        if (component == null)
        {
            throw new ArgumentNullException(nameof(component));
        }
        Parameters = new DesignApplyParametersCollection(component.Parameters);
        // Exposes the collection wrapper as an editable property; it must be assigned first,
        // because registration reads it from this instance.
        AddProperty(this, x => x.Parameters);
        // The converter attribute lets the bookmark expression be edited as plain text in the
        // grid.
        ComponentProperty(x => x.TargetBookmark, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
    }

    public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TargetBookmark
    {
        get => Component!.TargetBookmark;
        set => Component!.TargetBookmark = value;
    }
    public DesignApplyParametersCollection Parameters { get; }
}

internal class DesignApplyParametersCollection
    : DesignCollection<ApplyParameter?, DesignApplyParameter?>
{
    /// <summary>
    /// Initialize fills this wrapper from the model collection, calling CreateDesigner once for
    /// each item.
    /// </summary>
    public DesignApplyParametersCollection(ApplyParametersCollection applyParameters)
    {
        Initialize(applyParameters);
    }

    public override DesignApplyParameter? CreateDesigner(ApplyParameter? item)
    {
        return new DesignApplyParameter(item);
    }
}
