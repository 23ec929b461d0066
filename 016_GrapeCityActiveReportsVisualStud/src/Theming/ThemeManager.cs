/*
 * Keeps registered colorable controls in step with the Visual Studio color theme. One lazily
 * created instance holds the registered controls. On a theme change it invokes each control's
 * ReApplyColors delegate, which the manager has hooked to OnReApplyControlColors, so the control
 * tree is set up again and recolored. Adding a control first hooks its elements and child controls
 * and assigns icon inversion. It then paints elements and children, and finally raises
 * ColorsChanged.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Microsoft.VisualStudio.PlatformUI;

namespace GrapeCity.ActiveReports.VisualStudio.Theming;
internal sealed class ThemeManager : IThemeManager
{
	private static readonly Lazy<ThemeManager> Lazy =
		new Lazy<ThemeManager>(() => new ThemeManager());

	public static ThemeManager Instance
	{
		get { return Lazy.Value; }
	}
	private readonly IList<IColorableControl?> _controls = [];

	private ThemeManager()
	{
		// The singleton never detaches this handler, so it stays subscribed for the life of the
		// process.
		VSColorTheme.ThemeChanged += args =>
			ColorHelper.ForEach(_controls, c => c?.ReApplyColors?.Invoke(c));
	}

	public void AddControl(IColorableControl? control)
	{
		InitControl(control);
		ApplyControlColors(control);
		// A duplicate add is still set up and repainted, but it is stored only once.
		if (!_controls.Contains(control))
		{
			_controls.Add(control);
		}
	}

	private static void InitControl(IColorableControl? control)
	{
		SubscribeControl(control);
		if (control is IIconicControl iconicControl)
		{
			iconicControl.InvertIcon = ColorHelper.CreateInvertedBitmap;
		}
		ColorHelper.ForEach(control?.GetChildControls(), InitControl);
	}

	private static void SubscribeElement(ColorableElement? element)
	{
		// Removing before adding keeps a single handler per element, even though InitControl runs
		// again on every theme change.
		element.ReApplyColor -= OnReApplyElementColors;
		element.ReApplyColor += OnReApplyElementColors;
	}

	private static void SubscribeControl(IColorableControl? control)
	{
		ColorHelper.ForEach(control?.GetElements(), SubscribeElement);

		control.ReApplyColors -= OnReApplyControlColors;
		control.ReApplyColors += OnReApplyControlColors;
	}

	public void RemoveControl(IColorableControl control)
	{
		if (!_controls.Contains(control))
		{
			return;
		}
		ColorHelper.ForEach(control.GetElements(), e => e.ReApplyColor -= OnReApplyElementColors);
		control.ReApplyColors -= OnReApplyControlColors;
		ColorHelper.ForEach(control.GetChildControls(), RemoveControl);

		_controls.Remove(control);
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

	private static void ApplyControlColors(IColorableControl? control)
	{
		ColorHelper.ForEach(control?.GetElements(), ApplyElementColor);
		// Children are colored before ColorsChanged fires, so observers see the whole subtree
		// already updated.
		ColorHelper.ForEach(control?.GetChildControls(), ApplyControlColors);
		(control as IObservableColorableControl)?.ColorsChanged?.Invoke();
	}

	private static void ApplyElementColor(ColorableElement element) =>
		element.ApplyColor(ColorHelper.GetVsColor(element.ControlType, element.ElementType));
}
