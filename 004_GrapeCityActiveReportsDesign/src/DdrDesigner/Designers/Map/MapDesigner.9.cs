/*
 * Applies a fixed set of default values to a map distance scale, writing each value to the
 * property reached by a lambda path. Each lambda is broken into its chain of member accesses. The
 * chain is walked from the root object to the object that owns the last property, and the value is
 * converted to that property's type before it is set. A second routine sets values through the
 * component's property descriptors instead, building a converter context whose owner is the
 * component's designer when the component is a ReportItem sited in a designer host. Settings gives
 * the lambda-to-value map a short name so the defaults read as a collection initializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CrossSelection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.PropertyGridTools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.ReportExtension;
using GrapeCity.ActiveReports.Design.Rulers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.DesignData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.WizardsForm.MapWizard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
    {

        #region Default Style

        partial class DefaultStyle
        {
            #region Map Distance Scale
            /// <summary>
            /// Values are written as strings such as "0pt" or "#b4b4b4"; the generic Stylize
            /// converts each one to the target property's type before setting it.
            /// </summary>
            static void Stylize(MapDistanceScale mapDistanceScale)
            {
                var settings = new Settings<MapDistanceScale>
                 {
                     { x => x.LeftMargin, "0pt" },
                     { x => x.RightMargin , "0pt" },
                     { x => x.TopMargin , "0pt" },
                     { x => x.BottomMargin , "0pt" },
                     { x => x.ScaleColor , "#b4b4b4" },
                     { x => x.ScaleBorderColor , "#b4b4b4" },
                     { x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None) },
                     { x => x.Style.BackgroundColor, "White" },
                     { x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.Solid) },
                     { x => x.Style.BorderColor.Default, "Gray" },
                     { x => x.Style.FontFamily, "Verdana" },
                     { x => x.Style.FontSize, "10pt" },
                     { x => x.Style.Color, "#5E5E5E" },
                     { x => x.Style.ShadowOffset, "0pt" }
                 };
                Stylize(mapDistanceScale, settings);
            }
            #endregion
            /// <summary>
            /// For x =&gt; x.Style.BorderColor.Default, Traverse yields Default, BorderColor,
            /// Style, and reversing gives Style, BorderColor, Default. The loop reads Style and
            /// then BorderColor to reach the owning object, and stops before reading Default, which
            /// is the property that gets set.
            /// </summary>
            static void Stylize<T>(T instance, IDictionary<Expression<Func<T, object>>, object> stylize)
            {
                foreach (var item in stylize)
                {
                    var expression = item.Key;
                    var value = item.Value;

                    var targetObject = instance as object;
                    PropertyInfo lastValue = null;
                    // OfType keeps only properties, so a field anywhere in the path is dropped
                    // from the walk. A lambda whose body is not a member access gives an empty
                    // array, leaves lastValue null, and the entry is skipped.
                    var properties = Traverse(expression).Reverse().OfType<PropertyInfo>().ToArray();
                    for (var index = 0; index < properties.Length; index++)
                    {
                        lastValue = properties[index];
                        if (lastValue == null)
                            break;

                        // Only intermediate properties are read, so targetObject ends as the
                        // declaring object of the last property rather than its current value.
                        if (index < properties.Length - 1)
                            targetObject = lastValue.GetValue(targetObject, null);
                    }
                    if (lastValue != null)
                    {
                        // The property type's own converter is used when it accepts the value's
                        // type. A null value, or one it cannot take, goes to
                        // StringExpressionInfoConverter instead.
                        var converter = TypeDescriptor.GetConverter(lastValue.PropertyType);
                        if (value != null && converter.CanConvertFrom(value.GetType()))
                            value = converter.ConvertFrom(value);
                        else
                        {
                            var stringExpressionInfoConverter = new StringExpressionInfoConverter();
                            value = stringExpressionInfoConverter.ConvertFrom(value);
                        }
                        lastValue.SetValue(targetObject, value, null);
                    }
                }
            }

            /// <summary>
            /// Only the innermost member name is used, looked up among the component's top-level
            /// descriptors. For x =&gt; x.Name that is Name itself, and names with no matching
            /// descriptor are skipped.
            /// </summary>
            static void StylizeComponent<T>(T component, IDictionary<Expression<Func<T, object>>, object> stylize) where T : IComponent
            {
                var properties =
                    TypeDescriptor.GetProperties(component).OfType<PropertyDescriptor>().ToDictionary(l => l.Name, m => m);

                foreach (var item in stylize)
                {
                    // First throws on an empty sequence, which happens when a lambda body is not a
                    // member access.
                    var name = Traverse(item.Key).First().Name;
                    var value = item.Value;

                    if (properties.TryGetValue(name, out PropertyDescriptor propertyDescriptor))
                    {
                        IComponent owner = component;
                        // With no designer host, or no designer that is an IComponent, owner
                        // becomes null from the as cast and is passed to the context that way.
                        if (owner is ReportItem)
                        {
                            if (component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost serviceProvider)
                                owner = serviceProvider.GetDesigner(component) as IComponent;
                        }
                        // When the descriptor has no converter, the raw value is set unchanged.
                        var context = new StyleTypeDescriptorContext(owner, propertyDescriptor);
                        // The descriptor is set on the component itself.
                        propertyDescriptor.SetValue(component, propertyDescriptor.Converter != null ? propertyDescriptor.Converter.ConvertFrom(context, null, value) : value);
                    }
                }
            }

            #region Traverse

            /// <summary>
            /// Yields members from the outermost access inward: x =&gt; x.Style.Color gives Color,
            /// then Style. The walk stops at the lambda parameter because it is not a
            /// MemberExpression.
            /// </summary>
            static IEnumerable<MemberInfo> Traverse(Expression expression)
            {

                var member = GetMemberInfo(expression);
                while (member != null)
                {
                    yield return member.Member;
                    member = member.Expression as MemberExpression;
                }
            }

            static MemberExpression GetMemberInfo(Expression method)
            {
                LambdaExpression lambda = method as LambdaExpression;
                if (lambda == null)
                    return null;

                MemberExpression memberExpr = null;

                // With a Func<T, object> lambda, a value-type property is boxed, which wraps the
                // access in a Convert node that has to be unwrapped.
                if (lambda.Body.NodeType == ExpressionType.Convert)
                {
                    memberExpr = ((UnaryExpression)lambda.Body).Operand as MemberExpression;
                }
                else if (lambda.Body.NodeType == ExpressionType.MemberAccess)
                {
                    memberExpr = lambda.Body as MemberExpression;
                }

                return memberExpr;
            }
            #endregion

            /// <summary>
            /// Gives the lambda-to-value dictionary a short name for use in collection
            /// initializers.
            /// </summary>
            class Settings<TElement> : Dictionary<Expression<Func<TElement, object>>, object>
            {
            }
        }
        #endregion
    }

}
