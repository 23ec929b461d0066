/*
 * Shared static helpers for designer behaviors. They build the list of selected controls to act
 * on, highlight the rulers over a section area, and compute rectangles from two points or from a
 * drag start. They also run actions inside undoable designer transactions and check which sections
 * accept a control type. The transaction helpers report failures through the host's IUIService
 * instead of rethrowing. They call onSuccess only after the transaction has committed and been
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using DocSection = GrapeCity.ActiveReports.Document.Section.SectionType;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal static class BehaviorsImpl
	{
		/// <summary>
		/// Keeps the selected items that are IControlItem and have a ReportControlDesigner, in
		/// selection order, and closes any of those designers that support activation. When replce
		/// is true, the selection is replaced with exactly that filtered list, before any
		/// reordering. If useAsPrimary is in the list, it is moved to index 0; for example, [A, B,
		/// C] with C as useAsPrimary becomes [C, A, B]. The returned list is read-only.
		/// </summary>
		public static IEnumerable<IControlItem> PrepareSelectionList(IDesignerHost host, SelectionServiceAdapter selection, IControlItem useAsPrimary, bool replce)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			List<IControlItem> items = new List<IControlItem>();
			foreach (IReportItem reportItem in selection.SelectedItems)
			{
				IControlItem controlItem = reportItem as IControlItem;
				if (controlItem != null)
				{
					ReportControlDesigner designer = host.GetDesigner(controlItem.ReportItem) as ReportControlDesigner;
					if (designer != null)
					{
						if (designer is ISupportsActivation)
						{
							((ISupportsActivation)designer).CloseDesigner();
						}
						items.Add(controlItem);
					}
				}
			}
			if (replce)
			{
				selection.SetSelected(items, SelectionTypes.Replace);
			}
			if (useAsPrimary != null && items.Contains(useAsPrimary))
			{
				items.Remove(useAsPrimary);
				items.Insert(0, useAsPrimary);
			}
			return items.AsReadOnly();
		}

		public static IEnumerable<IControlItem> PrepareSelectionList(IDesignerHost host, SelectionServiceAdapter selection, bool replce)
		{
			// Passes the first selected control that the selection reports as primary as
			// useAsPrimary. When there is none, null is passed and the order stays unchanged.
			return BehaviorsImpl.PrepareSelectionList(host, selection, (from item in selection.SelectedItems
			select item as IControlItem).FirstOrDefault((IControlItem controlItem) => controlItem != null && selection.IsPrimary(controlItem)), replce);
		}

		internal static void SetProperty<T>(object component, string propertyName, T value)
		{
			// Setting the value through the property descriptor rather than by direct assignment
			// lets a designer raise its change notifications. An unknown propertyName yields a
			// null descriptor, so the call throws NullReferenceException.
			TypeDescriptor.GetProperties(component)[propertyName].SetValue(component, value);
		}

		public static void ShowRulersHighlight(SectionSurface sectionSurface, RectangleF rcf)
		{
			if (sectionSurface == null)
			{
				throw new ArgumentNullException("sectionSurface");
			}
			DesignSurfaceView designSurfaceView = sectionSurface.DesignSurfaceView;
			ReportDesignerView reportDesignerView = designSurfaceView.DesignerView;
			// With no designer view or no report there is nothing to highlight, so the method
			// returns without doing anything.
			if (reportDesignerView == null || designSurfaceView.Report == null)
			{
				return;
			}
			// The section's position in the report's section list tells each ruler which band the
			// highlight belongs to. The vertical ruler takes the top and height, and the
			// horizontal ruler takes the left and width.
			int index = designSurfaceView.Report.Sections.IndexOf(sectionSurface.Section);
			if (reportDesignerView.VerticalRuler != null)
			{
				reportDesignerView.VerticalRuler.ShowHighlight(index, rcf.Top, rcf.Height);
			}
			if (reportDesignerView.HorizontalRuler != null)
			{
				reportDesignerView.HorizontalRuler.ShowHighlight(index, rcf.Left, rcf.Width);
			}
		}

		public static void HideRulersHighlight(DesignSurfaceView hostControl)
		{
			if (hostControl == null)
			{
				throw new ArgumentNullException("hostControl");
			}
			ReportDesignerView reportDesignerView = hostControl.DesignerView;
			if (reportDesignerView == null)
			{
				return;
			}
			if (reportDesignerView.HorizontalRuler != null)
			{
				reportDesignerView.HorizontalRuler.HideHighlight();
			}
			if (reportDesignerView.VerticalRuler != null)
			{
				reportDesignerView.VerticalRuler.HideHighlight();
			}
		}

		/// <summary>
		/// Turns two corner points given in any order into a rectangle with non-negative size. For
		/// example, (10,40) and (4,20) give X 4, Y 20, width 6 and height 20.
		/// </summary>
		public static Rectangle GetBoundingRectangle(Point pt1, Point pt2)
		{
			Rectangle rect = Rectangle.Empty;
			rect.X = Math.Min(pt1.X, pt2.X);
			rect.Y = Math.Min(pt1.Y, pt2.Y);
			rect.Width = Math.Abs(pt2.X - pt1.X);
			rect.Height = Math.Abs(pt2.Y - pt1.Y);
			return rect;
		}

		public static RectangleF GetBoundingRectangle(PointF pt1, PointF pt2)
		{
			RectangleF rect = Rectangle.Empty;
			rect.X = Math.Min(pt1.X, pt2.X);
			rect.Y = Math.Min(pt1.Y, pt2.Y);
			rect.Width = Math.Abs(pt2.X - pt1.X);
			rect.Height = Math.Abs(pt2.Y - pt1.Y);
			return rect;
		}

		public static Rectangle GetDragDelayRect(Point startLocation)
		{
			// Centers a rectangle on the start point that is at least the system drag size. For
			// example, a drag size of 4x4 becomes 5x5, which halves to 2, and Inflate(2,2) gives a
			// 4x4 rectangle from (x-2, y-2). A drag size of 5x5 gives 6x6.
			Rectangle rect = new Rectangle(startLocation, Size.Empty);
			Size dragSize = System.Windows.Forms.SystemInformation.DragSize;
			Size inflate = dragSize + new Size(1, 1);
			rect.Inflate(inflate.Width / 2, inflate.Height / 2);
			return rect;
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to these methods are dropped unless the
		/// calling code is compiled with DEBUG_BEHAVIORS. The file append therefore only happens in
		/// such builds.
		/// </summary>
		[Conditional("DEBUG_BEHAVIORS")]
		internal static void LogStr(string s)
		{
		}

		[Conditional("DEBUG_BEHAVIORS")]
		internal static void LogStr(string s, string fileName)
		{
			System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Append);
			System.IO.StreamWriter writer = new System.IO.StreamWriter(fileStream);
			writer.WriteLine(s);
			writer.Close();
			fileStream.Close();
		}

		public static void DoTransaction(IDesignerHost host, string transactionName, Action<object> action)
		{
			BehaviorsImpl.DoTransaction(host, transactionName, action, null);
		}

		/// <summary>
		/// Runs action, which is passed null, inside a named DesignerTransaction. If the action or
		/// Commit throws, the transaction is cancelled and the error is shown through IUIService
		/// when the host provides one; the exception does not propagate. onSuccess runs after the
		/// using block has disposed the transaction, and only if Commit completed.
		/// </summary>
		public static void DoTransaction(IDesignerHost host, string transactionName, Action<object> action, Action<object> onSuccess)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (string.IsNullOrEmpty(transactionName))
			{
				throw new ArgumentNullException("transactionName");
			}
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			bool success = false;
			using (DesignerTransaction transaction = host.CreateTransaction(transactionName))
			{
				try
				{
					action(null);
					transaction.Commit();
					success = true;
				}
				catch (Exception ex)
				{
					transaction.Cancel();
					IUIService iuiservice = host.GetService(typeof(IUIService)) as IUIService;
					if (iuiservice != null)
					{
						iuiservice.ShowError(ex);
					}
				}
			}
			if (onSuccess != null && success)
			{
				onSuccess(null);
			}
		}

		/// <summary>
		/// Works like DoTransaction, except that the action's result decides the outcome. True
		/// commits and later runs onSuccess; false cancels the transaction without showing any
		/// error.
		/// </summary>
		public static void DoWrappedTransaction(IDesignerHost host, string transactionName, Predicate<object> action, Action<object> onSuccess)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (string.IsNullOrEmpty(transactionName))
			{
				throw new ArgumentNullException("transactionName");
			}
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			bool success = false;
			using (DesignerTransaction transaction = host.CreateTransaction(transactionName))
			{
				try
				{
					bool flag = action(null);
					if (flag)
					{
						transaction.Commit();
						success = true;
					}
					else
					{
						transaction.Cancel();
					}
				}
				catch (Exception ex)
				{
					transaction.Cancel();
					IUIService iuiservice = host.GetService(typeof(IUIService)) as IUIService;
					if (iuiservice != null)
					{
						iuiservice.ShowError(ex);
					}
				}
			}
			if (onSuccess != null && success)
			{
				onSuccess(null);
			}
		}

		internal static bool AcceptItem(ISectionItem surfaceItem, Type type)
		{
			return BehaviorsImpl.AcceptItem(surfaceItem.ReportItem, type);
		}

		internal static bool AcceptItem(Section section, ARControl srcControl)
		{
			return section != null && srcControl != null && BehaviorsImpl.AcceptItem(section, srcControl.GetType());
		}

		internal static bool AcceptItem(Section section, Type controlType)
		{
			// A null section or type is refused. A type derived from CrossSectionControl is
			// refused only in a Detail section, and every other type is accepted anywhere.
			// CrossSectionControl itself is not its own subclass, so that type passes.
			return section != null && !(controlType == null) && (!controlType.IsSubclassOf(typeof(CrossSectionControl)) || section.Type != GrapeCity.ActiveReports.Document.Section.SectionType.Detail);
		}

		internal static bool AcceptItemByPaste(Section section, ARControl srcControl)
		{
			return BehaviorsImpl.AcceptItemByPaste(section, srcControl.GetType());
		}

		internal static bool AcceptItemByPaste(Section section, Type controlType)
		{
			if (section == null || controlType == null)
			{
				return false;
			}
			// Pasting is stricter than AcceptItem. A type derived from CrossSectionControl is
			// accepted only into a group header, report header or page header, while other types
			// are accepted in any section.
			bool flag = section.Type == DocSection.GroupHeader || section.Type == DocSection.ReportHeader || section.Type == DocSection.PageHeader;
			return !controlType.IsSubclassOf(typeof(CrossSectionControl)) || flag;
		}

		public static SizeF GetDefaultControlSize(ToolboxItem toolboxItem)
		{
			SizeF empty = SizeF.Empty;
			// Resolves the control type from the string "TypeName,AssemblyName". An unresolved
			// name throws instead of returning null.
			Type type = Type.GetType(string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName));
			if (type == null)
			{
				throw new System.Exception("Unknown control");
			}
			GrapeCity.ActiveReports.Controls.Design.DefaultSizeAttribute defaultSizeAttribute = System.ComponentModel.TypeDescriptor.GetAttributes(type)[typeof(GrapeCity.ActiveReports.Controls.Design.DefaultSizeAttribute)] as GrapeCity.ActiveReports.Controls.Design.DefaultSizeAttribute;
			if (defaultSizeAttribute != null)
			{
				empty = defaultSizeAttribute.Size;
			}
			// When the attribute is missing or its size is empty, the size falls back to 1 wide by
			// 0.2 high.
			if (empty == SizeF.Empty)
			{
				empty = new SizeF(1f, 0.2f);
			}
			return empty;
		}

		public static Type GetToolboxItemType(ToolboxItem toolboxItem, IDesignerHost host)
		{
			if (toolboxItem == null)
			{
				throw new ArgumentNullException("toolboxItem");
			}
			// When the type cannot be resolved by name, the toolbox item creates its components in
			// the host, and the first component's runtime type is used; that temporary component
			// is then disposed. Exceptions from reading the type or from disposing are swallowed,
			// leaving whatever type was found so far, possibly null. Exceptions from
			// CreateComponents itself propagate.
			Type type = Type.GetType(string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName.FullName));
			if (type == null)
			{
				System.ComponentModel.IComponent[] array = toolboxItem.CreateComponents(host);
				if (array != null && array.Length != 0)
				{
					try
					{
						type = array[0].GetType();
						array[0].Dispose();
					}
					catch (System.Exception)
					{
					}
				}
			}
			return type;
		}

		public static bool IsResize(HitTestPoints hitTest)
		{
			// Any hit other than none or the move area counts as a resize handle.
			return hitTest != HitTestPoints.HitNull && hitTest != HitTestPoints.HitMove;
		}
	}
}
