using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Класс, от которого наследуются дизайнеры элементов отчёта, имеющих дочерние элементы в контейнерах.
	/// </summary>
	internal abstract class CompositeReportItemDesignerBase : ReportItemDesigner, IReportItemCompositeDesigner
	{
		private readonly GlyphCollection _containerGlyphs;
		private Glyph _controlGlyph;
		private bool _isDisposed;

		/// <summary>
		/// Конструктор по умолчанию для CompositeReportItemDesignerBase.
		/// </summary>
		protected CompositeReportItemDesignerBase()
		{
			_containerGlyphs = new GlyphCollection();
		}

		/// <summary>
		/// Метод, вызываемый при инициализации дизайнера.
		/// </summary>
		/// <param name="component">Устанавливаемый компонент.</param>
		/// <remarks>
		/// Переопределение должно вызвать метод base.Initialize() как 
		/// можно раньше, чтобы установить компонент в этом методе.
		/// </remarks>
		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new CompositeActionList(this));
		}

		/// <summary>
		/// Получает коллекцию повторяющихся выделений для контейнеров.
		/// </summary>
		protected internal virtual GlyphCollection ContainerGlyphs => _containerGlyphs;

		/// <summary>
		/// Возвращает список контролов, обеспецивающих выделение при дизайне представителей этого дизайнера.
		/// </summary>
		/// <returns>Коллекция выделений для этого дизайнера.</returns>
		/// <remarks>
		/// Для того, чтобы дизайнер предоставлял больше выделений в случае, когда он является родителем контрола,
		/// унаследованного от DesignerGlyph, требуется переопредеить данный метод, 
		/// вызывать базовый и добавлять результат в возвращаемую коллекцию до возвращения результата.
		/// </remarks>
		public override GlyphCollection GetDefaultGlyphs()
		{
			var glyphs = new GlyphCollection();
			glyphs.AddRange(this.ContainerGlyphs);
			glyphs.Add(ControlGlyph);
			return glyphs;
		}

		/// <summary>
		/// Оболочка элемента выделенного дизайнера.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new ReportItemBodyGlyph(BehaviorService, this));

		/// <summary>
		/// Запускает событие <see cref="System.Windows.Forms.Control.Layout" />.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Child locations are only recomputed when this designer itself is the one laid out,
			// not when a layout pass is raised for one of its children.
			if (levent.AffectedControl != this)
				return;
			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// Обновляет расположение контролов дизайнегоров дочерних элементов.
		/// </summary>
		protected void UpdateChildDesignerLocations()
		{
			foreach (Control c in this.Controls)
				if (c is ReportItemDesigner d)
					if (GetContainerGlyphForItem(d.ReportItem) is Glyph g)
					{
						var itemLocation = d.ReportItem.Left;
						var itemTop = d.ReportItem.Top;
						// A line may store a negative width or height; its control then starts at
						// the end point, so the negative extent is added to get the top-left
						// corner. Left 500 with width -200 places the control at 300.
						if (d is LineDesigner _)
						{
							if (d.ReportItem.Width.ToTwips() < 0)
								itemLocation += d.ReportItem.Width;
							if (d.ReportItem.Height.ToTwips() < 0)
								itemTop += d.ReportItem.Height;
						}

						var deisgnerLocation = ConversionService.ToDisplayPoint(itemLocation, itemTop);
						var glyphOffset = GetGlyphOffset(g);
						var controlLocation = new Point(glyphOffset.X + deisgnerLocation.X, glyphOffset.Y + deisgnerLocation.Y);
						// Location is assigned only on change, because each assignment can trigger
						// another layout pass.
						if (c.Location != controlLocation)
							c.Location = controlLocation;
					}
		}

		/// <summary>
		/// Получает индекс выделения, по умолчанию реагирующего на событие Drag And Drop.
		/// </summary>
		/// <value>Индекс выделения при событии Drag And Drop. По умолчанию 0.</value>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		internal virtual int DefaultGlyphIndex
		{
			// The first container glyph receives drops and new items unless a derived designer
			// overrides this index; the setter ignores values.
			get { return 0; }
			set { }
		}

		/// <summary>
		/// Получает выделение, по умолчанию реагирующее на событие Drag And Drop. 
		/// </summary>
		internal ReportItemContainerGlyph DefaultGlyph
		{
			get
			{
				// Yields null when there are fewer container glyphs than the index, and callers of
				// Add, CanAccept and ReplaceItem treat null as "cannot accept".
				if (ContainerGlyphs == null || _containerGlyphs.Count <= DefaultGlyphIndex)
					return null;

				return _containerGlyphs[DefaultGlyphIndex] as ReportItemContainerGlyph;
			}
		}

		/// <summary>
		/// Добавление элемента отчета в память дизайнера 
		/// (без отображения его на поверхности).
		/// </summary>
		/// <param name="reportItem">
		/// Элемент отчета, добавляемый в дизайнер.
		/// </param>
		/// <param name="location">
		/// Место добавления элемента.
		/// </param>
		bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint location)
		{
			// Called through the interface, this dereferences DefaultGlyph without a null check,
			// so it requires at least one container glyph.
			if (!DefaultGlyph.Container.Add(reportItem, location))
				return false;
			ValidateBounds();
			return true;
		}

		/// <summary>
		/// Создает новый контрол указанного типа и добавляет его в коллекцию 
		/// отчетных элементов данного дизайнера.
		/// </summary>
		/// <param name="type">Тип создаваемого элемента.</param>             
		/// <returns>Новый контрол, добавленный в коллекцию, или пустая ссылка (null).</returns>
		public virtual ReportItem Add(Type type)
		{
			return Add(type, default(DesignPoint), default(DesignSize));
		}

		/// <summary>
		/// Создает новый контрол указанного типа и добавляет его в коллекцию 
		/// отчетных элементов данного дизайнера.
		/// </summary>
		/// <param name="type">Тип создаваемого элемента.</param>
		/// <param name="location">Точка в выдленном дизайнере: либо верхний 
		/// левый угол создаваемого элемента, либо центр (выбирает 
		/// реализация в дочернем классе).</param>
		/// <param name="size">Начальный размер создаваемого элемента.</param>
		/// <returns>Новый контрол, добавленный в коллекцию, или пустая ссылка (null).</returns>
		public virtual ReportItem Add(Type type, DesignPoint location, DesignSize size)
		{
			if (DefaultGlyph == null || !DefaultGlyph.Container.CanAccept(type))
				return null;

			ReportItem ri = DefaultGlyph.Container.Add(type, location, size);
			if (ri != null)
				ValidateBounds();
			return ri;
		}

		/// <summary>
		/// Удаляет элемент отчета из дизайнера
		/// (при этом не делается попытка его уничтожения, поэтому вызывающий код 
		/// должен следить за тем, чтобы элемент был уничтожен).
		/// </summary>
		public virtual bool Delete(ReportItem item)
		{
			// An item belongs to at most one container here; deletion stops at the first container
			// holding it.
			foreach (ReportItemContainerGlyph glyph in ContainerGlyphs)
			{
				if (glyph.Container.Contains(item))
				{
					return glyph.Container.Delete(item);
				}
			}
			return false;
		}

		/// <summary>
		/// Определяет, является ли данный дизайнер предком дизайнера.
		/// </summary>
		/// <param name="designer">Проверяемый дизайнер.</param>
		/// <returns>True, если данный дизайнер является предком дизайнера 
		/// <paramref name="designer"/> и false в противоположном случае.</returns>
		public virtual bool Contains(ReportItemDesigner designer)
		{
			return DesignerHelpers.IsParentOf(this, designer);
		}

		/// <summary>
		/// Определяет, что можно добавить объект в данном месте.
		/// </summary>
		/// <param name="cursorLocation">Точка в глобальных координатах.</param>
		/// <param name="dataType">Тип буфера обмена.</param>
		public virtual CompositionCapabilities CanAccept(Point cursorLocation, object dataType)
		{
			if (DefaultGlyph == null || !DefaultGlyph.Bounds.Contains(cursorLocation))
				return new CompositionCapabilities(false, false);
			return CanAccept(dataType);
		}

		/// <summary>
		/// Определяет, что можно добавить объект данного типа.
		/// </summary>
		/// <param name="dataType">Тип буфера обмена.</param>
		public virtual CompositionCapabilities CanAccept(object dataType)
		{
			if (DefaultGlyph == null)
				return new CompositionCapabilities(false, false);
			if (dataType != null)
			{
				var host = GetDesignerHost();
				// Content placeholders are accepted only when the host allows them for this
				// designer; any other data goes straight to the default container's check. A null
				// type or missing host refuses.
				if (host != null && (!host.DataContainsContentPlaceHolder(dataType) || host.CanAcceptContentPlaceHolders(this)))
					return new CompositionCapabilities(DefaultGlyph.Container.CanAccept(dataType));
			}

			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Приводит дизайнер к минимально необходимому размеру,
		/// перемещает все объекты
		/// так, чтобы левый верхний угол охватывающего прямоугольника
		/// совпал со смещением 
		/// относительно верхнего левого угла внешнего углового выделения.
		/// </summary>
		public virtual void ValidateBounds()
		{
			Point glyphOffset;
			Length minLeft = default(Length), maxRight = default(Length), minTop = default(Length), maxBottom = default(Length);
			DesignPoint gridPoint, actualPoint;
			DesignSize gridSize;
			// Each container's minimal content bounds are shifted by that container's display
			// offset inside this designer, so all containers are compared in one coordinate space.
			// With no container glyphs the four extremes stay undefined and that undefined box is
			// what reaches SetBounds.
			foreach (ReportItemContainerGlyph glyph in ContainerGlyphs)
			{
				glyph.Container.GetMinimalBounds(out gridPoint, out gridSize);
				glyphOffset = GetGlyphOffset(glyph);
				actualPoint = new DesignPoint(gridPoint.Left + ConversionService.XToRoundedDesignLength(glyphOffset.X, gridPoint.Left.OriginalUnit),
										 gridPoint.Top + ConversionService.YToRoundedDesignLength(glyphOffset.Y, gridPoint.Top.OriginalUnit));

				// Undefined marks "no value yet", so the first container always seeds all four
				// extremes before any comparison takes effect.
				if (minLeft.IsUndefined || minLeft > actualPoint.Left)
					minLeft = actualPoint.Left;
				if (minTop.IsUndefined || minTop > actualPoint.Top)
					minTop = actualPoint.Top;
				if (maxRight.IsUndefined || actualPoint.Left + gridSize.Width > maxRight)
					maxRight = actualPoint.Left + gridSize.Width;
				if (maxBottom.IsUndefined || actualPoint.Top + gridSize.Height > maxBottom)
					maxBottom = actualPoint.Top + gridSize.Height;
			}
			SetBounds(new DesignPoint(minLeft, minTop),
					  new DesignSize(Length.FromTwips((maxRight - minLeft).ToTwips() * 1.3f, minLeft.OriginalUnit),
									 maxBottom - minTop));
		}

		/// <summary>
		/// Устанавливает размеры и положение дизайнера в соответсвии с набором вложенных дизайнеров.
		/// </summary>
		/// <param name="startPoint">Верхний левый угол прямоуголбника, охватывающего все вложенные дизайнеры.</param>
		/// <param name="newSize">Размер прямоуголбника, охватывающего все вложенные дизайнеры.</param>
		public virtual void SetBounds(DesignPoint startPoint, DesignSize newSize)
		{
			Length bottom = startPoint.Top + newSize.Height;
			Length right = startPoint.Left + newSize.Width;

			// Growth only: the component is enlarged when the requested box sticks out past its
			// bottom or right edge, and is never shrunk here. Each dimension grows independently,
			// so a box that is wider but shorter keeps the current height.
			if (this.ComponentHeight < bottom || this.ComponentWidth < right)
			{
				Length height = (this.ComponentHeight < bottom) ? bottom : this.ComponentHeight;

				Length width = (this.ComponentWidth < right) ? right : this.ComponentWidth;
				//Set new size, and inform parent of changes
				string ComponentSizeDesignerPropertyName = "ComponentSize";
				DesignSize newComponentSize = new DesignSize(width, height);
				this.SetShadowProperty(ComponentSizeDesignerPropertyName, newComponentSize);
				// Growing this element can push it past its own parent's edges, so the new size is
				// passed upward; the recursion ends at the first ancestor that is not a composite
				// designer or already large enough.
				if (this.ReportItem.Parent != null)
				{
					var parentDesigner = this.GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
					{
						if (parentDesigner != null)
						{
							parentDesigner.SetBounds(new DesignPoint(this.ReportItem.Left, this.ReportItem.Top),
							newComponentSize);
						}
					}
				}
			}
		}

		/// <summary>
		/// Enlarges the designer to fit the updated bounds of a child item and notifies the parent designer.
		/// </summary>
		public virtual void NotifyChildBoundsUpdate(ReportItem reportItem, DesignPoint itemLocation, DesignSize itemSize)
		{
			Length bottom = itemLocation.Top + itemSize.Height;
			Length right = itemLocation.Left + itemSize.Width;

			// Same grow-only rule as SetBounds, keyed on the child's far edges: a child ending at
			// 2000 twips in a 1500-twip-wide element widens it to 2000.
			if (this.ComponentHeight < bottom || this.ComponentWidth < right)
			{
				Length height = (this.ComponentHeight < bottom) ? bottom : this.ComponentHeight;

				Length width = (this.ComponentWidth < right) ? right : this.ComponentWidth;
				//Set new size, and inform parent of changes
				string ComponentSizeDesignerPropertyName = "ComponentSize";
				DesignSize newComponentSize = new DesignSize(width, height);
				this.SetShadowProperty(ComponentSizeDesignerPropertyName, newComponentSize);
				if (this.ReportItem.Parent != null)
				{
					var parentDesigner = this.GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
					{
						if (parentDesigner != null)
						{
							// The parent receives this element's own location and the grown size,
							// so enlargement cascades up the chain until an ancestor already fits.
							parentDesigner.NotifyChildBoundsUpdate(ReportItem, new DesignPoint(ReportItem.Left, ReportItem.Top), newComponentSize);
						}
					}
				}
			}
		}

		/// <summary>
		/// Переносит элементы в данный дизайнер (не затрагивая при этом соответствующие им designers).
		/// </summary>
		/// <param name="reportItems">
		/// Коллекция перемещаемых элементов.
		/// </param>
		/// <param name="glyphOffset">
		/// Смещение дизайнеров элементов относительно положения этих дизайнеров в момент перетаскивания.
		/// </param>
		/// <param name="isCut">
		/// True, если элементы перемещаются, и False, если копируются.
		/// </param>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point glyphOffset, bool isCut)
		{
			if (reportItems == null)
				throw new ArgumentNullException("reportItems");

			// The first item's parent and container designer stand for the whole set, so all items
			// are taken to share one source container.
			if (reportItems.Count == 0 || reportItems[0].Parent == null)
				return false;

			var host = GetDesignerHost();
			var sourceContainerDesigner = host.GetParentContainerDesigner(reportItems[0]);
			if (sourceContainerDesigner == null)
				return false;

			ReportItemDesigner itemDesigner;
			Point gridPoint;
			ReportItem transferredItem;

			foreach (ReportItem reportItem in reportItems)
			{
				if (reportItem == null)
					continue;

				itemDesigner = host.GetDesigner(reportItem) as ReportItemDesigner;

				if (itemDesigner == null)
					continue;

				gridPoint = itemDesigner.ControlGlyph.Bounds.Location;
				SerializedLocalizationResources serializedResources = null;
				Dictionary<string, ReportItem> idMap = null;

				if (isCut) // move
				{
					transferredItem = reportItem;
					if (!RaiseLayoutChanging(LayoutChangeType.ControlMove, transferredItem.Name, transferredItem, null))
						continue;
					// Нужно перед удалением запомнить все локализованные свойства, так как они удалятся вмести с элементом
					serializedResources = DesignerHelpers.GetSerializedLocalizationResources(reportItem);
					// Запоминаем мэппинг старых элементов во всех локализованных свойствах до переноса
					idMap = DesignerHelpers.GetItemsMapForLocalizationResources(serializedResources, transferredItem);
					sourceContainerDesigner.Delete(reportItem);
				}
				else // copy
				{
					// Copying clones the item tree; a failed clone or a vetoed layout change skips
					// only that item.
					transferredItem = DesignerHelpers.CopyItemRecursively(reportItem);
					if (transferredItem == null)
						continue;
					if (!RaiseLayoutChanging(LayoutChangeType.ControlAdd, transferredItem.Name, transferredItem, null))
						continue;
				}
				// The item's new position is its drag position relative to the drop glyph,
				// converted to design units exactly when snapping to lines and rounded to the grid
				// otherwise.
				var designerDragOffset = new Point(gridPoint.X - glyphOffset.X, gridPoint.Y - glyphOffset.Y);
				DesignPoint positionOffset;
				if (DesignerHelpers.GetService<IMoveResizeCapture>(itemDesigner.ControlGlyph.Component.Site, "Unable to retrieve IDesignSurfaceConstraintsService").IsSnappingToLine)
				{
					Length x = ConversionService.DisplayXToDesignX(designerDragOffset.X, ComponentLeft.OriginalUnit);
					Length y = ConversionService.DisplayYToDesignY(designerDragOffset.Y, ComponentTop.OriginalUnit);
					positionOffset = new DesignPoint(x, y);
				}
				else
				{
					// узнаем смешение с учетом привязания к сетке
					positionOffset = ConversionService.ToGridPoint(designerDragOffset); 
				}
				// в специально созданном DesignPoint записаны проверенные значения смещения
				var newLocation = itemDesigner.ValidateComponentLocation(positionOffset);
				// устанавливаем новую позицию для перемещаемого элемента (по смешению из позиции дизайнера) 
				transferredItem.Left = newLocation.Left; 
				transferredItem.Top = newLocation.Top; 
				// далее: делаем проверку размера и лишь потом добавляем
				FixLocationAndSize(transferredItem);
				DefaultGlyph.Container.ReportItems.Add(transferredItem);

				// The designer is looked up again because the copied item gets a new one when
				// added to the container.
				itemDesigner = host.GetDesigner(transferredItem) as ReportItemDesigner;

				if (isCut)
					DesignerHelpers.ApplyLocalizationResources(serializedResources, transferredItem, idMap);

				if (itemDesigner != null)
				{
					itemDesigner.SynchronizeWithDesigner();
					RaiseLayoutChanged(isCut ? LayoutChangeType.ControlMove : LayoutChangeType.ControlAdd);
				}
			}
			// Bounds are recomputed once after all items, and the original collection is then
			// selected.
			ValidateBounds();
			if (this.BehaviorService != null)
				this.BehaviorService.Invalidate(this.ControlGlyph.Bounds);

			if (this.SelectionService != null)
				this.SelectionService.SetSelectedComponents(reportItems, System.ComponentModel.Design.SelectionTypes.Replace);

			return true;
		}

		/// <summary>
		/// Perform size check during drag and droping
		/// </summary>
		protected virtual void FixLocationAndSize(ReportItem droppedItem)
		{
			DesignSize designerSize = MaximalSize;
			// if dropped item has been crossed by designer's sizes
			if (droppedItem.Left + droppedItem.Width > designerSize.Width)
				droppedItem.Left = designerSize.Width - droppedItem.Width;	// shift item for horizontal coordinate
			if (droppedItem.Top + droppedItem.Height > designerSize.Height)
				droppedItem.Top = designerSize.Height - droppedItem.Height;	// shift item for vertical coordinate
		}

		/// <summary>
		/// Возвращает положение дизайнера указанного элемента относительно начала координат данного 
		/// дизайнера (верхнего левого угла видимой области).
		/// </summary>
		/// <param name="item">Элемент отчета, положение дизайнера которого необходимо вернуть.</param>
		/// <param name="glyphOffset">Смещение дизайнера относительно положения выделения дизайнера по умолчанию.</param>
		/// <returns>Положение дизайнера данного элемента относительно начала координат данного дизайнера,
		/// для элементов, не имеющих дизайнера, - Point.Empty.
		/// </returns>
		/// <remarks>glyphOffset остается Empty, когда дизайнер является дочерним только для данного (как он сам, так и его содержимое).</remarks>
		public virtual Point GetDesignerPosition(ReportItem item, out Point glyphOffset)
		{
			glyphOffset = Point.Empty;

			if (item == null)
				throw new ArgumentNullException("item");

			ReportItemContainerGlyph g = GetContainerGlyphForItem(item);

			// Point.Empty means either not in any of these containers or no child designer control
			// here, and callers cannot tell which.
			if (g == null)
				return Point.Empty;

			ReportItemDesigner designer = GetItemDesigner(item);

			if (designer == null)
				return Point.Empty;

			glyphOffset = GetGlyphOffset(g);
			return designer.Location;
		}

		/// <summary>
		/// Возвращает положение указанного элемента относительно начала координат данного дизайнера 
		/// (верхнего левого угла видимой области).
		/// </summary>
		/// <param name="item">Элемент отчета, положение которого необходимо вернуть.</param>
		/// <param name="glyphOffset">Смещение дизайнера относительно положения выделения дизайнера по умолчанию.</param>
		/// <returns>Положение данного элемента относительно начала координат данного дизайнера.</returns>
		/// <remarks>glyphOffset остается Empty, когда дизайнер является дочерним только для данного (как он сам, так и его содержимое).</remarks>
		public virtual Point GetComponentPosition(ReportItem item, out Point glyphOffset)
		{
			glyphOffset = Point.Empty;

			if (item == null)
				throw new ArgumentNullException("item");

			ReportItemDesigner designer = GetItemDesigner(item);

			if (designer == null)
				return Point.Empty;

			ReportItemContainerGlyph g = GetContainerGlyphForItem(item);
			if (g != null)
				glyphOffset = GetGlyphOffset(g);

			Point worldPoint = ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
			worldPoint.Offset(glyphOffset.X, glyphOffset.Y);
			return worldPoint;
		}

		/// <summary>
		/// Позиционирует дизайнер <paramref name="item"/> относительно своего контейнера в соответствии с 
		/// положением связанного элемента отчета и, при необходимости, размером дизайнера.
		/// </summary>
		/// <param name="item">Элемент отчета, чей дизайнер должен быть позиционирован.</param>
		/// <param name="position">True, необходимо ли позиционирование по горизонтали и вертикали.</param>
		/// <param name="size">True, если дизайнер <paramref name="item"/> необходимо привести в соответствие с его положением.</param>
		public virtual void RePositionInContainer(ReportItem item, bool position, bool size)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			ReportItemContainerGlyph g = GetContainerGlyphForItem(item);

			if (g == null)
				return;

			ReportItemDesigner designer = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;

			if (designer == null)
				return;

			// Only designers that are direct child controls of this one are repositioned.
			if (!Controls.Contains(designer))
				return;

			Rectangle rect = designer.Bounds;

			if (position)
			{
				Point pt = ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
				Point glyphOffset = GetGlyphOffset(g);
				rect.Location = new Point(glyphOffset.X + pt.X, glyphOffset.Y + pt.Y);
			}

			if (size)
			{
				Size displaySize = ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
				rect.Size = displaySize;
			}
			designer.Bounds = rect;
		}

		/// <summary>
		/// Заменяет одни элемент другим. При этом, старый элемент полностью удаляется 
		/// вместе с его дизайнером.
		/// </summary>
		/// <param name="oldItem">Заменяемый элемент.</param>
		/// <param name="newItem">Новый элемент.</param>
		/// <remarks>
		/// Метод не имеет защиты от случая, когда newItem и oldItem имеют разные 
		/// контейнеры. Проверка равенства совпадения имен элементов также должна быть 
		/// выполнена в коде, вызывающем данный метод.
		/// </remarks>
		public virtual void ReplaceItem(ReportItem oldItem, ReportItem newItem)
		{
			ReportItemContainerGlyph glyph = GetContainerGlyphForItem(oldItem);

			if (glyph == null)
				glyph = this.DefaultGlyph; // default

			if (glyph == null)
				return;

			var host = GetDesignerHost();
			FixedPageDesigner fplParentDesigner = DesignerHelpers.GetFplDesigner(this);
			if (oldItem != null)
			{
				glyph.Container.Delete(oldItem);

				bool oldResources = false;
				// All resources are removed when the item's type or name changes
				bool changeName = newItem == null || oldItem.GetType() != newItem.GetType() || (oldItem.Name != newItem.Name);
				if (fplParentDesigner != null)
				{
					oldResources = fplParentDesigner.RemoveAllResources;
					fplParentDesigner.RemoveAllResources = changeName;
				}

				// The page designer's RemoveAllResources flag is restored in finally, so a failed
				// destroy does not leave it set for later operations.
				try
				{
					host.DestroyRecursively(oldItem, fplParentDesigner, changeName);
				}
				finally
				{
					if (fplParentDesigner != null)
						fplParentDesigner.RemoveAllResources = oldResources;
				}
			}
			if (newItem != null)
			{
				host.SiteReportComponent(newItem);

				// The new item is inserted at its own ZIndex so it keeps the old item's stacking
				// position when the caller copied it.
				glyph.Container.Insert(newItem, newItem.ZIndex);
			}
		}

		/// <summary>
		/// Выполнение определяемых приложением задач, ассоциированных 
		/// с освобождением, высвобождением или сбросом неуправляемых ресурсов.
		/// </summary>
		/// <param name="disposing">
		/// True - высвобождение управляемых и неуправляемых ресурсов, False - 
		/// высвобождение только неуправляемых ресурсов.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Repeat calls return early, so container glyphs are disposed only once.
			if (_isDisposed)
				return;

			try
			{
				if (disposing)
				{
					foreach (Glyph glyph in ContainerGlyphs)
					{
						if (glyph is IDisposable disposableGlyph)
							disposableGlyph.Dispose();
					}
				}
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Calculates glyph location relative to parent Designer position 
		/// </summary>
		internal Point GetGlyphOffset(Glyph g)
		{
			if (g == null)
				return Point.Empty;
			// coordinate offset, requires adjusting for calculations
			var designerWindowCoordinates = this.BehaviorService.ControlToAdornerWindow(this);
			var glyphWindowCoordinates = g.Bounds.Location;
			// Glyph bounds are in adorner-window coordinates; subtracting this designer's
			// adorner-window origin gives the offset inside this designer.
			glyphWindowCoordinates.Offset(-designerWindowCoordinates.X, -designerWindowCoordinates.Y);

			return glyphWindowCoordinates;
		}

		/// <summary>
		/// Returns the Glyph for the given ReportItem, or null if none found. 
		/// </summary>
		protected ReportItemContainerGlyph GetContainerGlyphForItem(ReportItem inItem)
		{
			if (inItem == null)
				return null;

			foreach (ReportItemContainerGlyph glyph in ContainerGlyphs)
			{
				if (glyph.Container.Contains(inItem))
					return glyph;
			}
			return null;
		}

		/// <summary>
		/// See <see cref="System.Windows.Forms.Control.OnControlRemoved"/>.
		/// </summary>
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			if (this.BehaviorService != null)
				this.BehaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);
			base.OnControlRemoved(e);
		}

		/// <summary>
		/// Occurs when the <see cref="P:System.Windows.Forms.Control.Scale" /> method is invoked from the base class.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
		protected override void OnScaleChanged(object source, EventArgs e)
		{
			if (this.ContainerGlyphs != null)
			{
				// OfType skips glyphs that are not container glyphs, unlike the direct casts in
				// the other loops.
				foreach (ReportItemContainerGlyph glyph in this.ContainerGlyphs.OfType<ReportItemContainerGlyph>())
				{
					glyph.Container.UpdateContainedItemVisuals();
				}
			}
			base.OnScaleChanged(source, e);
		}

		private ReportItemDesigner GetItemDesigner(ReportItem item)
		{
			if (!(GetDesignerHost().GetDesigner(item) is ReportItemDesigner designer))
			{
				return null;
			}

			if (!Controls.Contains(designer))
			{
				return null;
			}

			return designer;
		}

		protected ReportDesigner GetReportDesigner()
		{
			var host = GetDesignerHost();
			if (host == null)
				return null;
			if (!(host.RootComponent is PageReport report))
				return null;
			return host.GetDesigner(report.Report) as ReportDesigner;
		}

		/// <summary>
		/// Gliph specified for rendering composite designers
		/// </summary>
		protected internal class ReportItemBodyGlyph : ControlBodyGlyph
		{
			readonly CompositeReportItemDesignerBase designer;
			public ReportItemBodyGlyph(BehaviorService behaviorService, CompositeReportItemDesignerBase owner)
				: base(behaviorService, owner, null)
			{
				if (owner == null) throw new ArgumentNullException("designer");
				this.designer = owner;
				this.Behavior = new CompositeResizeBehavior();
			}

			/// <summary>
			/// See <see cref="P:Glyph.Paint" />.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (!PaintSelectionOnly(pe))
				{
					var state = pe.Graphics.Save();
					try
					{
						// Exclude all container glyphs from paiting
						foreach (Glyph containerGlyph in designer.ContainerGlyphs)
							pe.Graphics.SetClip(containerGlyph.Bounds, CombineMode.Exclude);
						// Skip painting when the body is fully covered by container glyphs
						if (pe.Graphics.Clip.IsVisible(ControlBounds))
						{
							using (Brush brush = GetBackgroundBrush())
							{
								pe.Graphics.FillRectangle(brush, this.ControlBounds);
							}
						}
					}
					finally
					{
						// Restoring the saved state puts the clip back before the base glyph
						// paints the selection.
						pe.Graphics.Restore(state);
					}
				}
				base.Paint(pe);
			}

			private static Brush GetBackgroundBrush()
			{
				return new SolidBrush(SystemColors.Window);
			}
		}

		private sealed class CompositeActionList : DesignerActionListBase
		{
			private readonly CompositeReportItemDesignerBase designer;

			public CompositeActionList(CompositeReportItemDesignerBase designer) : base(designer)
			{
				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var actionItems = new DesignerActionItemCollection();

				if (designer.ReportItem != null)
				{
					Type type = designer.ReportItem.GetType();
					foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
					{
						if (!ReportComponentDesigner.IsDesignerProperty(pd, type))
							continue;
						// Properties declared on composite designers are bound to this designer
						// and all others to the report item, so each action edits the object that
						// owns the property.
						var component = !typeof(CompositeReportItemDesignerBase).IsAssignableFrom(pd.ComponentType) 
							? (IComponent) designer.ReportItem 
							: designer;
						actionItems.Add(new PropertyActionItem(pd, component));
					}
				}
				InferCommandItems(this, actionItems);

				return actionItems;
			}
		}
	}
}
