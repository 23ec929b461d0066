/*
 * Wraps a report control together with the section item it sits in, so the designer can read its
 * bounds and apply drag-driven moves and resizes. AdjustNewBounds works out a proposed rectangle
 * from a hit-test handle and a drag delta. UpdateBounds writes that rectangle into the control's
 * "Bounds" property through UpdateProperty, and GetMovingPoint reports the point a handle drags.
 * Subclasses override these virtual members for controls whose geometry is not a plain rectangle.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	internal class ArControlItem : IControlItem, IReportItem<ARControl>, IReportItem
	{
		private readonly ARControl _arControl;
		private readonly ISectionItem _sectionItem;

		/// <summary>
		/// Both arguments are required; arControl is checked first, so when both are null the
		/// exception names arControl.
		/// </summary>
		public ArControlItem(ISectionItem sectionItem, ARControl arControl)
		{
			if (arControl == null)
			{
				throw new System.ArgumentNullException("arControl");
			}
			if (sectionItem == null)
			{
				throw new System.ArgumentNullException("sectionItem");
			}
			_sectionItem = sectionItem;
			_arControl = arControl;
		}

		public virtual System.Drawing.RectangleF Bounds
		{
			get
			{
				return _arControl.Bounds;
			}
		}

		public virtual System.Drawing.RectangleF EffectiveBoundsWithinSection
		{
			get
			{
				return this.Bounds;
			}
		}

		public ISectionItem Section
		{
			get { return _sectionItem; }
		}

		/// <summary>
		/// Looks up propertyName on baseObject, passes its current value to the converter and hands
		/// the result to BehaviorsImpl.SetProperty. When the property does not exist it returns
		/// without calling the converter. The value is cast to T, so T must match the property
		/// type.
		/// </summary>
		protected void UpdateProperty<T>(object baseObject, string propertyName, System.Converter<T, T> propertyValueConverter)
		{
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(baseObject)[propertyName];
			if (propertyDescriptor == null)
			{
				return;
			}

			T oldValue = (T)propertyDescriptor.GetValue(baseObject);
			T newValue = propertyValueConverter(oldValue);

			((System.ComponentModel.IComponent)_arControl).Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
			BehaviorsImpl.SetProperty<T>(baseObject, propertyName, newValue);
		}

		/// <summary>
		/// Returns default(T) when baseObject has no property of that name.
		/// </summary>
		protected static T GetPropertyValue<T>(object baseObject, string propertyName)
		{
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(baseObject)[propertyName];
			return propertyDescriptor != null ? (T)propertyDescriptor.GetValue(baseObject) : default(T);
		}

		/// <summary>
		/// Edges the handle touches move by delta and the others stay. Example: left 1, top 1,
		/// right 3, bottom 3 with HitUpperLeft and delta (0.5, -0.25) gives left 1.5 and top 0.75,
		/// so width 1.5 and height 2.25. Hit points not listed reach FromLTRB with unchanged edges
		/// and return the current bounds.
		/// </summary>
		public virtual System.Drawing.RectangleF AdjustNewBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			System.Drawing.RectangleF bounds = Bounds;
			float left = bounds.Left;
			float top = bounds.Top;
			float right = bounds.Right;
			float bottom = bounds.Bottom;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitMove:
					bounds.Offset(delta.ToPointF());
					return bounds;
				case HitTestPoints.HitBottom:
					bounds.Height += delta.Height;
					return bounds;
				case HitTestPoints.HitLeft:
					left += delta.Width;
					break;
				case HitTestPoints.HitLowerLeft:
					bottom += delta.Height;
					left += delta.Width;
					break;
				case HitTestPoints.HitLowerRight:
					bottom += delta.Height;
					right += delta.Width;
					break;
				case HitTestPoints.HitRight:
					bounds.Width += delta.Width;
					return bounds;
				case HitTestPoints.HitTop:
					top += delta.Height;
					break;
				case HitTestPoints.HitUpperLeft:
					left += delta.Width;
					top += delta.Height;
					break;
				case HitTestPoints.HitUpperRight:
					right += delta.Width;
					top += delta.Height;
					break;
			}
			return System.Drawing.RectangleF.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		/// The converter ignores the property's current value and returns AdjustNewBounds computed
		/// from this item's Bounds, so overriding either member changes what gets written.
		/// </summary>
		public virtual void UpdateBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			HitTestPoints hitTestPoints = hitTestPoint;
			System.Drawing.SizeF delta2 = delta;
			this.UpdateProperty<System.Drawing.RectangleF>(_arControl, "Bounds", (System.Drawing.RectangleF boundsRectangle) => { return AdjustNewBounds(hitTestPoints, delta2); });
		}

		/// <summary>
		/// Returns the point on the current bounds that the handle drags; for example,
		/// HitUpperRight gives (left + width, top). Any hit point not listed throws.
		/// </summary>
		public virtual System.Drawing.PointF GetMovingPoint(HitTestPoints hitTestPoint)
		{
			System.Drawing.RectangleF bounds = Bounds;
			System.Drawing.PointF location = bounds.Location;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitRight:
				case HitTestPoints.HitUpperRight:
					location.X += bounds.Width;
					return location;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitLowerLeft:
					location.Y += bounds.Height;
					return location;
				case HitTestPoints.HitLowerRight:
					location.Y += bounds.Height;
					location.X += bounds.Width;
					return location;
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitTop:
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitMove:
					return location;
			}
			throw new InvalidEnumArgumentException("hitTestPoints");
		}

		public ARControl ReportItem
		{
			get
			{
				return _arControl;
			}
		}

		IComponent IReportItem.ReportItem
		{
			get
			{
				return _arControl;
			}
		}

		/// <summary>
		/// Any IReportItem that wraps the same component instance counts as equal, even a wrapper
		/// of a different type.
		/// </summary>
		public override bool Equals(object obj)
		{
			var that = obj as IReportItem;
			return that != null && (object)ReportItem == (object)that.ReportItem;
		}
	}
}
