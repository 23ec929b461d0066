/*
 * Keeps registered colorable controls painted in the current Visual Studio colors and repaints
 * them when the theme changes. AddControl walks a control and its child controls: it hooks the
 * manager's handlers to each element and control and gives iconic controls an icon inverter, then
 * applies colors. The handlers are then applied again. The handlers are static, so one
 * subscription serves every control. On a theme change each registered control's ReApplyColors is
 * raised, and the hooked handler runs the same init-then-apply pass again.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Microsoft.VisualStudio.PlatformUI;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.VisualStudio.Theming
{
    /// <summary>
    /// Class that manages themes for controls.
    /// </summary>
    internal sealed class ThemeManager : IThemeManager
    {
        /// <summary>
        /// Lazy creates the single manager on first use of Instance, and the private constructor
        /// stops any other instance from being made.
        /// </summary>
        private static readonly Lazy<ThemeManager> Lazy = new Lazy<ThemeManager>(() => new ThemeManager());

        /// <summary>
        /// Holds only the controls passed to AddControl; child controls are reached through their
        /// parent and are not added here.
        /// </summary>
        private readonly IList<IColorableControl> _controls = new List<IColorableControl>();

        /// <summary>
        /// Returns already existing instance of the manager.
        /// </summary>
        public static ThemeManager Instance => Lazy.Value;
        
        private ThemeManager()
        {
            // For each registered control, raises its ReApplyColors; OnReApplyControlColors then
            // re-runs InitControl and ApplyControlColors on that control's whole tree.
            VSColorTheme.ThemeChanged += args => _controls.ForEach(c => c?.ReApplyColors?.Invoke(c));
        }

        public void AddControl(IColorableControl control)
        {
            // Hooks are set and icon inverters assigned before any color is applied, so iconic
            // controls already have their inverter when they repaint.
            InitControl(control);

            ApplyControlColors(control);

            // Adding the same control twice re-applies colors but keeps a single list entry, and
            // the unsubscribe-then-subscribe steps keep single handlers.
            if (!_controls.Contains(control))
                _controls.Add(control);
        }

        public void RemoveControl(IColorableControl control)
        {
            // Controls that were never added directly, such as children reached by the recursion
            // below, return here untouched.
            if (!_controls.Contains(control)) return;

            control.GetElements().ForEach(e => { e.ReApplyColor -= OnReApplyElementColors; });

            control.ReApplyColors -= OnReApplyControlColors;

            control.GetChildControls().ForEach(RemoveControl);

            _controls.Remove(control);
        }

        private static void InitControl(IColorableControl control)
        {
            SubscribeControl(control);
            // Iconic controls get the inverted-bitmap factory; this runs again on every re-init
            // and simply replaces the delegate.
            if (control is IIconicControl iconicControl)
                iconicControl.InvertIcon = ColorHelper.CreateInvertedBitmap;

            control.GetChildControls().ForEach(InitControl);
        }

        [SuppressMessage("CodeAnalysis", "S2234", Justification = "wrong")]
        private static void SubscribeElement(ColorableElement element)
        {
            // Removing first keeps exactly one subscription even though InitControl runs again on
            // every ReApplyColors.
            element.ReApplyColor -= OnReApplyElementColors;
            element.ReApplyColor += OnReApplyElementColors;
        }

        private static void SubscribeControl(IColorableControl control)
        {
            control.GetElements().ForEach(SubscribeElement);

            control.ReApplyColors -= OnReApplyControlColors;
            control.ReApplyColors += OnReApplyControlColors;
        }

        private static void OnReApplyElementColors(ColorableElement sender)
        {
            ApplyElementColor(sender);
        }

        private static void OnReApplyControlColors(IColorableControl sender)
        {
            InitControl(sender);
            ApplyControlColors(sender);
        }

        private static void ApplyControlColors(IColorableControl control)
        {
            // Colors this control's elements, then each child subtree, and raises ColorsChanged
            // only after the whole subtree is colored; a null control does nothing.
            control?.GetElements().ForEach(ApplyElementColor);
            control?.GetChildControls().ForEach(ApplyControlColors);
            (control as IObservableColorableControl)?.ColorsChanged?.Invoke();
        }

        private static void ApplyElementColor(ColorableElement element)
        {
            // The color is looked up from the element's control type and element type.
            element.ApplyColor(ColorHelper.GetVsColor(element.ControlType, element.ElementType));
        }
    }
}
