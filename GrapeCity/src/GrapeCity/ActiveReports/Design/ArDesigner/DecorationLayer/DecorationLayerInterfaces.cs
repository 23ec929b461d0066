/*
 * Declares contracts for decoration layers. A site creates and removes layers and invalidates
 * screen rectangles. A layer holds DecorationItem objects and renders them onto a Graphics. An
 * item paints itself and adds its screen area to an invalid-area container.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Properties;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
  internal interface IDecorationLayer : IDisposable
  {
    void Add<T>(T item) where T : DecorationItem;
    void Remove<T>(T item) where T : DecorationItem;
    void Render(Graphics graphics);

    void Clear();
  }

  /// <summary>
  /// Bit flags: Size (0x03) combines Height and Width, and Sides (0x3C) combines the four edge
  /// bits.
  /// </summary>
  [FlagsAttribute]
  internal enum LocationHelperType
  {
    None = 0x00,
    Height = 0x01,
    Width = 0x02,
    Size = Height | Width,
    Left = 0x04,
    Right = 0x08,
    Top = 0x10,
    Bottom = 0x20,
    Sides = Left | Right | Top | Bottom
  }

  internal interface IDecorationLayerSite
  {
    void Invalidate(Rectangle rectangle);
    IDecorationLayer CreateDecorationLayer();
    void RemoveDecorationLayer(IDecorationLayer layer);
  }

  internal interface IDecorationItem
  {
    void PaintImpl(Graphics graphics);
    void UpdateScreenArea(IInvalidAreaContainer container);
  }

  internal interface IInvalidAreaContainer
  {
    void AddRectangle(Rectangle rect);
  }
}
