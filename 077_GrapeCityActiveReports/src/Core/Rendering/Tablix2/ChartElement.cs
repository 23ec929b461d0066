using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  /// <summary>
  /// Представляет собой основу для слоёв метафайла и должен быть полностью
  /// совместим с интерфейсом IDrawingItem из иерархии MetaObject'ов
  /// </summary>
  internal abstract class ChartElement : MouseHandledObject
  {
        /// <summary>
        /// A public field, not a property, so it cannot be data-bound or intercepted.
        /// </summary>
        public bool Visible = true;
        /// <summary>
        /// Инициализация перед отрисовкой метафайла.
        /// </summary>
        /// <param name="device">Устройство рисования</param>
    public abstract void Prepare(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device);

    /// <summary>
    /// Рисует часть собственного метафайла на устройстве. Не выполняет преобразований устройства.
    /// </summary>
    /// <param name="device">Устройство рисования</param> 
    /// <param name="measurementsContext">Контекст задания размера - используется для вычисления шрифтов.</param> 
    public abstract void Draw(GrapeCity.ActiveReports.Core.Rendering.Tablix2.DrawingDevice device,
      GrapeCity.ActiveReports.Core.Rendering.Tablix2.MeasurementContext measurementsContext);

    /// <summary>
    /// Задает размеры визуального прямоугольника рисования и устанавливает доступные для рисования размеры.
    /// </summary>
    /// <param name="device">При необходимости для сдвига и измерения устройства, на котором будет вызвана процедура рисования Draw.
    /// ВНИМАНИЕ: этот класс не выполняет покадрового рисования, поэтому device нуждается в этом.</param>
    /// <param name="rc">Выделенный под рисования прямоугольник. В нём должны быть размещены различные компоненты типа осей, легенды, шрифты и тд.</param>
    /// <remarks>Компоненты должны рисовать на всей площади.</remarks>
    public virtual void SetBoundRect(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device, System.Drawing.RectangleF rc)
    {
      // The base only stores the rectangle; overrides shrink it or fit content before or after
      // calling it.
      m_boundRect = rc;
    }

    /// <summary>
    /// Установленный прямоугольник рисования.
    /// </summary>
    public System.Drawing.RectangleF BoundRect
    {
      get { return m_boundRect; }
    }
    /// <summary>
    /// Zero-sized until SetBoundRect is first called, so drawing before layout covers no area.
    /// </summary>
    private System.Drawing.RectangleF m_boundRect = new System.Drawing.RectangleF(0, 0, 0, 0);
  }
}
