/*
 * Converts one report page's canvas drawing stream into a PageItemCollection of text, back-color,
 * border and image items for the Excel exporter. The entry point creates a factory, builds an
 * ExportContext, and walks the canvas items in order. Every item first updates the shared context
 * state, such as font, colors, clip stack and alignment, and drawing items are then turned into
 * page items using that state. Fields carry state between neighbouring items: a border seen just
 * ahead of a text or image is attached to it, and the following Border item is skipped. Rich-text
 * runs are gathered into one text, and each table cell is handled by its own nested factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Tweaks;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Document;
using IImage = GrapeCity.Documents.Drawing.IImage;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
  /// <summary>
  /// Page item factory; creating page items from a report page.
  /// </summary>
  internal sealed class PageItemFactory
  {
    #region variables
    /// <summary>
    /// Border found just ahead of the current item. The next text, image or input field attaches it
    /// to its own page item instead of exporting it as a separate border.
    /// </summary>
    private Border _upcomingBorder;
    /// <summary>
    /// Set when a text, image or table has already taken _upcomingBorder, so that the next Border
    /// canvas item is dropped rather than exported twice.
    /// </summary>
    private bool _eatNextBorderItem;
    /// <summary>
    /// True while the DrawText items of a RichText control are being collected into one text. It
    /// only becomes true when cell merging is allowed.
    /// </summary>
    private bool _isRichTextProcessing;
    /// <summary>
    /// Newline-joined hyperlinks of the collected rich-text items. They are reset together with
    /// _rtbItemText and _rtbBounds when the run is flushed.
    /// </summary>
    private string _rtbHyperLink = string.Empty;
    private string _rtbItemText = string.Empty;
    private RectangleF _rtbBounds = RectangleF.Empty;
    /// <summary>
    /// Drawing state (colors, font, clip, alignment, control type) that every canvas item updates.
    /// It is created in ProcessPageItems, so it is null until that has run.
    /// </summary>
    private ExportContext _outputContext;
    private readonly IFilteredPage _page;
    /// <summary>
    /// Output list. It is created in ProcessPageItems, and every process method appends to it or
    /// removes its last item.
    /// </summary>
    private PageItemCollection _pageItems;
    private readonly ITextLayoutService _textService;
    private readonly IImageConverterService _imageConverterService;
    private readonly IDocumentFontsFactory _fonts;
    private readonly XlsExportSettings _exportSettings;
    private Table _currentTable;
    /// <summary>
    /// Formatting info from the latest TextInfo item. RecoverBoundsWithFormat uses it, and it is
    /// cleared at ControlInfoEnd so that it does not leak into the next control.
    /// </summary>
    private TextInfoItem _textInfo;
    /// <summary>
    /// Points per inch. Border offsets are in points, while bounds are in inches, so offsets are
    /// divided by this value.
    /// </summary>
    private const float INCHTOPOINT = 72F;
    /// <summary>
    /// Set by JustifyDistributeAllLines. Any explicit horizontal alignment item or
    /// JustifyDistribute clears it.
    /// </summary>
    private bool _isDistributeAllLines;
    /// <summary>
    /// Converted image streams keyed by the canvas item's InnerKey. Nested table-cell factories
    /// share the same dictionary, so each image is converted only once per export call.
    /// </summary>
    private IDictionary<int, MemoryStream> _imagesData;

    /// <summary>
    /// Caches a CultureInfo per culture id, so repeated formatted text boxes do not construct a new
    /// culture each time.
    /// </summary>
    private readonly IDictionary<int, CultureInfo> _cultures = new Dictionary<int, CultureInfo>();

    // border extents on each line style
    private static readonly float[] _offsetForBorderStyle = new[]
                                                              {
                                                                0f, 0.25f, 0.25f, 0.25f, 0.25f, 0.25f, 0.25f, 0.5f, 0.5f,
                                                                0.5f, 0.5f, 0.5f, 0.5f, 0.75f
                                                              };
    #endregion

    #region constructors
    /// <summary>
    /// The constructor is private. Instances come from PageItemsFromPage or from ProcessPageCell,
    /// and both set _imagesData through an initializer.
    /// </summary>
    private PageItemFactory(IFilteredPage page, ITextLayoutService textService,
                           IImageConverterService imageConverterService, IDocumentFontsFactory fonts, XlsExportSettings exportSettings)
    {
      _page = page;
      _textService = textService;
      _imageConverterService = imageConverterService;
      _fonts = fonts;
      _exportSettings = exportSettings;
    }
    #endregion

    /// <summary>
    /// Returns an empty collection for a null page. Otherwise it builds a factory and runs a single
    /// pass over the page's canvas items.
    /// </summary>
    internal static PageItemCollection
      PageItemsFromPage(IFilteredPage page, ITextLayoutService textService,
    IImageConverterService imageConverterService, IDocumentFontsFactory fonts, XlsExportSettings exportSettings,
    IDictionary<int, MemoryStream> imageData, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
    {
      if (page == null)
        return new PageItemCollection();
      var factory = new PageItemFactory(page, textService, imageConverterService, fonts, exportSettings) { _imagesData = imageData };
      return factory.ProcessPageItems(fontResolver, compatibilityMode);
    }

    /// <summary>
    /// Writes the page's evaluation messages as one red Arial 8 text item at EvaluationBounds. The
    /// context is reset first, so leftover state from the last drawn control does not affect the
    /// message.
    /// </summary>
    private void AddEvaluationMessage()
    {
      _outputContext.Reset();
      _outputContext.ForeColor = Color.Red;
      _outputContext.Font = new Document.Drawing.Font("Arial", 8, Document.Drawing.FontStyle.Regular);
      string message = string.Empty;
      // Joins the messages with CRLF, e.g. "A" and "B" become "A\r\nB". An empty message list
      // yields an empty string.
      foreach (string msg in _page.EvaluationMessage)
      {
        if (message == string.Empty)
          message = msg;
        else
          message = message + "\r\n" + msg;
      }

      // clipText is false here, so the message stays one item even when it has line breaks.
      ProcessTextItem(_page.EvaluationBounds, message, string.Empty, false, _pageItems);
    }

    /// <summary>
    /// Top-level pass: creates the output list and context, processes the canvas stream, and then
    /// appends the evaluation message if the page is an evaluation page.
    /// </summary>
    private PageItemCollection ProcessPageItems(IFontResolver fontResolver, CompatibilityModes compatibilityMode)
    {
      _pageItems = new PageItemCollection();
      var pageEnumerator = new CanvasEnumerator(_page.CanvasItems);
      _outputContext = new ExportContext(_page, fontResolver, compatibilityMode);
      ProcessPageItems(pageEnumerator, fontResolver, compatibilityMode);

      if (_page.IsEval)
        AddEvaluationMessage();

      return _pageItems;
    }

    /// <summary>
    /// Main dispatch loop. Each item first updates the context, then the border look-ahead is
    /// refreshed, and then the item is converted by its type. Some types consume extra items from
    /// the enumerator, such as picture and barcode controls.
    /// </summary>
    private void ProcessPageItems(IPeekableCanvasItemEnumerator pObjects, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
    {
      var barcodeReplaceFilter = new BarcodeReplaceFilter(_page, _fonts);
      while (pObjects.MoveNext())
      {
        var ci = pObjects.Current;
        // Context items such as fonts, colors and clip take effect here for every item. The state
        // cases in the switch below therefore do nothing.
        ProcessContextItem(ci);
        barcodeReplaceFilter.UpdateContext(ci);
        
        // Outside rich text the look-ahead border is cleared for each item. Inside a rich-text run
        // it is kept, so the first border found applies to the whole aggregated text.
        if (!_isRichTextProcessing)
          _upcomingBorder = null;

        if (_isRichTextProcessing && _upcomingBorder == null || !_isRichTextProcessing)
          XlsExportTools.IsBorderDirectlyAhead(pObjects, out _upcomingBorder);

        switch (ci.Type)
        {
          case CanvasType.LineItem:
            ProcessLine((LineItem)ci);
            break;

          case CanvasType.DrawText:
          case CanvasType.DrawText2:
          case CanvasType.DrawTextLink:
            if (_isRichTextProcessing) 
              AggregateTextItem(ci);
            else
              ProcessTextItem(ci);
            break;

          case CanvasType.Rect:
            // A rectangle that clips entirely away, or that has a transparent back color or back
            // style, produces no item.
            RectangleF ciRc = ((Rect) ci).Bounds;
            if (_outputContext.IsClipActive && !CanvasUtils.ClipShapeBounds(ref ciRc, _outputContext.ClipRect))
              continue;
            if (_outputContext.BackColor == Color.Transparent || _outputContext.BackStyleTransparent)
              continue;
            Rect rect = ci as Rect;
            PageItem item = new PageItemBackColor(ciRc, _outputContext, rect.Bounds);

            // With the IgnoreColors tweak the back-color item is built but not added.
            if (TweakTools.IsTweakSet(TweakFlags.IgnoreColors,_exportSettings.Tweak))
              break;

            _pageItems.Add(item);
            break;

          case CanvasType.TextInfo:
            _textInfo = (TextInfoItem)ci;
            break;

          case CanvasType.JustifyDistributeAllLines:
            _isDistributeAllLines = true;
            break;

          case CanvasType.JustifyDistribute:
            _isDistributeAllLines = false;
            break;

          case CanvasType.SetCharacterSpacing:
            _outputContext.CharacterSpacing = ((SetCharacterSpacing)ci).CharacterSpacing;
            break;

          case CanvasType.SVG:
            ProcessSvgItem(ci);
            break;

          // These items were already applied by ProcessContextItem at the top of the loop.
          case CanvasType.PenStyle:
          case CanvasType.SelectFont:
          case CanvasType.IntersectClip:
          case CanvasType.PushClipRect:
          case CanvasType.PopClipRect:
          case CanvasType.AlignLeft:
          case CanvasType.AlignCenter:
          case CanvasType.AlignRight:
          case CanvasType.AlignJustify:
          case CanvasType.AlignTop:
          case CanvasType.AlignMiddle:
          case CanvasType.AlignBottom:
          case CanvasType.PenWidth:
          case CanvasType.ForeColor:
          case CanvasType.BackColor:
          case CanvasType.TextAngle:
          case CanvasType.BackStyleTransparent:
          case CanvasType.BackStyleOpaque:
          case CanvasType.ResetContext:
          case CanvasType.RightToLeft:
          case CanvasType.LeftToRight:
          case CanvasType.SetLineSpacing:
            break;
          case CanvasType.Border:

            // A border already attached to the preceding text, image or table is skipped here, and
            // the flag is cleared so that only one Border item is consumed.
            if (_eatNextBorderItem)
            {
              _eatNextBorderItem = false;
              continue;
            }
            // Inside a rich-text run borders are not exported on their own. The look-ahead border
            // goes to the aggregated text instead.
            if (_isRichTextProcessing)
              continue;
            ProcessBorder((BorderItem)ci);
            break;

          case CanvasType.EnhMeta:
          case CanvasType.EnhMetaLink:
          case CanvasType.JPEG:
          case CanvasType.JPEGLink:
          case CanvasType.PING:
          case CanvasType.PINGLink:
          case CanvasType.GIF:
          case CanvasType.GIFLink:

            ProcessImageItem(ci);
            break;

          case CanvasType.ControlInfo:

            // Records the control type and name in the context before dispatching on it.
            ProcessSectionControlInfo(ci);
            var ctrlInfo = ci as ControlInfo;
            if (ctrlInfo == null)
              break;

            switch (ctrlInfo.ControlType)
            {
              case ControlType.Picture:
                // Consumes the whole picture control, up to ControlInfoEnd, from the shared
                // enumerator.
                ProcessPictureControl(pObjects);
                break;
              case ControlType.RichText:
                // Rich-text aggregation starts only when cell merging is enabled. Otherwise its
                // text items are exported one by one.
                _isRichTextProcessing = _exportSettings.CanUseCellMerging;
                break;
              case ControlType.Barcode:
                // The filter reads the barcode's canvas items from the enumerator and returns
                // image data for them. The callback keeps the context current for every consumed
                // item except BackColor. When the filter returns null, no image is added.
                MemoryStream stmData = barcodeReplaceFilter.FilterCanvasItems(pObjects, 192, ciTemp =>
                {
                  if (ciTemp.Type != CanvasType.BackColor)
                    ProcessContextItem(ciTemp);
                });
                if (stmData != null)
                  ProcessImageItem(stmData, ctrlInfo.Bounds, new ImageFormat());
                // Clears any TextInfo so the barcode's formatting does not affect later text.
                _textInfo = null;
                break;
            }
            break;

          case CanvasType.FillRect:

            FillRect fillRect = ci as FillRect;
            RectangleF rectF = fillRect.Bounds;

            // Unlike Rect, FillRect is exported even with a transparent back style. Only full
            // clipping or the IgnoreColors tweak suppresses it.
            if (_outputContext.IsClipActive && !CanvasUtils.ClipShapeBounds(ref rectF, _outputContext.ClipRect))
              break;

            PageItem itemToAdd = new PageItemBackColor(rectF, _outputContext, fillRect.Bounds);
            if (TweakTools.IsTweakSet(TweakFlags.IgnoreColors, _exportSettings.Tweak))
              break;

            _pageItems.Add(itemToAdd);
            break;

          case CanvasType.InputFieldText:
          case CanvasType.InputFieldCheckBox:

            // Input fields become a back-color item plus a text item. The field's own border,
            // dashed or otherwise solid, is set as the upcoming border so that the text item
            // carries it.
            var inputFieldItem = ci as InputFieldItem;

            var rectBackColor = new PageItemBackColor(inputFieldItem.Bounds, _outputContext, inputFieldItem.Bounds);
            if (!TweakTools.IsTweakSet(TweakFlags.IgnoreColors, _exportSettings.Tweak))
              _pageItems.Add(rectBackColor);

            var border = new Border
            {
              Color = inputFieldItem.BorderColor,
              Style = inputFieldItem.BorderStyle == InputBorderStyle.Dashed 
              ? BorderLineStyle.Dash : BorderLineStyle.Solid 
            };
            _upcomingBorder = border;
            
            if (inputFieldItem is InputFieldTextItem fieldItemText)
            {
              ProcessTextItem(inputFieldItem.Bounds, fieldItemText.Text, string.Empty, true, _pageItems);
            }
            else if (inputFieldItem is InputFieldCheckBoxItem inputFieldCheckBoxItem)
            {
              // A checked checkbox is exported as a check-mark character, and an unchecked one as
              // empty text.
              ProcessTextItem(inputFieldItem.Bounds, inputFieldCheckBoxItem.Checked ? "✔" : "", string.Empty, true, _pageItems);
            }
            break;

          case CanvasType.Table:
            // If a border lies just ahead, the next Border item is dropped when the table is
            // reached.
            if (_upcomingBorder != null)
              _eatNextBorderItem = true;
            ProcessTable((Table)ci, fontResolver, compatibilityMode);
            break;

          case CanvasType.VerticalText:
            _outputContext.VerticalText = ((VerticalText)ci).IsVerticalText;
            break;
          case CanvasType.SectionInfo:
          case CanvasType.ControlInfoEnd:
          case CanvasType.SectionInfoEnd:
            // End markers flush a pending rich-text run into one text item. TrimStart removes the
            // leading "\n" that AggregateTextItem puts before the first piece. The run state is
            // then reset.
            if (_isRichTextProcessing)
            {
              ProcessTextItem(_rtbBounds, _rtbItemText.TrimStart('\n'), _rtbHyperLink, true, _pageItems);
              _isRichTextProcessing = false;
              _rtbBounds = RectangleF.Empty;
              _rtbItemText = String.Empty;
              _rtbHyperLink = String.Empty;
            }
            ProcessSectionControlInfo(ci);
            break;
        }
      }
    }

    /// <summary>
    /// Reads the items from the picture's ControlInfo up to and including ControlInfoEnd into a
    /// separate list, which also advances the outer enumerator past them. It then replays that list
    /// to build one image item sized to the control bounds.
    /// </summary>
    private void ProcessPictureControl(IPeekableCanvasItemEnumerator enumerator)
    {
      var ci = enumerator.Current;
      if (ci.Type != CanvasType.ControlInfo)
        return;

      var ctrlInfo = (ControlInfo)ci;
      RectangleF bounds = ctrlInfo.Bounds;

      var collection = new Collection<CanvasItem> { ctrlInfo };
      while (enumerator.MoveNext())
      {
        var item = enumerator.Current;
        collection.Add(item);
        if (CanvasType.ControlInfoEnd == item.Type)
          break;
      }

      var dataEnumerator = new CanvasEnumerator(collection);
      var imageFormat = new ImageFormat();
      CanvasItem canvasItem = null;
      BorderItem borderItem = null;
      // Clears the outer look-ahead. Only a Border inside the picture control is attached to the
      // picture.
      _upcomingBorder = null;
      while (dataEnumerator.MoveNext())
      {
        var item = dataEnumerator.Current;
        ProcessContextItem(item);
        switch (item.Type)
        {
          case CanvasType.Border:
            borderItem = (BorderItem)item;
            _upcomingBorder = borderItem.InternalBorder;
            break;

          case CanvasType.EnhMeta:
          case CanvasType.EnhMetaLink:
          case CanvasType.JPEG:
          case CanvasType.JPEGLink:
          case CanvasType.PING:
          case CanvasType.PINGLink:
          case CanvasType.GIF:
          case CanvasType.GIFLink:
            // If the control holds several image items, the last one is used.
            canvasItem = item;
            break;

          case CanvasType.SVG:
            ProcessSvgItem(item);
            break;

          case CanvasType.LineItem:
            // A LineItem inside the picture supplies the frame line color, style and width from
            // the current context.
            imageFormat.LineColor = _outputContext.ForeColor;
            imageFormat.LineStyle = _outputContext.PenStyle;
            imageFormat.LineWidth = _outputContext.PenThickness;
            break;

          case CanvasType.FillRect:
            imageFormat.HasBackColor = true;
            imageFormat.BackColor = _outputContext.BackColor;
            break;
        }
      }
      // The output area is the control's bounds, whatever the image's own bounds are.
      imageFormat.HasOutBounds = true;
      imageFormat.OutBounds = bounds;

      if (canvasItem != null)
      {
        ProcessImageItem(canvasItem, imageFormat);
        return;
      }
      // A picture with no image but with a border is exported as a plain border.
      if (borderItem != null)
      {
        ProcessBorder(borderItem);
      }
    }
    #region state items

    /// <summary>
    /// Applies a state-changing canvas item to _outputContext. Items of other types are ignored, so
    /// calling it for every item is harmless.
    /// </summary>
    private void ProcessContextItem(CanvasItem canvasItem)
    {
      CanvasType type = canvasItem.Type;

      switch (type)
      {
        #region context items

        case CanvasType.ResetContext:
          _outputContext.Reset();
          break;

        case CanvasType.IntersectClip:
          IntersectClip clip = (IntersectClip)canvasItem;
          _outputContext.IntersectClipRect(clip.Rectangle);
          break;

        case CanvasType.PushClipRect:
          _outputContext.PushClipRect();
          break;

        case CanvasType.PopClipRect:
          _outputContext.PopClipRect();
          break;

        case CanvasType.SelectFont:
          SelectFont sf = (SelectFont)canvasItem;
          _outputContext.SelectFont(sf.FontIndex);
          // After the font index changes, the family name is resolved again through the context.
          _outputContext.ResolveCurrentFontFamilyName();
          break;

        case CanvasType.AlignLeft:
          // Each explicit horizontal alignment cancels distribute-all-lines justification.
          _outputContext.TextAlignment = TextAlignment.Left;
          _isDistributeAllLines = false;
          break;

        case CanvasType.AlignRight:
          _outputContext.TextAlignment = TextAlignment.Right;
          _isDistributeAllLines = false;
          break;

        case CanvasType.AlignCenter:
          _outputContext.TextAlignment = TextAlignment.Center;
          _isDistributeAllLines = false;
          break;

        case CanvasType.AlignJustify:
          _outputContext.TextAlignment = TextAlignment.Justify;
          _isDistributeAllLines = false;
          break;

        case CanvasType.AlignMiddle:
          _outputContext.VerticalTextAlignment = VerticalTextAlignment.Middle;
          break;

        case CanvasType.AlignBottom:
          _outputContext.VerticalTextAlignment = VerticalTextAlignment.Bottom;
          break;

        case CanvasType.AlignTop:
          _outputContext.VerticalTextAlignment = VerticalTextAlignment.Top;
          break;

        case CanvasType.PenWidth:
          PenWidth penWidth = (PenWidth)canvasItem;
          _outputContext.PenThickness = penWidth.PenThickness;
          break;
        case CanvasType.PenStyle:
          PenStyle penStyle = (PenStyle)canvasItem;
          _outputContext.PenStyle = penStyle.Style;
          break;
        case CanvasType.ForeColor:
          ForeColor foreColor = (ForeColor)canvasItem;
          _outputContext.ForeColor = foreColor.Color;
          break;
        case CanvasType.BackColor:
          BackColor backColor = (BackColor)canvasItem;
          _outputContext.BackColor = backColor.Color;
          break;
        case CanvasType.TextAngle:
          TextAngle textangle = (TextAngle)canvasItem;
          _outputContext.TextAngle = textangle.Angle;
          break;
          #endregion
          #region more drawing stuff
        case CanvasType.BackStyleTransparent:
          _outputContext.BackStyleTransparent = true;
          break;
        case CanvasType.BackStyleOpaque:
          _outputContext.BackStyleTransparent = false;
          break;
        case CanvasType.RightToLeft:
          RTL rtlCi = canvasItem as RTL;
          if (rtlCi != null)
            _outputContext.RightToLeft = true;
          break;
        case CanvasType.LeftToRight:
          RTL rtl = canvasItem as RTL;
          if (rtl != null)
            _outputContext.RightToLeft = false;
          break;
        #endregion
        case CanvasType.SetLineSpacing:
          if (canvasItem is SetLineSpacing set)
            _outputContext.LineSpacing = set.LineSpacing;
          break;
      }
    }
    #endregion

    #region border turd
    /// <summary>
    /// Exports a border. Empty borders and zero-width or zero-height bounds are skipped, and under
    /// an active clip the item may be trimmed or dropped. A directly preceding fill rect is merged
    /// into the border as one blank text item.
    /// </summary>
    private void ProcessBorder(BorderItem border)
    {
      Border oBorder = border.InternalBorder;
      if (XlsExportTools.IsBorderEmpty(oBorder))
        return;

      RectangleF itemBounds = border.Bounds;
      if (0 == border.Bounds.Width || 0 == border.Bounds.Height)
        return;

      if (_outputContext.IsClipActive)
      {
        if (!ClipBorderItem(border, _outputContext.ClipRect))
          return;
      }

      // previous filled rect item
      PageItemBackColor lastRectItem = _pageItems.LastPageItemAdded as PageItemBackColor;

      // The fill rect is replaced by a single-space text item that keeps its back color and takes
      // the border. Its bounds shrink by the border offsets (in points divided by 72) and are
      // moved up by the vertical offset.
      if (lastRectItem != null)
      {
        // create filled rect +  border 
        Color col = lastRectItem.Style.BackColor;
        // remove original filled rect item
        _pageItems.Remove(lastRectItem);
        float xMultiplier, yMultiplier;
        GetOffsetFromBorder(_outputContext.ControlType, oBorder, out xMultiplier, out yMultiplier);
        RectangleF bounds = lastRectItem.OriginalBounds;
        bounds.Inflate(-xMultiplier / INCHTOPOINT, -yMultiplier / INCHTOPOINT);
        bounds.Offset(0f, -yMultiplier / INCHTOPOINT);

        var itemText = new PageItemText(bounds, _outputContext, " ", null, true, null);

        if (Color.Empty != col)
          itemText.HardBackColor = col;

        itemText.Border = border.InternalBorder;

        _pageItems.Add(itemText);
      }
      else
      {
        // normal border
        var itemBorder = new PageItemBorder(border.Bounds, _outputContext, itemBounds, oBorder);
        _pageItems.Add(itemBorder);
      }
    }

    /// <summary>
    /// Returns false when the border lies fully outside the clip. A side that crosses the clip is
    /// moved or shrunk to the clip edge, and that side's line style is set to None. Both the
    /// BorderItem and its InternalBorder are changed in place.
    /// </summary>
    private static bool ClipBorderItem(BorderItem oBorder, RectangleF clipRect)
    {
      // if the border lies inside the clip area we don't need
      // to clip it so return true
      if (clipRect.Contains(oBorder.Bounds))
        return true;

      // if we are outside do not draw the border
      if (CanvasUtils.OutsideRect(clipRect, oBorder.Bounds.Left, oBorder.Bounds.Top, oBorder.Bounds.Width, oBorder.Bounds.Height))
        return false;

      // if we are overlapping cut borders out
      // Top Border
      if (oBorder.Bounds.Top < clipRect.Top)
      {
        // starting on the top
        float left = oBorder.Bounds.Left;
        // Only the top moves down to the clip edge. The size is kept, so the bottom moves by the
        // same amount and the bottom test below trims it.
        float top = clipRect.Top;
        // move bounds Top down
        oBorder.Bounds = new RectangleF(new PointF(left, top), oBorder.Bounds.Size);

        // remove the top border
        oBorder.InternalBorder.TopStyle = BorderLineStyle.None;
      }

      // Left Border
      if (oBorder.Bounds.Left < clipRect.Left)
      {
        // starting on the left
        float left = clipRect.Left;
        float top = oBorder.Bounds.Top;
        // move bounds left to the right
        oBorder.Bounds = new RectangleF(new PointF(left, top), oBorder.Bounds.Size);

        // remove the left border
        oBorder.InternalBorder.LeftStyle = BorderLineStyle.None;
      }

      // Right Border
      if (oBorder.Bounds.Right > clipRect.Right)
      {
        // starting on the right
        float right = clipRect.Right;
        float bottom = oBorder.Bounds.Bottom;
        float left = oBorder.Bounds.Left;
        float top = oBorder.Bounds.Top;
        // FromLTRB keeps the left edge and sets the right edge to the clip, which shrinks the
        // width.
        oBorder.Bounds = RectangleF.FromLTRB(left, top, right, bottom);

        // remove the right border
        oBorder.InternalBorder.RightStyle = BorderLineStyle.None;
      }
      // Bottom Border
      if (oBorder.Bounds.Bottom > clipRect.Bottom)
      {
        // starting on the bottom
        float bottom = clipRect.Bottom;
        float left = oBorder.Bounds.Left;
        float top = oBorder.Bounds.Top;
        float right = oBorder.Bounds.Right;
        oBorder.Bounds = RectangleF.FromLTRB(left, top, right, bottom);

        // remove the bottom border
        oBorder.InternalBorder.BottomStyle = BorderLineStyle.None;
      }

      return true;
    }
    #endregion

    #region line turd
    /// <summary>
    /// Lines drawn with a transparent pen are skipped before any clipping test.
    /// </summary>
    private void ProcessLine(LineItem lineCanvasItem)
    {
      if (_outputContext.PenStyleTransparent)
        return;

      LineItem li = lineCanvasItem;

      // if we have a clip rect active test lines
      // against it
      
      if (_outputContext.IsClipActive)
      {
        LineItem clippedLine;
        
        if (CanvasUtils.ClipLine(_outputContext.ClipRect, out clippedLine, li))
          return;

        li = clippedLine;
      }
    }
    #endregion

    #region drawing tools
    /// <summary>
    /// Pulls text, bounds and, for DrawTextLink, the link out of a text canvas item and sends them
    /// to the main text method with clipping on. Other item types are ignored.
    /// </summary>
    private void ProcessTextItem(CanvasItem canvasItem)
    {
      string link = string.Empty;
      string itemText = string.Empty;
      RectangleF bounds = RectangleF.Empty;

      if (canvasItem is DrawText)
      {
        DrawText drawTextItem = (DrawText)canvasItem;
        itemText = drawTextItem.Text;
        bounds = drawTextItem.Bounds;
      }
      else if (canvasItem is DrawText2)
      {
        DrawText2 drawText2Item = (DrawText2)canvasItem;
        itemText = drawText2Item.Text;
        bounds = drawText2Item.Bounds;
      }
      else if (canvasItem is DrawTextLink)
      {
        DrawTextLink drawTextLink = (DrawTextLink)canvasItem;
        itemText = drawTextLink.Text;
        bounds = drawTextLink.Bounds;
        link = drawTextLink.Link;
      }
      else
      {
         return;
      }
      
      ProcessTextItem(bounds, itemText, link, true, _pageItems);
    }

    /// <summary>
    /// Appends a rich-text piece to the pending run with a leading "\n" and widens the run bounds
    /// to cover it. Links are collected in the same newline-joined way.
    /// </summary>
    private void AggregateTextItem(CanvasItem canvasItem)
    {
      if (canvasItem is DrawText)
      {
        DrawText drawTextItem = (DrawText)canvasItem;
        _rtbItemText = _rtbItemText + "\n" + drawTextItem.Text;
        _rtbBounds = AggregateBounds(_rtbBounds ,drawTextItem.Bounds);

      }
      else if (canvasItem is DrawText2)
      {
        DrawText2 drawText2Item = (DrawText2)canvasItem;
        _rtbItemText = _rtbItemText + "\n" + drawText2Item.Text;
        _rtbBounds = AggregateBounds(_rtbBounds, drawText2Item.Bounds);
      }
      else if (canvasItem is DrawTextLink)
      {
        DrawTextLink drawTextLink = (DrawTextLink)canvasItem;
        _rtbItemText = _rtbItemText + "\n" + drawTextLink.Text;
        _rtbBounds = AggregateBounds(_rtbBounds, drawTextLink.Bounds);
        _rtbHyperLink = _rtbHyperLink + "\n" + drawTextLink.Link;
      }
    }

    /// <summary>
    /// Union of two rectangles, where an empty first rectangle yields the second. E.g. (1,1,2,1)
    /// and (0.5,2,1,1) give left 0.5, top 1, right max(3,1.5)=3, bottom max(2,3)=3, so
    /// (0.5,1,2.5,2).
    /// </summary>
    private static RectangleF AggregateBounds(RectangleF rect1, RectangleF rect2)
    {
      if (rect1.IsEmpty)
        return rect2;

      float top = Math.Min(rect1.Top, rect2.Top);
      float left = Math.Min(rect1.Left, rect2.Left);
      float right = Math.Max(rect1.Left + rect1.Width, rect2.Left + rect2.Width);
      float bottom = Math.Max(rect1.Top + rect1.Height, rect2.Top + rect2.Height);

      return new RectangleF(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// Border offsets apply only to text-like controls: Label, Textbox, Checkbox, RichText and
    /// ReportInfo. Any other control type gets zero in both directions.
    /// </summary>
    internal static void GetOffsetFromBorder(ControlType controlType, Border border, out float xMultiplier, out float yMultiplier)
    {
      switch (controlType)
      {
        case ControlType.Label:
        case ControlType.Textbox:
        case ControlType.Checkbox:
        case ControlType.RichText:
        case ControlType.ReportInfo:
          GetOffsetFromBorder(border, out xMultiplier, out yMultiplier);
          break;
        default:
          xMultiplier = 0;
          yMultiplier = 0;
          break;
      }
    }

    /// <summary>
    /// Starts each axis at 1 point and adds the per-style extent of both edges, using the style's
    /// enum value as the array index. E.g. if both side styles map to 0.25, xMultiplier = 1.5, and
    /// 1.5/72 ≈ 0.021 inch. A null border gives 1 and 1.
    /// </summary>
    internal static void GetOffsetFromBorder(Border border, out float xMultiplier, out float yMultiplier)
    {
      xMultiplier = 1f;
      yMultiplier = 1f;
      if (border == null)
        return;
      xMultiplier += _offsetForBorderStyle[(int)border.LeftStyle] + _offsetForBorderStyle[(int)border.RightStyle];
      yMultiplier += _offsetForBorderStyle[(int)border.TopStyle] + _offsetForBorderStyle[(int)border.BottomStyle];
    }
    #endregion

    #region text turd
    /// <summary>
    /// Main text exporter. It may adjust bounds for formatted values, absorb or shift a preceding
    /// fill rect, and then emit either one text item or one item per wrapped line. The look-ahead
    /// border is attached, and the next Border item is marked to be skipped.
    /// </summary>
    private void ProcessTextItem(RectangleF actualBounds, string itemText, string hyperLink, bool clipText, PageItemCollection pageItems)
    {
      // The context, page and output list must exist, so this is only valid after ProcessPageItems
      // has initialized them.
      if (_outputContext == null || _page == null)
        throw new InvalidOperationException(_outputContext == null
                                              ? "OutputContext is not initialized."
                                              : "Page is not initialized.");
      if (_pageItems == null)
        throw new InvalidOperationException("pageItem collection cannot be null.");

      actualBounds = RecoverBoundsWithFormat(actualBounds, itemText);

      Color realBackColor = Color.Empty;
      PageItemBackColor lastRectItem = _pageItems.LastPageItemAdded as PageItemBackColor;

      float xMultiplier, yMultiplier;
      GetOffsetFromBorder(_outputContext.ControlType, _upcomingBorder, out xMultiplier, out yMultiplier);

      // A fill rect drawn just before the text counts as the text's background when its bounds are
      // close to the text bounds inflated by the border offsets.
      if (lastRectItem != null)
      {
        RectangleF testBounds = actualBounds;
        testBounds.Inflate(xMultiplier / INCHTOPOINT, yMultiplier / INCHTOPOINT);

        if (CanvasUtils.AreBoundsClose(testBounds, lastRectItem.OriginalBounds))
        {
          // if we had a rect that is about the same size then we are
          // looking at colored scrap and we must gather colors and
          // get rid of the rect
          realBackColor = lastRectItem.Style.BackColor;
          pageItems.Remove(lastRectItem);
        }
        else
        {
          // adjust back color rectangle only if it was above text
          if (lastRectItem.OriginalBounds.Y <= actualBounds.Y &&
              lastRectItem.OriginalBounds.Y >= testBounds.Y)
          {
            // Otherwise, a rect whose top lies between the inflated top and the text top is moved
            // up to the inflated top.
            lastRectItem.Bounds = new RectangleF(new PointF(lastRectItem.Bounds.X, testBounds.Y), lastRectItem.Bounds.Size);
          }
        }

      }

      // The text moves up by the vertical border offset, the same shift ProcessBorder applies to
      // merged rects.
      actualBounds.Offset(0f, -yMultiplier / INCHTOPOINT);

      bool hasCarrageReturn = itemText.IndexOf('\n') > -1;

      // Without cell merging, multi-line text that is allowed to clip is split into one text item
      // per visible line, because one cell cannot span the lines.
      if (clipText && !_exportSettings.CanUseCellMerging && hasCarrageReturn)
      {
        RectangleF visibleTextBounds = _outputContext.IsClipActive
                                         ? RectangleF.Intersect(actualBounds, _outputContext.ClipRect)
                                         : actualBounds;
        // Nothing is exported when the clip leaves no visible area.
        if (visibleTextBounds.Width == 0f || visibleTextBounds.Height == 0f)
          return;

        // Width is divided by ScaleX before layout. ClipStart and ClipHeight describe the visible
        // slice, so only lines inside the clip come back.
        TextLayoutResult trimmedLines = _textService.TrimTextLines(
          itemText, _outputContext.Font, actualBounds.Width / _outputContext.ScaleX, actualBounds.Height,
          new TextLayoutParams()
          {
            Padding = new PaddingEx(_outputContext.Padding.Left, _outputContext.Padding.Top, _outputContext.Padding.Right, _outputContext.Padding.Bottom),
            CharacterSpacing = _outputContext.CharacterSpacing,
            LineSpacing = _outputContext.LineSpacing,
            HorizontalAlignment = _outputContext.TextAlignment,
            VerticalAlignment = _outputContext.VerticalTextAlignment,
            IsRtl = _outputContext.RightToLeft,
            WrapMode = WrapMode.WordWrap,
            EnableKinsoku = _outputContext.EnableKinsoku,
            TextAngle = _outputContext.TextAngle,
            IsVertical = _outputContext.VerticalText,
            MultiLine = true,
            ClipStart = Math.Abs(visibleTextBounds.Y - actualBounds.Y),
            ClipHeight = visibleTextBounds.Height
          });

        string[] trimmedLineText = trimmedLines.Strings;
        if (trimmedLineText == null || trimmedLineText.Length == 0)
          return;

        int lineCount = trimmedLineText.Length;

        if (_upcomingBorder != null)
          _eatNextBorderItem = true;

        RectangleF newBounds = new RectangleF(actualBounds.Location,
          actualBounds.Width <= 0 || actualBounds.Height <= 0 ? trimmedLines.Size : actualBounds.Size);

        SizeF textSize = trimmedLines.Size;
        // Per-line height is the laid-out height minus the line gaps, divided by the line count.
        // E.g. height 0.6, spacing 0 and 3 lines give 0.2, so the lines start at Y, Y+0.2 and
        // Y+0.4.
        float lineSpacing = (textSize.Height - _outputContext.LineSpacing * (lineCount - 1)) / lineCount;
        for (int i = 0; i < lineCount; i++)
        {
          var itemTmp = new PageItemText(new RectangleF(newBounds.X, newBounds.Y + i * lineSpacing, newBounds.Width, lineSpacing),
                                              _outputContext, trimmedLineText[i], hyperLink,
                                              false, null);
          PageItemStyle pis = itemTmp.Style;
          // Each line item is forced to top vertical alignment, because it sits in its own row.
          itemTmp.Style = new PageItemStyle(
            pis.BackColor, pis.BackStyleTransparent, pis.TextAlignment, VerticalTextAlignment.Top, pis.TextAngle,
            pis.ForeColor, pis.Font, pis.CharacterSpacing, pis.Padding);
          if (Color.Empty != realBackColor)
            itemTmp.HardBackColor = realBackColor;

          // The border is split across the lines: the top edge goes only on the first line, the
          // bottom edge only on the last, and the side edges on every line.
          if (_upcomingBorder != null)
          {
            var borderTmp = new Border();
            if (i == 0)
            {
              borderTmp.TopColor = _upcomingBorder.TopColor;
              borderTmp.TopStyle = _upcomingBorder.TopStyle;
            }
            borderTmp.LeftColor = _upcomingBorder.LeftColor;
            borderTmp.LeftStyle = _upcomingBorder.LeftStyle;
            borderTmp.RightColor = _upcomingBorder.RightColor;
            borderTmp.RightStyle = _upcomingBorder.RightStyle;
            if (i == lineCount - 1)
            {
              borderTmp.BottomColor = _upcomingBorder.BottomColor;
              borderTmp.BottomStyle = _upcomingBorder.BottomStyle;
            }
            itemTmp.Border = borderTmp;
          }

          pageItems.Add(itemTmp);
        }
      }
      else
      {
        PageItemText itemText2 = new PageItemText(actualBounds, _outputContext, itemText, hyperLink, hasCarrageReturn, _textInfo);
        if (Color.Empty != realBackColor)
          itemText2.HardBackColor = realBackColor;

        if (_upcomingBorder != null)
        {
          _eatNextBorderItem = true;
          itemText2.Border = _upcomingBorder;
        }

        // Text the item reports as clipped is not added.
        if (!itemText2.IsTextClipped)
          pageItems.Add(itemText2);

        // When the text is blank, the preceding fill rect is appended after the text item.
        if (lastRectItem != null && string.IsNullOrWhiteSpace(itemText2.Text))   
          pageItems.Add(lastRectItem);
      }
    }

    /// <summary>
    /// For single-line Textbox values with an output format, this shifts the bounds left by the
    /// width of characters that the format skips. In every other case the bounds are returned
    /// unchanged.
    /// </summary>
    private RectangleF RecoverBoundsWithFormat(RectangleF rectF, string text)
    {
      if (text.Equals(string.Empty) ||
           _outputContext.ControlType != ControlType.Textbox ||
           _outputContext.RightToLeft ||
           _outputContext.VerticalText ||
           (_outputContext.TextAlignment == TextAlignment.Justify && _isDistributeAllLines) ||
          _textInfo == null)
        return rectF;

      var format = _textInfo.OutputFormat;

      if (format.Equals(string.Empty))
        return rectF;

      var layout = _textService.Layout(text, _outputContext.Font, rectF.Size.Width / _outputContext.ScaleX,
        new TextLayoutParams()
        {
          Padding = new PaddingEx(_outputContext.Padding.Left, _outputContext.Padding.Top, _outputContext.Padding.Right, _outputContext.Padding.Bottom),
          CharacterSpacing = _outputContext.CharacterSpacing,
          LineSpacing = _outputContext.LineSpacing,
          HorizontalAlignment = _outputContext.TextAlignment,
          VerticalAlignment = _outputContext.VerticalTextAlignment,
          IsRtl = _outputContext.RightToLeft,
          WrapMode = WrapMode.WordWrap,
          EnableKinsoku = _outputContext.EnableKinsoku,
          MultiLine = true
        });

      // Wrapped text keeps its bounds, because the offset is only computed for a single line.
      if (layout.Strings != null && layout.Strings.Length > 1)
        return rectF;

      CultureInfo culture = null;
      if (!_cultures.TryGetValue(_textInfo.CultureId, out culture))
      {
        culture = new CultureInfo(_textInfo.CultureId);
        _cultures[_textInfo.CultureId] = culture;
      }

      IDictionary<int, string> skippedIndexes;
      // Formats the raw value with the culture, only to learn which character positions the format
      // skipped.
      GrapeCity.ActiveReports.Internal.VbFunctions.Format(_textInfo.Value, format, culture, out skippedIndexes);

      if (skippedIndexes == null || skippedIndexes.Count == 0)
        return rectF;

      var characterSpacing = GetLogicalCharSpacingInch(96, _outputContext.CharacterSpacing);

      var offset = GraphicsUtility.GetXOffsetForSkipCode(skippedIndexes, text, _textService, _outputContext.TextAlignment, _outputContext.Font, characterSpacing, layout.Size.Width, rectF.Width);

      rectF.X -= offset;
      return rectF;
    }

    /// <summary>
    /// Rounds spacing down to whole pixels at the given DPI.
    /// </summary>
    private static float GetLogicalCharSpacingPixel(float characterSpacing, float dpiX)
    {
      return (float)Math.Floor(characterSpacing * dpiX);
    }

    /// <summary>
    /// Spacing in inches snapped to whole pixels. E.g. 0.05 inch at 96 DPI gives floor(4.8) = 4
    /// pixels, and 4/96 ≈ 0.0417 inch.
    /// </summary>
    private static float GetLogicalCharSpacingInch(float dpiX, float characterSpacing)
    {
      return GetLogicalCharSpacingPixel(dpiX, characterSpacing) / dpiX;
    }
    #endregion


    #region image turd
    /// <summary>
    /// Rasterizes an SVG item to a transparent PNG at 96 DPI and exports it as an image. Bounds in
    /// inches times 96 give pixels, rounded up, e.g. 1.5 × 0.75 inch gives 144 × 72.
    /// </summary>
    private void ProcessSvgItem(CanvasItem canvasItem)
    {
      MemoryStream img = new MemoryStream();
      SVG svgCI = (SVG)canvasItem;
      var rc = new RectangleF(0f, 0f, svgCI.Bounds.Width * 96f, svgCI.Bounds.Height * 96f);
      using (var bitmap = new GcBitmap((int)Math.Ceiling(rc.Width), (int)Math.Ceiling(rc.Height), false, 96f, 96f))
      {
        bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
        using (GcBitmapGraphics bitmapGraphics = bitmap.CreateGraphics(Color.Transparent))
        using (var svg = GcSvgDocument.FromString(svgCI.SvgData))
        {
          // When the fonts factory supplies global fonts, the SVG uses only those fonts, with
          // fallback limited to the document.
          var globalFonts = (_fonts as IDocumentGlobalFontsProvider)?.GetFonts();
          if (globalFonts != null && globalFonts.Count > 0)
          {
            svg.FontCollection = globalFonts;
            svg.FontFallbackScope = GrapeCity.Documents.Text.FontFallbackScope.Document;
            svg.RestrictedFontLookup = true;
          }

          bitmapGraphics.DrawSvg(svg, rc, 1);
        }
        bitmap.SaveAsPng(img);
      }

      // The stream is rewound so that the image item reads the PNG from the start.
      img.Position = 0;
      ProcessImageItem(img, svgCI.Bounds, new ImageFormat());
    }

    private void ProcessImageItem(CanvasItem canvasItem)
    {
      ProcessImageItem(canvasItem, new ImageFormat());
    }

    /// <summary>
    /// Exports a raster or metafile canvas item. The link, if any, becomes the image hyperlink, and
    /// the data comes from the shared cache or is converted to PNG and cached.
    /// </summary>
    private void ProcessImageItem(CanvasItem canvasItem, ImageFormat imageFormat)
    {
      switch (canvasItem.Type)
      {
        case CanvasType.EnhMeta:
        case CanvasType.EnhMetaLink:
        case CanvasType.JPEG:
        case CanvasType.JPEGLink:
        case CanvasType.PING:
        case CanvasType.PINGLink:
        case CanvasType.GIF:
        case CanvasType.GIFLink:
          //Deserialize as ResourcedCanvasItem so we can retrieve the embedded image data.
          var imageCI = (ResourcedCanvasItem)canvasItem;
          imageFormat.Hyperlink = canvasItem is LinkItem li ? li.Link : string.Empty;
          MemoryStream data;
          
          if(!_imagesData.TryGetValue(imageCI.InnerKey, out data))
          {
            data = imageCI.ConvertImageData(new[] { Document.Drawing.Imaging.ImageFormat.Png }, false).MemoryStream;
            // If the conversion produces no stream, no item is added and nothing is cached.
            if (data == null)
              return;
            _imagesData[imageCI.InnerKey] = data;
          }
          ProcessImageItem(data, imageCI.Bounds, imageFormat);
          break;
      }
    }

    /// <summary>
    /// Builds an image page item. ImageBounds is where the picture lies, and OutBounds is the area
    /// it occupies, which defaults to the image bounds. Clipping and minimum row and column sizes
    /// are applied before the item is added.
    /// </summary>
    private void ProcessImageItem(MemoryStream imageData, RectangleF bounds, ImageFormat imageFormat)
    {
      PageItem itemAdd = null;

      imageFormat.ImageBounds = bounds;
      RectangleF outBounds = imageFormat.OutBounds;
      if (!imageFormat.HasOutBounds)
        imageFormat.OutBounds = outBounds = bounds;

      if (_outputContext.IsClipActive && imageData != null)
      {
        // The stream is decoded only to clip it, then rewound so that the whole-picture case can
        // reuse it.
        var tmpImage = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(imageData);
        imageData.Position = 0;
        CanvasUtils.ClipResult clipResult = CanvasUtils.ClipImage(ref tmpImage, ref bounds, _outputContext.ClipRect);
        if (imageFormat.HasOutBounds)
        {
          CanvasUtils.ClipShapeBounds(ref outBounds, _outputContext.ClipRect);
          imageFormat.OutBounds = outBounds;
        }
        else
          imageFormat.OutBounds = bounds;
          

        // Whole-picture keeps the original stream, and partial uses the clipped image data. Any
        // other clip result leaves no item.
        switch (clipResult)
        {
          case CanvasUtils.ClipResult.WholePicture:
            itemAdd = new PageItemImage(imageData, _outputContext, imageFormat);
            break;

          case CanvasUtils.ClipResult.Partial:
            var tmp = new MemoryStream(tmpImage.Data) { Position = 0 };
            itemAdd = new PageItemImage(tmp, _outputContext, imageFormat);
            break;
        }
      }
      else if (imageData != null)
        itemAdd = new PageItemImage(imageData, _outputContext, imageFormat);

      if (itemAdd != null)
      {
        // Under cell merging, an output area shorter than MinRowHeight is stretched. With explicit
        // out bounds the image is scaled by the same ratio around the out-bounds top. E.g. min
        // 0.3, height 0.2 give ratio 1.5, and image top 1 with out top 1.1 gives Y = 1 − 0.1 × 0.5
        // = 0.95.
        if (_exportSettings.CanUseCellMerging && _exportSettings.MinRowHeight > outBounds.Height)
        {
          if (!imageFormat.HasOutBounds)
          {
            bounds.Height = _exportSettings.MinRowHeight;
          }
          else
          {
            var ratio = _exportSettings.MinRowHeight / outBounds.Height;
            bounds.Height *= ratio;
            bounds.Y = bounds.Top - ((outBounds.Top - bounds.Top) * (ratio - 1));
          }
          outBounds.Height = _exportSettings.MinRowHeight;
        }
        // The width minimum applies whether or not cell merging is on, with the same ratio math on
        // the X axis.
        if (_exportSettings.MinColumnWidth > outBounds.Width)
        {
          if (!imageFormat.HasOutBounds)
          {
            bounds.Width = _exportSettings.MinColumnWidth;
          }
          else
          {
            var ratio = _exportSettings.MinColumnWidth / outBounds.Width;
            bounds.Width *= ratio;
            bounds.X = bounds.Left - ((outBounds.Left - bounds.Left) * (ratio - 1));
          }
          outBounds.Width = _exportSettings.MinColumnWidth;
        }
        itemAdd.Bounds = outBounds;
        imageFormat.OutBounds = outBounds;
        imageFormat.ImageBounds = bounds;

        // The image takes the look-ahead border, and the following Border item will be skipped.
        if (_upcomingBorder != null)
        {
          itemAdd.Border = _upcomingBorder;
          _eatNextBorderItem = true;
        }
        _pageItems.Add(itemAdd);
      }
    }
    #endregion

    #region table ctrl
    /// <summary>
    /// Exports each cell through ProcessPageCell. _currentTable supplies the offset that turns
    /// cell-relative bounds into page bounds, and it is set only during this loop.
    /// </summary>
    private void ProcessTable(Table table, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
    {
      _currentTable = table;
      foreach (Row row in table.Rows)
      {
        foreach (PageCell cell in row.Cells)
          ProcessPageCell(cell, fontResolver, compatibilityMode);
      }
      _currentTable = null;
    }

    /// <summary>
    /// Each cell's page goes through a nested factory with copied settings and the shared image
    /// cache. The results are placed at the cell bounds plus the table location, with the cell
    /// border and forced cell merging.
    /// </summary>
    private void ProcessPageCell(PageCell cell, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
    {
      RectangleF rc = cell.Bounds;
      rc.Offset(_currentTable.Bounds.Location);

      var tmpSettings = new XlsExportSettings(_exportSettings.CanUseCellMerging, (int)_exportSettings.Tweak, _exportSettings.FileFormat, _exportSettings.MinRowHeight, _exportSettings.MinColumnWidth);

      var itemsFactory = new PageItemFactory(FilteredDocumentFactory.ConvertToFilteredPage(cell.Page), _textService, _imageConverterService, _fonts, tmpSettings) { _imagesData = _imagesData };
      var itemsMerged = itemsFactory.ProcessPageItems(fontResolver, compatibilityMode);

      // Maps cell alignment to text alignment: Near becomes Left, Far becomes Right, and any value
      // other than Center falls back to Left.
      var textAlign = TextAlignment.Left;
      switch (cell.Attributes.Align)
      {
        case CellAlignmentTypes.Near:
          textAlign = TextAlignment.Left;
          break;
        case CellAlignmentTypes.Center:
          textAlign = TextAlignment.Center;
          break;
        case CellAlignmentTypes.Far:
          textAlign = TextAlignment.Right;
          break;
        default:
          textAlign = TextAlignment.Left;
          break;
      }

      // When the cell produced two or more text items, they are merged into one text. Each piece
      // is followed by "\n", so "A" and "B" become "A\nB\n". The merged item uses the first item's
      // style.
      if (itemsMerged.Count > 1)
      {
        int cnt = 0;
        StringBuilder sb = new StringBuilder();
        foreach (var item in itemsMerged)
        {
          var itemText = item as PageItemText;
          if (itemText != null)
          {
            var pis = itemText.Style;
            itemText.Style = new PageItemStyle(pis.BackColor, pis.BackStyleTransparent, textAlign,
                                               pis.VerticalTextAlignment, pis.TextAngle, pis.ForeColor, pis.Font, pis.CharacterSpacing, pis.Padding);
            cnt++;
            sb.Append(itemText.Text + new string('\n', 1));
          }
        }
        if (cnt > 1)
        {
          var itemText = new PageItemText(rc, itemsMerged[0].Style, sb.ToString(), string.Empty, false, null);
          itemText.Border = cell.Attributes.Border.Clone();
          itemText.ForceMergeCell = true;
          
          _pageItems.Add(itemText);
          return;
        }
      }

      foreach (var oItem in itemsMerged)
      {
        if (oItem.IsTextRecord)
        {
          var pi = oItem.Style;
          oItem.Style = new PageItemStyle(pi.BackColor, pi.BackStyleTransparent, textAlign, pi.VerticalTextAlignment,
                                          pi.TextAngle, pi.ForeColor, pi.Font, pi.CharacterSpacing, pi.Padding);
        }

        // Every item from the cell gets the full cell rectangle as its bounds, whatever its own
        // position was.
        rc = cell.Bounds;
        rc.Offset(_currentTable.Bounds.Location);
        oItem.Bounds = rc;
        if (oItem is PageItemImage)
        {
          var piImage = oItem as PageItemImage;
          if(piImage != null)
          {
            var imageBounds = piImage.ImageBounds;
            // Image bounds are still relative to the cell's page, so they are moved by the table
            // location as well.
            imageBounds.Offset(_currentTable.Bounds.Location);
            piImage.ImageBounds = imageBounds;
          }
        }
        oItem.Border = cell.Attributes.Border.Clone();
        oItem.ForceMergeCell = true;
        _pageItems.Add(oItem);
      }
    }
    #endregion

    /// <summary>
    /// Tracks which section and control is being drawn. The end markers reset the context fields to
    /// their defaults, and ControlInfoEnd also drops the current TextInfo.
    /// </summary>
    private void ProcessSectionControlInfo(CanvasItem canvasItem)
    {
      switch (canvasItem.Type)
      {
        case CanvasType.SectionInfo:
          SectionInfo sectionInfo = canvasItem as SectionInfo;
          if (sectionInfo != null)
            _outputContext.SectionType = sectionInfo.SectionType;
          break;

        case CanvasType.SectionInfoEnd:
          _outputContext.SectionType = default(SectionType);
          _outputContext.SectionName = null;
          break;

        case CanvasType.ControlInfo:
          ControlInfo controlInfo = canvasItem as ControlInfo;
          if (controlInfo != null)
          {
            _outputContext.ControlType = controlInfo.ControlType;
            _outputContext.ControlName = controlInfo.Name;
          }
          break;

        case CanvasType.ControlInfoEnd:
          if (_textInfo != null)
            _textInfo = null;

          _outputContext.ControlType = default(ControlType);
          _outputContext.ControlName = null;
          break;
      }
    }
  }
}
