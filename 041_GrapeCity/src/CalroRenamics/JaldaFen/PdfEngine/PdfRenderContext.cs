/*
 * Tracks the graphics state while page content is written to a PDF. Colors, line style and width,
 * font, clip and angle live in one struct that SaveState copies onto a stack and RestoreState
 * brings back. The context also holds per-page values the caller sets (page id, index, height,
 * writer, font pool, caches) and a map from image cache index to PDF resource id. Version and
 * conformance flags are read through from the wrapped PdfRender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using GrapeCity.ActiveReports.Export.Pdf.AR.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using Pen = System.Drawing.Pen;
using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PdfVersion;
using PdfStreamWriter = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender.PdfStreamWriter;
using PdfStructureTreeRoot = GrapeCity.ActiveReports.Export.Pdf.AR.PDFRender.PdfStructureTreeRoot;
using ImageInterpolation = GrapeCity.ActiveReports.Export.Pdf.Enums.ImageInterpolation;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	internal sealed class PdfRenderContext
	{
		/// <summary>
		/// Maps image cache indexes to the PDF resource ids already assigned to them.
		/// </summary>
		private readonly Hashtable _imageResIDs = new Hashtable();
		private readonly PdfRender _render;
		private PdfStreamWriter _pdfWriter;

		public int CurrentPageId;

		public int CurrentPageIndex;
		public PdfFonts FontPool;

		public Graphics Graphics;

		private PdfImageCache _imageCache;
		private Stack<PdfState> _stack;
		private PdfState _state;

		public float PageHeight;
		private PdfPatternCache _patternCache;
		private bool _rightToLeft;

		/// <summary>
		/// FontPool and both caches start null and must be assigned before members that use them,
		/// such as SelectFontToPS2, are called. Reset sets the starting state.
		/// </summary>
		public PdfRenderContext(PdfRender render)
		{
			if (render == null)
			{
				throw new ArgumentNullException("render");
			}
			_render = render;
			_imageCache = null;
			_patternCache = null;
			FontPool = null;
			
			Reset();
		}

		public PdfStreamWriter PdfWriter
		{
			get { return _pdfWriter; }
			set { _pdfWriter = value; }
		}
		
		public PdfPatternCache PatternCache
		{
			get { return _patternCache; }
			set { _patternCache = value; }
		}

		public PdfImageCache ImageCache
		{
			get { return _imageCache; }
			set { _imageCache = value; }
		}

		/// <summary>
		/// These properties read and write the current state struct, so a later RestoreState
		/// discards their changes.
		/// </summary>
		public bool ClipActive { get { return _state.ClipActive; } set { _state.ClipActive = value; } }
		
		public float Angle { get { return _state.Angle; } set { _state.Angle = value; } }

		public Color FillColor { get { return _state.FillColor; } set { _state.FillColor = value; } }
		
		public Color StrokeColor { get { return _state.StrokeColor; } set { _state.StrokeColor = value; } }

		public DashStyle LineStyle { get { return _state.LineStyle; } set { _state.LineStyle = value; } }

		public float StrokeWidth { get { return _state.StrokeWidth; } set { _state.StrokeWidth = value; } }
		
		public PdfFonts.BaseFontId BaseFontId { get { return _state.BaseFontId; } set { _state.BaseFontId = value; } }
		
		public float FontSize { get { return _state.FontSize; } set { _state.FontSize = value; } }

		public bool RightToLeft { get { return _rightToLeft; } set { _rightToLeft = value; } }

		public PdfStructureTreeRoot StructureTreeRoot { get { return _render.StructureTreeRoot; } }

		public bool IsProFeaturePermitted { get { return _render.IsProFeaturePermitted; } }

		public bool Compress
		{
			// Compression is always off for the oldest version (1.1, which has no flate filter), whatever the Compress setting is.
			get { return _render.Version != PdfVersion.Pdf11 && _render.Compress; }
		}

		/// <summary>
		/// A CIDSet is requested exactly when PDF/A-1 is on.
		/// </summary>
		public bool WithCIDset
		{
			get
			{
				return _render.IsPdfA1;
			}
		}

		public bool IsPdfA1
		{
			get
			{
				return _render.IsPdfA1;
			}
		}

		public bool IsPdfA
		{
			get { return _render.IsPdfA; }
		}

		public bool IsPdfUA
		{
			get { return _render.IsPdfUA; }
		}
		
		internal PdfBookmarks Bookmarks { get { return _render.Bookmarks; } }
		
		public PdfVersion Version { get { return _render.Version; }}

		public ImageInterpolation ImageInterpolation { get { return _render.ImageInterpolation; } }

		/// <summary>
		/// Sets empty colors, zero width, size and angle, no clip and the Custom dash style. The
		/// saved-state stack is left untouched.
		/// </summary>
		public void Reset()
		{
			FillColor = Color.Empty;

			StrokeColor = Color.Empty;
			StrokeWidth = 0.0f;
			LineStyle = DashStyle.Custom;

			FontSize = 0.0f;
			BaseFontId = PdfFonts.BaseFontId.Empty;
			
			ClipActive = false;
			Angle = 0.0f;
		}

		/// <summary>
		/// PdfState is a struct, so the push stores a copy that later property changes don't
		/// affect. The stack is created on the first save.
		/// </summary>
		public void SaveState()
		{
			if (_stack == null)
			{
				_stack = new Stack<PdfState>();
			}
			_stack.Push(_state);
		}

		public void RestoreState()
		{
			// Restoring with nothing saved leaves the current state unchanged.
			if (_stack == null || _stack.Count == 0) return;
		    _state = _stack.Pop();
		}
		
		/// <summary>
		/// Stores the font's base id and size in the state and returns a Tf operator at size 1. The
		/// resource name is /F followed by the base id plus 1, so base id 0 gives "/F1 1 Tf", and
		/// the invariant format keeps the digits independent of culture.
		/// </summary>
		public string SelectFontToPS2(int fontIndex)
		{
			PdfFonts.FontInfo fi = FontPool.GetFontInfo(fontIndex);
			float size = fi.Size;
			BaseFontId = fi.BaseFontId;	
			FontSize = size;
			return "/F" + ((ushort)(PdfFonts.Ident<ushort>)fi.BaseFontId + 1).ToString(NumberFormatInfo.InvariantInfo) + " 1 Tf";
		}

		/// <summary>
		/// Returns -1 when no resource id has been set for this cache index.
		/// </summary>
		public int GetImageResourceID(int cacheIndex)
		{
			if (_imageResIDs.Contains(cacheIndex))
			{
				return (int)_imageResIDs[cacheIndex];
			}
			else
			{
				return -1;
			}
		}

		public void SetImageResourceID(int cacheIndex, int resourceID)
		{
			// Replaces any id already stored for the same index.
			_imageResIDs[cacheIndex] = resourceID;
		}

		private struct PdfState
		{
			public float Angle;
			public bool ClipActive;
			public Color FillColor;
			public PdfFonts.BaseFontId BaseFontId;
			public float FontSize;
			public DashStyle LineStyle;
			public Color StrokeColor;
			public float StrokeWidth;
		}
	}
}
