/*
 * Wraps one annotation item for binding. It exposes the item's bounds, paint bounds and native
 * object, and re-raises the item's property changes as change notifications on itself until it is
 * disposed. The subscription is made only outside the design tool.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;

namespace GrapeCity.Viewer.Common.ViewModel
{
	public class AnnotationItemViewModel : ActiveModel, IDisposable
	{
		private readonly AnnotationItem _item;
		private readonly DisposablesCollection _dispose = new DisposablesCollection();

		public AnnotationItemViewModel(AnnotationItem item)
		{
			var boundsPropertyName = item.GetPropertyName(i => i.Bounds);
			var paintBoundsPropertyName = item.GetPropertyName(i => i.PaintBounds);
			if (GrapeCity.ActiveReports.Viewer.Common.Internal.DesignToolState.NotInDesignTool)
			{
				// Changes to Bounds and PaintBounds map to their own properties. Any other
				// property name raises InternalsUpdate, which is always true and works only as a
				// refresh signal. The subscription is owned by _dispose and released in Dispose.
				_dispose.Add(item.Listen(s =>
				{
					if (s == boundsPropertyName)
						RaisePropertyChanged(() => Bounds);
					else if (s == paintBoundsPropertyName)
						RaisePropertyChanged(() => PaintBounds);
					else
						RaisePropertyChanged(() => InternalsUpdate);
				}));
			}
			_item = item;
		}

		public Rect Bounds => _item.Bounds;

		public Rect PaintBounds => _item.PaintBounds;

		public bool InternalsUpdate => true;

		public void Dispose()
		{
			_dispose.Dispose();
		}

		public object Annotation => _item.NativeItem;
	}
}
