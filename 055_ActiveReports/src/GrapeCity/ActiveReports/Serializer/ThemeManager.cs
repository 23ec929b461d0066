/*
 * Keeps registered colorable controls painted with Visual Studio theme colors and repaints them
 * when the theme changes. One lazily created instance handles VSColorTheme.ThemeChanged by
 * invoking each stored control's ReApplyColors delegate. The manager wires that delegate so it
 * reinitializes and recolors the control, its elements and its child controls recursively.
 * RemoveControl unhooks those handlers and drops the control and its children from the list.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.PlatformUI;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Serializer
{
	internal sealed class ThemeManager : IThemeManager
	{
		private static readonly Lazy<ThemeManager> Lazy = new Lazy<ThemeManager>(() => new ThemeManager());

		/// <summary>
		/// Holds the controls passed to AddControl; their children are reached through
		/// GetChildControls.
		/// </summary>
		private readonly IList<IColorableControl> _controls = new List<IColorableControl>();

		private ThemeManager()
		{
			VSColorTheme.ThemeChanged += delegate
			{
				_controls.ForEach(delegate(IColorableControl c)
				{
					// A null control or a null ReApplyColors delegate is skipped.
					c?.ReApplyColors?.Invoke(c);
				});
			};
		}

		public void AddControl(IColorableControl control)
		{
			InitControl(control);
			ApplyControlColors(control);
			// Colors are reapplied on every call, but the control is stored only once.
			if (!_controls.Contains(control))
			{
				_controls.Add(control);
			}
		}

		public void RemoveControl(IColorableControl control)
		{
			if (_controls.Contains(control))
			{
				control.GetElements().ForEach(delegate(ColorableElement e)
				{
					e.ReApplyColor -= OnReApplyElementColors;
				});
				control.ReApplyColors = (Action<IColorableControl>)Delegate.Remove(control.ReApplyColors, new Action<IColorableControl>(OnReApplyControlColors));
				// Children are removed only if they were stored themselves.
				control.GetChildControls().ForEach(RemoveControl);
				_controls.Remove(control);
			}
		}

		private static void InitControl(IColorableControl control)
		{
			SubscribeControl(control);
			if (control is IIconicControl iconicControl)
			{
				iconicControl.InvertIcon = ColorHelper.CreateInvertedBitmap;
			}
			control.GetChildControls().ForEach(InitControl);
		}

		private static void SubscribeElement(ColorableElement element)
		{
			// Removing before adding keeps exactly one handler, however often InitControl runs on
			// the same element.
			element.ReApplyColor -= OnReApplyElementColors;
			element.ReApplyColor += OnReApplyElementColors;
		}

		private static void SubscribeControl(IColorableControl control)
		{
			control.GetElements().ForEach(SubscribeElement);
			// Same remove-then-combine pattern, so repeated InitControl calls never stack
			// handlers.
			control.ReApplyColors = (Action<IColorableControl>)Delegate.Remove(control.ReApplyColors, new Action<IColorableControl>(OnReApplyControlColors));
			control.ReApplyColors = (Action<IColorableControl>)Delegate.Combine(control.ReApplyColors, new Action<IColorableControl>(OnReApplyControlColors));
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
			control?.GetElements().ForEach(ApplyElementColor);
			control?.GetChildControls().ForEach(ApplyControlColors);
			((control as IObservableColorableControl)?.ColorsChanged)?.Invoke();
		}

		private static void ApplyElementColor(ColorableElement element)
		{
			element.ApplyColor(ColorHelper.GetVsColor(element.ControlType, element.ElementType));
		}

		/// <summary>
		/// The instance is built on first access; the default Lazy mode makes that creation
		/// thread-safe.
		/// </summary>
		public static ThemeManager Instance { get => Lazy.Value; }
	}
}
