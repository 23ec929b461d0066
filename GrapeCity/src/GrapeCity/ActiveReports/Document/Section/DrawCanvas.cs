namespace GrapeCity.ActiveReports.Document.Section
{
	using GrapeCity.ActiveReports.Core.Document;
	using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
	using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
	using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
	using ImageResource = GrapeCity.ActiveReports.Core.Document.ResourceStorage.ResourceManager.ImageResource;

	using System.Diagnostics.CodeAnalysis;
	using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

	/// <summary>
	/// This class defines how controls and tables are rendered on a page.
	/// </summary>
	public sealed class DrawCanvas
	{
		/// <summary>
		/// Every member reads and writes the page's render state, so font, colour and text settings
		/// persist for any other canvas drawing on the same page.
		/// </summary>
		private readonly Page _page;

		internal ResourceManager Resources
		{
			get { return _page.Resources; }
		}

		internal RenderState State
		{
			get { return _page.State; }
		}

		/// <summary>
		/// Gets the DeviceInfo object that contains information about the device
		/// </summary>
		public DeviceInfo DeviceInfo { get; }

		public ITextLayoutService TextLayoutService { get; }
		public IImageConverterService ImageConverterService { get; }

		/// <summary>
		/// Gets/sets current font collection
		/// </summary>
		public FontsCollection Fonts
		{
			get { return _page.Fonts; }
			set { _page.Fonts = value; }
		}

		/// <summary>
		/// Creates an instance
		/// </summary>
		/// <param name="deviceInfo">Device that needs rendering</param>
		/// <param name="textLayoutService">Text layout</param>
		/// <param name="imageConverterService">Image Converter</param>
		/// <param name="page">Page to render</param>
		public DrawCanvas(DeviceInfo deviceInfo, ITextLayoutService textLayoutService, IImageConverterService imageConverterService, Page page)
		{
			DeviceInfo = deviceInfo;
			// Only the two services and the page are checked for null here.
			TextLayoutService = textLayoutService ?? throw new System.ArgumentNullException(nameof(textLayoutService));
			ImageConverterService = imageConverterService ?? throw new System.ArgumentNullException(nameof(imageConverterService));
			_page = page ?? throw new System.ArgumentNullException(nameof(page));
		}

		internal BackgroundStyle BackgroundStyle
		{
			get { return State.BackStyleTransparent ? BackgroundStyle.Transparent : BackgroundStyle.Opaque; }
			set
			{
				// A drawing command is recorded only when the style actually changes, so setting
				// the same value again adds nothing to the page.
				bool fValue = value == BackgroundStyle.Transparent;
				if (State.BackStyleTransparent != fValue)
				{
					State.BackStyleTransparent = fValue;
					switch (value)
					{
						case BackgroundStyle.Transparent:
							CanvasItems.Add(new BackStyle(CanvasType.BackStyleTransparent));
							break;
						case BackgroundStyle.Opaque:
							CanvasItems.Add(new BackStyle(CanvasType.BackStyleOpaque));
							break;
					}
				}
			}
		}

		internal void SelectFont(short selectFontIn)
		{
			// The command is recorded only when the index differs from the current one. This
			// method does not update CurrentFontIndex itself.
			if (State.CurrentFontIndex != selectFontIn)
			{
				CanvasItems.Add(new SelectFont(selectFontIn));
			}
		}

		/// <summary>
		/// Outputs a frame.
		/// </summary>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		public void DrawRect(float left, float top, float width, float height)
		{
			// Each value is converted along its own axis: X and width use the horizontal
			// conversion, Y and height use the vertical one.
			var units = _page.Units;
			CanvasItems.Add(new Rect(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height)
				));
		}

		/// <summary>
		/// Outputs a frame.
		/// </summary>
		/// <param name="rc">The bounds of the rectangle to outline.</param>
		public void DrawRect(System.Drawing.RectangleF rc)
		{
			var units = _page.Units;
			CanvasItems.Add(new Rect(
				DeviceInfo.ConvertUnitsToInchesX(units, rc.X),
				DeviceInfo.ConvertUnitsToInchesY(units, rc.Y),
				DeviceInfo.ConvertUnitsToInchesX(units, rc.Width),
				DeviceInfo.ConvertUnitsToInchesY(units, rc.Height)
				));
		}

		/// <summary>
		/// Outputs a solid rectangle
		/// </summary>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		public void FillRect(float left, float top, float width, float height)
		{
			var units = _page.Units;
			CanvasItems.Add(new FillRect(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height)
				));
		}

		/// <summary>
		/// Outputs a solid rectangle
		/// </summary>
		/// <param name="rc">Bounds of rectangle</param>
		public void FillRect(System.Drawing.RectangleF rc)
		{
			var units = _page.Units;
			CanvasItems.Add(new FillRect(
				DeviceInfo.ConvertUnitsToInchesX(units, rc.X),
				DeviceInfo.ConvertUnitsToInchesY(units, rc.Y),
				DeviceInfo.ConvertUnitsToInchesX(units, rc.Width),
				DeviceInfo.ConvertUnitsToInchesY(units, rc.Height)
				));
		}

		/// <summary>
		/// Outputs a round rectangle
		/// </summary>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="edgeWidth">Width of the round corner.</param>
		/// <param name="edgeHeight">Height of the round corner.</param>
		public void DrawRoundRect(float left, float top, float width, float height, float edgeWidth, float edgeHeight)
		{
			var units = _page.Units;
			CanvasItems.Add(new RoundRect(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height),
				DeviceInfo.ConvertUnitsToInchesX(units, edgeWidth),
				DeviceInfo.ConvertUnitsToInchesY(units, edgeHeight)
				));
		}

		/// <summary>
		/// This is an open interval, so a precision of 0 or less always returns false, even for
		/// identical values. For example, precision 0.01 with values 0.1 and 0.105 gives true,
		/// while 0.1 and 0.11 gives false.
		/// </summary>
		private static bool IsAlmostEqual(float precision, float value1, float value2)
		{
			return
				value1 < (value2 + precision) &&
				value1 > (value2 - precision);
		}

		/// <summary>
		/// Every extra value is compared with value1, not with its neighbour. With precision 0.01,
		/// the values 0.1, 0.109 and 0.091 all pass even though the last two differ by 0.018.
		/// </summary>
		private static bool IsAlmostEqual(float precision, float value1, float value2, params float[] values)
		{
			if (!IsAlmostEqual(precision, value1, value2))
				return false;

			foreach (float value in values)
			{
				if (!IsAlmostEqual(precision, value1, value))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Outputs a round rectangle
		/// </summary>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="topLeftEdge">Height of the round corner.</param>
		/// <param name="topRightEdge">Height of the round corner.</param>
		/// <param name="bottomLeftEdge">Height of the round corner.</param>
		/// <param name="bottomRightEdge">Height of the round corner.</param>
		/// <param name="precision">Determines the precision of the roundness of the corners.
		/// This corresponds to the calculated radius from the control dimensions.</param>
		public void DrawRoundRect(float left, float top, float width, float height,
								  float topLeftEdge, float topRightEdge, float bottomLeftEdge, float bottomRightEdge,
								  float precision)
		{
			var units = _page.Units;
			// Corners that all lie within precision of topLeftEdge are drawn as a plain RoundRect
			// using topLeftEdge as the corner size. Otherwise the per-corner RoundRectEx is
			// recorded. A precision of 0 always takes the RoundRectEx path.
			if (IsAlmostEqual(precision, topLeftEdge, topRightEdge, bottomLeftEdge, bottomRightEdge))
			{
				CanvasItems.Add(new RoundRect(
					DeviceInfo.ConvertUnitsToInchesX(units, left),
					DeviceInfo.ConvertUnitsToInchesY(units, top),
					DeviceInfo.ConvertUnitsToInchesX(units, width),
					DeviceInfo.ConvertUnitsToInchesY(units, height),
					DeviceInfo.ConvertUnitsToInchesX(units, topLeftEdge),
					DeviceInfo.ConvertUnitsToInchesX(units, topLeftEdge)
					));
				return;
			}

			CanvasItems.Add(new RoundRectEx(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height),
				DeviceInfo.ConvertUnitsToInchesX(units, topLeftEdge),
				DeviceInfo.ConvertUnitsToInchesY(units, topRightEdge),
				DeviceInfo.ConvertUnitsToInchesY(units, bottomLeftEdge),
				DeviceInfo.ConvertUnitsToInchesX(units, bottomRightEdge)
				));
		}

		/// <summary>
		/// Outputs an ellipse
		/// </summary>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		public void DrawEllipse(float left, float top, float width, float height)
		{
			var units = _page.Units;
			CanvasItems.Add(new Ellipse(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height)
				));
		}

		/// <summary>
		/// Outputs SVG to a document
		/// </summary>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="svg">SVG to render</param>
		public void DrawSvg(float left, float top, float width, float height, string svg)
		{
			var units = _page.Units;
			var item = new SVG(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height), svg
				);
			CanvasItems.Add(item);
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="strText">String to output.</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		public void DrawText(string strText, float left, float top, float width, float height)
		{
			// The clipping test works in page units, before conversion. Text that falls fully
			// outside the clip records nothing at all, not even a font selection.
			if (State.ClippingStack.IsRectOutside(left, top, width, height))
				return;

			// A CurrentFontIndex of -1 means no font has been selected yet. Without a selected
			// font, the recorded text would have no font command before it.
			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			Units units = _page.Units;
			var rect = new System.Drawing.RectangleF(DeviceInfo.ConvertUnitsToInchesX(units, left), DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width), DeviceInfo.ConvertUnitsToInchesY(units, height));
			// Layout works in inches because rect has already been converted, so the width passed
			// here is rect.Width, not the original width.
			var result = TextLayoutService.Layout(strText, Font, rect.Width, new TextLayoutParams
			{
				HorizontalAlignment = TextAlignment,
				VerticalAlignment = VerticalTextAlignment,
				TextJustify = TextJustify,
				WrapMode = WrapMode,
				EnableKinsoku = State.EnableKinsoku,
				CharacterSpacing = CharacterSpacing,
				LineSpacing = LineSpacing,
				IsRtl = RightToLeft,
				MultiLine = true
			});
			CanvasItems.Add(new DrawText2(result.Strings, rect.Left, rect.Top, rect.Width, rect.Height));
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="strText">String to output.</param>
		/// <param name="text">Bounds in which the text is written.</param>
		public void DrawText(string strText, System.Drawing.RectangleF text)
		{
			if (State.ClippingStack.IsRectOutside(text))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			Units units = _page.Units;
			// Only the width goes into the layout; the height limits the recorded box but not the
			// line breaking.
			var result = TextLayoutService.Layout(strText, Font, DeviceInfo.ConvertUnitsToInchesX(units, text.Width),
				new TextLayoutParams
				{
					HorizontalAlignment = TextAlignment,
					VerticalAlignment = VerticalTextAlignment,
					TextJustify = TextJustify,
					WrapMode = WrapMode,
					EnableKinsoku = State.EnableKinsoku,
					CharacterSpacing = CharacterSpacing,
					LineSpacing = LineSpacing,
					IsRtl = RightToLeft,
					MultiLine = true
				});
			CanvasItems.Add(new DrawText2(result.Strings,
				DeviceInfo.ConvertUnitsToInchesX(units, text.Left),
				DeviceInfo.ConvertUnitsToInchesY(units, text.Top),
				DeviceInfo.ConvertUnitsToInchesX(units, text.Width),
				DeviceInfo.ConvertUnitsToInchesY(units, text.Height)));
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="astrText">Strings to output.</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="astrTextFallback">Strings to output when nor embedding fonts.</param>
		public void DrawTextFallback(string[] astrText, float left, float top, float width, float height, string[] astrTextFallback)
		{
			if (State.ClippingStack.IsRectOutside(left, top, width, height))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			Units units = _page.Units;
			CanvasItems.Add(new DrawText2(astrText,
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height),
				astrTextFallback));
		}

		public void DrawTextInputField(System.Drawing.RectangleF bounds, string fieldName, bool readOnly, bool required,
			InputBorderStyle borderStyle, float borderWidth, System.Drawing.Color borderColor,
			int maxLength, bool multiline, bool password, bool spellCheck, InputTextAlign alignment,
			string[] textArray)
		{
			System.Drawing.RectangleF inches = new System.Drawing.RectangleF
			{
				X = DeviceInfo.ConvertUnitsToInchesX(_page.Units, bounds.X),
				Y = DeviceInfo.ConvertUnitsToInchesY(_page.Units, bounds.Y),
				Width = DeviceInfo.ConvertUnitsToInchesX(_page.Units, bounds.Width),
				Height = DeviceInfo.ConvertUnitsToInchesY(_page.Units, bounds.Height)
			};

			CanvasItems.Add(new InputFieldTextItem(inches, fieldName, readOnly, required, borderStyle, borderWidth,
				borderColor, maxLength, multiline, password, spellCheck, alignment, textArray));
		}

		/// <summary>
		/// Outputs an input field to a document.
		/// </summary>
		public void DrawTextInputField(System.Drawing.RectangleF bounds, string fieldName, bool readOnly, bool required,
			InputBorderStyle borderStyle, float borderWidth, System.Drawing.Color borderColor,
			int maxLength, bool multiline, bool password, bool spellCheck, InputTextAlign alignment,
			string[] textArray, int tabIndex)
		{
			// The tab index item is recorded immediately before the field item it applies to, so
			// these two calls must stay in this order.
			CanvasItems.Add(new InputFieldTabIndexItem(tabIndex));
			DrawTextInputField(bounds, fieldName, readOnly, required, borderStyle, borderWidth, borderColor,
				maxLength, multiline, password, spellCheck, alignment, textArray);
		}

		public void DrawCheckBoxInputField(System.Drawing.RectangleF bounds, string fieldName, bool readOnly,
			bool required, InputBorderStyle borderStyle, float borderWidth, System.Drawing.Color borderColor,
			bool @checked, float checkSize, InputCheckStyle checkStyle)
		{
			System.Drawing.RectangleF inches = new System.Drawing.RectangleF
			{
				X = DeviceInfo.ConvertUnitsToInchesX(_page.Units, bounds.X),
				Y = DeviceInfo.ConvertUnitsToInchesY(_page.Units, bounds.Y),
				Width = DeviceInfo.ConvertUnitsToInchesX(_page.Units, bounds.Width),
				Height = DeviceInfo.ConvertUnitsToInchesY(_page.Units, bounds.Height)
			};

			CanvasItems.Add(new InputFieldCheckBoxItem(inches, fieldName, readOnly, required, borderStyle,
				borderWidth, borderColor, @checked, checkSize, checkStyle));
		}

		/// <summary>
		/// Outputs a check box input field to a document.
		/// </summary>
		public void DrawCheckBoxInputField(System.Drawing.RectangleF bounds, string fieldName, bool readOnly,
			bool required, InputBorderStyle borderStyle, float borderWidth, System.Drawing.Color borderColor,
			bool @checked, float checkSize, InputCheckStyle checkStyle, int tabIndex)
		{
			// The tab index item must precede the check box item, as in the text field overload.
			CanvasItems.Add(new InputFieldTabIndexItem(tabIndex));
			DrawCheckBoxInputField(bounds, fieldName, readOnly, required, borderStyle, borderWidth, borderColor,
				@checked, checkSize, checkStyle);
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="astrText">Strings to output.</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		public void DrawText(string[] astrText, float left, float top, float width, float height)
		{
			// A null fallback means the text has no alternative strings for output without
			// embedded fonts.
			DrawTextFallback(astrText, left, top, width, height, null);
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="astrText">String to output.</param>
		/// <param name="text">Bounds in which the text is written.</param>
		public void DrawText(string[] astrText, System.Drawing.RectangleF text)
		{
			if (State.ClippingStack.IsRectOutside(text))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			Units units = _page.Units;
			CanvasItems.Add(new DrawText2(astrText,
				DeviceInfo.ConvertUnitsToInchesX(units, text.Left),
				DeviceInfo.ConvertUnitsToInchesY(units, text.Top),
				DeviceInfo.ConvertUnitsToInchesX(units, text.Width),
				DeviceInfo.ConvertUnitsToInchesY(units, text.Height)));
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="strText">String to output.</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="strLink">Link to hyperlink.</param>
		public void DrawText(string strText, float left, float top, float width, float height, string strLink)
		{
			if (State.ClippingStack.IsRectOutside(left, top, width, height))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			System.Drawing.RectangleF text = ToInches(left, top, width, height);

			// The string is recorded as a single line; no layout pass runs in this overload.
			string[] strings = new[] { strText };
			CanvasItems.Add(new DrawTextLink(strings, text, strLink));
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="strText">String to output.</param>
		/// <param name="text">Bounds in which the text is written.</param>
		/// <param name="strLink">Link to hyperlink.</param>
		public void DrawText(string strText, System.Drawing.RectangleF text, string strLink)
		{
			if (State.ClippingStack.IsRectOutside(text))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			System.Drawing.RectangleF rlt = ToInches(text.Left, text.Top, text.Width, text.Height);
			var result = TextLayoutService.Layout(strText, Font, rlt.Width, new TextLayoutParams
			{
				HorizontalAlignment = TextAlignment,
				VerticalAlignment = VerticalTextAlignment,
				TextJustify = TextJustify,
				WrapMode = WrapMode,
				EnableKinsoku = State.EnableKinsoku,
				CharacterSpacing = CharacterSpacing,
				LineSpacing = LineSpacing,
				IsRtl = RightToLeft,
				MultiLine = true
			});
			CanvasItems.Add(new DrawTextLink(result.Strings, rlt, strLink));
		}

		public void DrawEvaluationTextLink(string text, string link, System.Drawing.RectangleF bounds)
		{
			// Start and end markers bracket the link. When the bounds are clipped out, the markers
			// are still recorded with nothing between them.
			CanvasItems.Add(new EvaluationStart());
			DrawText(text, bounds, link);
			CanvasItems.Add(new EvaluationEnd());
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="astrText">Strings to output.</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="strLink">Link to hyperlink.</param>
		/// <param name="astrTextFallback">Strings to output when no embedding fonts.</param>
		public void DrawTextFallback(string[] astrText, float left, float top, float width, float height, string strLink, string[] astrTextFallback)
		{
			if (State.ClippingStack.IsRectOutside(left, top, width, height))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			System.Drawing.RectangleF text = ToInches(left, top, width, height);
			CanvasItems.Add(new DrawTextLink(astrText, text, strLink, astrTextFallback));
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="astrText">String to output.</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="strLink">Link to hyperlink.</param>
		public void DrawText(string[] astrText, float left, float top, float width, float height, string strLink)
		{
			// A null fallback gives the plain linked-text variant.
			DrawTextFallback(astrText, left, top, width, height, strLink, null);
		}

		/// <summary>
		/// Outputs a string to a document.
		/// </summary>
		/// <param name="astrText">String to output.</param>
		/// <param name="text">Bounds in which the text is written.</param>
		/// <param name="strLink">Link to hyperlink.</param>
		public void DrawText(string[] astrText, System.Drawing.RectangleF text, string strLink)
		{
			if (State.ClippingStack.IsRectOutside(text))
				return;

			EnsureFontWasInitialized(-1 != State.CurrentFontIndex);

			System.Drawing.RectangleF rlt = ToInches(text.Left, text.Top, text.Width, text.Height);
			CanvasItems.Add(new DrawTextLink(astrText, rlt, strLink));
		}

		/// <summary>
		/// Outputs an image to a document.
		/// </summary>
		/// <param name="image">Image</param>
		/// <param name="left">Upper left corner x coordinate.</param>
		/// <param name="top">Upper left corner y coordinate.</param>
		/// <param name="width">Width of the box.</param>
		/// <param name="height">Height of the box.</param>
		/// <param name="title">Alt/title text</param>
		/// <param name="description">image description</param>
		public void DrawImage(Image image, float left, float top, float width, float height, string strLink = "", string title = "", string description = "")
		{
			DrawImageImpl(image, new System.Drawing.RectangleF(left, top, width, height), strLink, title, description);
		}

		/// <summary>
		/// Outputs an image to a document.
		/// </summary>
		/// <param name="image">Image</param>
		/// <param name="bounds">Bounds of the image.</param>
		/// <param name="title">Alt/title text</param>
		/// <param name="description">image description</param>
		public void DrawImage(Image image, System.Drawing.RectangleF bounds, string strLink = "", string title = "", string description = "")
		{
			DrawImageImpl(image, bounds, strLink, title, description);
		}


		private void DrawImageImpl(Image image, System.Drawing.RectangleF bounds, string strLink = "", string title = "", string description = "")
		{
			// CreateImageItem adds the image to the page resources before the item is built, so
			// every call stores a resource.
			ResourcedCanvasItem item = CreateImageItem(new ImageResource(image), bounds, strLink);

			// Empty or null title and description leave the item's own defaults unchanged.
			if (!string.IsNullOrEmpty(title))
				item.Title = title;

			if (!string.IsNullOrEmpty(description))
				item.Desc = description;

			CanvasItems.Add(item);
		}

		private ResourcedCanvasItem CreateImageItem(ImageResource image, System.Drawing.RectangleF bounds, string link = "")
		{
			// The key returned by the resource manager is what the item refers to; the image
			// itself is not held by the item.
			ResourceKey imageResource = _page.Resources.Add(image);
			Units units = _page.Units;

			float left = DeviceInfo.ConvertUnitsToInchesX(units, bounds.Left);
			float top = DeviceInfo.ConvertUnitsToInchesY(units, bounds.Top);
			float width = DeviceInfo.ConvertUnitsToInchesX(units, bounds.Width);
			float height = DeviceInfo.ConvertUnitsToInchesY(units, bounds.Height);

			// The image format GUID decides the item type. JPEG, GIF and EMF/WMF get dedicated
			// items; every other format falls through to the PNG item.
			if (image.ImageFormatGuid.CompareTo(Drawing.Imaging.ImageFormat.Jpeg.Guid) == 0)
			{
				// A null or empty link selects the non-link variant of each format.
				if (!string.IsNullOrEmpty(link))
					return new JPEGLink(ImageConverterService, imageResource, left, top, width, height, link);

				return new JPEGImage(ImageConverterService, imageResource, left, top, width, height);
			}

			if (image.ImageFormatGuid.CompareTo(Drawing.Imaging.ImageFormat.Gif.Guid) == 0)
			{
				if (!string.IsNullOrEmpty(link))
					return new GifLink(ImageConverterService, imageResource, left, top, width, height, link);

				return new GifImage(ImageConverterService, imageResource, left, top, width, height);
			}

			if (image.ImageFormatGuid.Equals(Drawing.Imaging.ImageFormat.Emf.Guid) ||
				image.ImageFormatGuid.Equals(Drawing.Imaging.ImageFormat.Wmf.Guid))
			{
				if (!string.IsNullOrEmpty(link))
					return new EnhMetaLink(ImageConverterService, imageResource, left, top, width, height, link);

				return new EnhMeta(ImageConverterService, imageResource, left, top, width, height);
			}

			if (!string.IsNullOrEmpty(link))
				return new PngLink(ImageConverterService, imageResource, left, top, width, height, link);

			return new PngImage(ImageConverterService, imageResource, left, top, width, height);
		}

		/// <summary>
		/// Helper method to draw table to a document.
		/// </summary>
		/// <param name="bounds">Describes bounds for table.</param>
		/// <returns>Page table object.</returns>
		public PageTable DrawTable(System.Drawing.RectangleF bounds)
		{
			// The bounds are stored exactly as given, without unit conversion; PageTable receives
			// DeviceInfo for later conversion.
			Table table = new Table(ImageConverterService, DeviceInfo) { Bounds = bounds };
			CanvasItems.Add(table);

			return new PageTable(DeviceInfo, table);
		}

		/// <summary>
		/// Saves the clipping region in a document.  Mainly used by tables
		/// </summary>
		public void SaveClip()
		{
			// The state stack and the recorded list are pushed together, so later IsRectOutside
			// checks match what the output will clip. Each SaveClip needs a matching RestoreClip.
			State.ClippingStack.PushClipRect();
			CanvasItems.Add(new ClipRect(CanvasType.PushClipRect));
		}

		/// <summary>
		/// Restore the clipping region in a document.  Mainly used by tables
		/// </summary>
		public void RestoreClip()
		{
			// Popping both the state and the recorded list keeps the two in step.
			State.ClippingStack.PopClipRect();
			CanvasItems.Add(new ClipRect(CanvasType.PopClipRect));
		}

		/// <summary>
		/// Intersect the clipping region in a document.  Mainly used by render engine
		/// NOTE: clip region should be in PBI format.
		/// </summary>
		/// <param name="clip">clip region.</param>
		public void IntersectClip(System.Drawing.RectangleF clip)
		{
			Units units = _page.Units;
			// The state stack keeps the clip in page units, which is what the IsRectOutside checks
			// compare against. Only the recorded item is converted to inches.
			State.ClippingStack.IntersectClipRect(clip);
			clip.X = DeviceInfo.ConvertUnitsToInchesX(units, clip.X);
			clip.Y = DeviceInfo.ConvertUnitsToInchesY(units, clip.Y);
			clip.Width = DeviceInfo.ConvertUnitsToInchesX(units, clip.Width);
			clip.Height = DeviceInfo.ConvertUnitsToInchesY(units, clip.Height);
			CanvasItems.Add(new IntersectClip(clip));
		}

		/// <summary>
		/// Intersect the clipping region in a document.  Mainly used by render engine
		/// NOTE: clip region should be in PBI format.
		/// </summary>
		/// <param name="left">top left coordinate of the clipping region</param>
		/// <param name="top">top left coordinate of the clipping region</param>
		/// <param name="width">width of the clipping region</param>
		/// <param name="height">height of the clipping region</param>
		public void IntersectClip(float left, float top, float width, float height)
		{
			// The state stack is updated before the item is recorded, so clipping tests that
			// follow already see the narrower region.
			State.ClippingStack.IntersectClipRect(left, top, width, height);
			Units units = _page.Units;
			CanvasItems.Add(new IntersectClip(new System.Drawing.RectangleF(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height)
				)));
		}

		/// <summary>
		/// Draws a line from the start position x1, y1, to the end position
		/// x2, y2 on the canvas. The current font, forecolor and pen thickness
		/// have no effect
		/// </summary>
		/// <param name="x1">The x coordinate of the start position</param>
		/// <param name="y1">The y coordinate of the start position</param>
		/// <param name="x2">The x coordinate of the end position</param>
		/// <param name="y2">The y coordinate of the end position</param>
		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			Units units = _page.Units;
			CanvasItems.Add(new LineItem(
				DeviceInfo.ConvertUnitsToInchesX(units, x1),
				DeviceInfo.ConvertUnitsToInchesY(units, y1),
				DeviceInfo.ConvertUnitsToInchesX(units, x2),
				DeviceInfo.ConvertUnitsToInchesY(units, y2)
				));
		}

		/// <summary>
		/// Draw a border at the provided coordinates
		/// </summary>
		/// <param name="border">The border object that describes the border</param>
		/// <param name="left">The X position to draw the border at</param>
		/// <param name="top">The Y position to draw the border at</param>
		/// <param name="width">The Width of the border</param>
		/// <param name="height">The Height of the border</param>
		public void DrawBorder(Border border, float left, float top, float width, float height)
		{
			Units units = _page.Units;
			CanvasItems.Add(new BorderItem(border,
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height)
				));
		}

		/// <summary>
		/// Draw a border at the provided positions
		/// </summary>
		/// <param name="border">The border object that describes the border</param>
		/// <param name="bounds">The bounds to draw the border</param>
		public void DrawBorder(Border border, System.Drawing.RectangleF bounds)
		{
			Units units = _page.Units;
			CanvasItems.Add(new BorderItem(border,
				DeviceInfo.ConvertUnitsToInchesX(units, bounds.Left),
				DeviceInfo.ConvertUnitsToInchesY(units, bounds.Top),
				DeviceInfo.ConvertUnitsToInchesX(units, bounds.Width),
				DeviceInfo.ConvertUnitsToInchesY(units, bounds.Height)
				));
		}

		/// <summary>
		/// Draw a border at the provided positions
		/// </summary>
		/// <param name="border">The border object that describes the border</param>
		/// <param name="bounds">The bounds to draw the border</param>
		/// <param name="bWidthT">The border width for the top side</param>
		/// <param name="bWidthL">The border width for the left side</param>
		/// <param name="bWidthB">The border width for the bottom side</param>
		/// <param name="bWidthR">The border width for the right side</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void DrawBorder(Border border, System.Drawing.RectangleF bounds, float bWidthT, float bWidthL, float bWidthB, float bWidthR)
		{
			Units units = _page.Units;
			CanvasItems.Add(new BorderItem(border,
				DeviceInfo.ConvertUnitsToInchesX(units, bounds.Left),
				DeviceInfo.ConvertUnitsToInchesY(units, bounds.Top),
				DeviceInfo.ConvertUnitsToInchesX(units, bounds.Width),
				DeviceInfo.ConvertUnitsToInchesY(units, bounds.Height),
				bWidthT,
				bWidthL,
				bWidthB,
				bWidthR
				));
		}

		public void WriteTextInfo(TextInfoItem textInfo)
		{
			CanvasItems.Add(textInfo);
		}

		/// <summary>
		/// The page's list is shared by every method here, and its order is the drawing order.
		/// </summary>
		private System.Collections.Generic.IList<CanvasItem> CanvasItems
		{
			get
			{
				return _page.CanvasItemsInternal;
			}
		}

		/// <summary>
		/// This font is used whenever no font has been set on the state.
		/// </summary>
		private static readonly Font DefaultFont = new Font("Arial", 8, FontStyle.Regular);

		/// <summary>
		/// The current font attributes on this canvas. Use drawCanvas.Font.Name,
		/// drawCanvas.Font.Size, drawCanvas.Font.Underline, drawCanvas.Font.Italic,
		/// drawCanvas.Font.Bold to access fonts attributes
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Font Font
		{
			get
			{
				// The default is stored into the state without recording a SelectFont, so reading
				// Font alone adds nothing to the page.
				if(State.Font == null)
				{
					State.Font = DefaultFont;
				}
				return State.Font;
			}
			set
			{
				// The font collection is created on first use.
				if (null == _page.Fonts)
				{
					_page.Fonts = new FontsCollection();
				}
				// The index returned by the collection is narrowed to short for the SelectFont
				// command.
				State.CurrentFontIndex = _page.Fonts.Add(value);
				CanvasItems.Add(new SelectFont((short)State.CurrentFontIndex));
				State.Font = value;
			}
		}

		/// <summary>
		/// Gets or sets the foreground color the canvas will use when
		/// rendering any striaght line graphics or text
		/// </summary>
		public System.Drawing.Color ForeColor
		{
			get
			{
				return State.ForeColor;
			}

			set
			{
				// Colours are compared by ARGB value, so a named colour and an equal unnamed one
				// do not record a duplicate command.
				if (State.ForeColor.ToArgb() != value.ToArgb())
				{
					State.ForeColor = value;
					// A fully transparent fore colour also marks the pen as transparent. The
					// PenStyle setter writes the same flag, so whichever was set last decides it.
					State.PenStyleTransparent = value.A == 0;
					CanvasItems.Add(new ForeColor(value));
				}
			}
		}

		/// <summary>
		/// Gets or sets the current textalignment for the canvas drawing
		/// surface
		/// </summary>
		public TextAlignment TextAlignment
		{
			get
			{
				return State.TextAlignment;
			}

			set
			{
				if (State.TextAlignment != value)
				{
					State.TextAlignment = value;
					// Leaving Justify resets TextJustify to Auto in the state only; no Align item
					// is recorded for that reset.
					if (value != TextAlignment.Justify)
					{
						State.TextJustify = TextJustify.Auto;
					}
					CanvasItems.Add(new Align(value));
				}
			}
		}

		public VerticalTextAlignment VerticalTextAlignment
		{
			get { return State.VerticalTextAlignment; }
			set
			{
				if (State.VerticalTextAlignment != value)
				{
					State.VerticalTextAlignment = value;
					CanvasItems.Add(new Align(value));
				}
			}
		}

		public TextJustify TextJustify
		{
			get { return State.TextJustify; }
			set
			{
				// Only Auto is accepted unless the alignment is Justify, so TextAlignment must be
				// set first.
				if (TextAlignment != TextAlignment.Justify && value != TextJustify.Auto)
				{
					throw new System.ArgumentException("TextJustify options must be set after setting Alignment to Justify");
				}

				if (State.TextJustify != value)
				{
					State.TextJustify = value;
					CanvasItems.Add(new Align(value));
				}
			}
		}

		/// <summary>
		/// Gets/sets units
		/// </summary>
		/// <value>Current Unit value</value>
		public Units Units
		{
			get { return _page.Units; }
			set { _page.Units = value; }
		}

		/// <summary>
		/// Gets or sets the current word wrap state for the canvas. When
		/// true the canvas will wrap words to end not clip them
		/// </summary>
		[System.Xml.Serialization.XmlIgnore, System.Obsolete("Do not use this property, use WrapMode instead")]
		public bool WordWrap
		{
			get
			{
				// Every wrap mode except NoWrap counts as wrapping.
				return WrapMode != WrapMode.NoWrap;
			}

			set
			{
				if (WordWrap != value)
				{
					// True maps to WordWrap and false to NoWrap; CharWrap cannot be reached
					// through this property.
					WrapMode = value ? WrapMode.WordWrap : WrapMode.NoWrap;
				}
			}
		}

		/// <summary>
		/// Gets or sets current wrap mode for text layout
		/// </summary>
		public WrapMode WrapMode
		{
			get
			{
				return State.WrapMode;
			}

			set
			{
				if (WrapMode != value)
				{
					State.WrapMode = value;
					// The flag passed with the item is false only for CharWrap.
					CanvasItems.Add(new WrapModeItem(value, value != WrapMode.CharWrap));
				}
			}
		}

		/// <summary>
		/// Gets or sets the amount to space letters or character clusters
		/// out further when rendering text to the canvas
		/// </summary>
		public float CharacterSpacing
		{
			get
			{
				return State.CharacterSpacing;
			}
			set
			{
				if (State.CharacterSpacing != value)
				{
					State.CharacterSpacing = value;
					CanvasItems.Add(new SetCharacterSpacing(value));
				}
			}
		}

		public float ScaleX
		{
			get
			{
				return State.ScaleX;
			}

			set
			{
				if (State.ScaleX != value)
				{
					State.ScaleX = value;
					CanvasItems.Add(new SetScaleX(value));
				}
			}
		}


		/// <summary>
		/// Gets or sets the line spacing
		/// </summary>
		public float LineSpacing
		{
			get
			{
				return State.LineSpacing;
			}
			set
			{
				if (State.LineSpacing != value)
				{
					State.LineSpacing = value;
					CanvasItems.Add(new SetLineSpacing(value));
				}
			}
		}

		/// <summary>
		/// Sets the background color for the canvas should a BackStyle of
		/// opaque be in use
		/// </summary>
		public System.Drawing.Color BackColor
		{
			get
			{
				return State.BackColor;
			}

			set
			{
				// Colours are compared by ARGB value. A changed colour also sets the background
				// style: alpha 0 gives Transparent, any other alpha gives Opaque.
				if (State.BackColor.ToArgb() != value.ToArgb())
				{
					State.BackColor = value;
					// The BackColor item is recorded before any style item, so the style change
					// follows the colour in the list.
					CanvasItems.Add(new BackColor(value));
					if (value.A != 0)
					{
						BackgroundStyle = BackgroundStyle.Opaque;
					}
					else
					{
						BackgroundStyle = BackgroundStyle.Transparent;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the canvas should render text rotated 90
		/// degrees clocl wise
		/// </summary>
		public bool VerticalText
		{
			get
			{
				return State.VerticalText;
			}

			set
			{
				if (State.VerticalText != value)
				{
					State.VerticalText = value;
					CanvasItems.Add(new VerticalText(value));
				}
			}
		}
		/// <summary>
		/// Gets or sets the current PenWidth of the canvas
		/// </summary>
		/// <remarks>PenWidth defines of line borders and so on</remarks>
		public short PenWidth
		{
			get
			{
				return State.PenThickness;
			}
			set
			{
				if (State.PenThickness != value)
				{
					State.PenThickness = value;
					CanvasItems.Add(new PenWidth(value));
				}
			}
		}

		/// <summary>
		/// Gets or sets the current pen style of the canvas
		/// </summary>
		public PenStyles PenStyle
		{
			get
			{
				return State.PenStyle;
			}
			set
			{
				if (State.PenStyle != value)
				{
					State.PenStyle = value;
					// The pen counts as transparent only for PenStyles.Transparent.
					State.PenStyleTransparent = value == PenStyles.Transparent;
					CanvasItems.Add(new PenStyle(value));
				}
			}
		}

		/// <summary>
		/// Gets or sets the angle to render text at
		/// </summary>
		public int TextAngle
		{
			get
			{
				return State.TextAngle;
			}
			set
			{
				if (State.TextAngle != value)
				{
					State.TextAngle = value;
					CanvasItems.Add(new TextAngle(value));
				}
			}
		}

		public TextRenderHint TextRenderHint
		{
			get
			{
				return State.TextRenderingHint;
			}

			set
			{
				if (State.TextRenderingHint != value)
				{
					State.TextRenderingHint = value;
					CanvasItems.Add(new TextRenderHintItem(value));
				}
			}
		}

		public TabStopsItem.TabStop[] TabStops
		{
			get
			{
				return State.TabStops;
			}

			set
			{
				// Arrays are compared by reference. Changing an element of the current array and
				// assigning the same array again records nothing.
				if (State.TabStops != value)
				{
					State.TabStops = value;
					CanvasItems.Add(new TabStopsItem(value));
				}
			}
		}

		public bool RightToLeft
		{
			get
			{
				return State.RightToLeft;
			}

			set
			{
				if (State.RightToLeft != value)
				{
					State.RightToLeft = value;
					CanvasItems.Add(new RTL(value));
				}
			}
		}

		/// <summary>
		/// Gets or sets the inner spacing for rendered items
		/// </summary>
		public PaddingEx Padding
		{
			get
			{
				return State.Padding;
			}

			set
			{
				if (State.Padding != value)
				{
					State.Padding = value;
					CanvasItems.Add(new SetPadding(value));
				}
			}
		}

		public bool EnableKinsoku
		{
			get
			{
				return State.EnableKinsoku;
			}
		}

		/// <summary>
		/// Sets the range of an object on a canvas page
		/// </summary>
		public void SetTextBoundsRange(float startPos, float endPos)
		{
			// A zero-length range is not recorded.
			if (startPos != endPos)
			{
				CanvasItems.Add(new TextBoundsRange(startPos, endPos));
			}
		}

		/// <summary>
		/// When no font is selected, an 8-point regular Arial is added to the collection and
		/// selected through the Font setter, which records the SelectFont command.
		/// </summary>
		private void EnsureFontWasInitialized(bool hasFont)
		{
			if (hasFont)
				return;

			var font = new Font("Arial", 8, FontStyle.Regular);
			Fonts.Add(font);
			Font = font;
		}

		/// <summary>
		/// X and width use the horizontal conversion, Y and height the vertical one, in the page's
		/// current units.
		/// </summary>
		private System.Drawing.RectangleF ToInches(float left, float top, float width, float height)
		{
			Units units = _page.Units;
			return new System.Drawing.RectangleF(
				DeviceInfo.ConvertUnitsToInchesX(units, left),
				DeviceInfo.ConvertUnitsToInchesY(units, top),
				DeviceInfo.ConvertUnitsToInchesX(units, width),
				DeviceInfo.ConvertUnitsToInchesY(units, height));
		}
	}
}
