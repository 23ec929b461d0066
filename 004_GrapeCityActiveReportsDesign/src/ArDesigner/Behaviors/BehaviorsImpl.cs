using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SectionType = GrapeCity.ActiveReports.Document.Section.SectionType;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

internal static class BehaviorsImpl
{
	/// <summary>
	/// PrepareSelectionList - clean up selection if needed, e.g. select nested designers or editors opened 
	/// </summary>
	/// <param name="host">
	/// A <see cref="IDesignerHost" />
	/// </param>
	/// <param name="selection">
	/// A <see cref="SelectionServiceAdapter" />
	/// </param>
	/// <param name="primaryControl">
	/// A <see cref="IControlItem" />
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerable{IControlItem}" />
	/// </returns>
	public static IEnumerable<IControlItem> PrepareSelectionList(IDesignerHost host, SelectionServiceAdapter selection,
		IControlItem primaryControl, bool updateSelection)
	{
		if (host == null)
		{
			throw new ArgumentNullException("host");
		}
		var list = new List<IControlItem>();
		// Only control items whose designer is a ReportControlDesigner stay in the list; any other
		// selected item is left out and dropped from the selection when updateSelection is set.
		foreach (IReportItem item in selection.SelectedItems)
		{
			var controlItem = item as IControlItem;
			if (controlItem != null)
			{
				if (host.GetDesigner(controlItem.ReportItem) is ReportControlDesigner designer)
				{
					if (designer is ISupportsActivation designerWithActivation)
					{
						// Open in-place editors are closed before the items are handed on for an
						// operation.
						designerWithActivation.CloseDesigner();
					}
					list.Add(controlItem);
				}
			}
		}
		// The selection service receives the filtered list in selection order, before the primary
		// control is moved to the front.
		if (updateSelection)
		{
			selection.SetSelected(list, SelectionTypes.Replace);
		}
		// Move primary control into front of the list.
		if (primaryControl != null && list.Contains(primaryControl))
		{
			list.Remove(primaryControl);
			list.Insert(0, primaryControl);
		}
		return list.AsReadOnly();
	}

	/// <summary>
	/// PrepareSelectionList - clean up selection if needed, e.g. select nested designers or editors opened and calculates primary control
	/// </summary>
	/// <param name="host">
	/// A <see cref="IDesignerHost" />
	/// </param>
	/// <param name="selection">
	/// A <see cref="SelectionServiceAdapter" />
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerable{IControlItem}" />
	/// </returns>
	public static IEnumerable<IControlItem> PrepareSelectionList(IDesignerHost host, SelectionServiceAdapter selection, bool updateSelection)
	{
		// Takes the first selected control that the selection service reports as primary; null
		// leaves the list order unchanged.
		var primaryControl =
			selection.SelectedItems
				.Select(item => item as IControlItem)
				.FirstOrDefault(controlItem => controlItem != null && selection.IsPrimary(controlItem));
		return PrepareSelectionList(host, selection, primaryControl, updateSelection);
	}

	/// <summary>
	/// Set property value for the INotifyPropertyChanged
	/// </summary>
	/// <param name="obj">
	/// A <see cref="System.Object" />
	/// </param>
	/// <param name="propertyName">
	/// A <see cref="System.String" />
	/// </param>
	/// <param name="newValue">
	/// A <see cref="T" />
	/// </param>
	internal static void SetProperty<T>(object obj, string propertyName, T newValue)
	{
		// Goes through the property descriptor so that change notifications fire; an unknown
		// property name makes the indexer return null and this line throws.
		TypeDescriptor.GetProperties(obj)[propertyName].SetValue(obj, newValue);
	}

	/// <summary>
	/// Set visibility of the highlight markers on ruler for specified section surface.
	/// </summary> 
	/// <param name="sectionSurface">Section surface</param>
	/// <param name="bounds">Bounds of the section</param>
	public static void ShowRulersHighlight(SectionSurface sectionSurface, RectangleF bounds)
	{
		if (sectionSurface == null)
		{
			throw new ArgumentNullException(nameof(sectionSurface));
		}

		var surface = sectionSurface.DesignSurfaceView;
		var view = surface.DesignerView;
		if (view == null || surface.Report == null)
		{
			return;
		}

		// The section index tells the rulers which section's band to highlight; a section not
		// found in the report gives -1.
		var index = surface.Report.Sections.IndexOf(sectionSurface.Section);
		if (view.VerticalRuler != null)
		{
			view.VerticalRuler.ShowHighlight(index, bounds.Top, bounds.Height);
		}
		if (view.HorizontalRuler != null)
		{
			view.HorizontalRuler.ShowHighlight(index, bounds.Left, bounds.Width);
		}
	}

	/// <summary>
	/// Hide visibility of the highlight markers on ruler for specified design surface.
	/// </summary>
	/// <param name="hostControl">Host control</param>
	public static void HideRulersHighlight(DesignSurfaceView hostControl)
	{
		if (hostControl == null)
		{
			throw new ArgumentNullException(nameof(hostControl));
		}

		var view = hostControl.DesignerView;
		if (view == null)
		{
			return;
		}

		if (view.HorizontalRuler != null)
		{
			view.HorizontalRuler.HideHighlight();
		}
		if (view.VerticalRuler != null)
		{
			view.VerticalRuler.HideHighlight();
		}
	}

	/// <summary>
	/// Get selection rectangle which serves to select child items inside rectangle. 
	/// </summary>
	/// <param name="start">Start point</param>
	/// <param name="end">End point</param>
	/// <returns></returns>
	public static Rectangle GetBoundingRectangle(Point start, Point end)
	{
		var selectionRect = Rectangle.Empty;
		selectionRect.X = Math.Min(start.X, end.X);
		selectionRect.Y = Math.Min(start.Y, end.Y);
		selectionRect.Width = Math.Abs(end.X - start.X);
		selectionRect.Height = Math.Abs(end.Y - start.Y);
		return selectionRect;
	}

	/// <summary>
	/// Get selection rectangle which serves to select child items inside rectangle. 
	/// </summary>
	/// <param name="start">Start point</param>
	/// <param name="end">End point</param>
	/// <returns></returns>
	public static RectangleF GetBoundingRectangle(PointF start, PointF end)
	{
		// Works like the integer overload, so dragging in any direction gives a non-negative size;
		// for example, from (5,8) to (2,3) the result is X=2, Y=3, W=3, H=5.
		var selectionRect = (RectangleF)Rectangle.Empty;
		selectionRect.X = Math.Min(start.X, end.X);
		selectionRect.Y = Math.Min(start.Y, end.Y);
		selectionRect.Width = Math.Abs(end.X - start.X);
		selectionRect.Height = Math.Abs(end.Y - start.Y);
		return selectionRect;
	}

	/// <summary>
	/// Compute area which delays dragging until left the returned area.
	/// </summary>
	/// <param name="mousePosition">Mouse position.</param>
	/// <returns>Delay area.</returns>
	public static Rectangle GetDragDelayRect(Point mousePosition)
	{
		// A zero-size rectangle at the cursor is grown by half the system drag size plus one on
		// each side; with a 4x4 drag size it grows by 2 each way into a 5x5 square centred on the
		// point.
		var dragRect = new Rectangle(mousePosition, Size.Empty);
		var size = SystemInformation.DragSize + new Size(1, 1);
		dragRect.Inflate(size.Width / 2, size.Height / 2);
		return dragRect;
	}

	/// <summary>
	/// Calls to these methods are removed from the build unless DEBUG_BEHAVIORS is defined.
	/// </summary>
	[Conditional("DEBUG_BEHAVIORS")]
	internal static void LogStr(string str)
	{
	}

	[Conditional("DEBUG_BEHAVIORS")]
	internal static void LogStr(string str, string filename)
	{
		var file = new FileStream(filename, FileMode.Append);
		var writer = new StreamWriter(file);
		writer.WriteLine(str);
		writer.Close();
		file.Close();
	}

	/// <summary>
	/// Performs action within form's designer transaction.
	/// </summary>
	/// <param name="host">Designer host</param>
	/// <param name="transactionName">Transaction name</param>
	/// <param name="action">Transacting action</param>
	public static void DoTransaction(IDesignerHost host, string transactionName, Action<object> action)
	{
		DoTransaction(host, transactionName, action, null);
	}

	/// <summary>
	/// Performs action within form's designer transaction.
	/// </summary>
	/// <param name="host">Designer host</param>
	/// <param name="transactionName">Transaction name.</param>
	/// <param name="transactingAction">Transacting action</param>
	/// <param name="postTransactionAction">Post transaction action which will be invoked if the transaction is successfully commited.</param>
	public static void DoTransaction(IDesignerHost host, string transactionName, Action<object> transactingAction, Action<object> postTransactionAction)
	{
		if (host == null)
		{
			throw new ArgumentNullException(nameof(host));
		}
		if (string.IsNullOrEmpty(transactionName))
		{
			throw new ArgumentNullException(nameof(transactionName));
		}
		if (transactingAction == null)
		{
			throw new ArgumentNullException("action");
		}

		// The post-transaction action runs only after the transaction is disposed, and only when
		// the action returned without throwing and Commit succeeded.
		var commited = false;

		using (var transaction = host.CreateTransaction(transactionName))
		{
			try
			{
				transactingAction(null);
				transaction.Commit();
				commited = true;
			}
			catch (Exception ex)
			{
				// Exceptions are not rethrown; the changes are rolled back and the error is shown
				// through IUIService when one is available, otherwise nothing is reported.
				transaction.Cancel();
				if (host.GetService(typeof(IUIService)) is IUIService uiService)
				{
					uiService.ShowError(ex);
				}
			}
		}
		if (postTransactionAction != null && commited)
		{
			postTransactionAction(null);
		}
	}

	/// <summary>
	/// Performs action within form's designer transaction which can be canceled depending on action result.
	/// </summary>
	/// <param name="host">Designer host</param>
	/// <param name="transactionName">Transaction name.</param>
	/// <param name="postTransactionAction">Post transaction action which will be invoked if the transaction is successfully commited.</param>
	public static void DoWrappedTransaction(IDesignerHost host, string transactionName, Predicate<object> action,
		Action<object> postTransactionAction)
	{
		if (host == null)
		{
			throw new ArgumentNullException(nameof(host));
		}
		if (string.IsNullOrEmpty(transactionName))
		{
			throw new ArgumentNullException(nameof(transactionName));
		}
		if (action == null)
		{
			throw new ArgumentNullException(nameof(action));
		}
		var commited = false;
		using (var transaction = host.CreateTransaction(transactionName))
		{
			try
			{
				// A false result from the action rolls back without any error message, and the
				// post-transaction action is skipped.
				if (action(null))
				{
					transaction.Commit();
					commited = true;
				}
				else
				{
					transaction.Cancel();
				}
			}
			catch (Exception ex)
			{
				transaction.Cancel();
				if (host.GetService(typeof(IUIService)) is IUIService uiService)
				{
					uiService.ShowError(ex);
				}
			}
		}
		if (postTransactionAction != null && commited)
		{
			postTransactionAction(null);
		}
	}

	internal static bool AcceptItem(ISectionItem section, Type controlType)
	{
		return AcceptItem(section.ReportItem, controlType);
	}

	internal static bool AcceptItem(Section section, ARControl control)
	{
		if (section == null || control == null)
		{
			return false;
		}
		return AcceptItem(section, control.GetType());
	}

	/// <summary>
	/// internal helper - logic whether it is possible to add item of specified type to the section.
	/// </summary>
	internal static bool AcceptItem(Section section, Type controlType)
	{
		if (section == null || controlType == null)
		{
			return false; // nothing to drop...
		}
		// Cross-section controls cannot be dropped into Detail sections; every other combination
		// is accepted.
		return !(controlType.IsSubclassOf(typeof(CrossSectionControl)) && section.Type == SectionType.Detail);
	}

	/// <summary>
	/// internal helper - logic whether it is possible to paste item of specified type to the section.
	/// </summary>
	internal static bool AcceptItemByPaste(Section section, ARControl control)
	{
		return AcceptItemByPaste(section, control.GetType());
	}

	/// <summary>
	/// internal helper - logic whether it is possible to paste item of specified type to the section.
	/// </summary>
	internal static bool AcceptItemByPaste(Section section, Type controlType)
	{
		if (section == null || controlType == null)
		{
			return false; // nothing to paste...
		}

		// allow cross section controls in header sections only
		var isHeaderSection = section.Type == SectionType.GroupHeader
			|| section.Type == SectionType.ReportHeader
			|| section.Type == SectionType.PageHeader;
		// Paste is stricter than drop: cross-section controls are accepted only in group, report
		// and page headers.
		return !(controlType.IsSubclassOf(typeof(CrossSectionControl)) && !isHeaderSection);
	}

	public static SizeF GetDefaultControlSize(ToolboxItem toolboxItem)
	{
		var size = SizeF.Empty;
		// AssemblyName here is the AssemblyName object formatted with ToString, which yields its
		// full display name.
		var type = Type.GetType(string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName));
		if (type == null)
		{
			throw new Exception("Unknown control");
		}
		if (TypeDescriptor.GetAttributes(type)[typeof(DefaultSizeAttribute)] is DefaultSizeAttribute attribute)
		{
			size = attribute.Size;
		}
		// A type with no DefaultSizeAttribute, or one with an empty size, falls back to 1 by 0.2
		// in report units.
		if (size == SizeF.Empty)
		{
			size = new SizeF(1f, 0.2f);
		}
		return size;
	}

	/// <summary>
	/// Does its best to resolve Type object from toolbox item
	/// </summary>
	public static Type GetToolboxItemType(ToolboxItem toolboxItem, IDesignerHost host)
	{
		if (toolboxItem == null)
		{
			throw new ArgumentNullException(nameof(toolboxItem));
		}
		var type = Type.GetType(string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName.FullName));
		if (type == null)
		{
			// As a last resort, a component is created only to learn its type and then disposed;
			// failures while doing so are ignored, and null is returned when nothing resolves.
			var components = toolboxItem.CreateComponents(host);
			if (components != null && components.Length > 0)
			{
				try
				{
					type = components[0].GetType();
					components[0].Dispose();
				}
				catch (Exception)
				{
				}
			}
		}
		return type;
	}

	public static bool IsResize(HitTestPoints hitTest)
		=> hitTest != HitTestPoints.HitNull && hitTest != HitTestPoints.HitMove;
}
