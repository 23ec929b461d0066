using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Viewer.Common.Properties;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	/// <summary>
	/// Element of MVVM pattern. Model for layout settings.
	/// </summary>
	public class LayoutSettingsModel : ActiveModel
	{
		/// <summary>
		/// List of pages per sheet values, supported by viewer.
		/// </summary>
		public readonly IList<int> SupportedPagesPerSheet = new List<int>() { 2, 4, 8 }.AsReadOnly();

		/// <summary>
		/// Creates default layout settings model.
		/// </summary>
		public static LayoutSettingsModel CreateDefault()
		{
			// Defaults: no scaling, 2 pages per sheet, horizontal order, no borders, no rotation.
			return new LayoutSettingsModel();
		}

		internal LayoutSettingsModel()
		{
			_pageScaling = PageScalingMode.None;
			_pagesPerSheet = 2;
			_pagesOrder = PagesOrder.Horizontal;
			_isPrintPageBorder = false;
			_isAutoRotatePages = false;
		}

		/// <summary>
		/// Page scaling to be used for printing.
		/// </summary>
		public PageScalingMode PageScaling
		{
			get { return _pageScaling; }
			set
			{
				SetProperty(() => this.PageScaling, ref _pageScaling, value);
			}
		}

		/// <summary>
		/// Maximum pages per sheet amount.
		/// </summary>
		public int PagesPerSheet
		{
			get { return _pagesPerSheet; }
			set
			{
				// Only 2, 4 or 8 are accepted; any other value throws and leaves the current
				// setting unchanged.
				if (!SupportedPagesPerSheet.Contains(value))
				{
					throw new ArgumentOutOfRangeException(nameof(value), value, Resources.PagesPerSheet_ValidValues);
				}
				SetProperty(() => this.PagesPerSheet, ref _pagesPerSheet, value);
			}
		}

		/// <summary>
		/// Pages per sheet order mode.
		/// </summary>
		public PagesOrder PagesOrder
		{
			get { return _pagesOrder; }
			set
			{
				SetProperty(() => this.PagesOrder, ref _pagesOrder, value);
			}
		}

		/// <summary>
		/// Flag if need to print borders of pages.
		/// </summary>
		public bool IsPrintPageBorder
		{
			get { return _isPrintPageBorder; }
			set
			{
				SetProperty(() => this.IsPrintPageBorder, ref _isPrintPageBorder, value);
			}
		}

		/// <summary>
		/// Flag if need to rotate pages to fit paper.
		/// </summary>
		public bool IsAutoRotatePages
		{
			get { return _isAutoRotatePages; }
			set
			{
				SetProperty(() => IsAutoRotatePages, ref _isAutoRotatePages, value);
			}
		}

		/// <summary>
		/// Create copy of current settings.
		/// </summary>
		/// <returns>New object identical to current</returns>
		public LayoutSettingsModel Clone()
		{
			// A shallow copy. All fields are value types, so the copy is independent, but it also
			// shares the same read-only SupportedPagesPerSheet list.
			return (LayoutSettingsModel)this.MemberwiseClone();
		}

		private PageScalingMode _pageScaling;
		private int _pagesPerSheet;
		private PagesOrder _pagesOrder;
		private bool _isPrintPageBorder;
		private bool _isAutoRotatePages;
	}
}
