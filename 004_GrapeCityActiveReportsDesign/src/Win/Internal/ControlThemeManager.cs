/*
 * Themes colorable controls by pushing resolved colors onto each control's elements and recursing
 * through child controls, then keeping them current through re-apply events. AddControl subscribes
 * the whole control tree before painting it. When a control raises ReApplyColors, its tree is
 * subscribed and painted again, so elements or children added since then are picked up.
 * RemoveControl detaches the same handlers down the tree.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ControlThemeManager : IThemeManager
    {
        public void AddControl(IColorableControl control)
        {
            InitControl(control);
            ApplyControlColors(control);
        }

        public void RemoveControl(IColorableControl control)
        {
            CollectionHelper.ForEach(control.GetElements(), new Action<ColorableElement>(e => e.ReApplyColor -= OnReApplyElementColors));
            control.ReApplyColors -= OnReApplyControlColors;
            CollectionHelper.ForEach(control.GetChildControls(), new Action<IColorableControl>(RemoveControl));
        }

        private static void InitControl(IColorableControl control)
        {
            SubscribeControl(control);
            CollectionHelper.ForEach(control.GetChildControls(), new Action<IColorableControl>(InitControl));
        }

        private static void SubscribeElement(ColorableElement element)
        {
            // Removing before adding leaves exactly one handler even when a control is initialized
            // again on every ReApplyColors, so an element is never painted twice per event.
            element.ReApplyColor -= OnReApplyElementColors;
            element.ReApplyColor += OnReApplyElementColors;
        }

        private static void SubscribeControl(IColorableControl control)
        {
            CollectionHelper.ForEach(control.GetElements(), new Action<ColorableElement>(SubscribeElement));
            control.ReApplyColors -= OnReApplyControlColors;
            control.ReApplyColors += OnReApplyControlColors;
        }

        private static void OnReApplyElementColors(ColorableElement sender) { ApplyElementColor(sender); }

        private static void OnReApplyControlColors(IColorableControl sender)
        {
            InitControl(sender);
            ApplyControlColors(sender);
        }

        private static void ApplyControlColors(IColorableControl control)
        {
            if (control != null)
                CollectionHelper.ForEach(control.GetElements(), new Action<ColorableElement>(ApplyElementColor));
            // ColorsChanged is raised only after all elements and children are painted, so
            // observers see the finished subtree.
            if (control != null)
                CollectionHelper.ForEach(control.GetChildControls(), new Action<IColorableControl>(ApplyControlColors));
            (control as IObservableColorableControl)?.ColorsChanged?.Invoke();
        }

        private static void ApplyElementColor(ColorableElement element)
        {
            // Elements with no resolved color keep their current color.
            var color = ThemeColorResolver.GetColor(element.ControlType, element.ElementType);
            if (color.HasValue)
                element.ApplyColor(color.Value);
        }

        /// <summary>
        /// Lazy creates the single shared instance on first access to Instance.
        /// </summary>
        private static readonly Lazy<ControlThemeManager> Lazy = new Lazy<ControlThemeManager>(() => new ControlThemeManager());

        public static ControlThemeManager Instance => Lazy.Value;
    }
}
