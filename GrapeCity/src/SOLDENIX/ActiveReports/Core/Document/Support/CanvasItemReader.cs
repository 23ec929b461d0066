/*
 * Turns one record of a page's canvas stream into a canvas item and adds it to the page's
 * collection. ReadCanvasItem reads the record header to get the item type and body length. It
 * sends resource records straight into the page's resource store, and otherwise lets
 * CreateCanvasItem dispatch on the type to the matching item class's reader. A record of an
 * unrecognised type is skipped by its length so the next record can still be read. Successive
 * calls also pass along a flag that turns true once an evaluation start or end record has been
 * seen.
 */
using System;
using System.Linq;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
  /// <summary>
  /// Provides methods to implement <see cref="CanvasItemCollection"/> serialization/deserialization.
  /// </summary>
  internal static class CanvasItemReader
  {
    /// <summary>
    /// Creates a <see cref="CanvasItem"/> according to the passed parameters.
    /// </summary>
    /// <param name="page">A page the canvas item belongs to.</param>
    /// <param name="cit">A type of a canvas item.</param>
    /// <param name="rdr">A reader object with which <see cref="CanvasItem"/> should be read.</param>
    /// <param name="filever">A secure document file version.</param>
    /// <param name="sz">A size of a canvas item.</param>
    /// <param name="imageConverterService">A service used to convert images.</param>
    /// <returns>The created canvas item, or null if the item type is unknown.</returns>
    private static CanvasItem CreateCanvasItem(Page page, CanvasType cit, BinaryReader rdr, short filever, int sz, IImageConverterService imageConverterService)
    {
      // Each case must consume exactly the record body, since the next record's header is read
      // from wherever this leaves the stream. Most readers take only the reader and the file
      // version. Types that share one class, such as the alignment, direction, back style, clip
      // and word wrap groups, also pass cit so the class knows which variant it is.
      switch (cit)
      {
        case CanvasType.SVG:
          return SVG.CreateRead(rdr, filever);
        case CanvasType.LineItem:
          return LineItem.CreateRead(rdr, filever);
        case CanvasType.Rect:
          return Rect.CreateRead(rdr, filever);
        case CanvasType.ForeColor:
          return ForeColor.CreateRead(rdr, filever);
        case CanvasType.BackColor:
          return BackColor.CreateRead(rdr, filever);
        case CanvasType.TextOut:
          return TextOut.CreateRead(rdr, filever);
        case CanvasType.DrawText:
          return DrawText.CreateRead(rdr, filever);
        case CanvasType.DrawText2:
          return DrawText2.CreateRead(rdr, filever);
        case CanvasType.InputFieldText:
          return InputFieldTextItem.CreateRead(rdr, filever);
        case CanvasType.InputFieldCheckBox:
          return InputFieldCheckBoxItem.CreateRead(rdr, filever);
        case CanvasType.InputFieldTabIndex:
          return InputFieldTabIndexItem.CreateRead(rdr, filever);
        case CanvasType.SelectFont:
          return SelectFont.CreateRead(rdr, filever);
        case CanvasType.TextAngle:
          return TextAngle.CreateRead(rdr, filever);
        case CanvasType.AlignLeft:
        case CanvasType.AlignRight:
        case CanvasType.AlignCenter:
        case CanvasType.AlignTop:
        case CanvasType.AlignMiddle:
        case CanvasType.AlignBottom:
        case CanvasType.AlignJustify:
        case CanvasType.JustifyDistribute:
        case CanvasType.JustifyDistributeAllLines:
          return Align.Read(rdr, cit, filever);
        case CanvasType.LeftToRight:
        case CanvasType.RightToLeft:
          return RTL.Read(rdr, cit, filever);
        case CanvasType.PenStyle:
          return PenStyle.CreateRead(rdr, filever);
        case CanvasType.Border:
          return BorderItem.CreateRead(rdr, filever);
        case CanvasType.PenWidth:
          return PenWidth.CreateRead(rdr, filever);
        case CanvasType.BackStyleTransparent:
        case CanvasType.BackStyleOpaque:
          return BackStyle.Read(rdr, cit, filever);
        case CanvasType.Ellipse:
          return Ellipse.CreateRead(rdr, filever);
        case CanvasType.RoundRect:
          return RoundRect.CreateRead(rdr, filever);
        case CanvasType.FillRect:
          return FillRect.CreateRead(rdr, filever);
        case CanvasType.IntersectClip:
          return IntersectClip.CreateRead(rdr, filever);
        case CanvasType.PushClipRect:
        case CanvasType.PopClipRect:
          return ClipRect.Read(rdr, cit, filever);
        case CanvasType.ResetContext:
          return ResetContext.CreateRead(rdr, filever);
        case CanvasType.Extension:
          return ExtensionItem.CreateRead(rdr, filever);
        case CanvasType.DrawTextLink:
          // A text link is read first and then passed to TextInfoItem.ReadSafe; if that returns an
          // item, that item replaces the link, and otherwise the link itself is returned.
          DrawTextLink dtl = DrawTextLink.CreateRead(rdr, filever);
          return TextInfoItem.ReadSafe(dtl, filever) ?? (CanvasItem)dtl;
        case CanvasType.EnhMeta:
          // Metafile and image readers also receive the page and the image converter service,
          // which the other item types are not given.
          return EnhMeta.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.EnhMetaLink:
          return EnhMetaLink.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.WordWrapOn:
        case CanvasType.WordWrapOff:
          return WordWrap.Read(rdr, cit, filever);
        case CanvasType.JPEG:
          return JPEGImage.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.JPEGLink:
          return JPEGLink.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.PING:
          return PngImage.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.PINGLink:
          return PngLink.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.GIF:
          return GifImage.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.GIFLink:
          return GifLink.CreateRead(rdr, filever, page, imageConverterService);
        case CanvasType.Table:
          return Table.CreateRead(rdr, filever, imageConverterService);
        case CanvasType.ControlInfo:
          return ControlInfo.CreateRead(rdr, filever);
        case CanvasType.ControlInfoEnd:
          return ControlInfoEnd.CreateRead(rdr, filever);
        case CanvasType.SectionInfo:
          return SectionInfo.CreateRead(rdr, filever);
        case CanvasType.SectionInfoEnd:
          return SectionInfoEnd.CreateRead(rdr, filever);
        case CanvasType.VerticalText:
          return VerticalText.CreateRead(rdr, filever);
        case CanvasType.EvaluationStart:
          return EvaluationStart.CreateRead(rdr, filever);
        case CanvasType.EvaluationEnd:
          return EvaluationEnd.CreateRead(rdr, filever);
        case CanvasType.SetCharacterSpacing:
          return SetCharacterSpacing.CreateRead(rdr, filever);
        case CanvasType.SetScaleX:
          return SetScaleX.CreateRead(rdr, filever);
        case CanvasType.SetLineSpacing:
          return SetLineSpacing.CreateRead(rdr, filever);
        case CanvasType.SetPadding:
          return SetPadding.CreateRead(rdr, filever);
        case CanvasType.TextRenderHint:
          // These two types are read through ReadContents and are given no file version.
          return TextRenderHintItem.ReadContents(rdr);
        case CanvasType.TabStops:
          return TabStopsItem.CreateRead(rdr, filever);
        case CanvasType.WrapMode:
          return WrapModeItem.ReadContents(rdr);
        case CanvasType.TextInfo:
          // The text info reader is the only one that receives the record length sz.
          return TextInfoItem.CreateRead(rdr, filever, sz);
        case CanvasType.RoundRectEx:
          return RoundRectEx.CreateRead(rdr, filever);
        case CanvasType.TextBoundsRange:
          return TextBoundsRange.CreateRead(rdr, filever);
      }

      // This is reached only for a type with no case above. A non-negative length lets the body be
      // skipped so that reading goes on with the next record. A negative length means the end of
      // this record cannot be found, so reading stops with an exception. For example, an unknown
      // type with sz 12 consumes 12 bytes and yields null.
      if (sz < 0)
        throw new ApplicationException("Unknown canvas item with unknown length");
      else
        rdr.ReadBytes(sz);

      return null;
    }

    /// <summary>
    /// Reads a canvas item into the <see cref="CanvasItemCollection"/> from the specified reader.
    /// </summary>
    /// <param name="cic">A canvas item collection.</param>
    /// <param name="rdr">A reader object with which a canvas item should be read.</param>
    /// <param name="filever">A secure document file version.</param>
    /// <param name="isEndEvaluationFound">Whether an "end evaluation" item has been found before.</param>
    /// <param name="imageConverterService">A service used to convert images.</param>
    /// <returns>True if an "end evaluation" item has been found; otherwise false.</returns>
    internal static bool ReadCanvasItem(this CanvasItemCollection cic, BinaryReader rdr, short filever, bool isEndEvaluationFound, IImageConverterService imageConverterService)
    {
      // The flag starts from the caller's value, so once it is true it stays true in every later
      // call that is given it back.
      bool endEvaluationFound = isEndEvaluationFound;
  GrapeCity.ActiveReports.Document.Section.CanvasType cit;
      int sz;
      CanvasItem.ReadCanvasItemType(rdr, out cit, out sz);
      // Resource records go into the page's resource store and never become canvas items, and the
      // flag is returned unchanged.
      if (cit == CanvasType.Resource)
      {
        cic.Page.Resources.ReadResourceData(rdr);
        return endEvaluationFound;
      }
      CanvasItem ci = CreateCanvasItem(cic.Page, cit, rdr, filever, sz, imageConverterService);
      // A null result, as from an unknown type, adds nothing to the collection.
      if (null != ci)
      {
        cic.Add(ci);
      }

      // && binds tighter than ||, so this reads as "start, or end while the flag is still false".
      // When the flag is already true the assignment would change nothing, so either an evaluation
      // start or an evaluation end record leaves the result true.
      if(cit == CanvasType.EvaluationStart || cit == CanvasType.EvaluationEnd && !endEvaluationFound)
      {
        endEvaluationFound = true;
      }

      return  endEvaluationFound;
    }
  }
}
