using System;
using System.Drawing;
using System.ComponentModel;


#nullable disable

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
  // Сводка:
  //     Задает данные событий, связанных с размером сетки.
  [ToolboxItem(false)]
  internal class GridSizeEventArgs : EventArgs
  {
    /// <summary>
    /// Holds the size in cells: Width is columns, Height is rows.
    /// </summary>
    private Size amrtNewGridSize;

    // Сводка:
    //     Создает новый экземпляр класса GridSizeEventArgs.
    //
    // Параметры:
    //   newGridSize:
    //     Новый размер сетки.
    public GridSizeEventArgs(Size newGridSize)
    {
      // A Size is a value type, so later changes to the selection do not affect this instance.
      amrtNewGridSize = newGridSize;
    }

    // Сводка:
    //     Возвращает размер сетки.
    //
    // Возврация:
    //     Размер сетки (ширину и высоту), в ячейках.
    public Size NewGridSize
    {
      get { return amrtNewGridSize; }
    }
  }
}
