/*
 * Keeps track of the chosen paper-size source (default printer, a named printer or the standard
 * list), the paper sizes that source offers, and the current paper. When the source changes,
 * through the setter or ChangeSizeSource, the list is reloaded from PaperSizeCatalog. If no
 * printer name resolves or the printer returns nothing, the standard list is used instead. A new
 * current paper is then picked to match the previous one as closely as possible. Custom sizes are
 * recognised by PaperKind.Custom and, when one was given, by the custom paper name passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class PageSizeContext
	{
		private SizeSourceDescriptor _sizeSourceDescriptor;
		private DesignPaperSize[] _availablePaperSizes;
		private DesignPaperSize _currentPaper;

		// Параметры для создания кастомных размеров
		private readonly string _customPaperName;
		private readonly bool _customFirst;

		public SizeSourceDescriptor SizeSourceDescriptor
		{
			get => _sizeSourceDescriptor;
			set
			{
				// Descriptors are compared by DisplayName, so a different descriptor with the same
				// display name is not stored and does not trigger a reload. Two nulls also count
				// as equal.
				if (_sizeSourceDescriptor?.DisplayName != value?.DisplayName)
				{
					_sizeSourceDescriptor = value;
					RefreshAvailablePaperSizes();
				}
			}
		}

		/// <summary>
		/// Returns an empty array rather than null when no list has been loaded.
		/// </summary>
		public DesignPaperSize[] AvailablePaperSizes => _availablePaperSizes ?? Array.Empty<DesignPaperSize>();

		public DesignPaperSize CurrentPaper => _currentPaper;

		// Создает размеры с кастомом первым
		public PageSizeContext() : this(null, true) { }

		/// <summary>
		/// The order matters here: the source must be chosen before the list is loaded, and the
		/// default paper is picked from that loaded list. A null customPaperName makes any
		/// Custom-kind entry count as ours.
		/// </summary>
		public PageSizeContext(string customPaperName, bool customFirst)
		{
			_customPaperName = customPaperName;
			_customFirst = customFirst;
			
			_sizeSourceDescriptor = PaperSizeCatalog.IsDefaultPrinterExists
				? SizeSourceDescriptor.DefaultPrinter
				: SizeSourceDescriptor.StandardList;
			RefreshAvailablePaperSizes();
			_currentPaper = GetDefaultPaperFromSource();
		}

		/// <summary>
		/// Names come in a fixed order: the default-printer entry if a default printer exists, then
		/// the installed printers, then the standard-list entry last.
		/// </summary>
		public string[] GetAvailableSizeSourceNames()
		{
			var sources = new List<string>();

			// default printer
			if (PaperSizeCatalog.IsDefaultPrinterExists)
			{
				sources.Add(SizeSourceDescriptor.DefaultPrinter.DisplayName);
			}

			// list of installed printers
			var printers = PaperSizeCatalog.GetInstalledPrinters();
			if (printers != null && printers.Any())
			{
				sources.AddRange(printers);
			}

			// standard list
			sources.Add(SizeSourceDescriptor.StandardList.DisplayName);

			return sources.ToArray();
		}

		public string GetSelectedSizeSourceName()
		{
			return _sizeSourceDescriptor?.DisplayName ?? SizeSourceDescriptor.DefaultPrinter.DisplayName;
		}

		/// <summary>
		/// A null paper is ignored. The paper given does not have to be one of AvailablePaperSizes.
		/// </summary>
		public void SetCurrentPaper(DesignPaperSize paper)
		{
			if (paper != null)
			{
				_currentPaper = paper;
			}
		}

		// Поиск размера по Length
		public void SetCurrentPaperBySize(Length width, Length height, string name = null)
		{
			// With no list loaded this does nothing, and no custom size is created.
			if (_availablePaperSizes == null || !_availablePaperSizes.Any()) return;

			// Ищем по размерам Length
			var foundSize = _availablePaperSizes.FirstOrDefault(ps => 
				ps.Width == width && ps.Height == height);

			if (foundSize != null)
			{
				_currentPaper = foundSize;
			}
			else
			{
				// Если не найден - создаем кастомный размер
				string paperName;
				if (!string.IsNullOrEmpty(name))
				{
					paperName = name;
				}
				else
				{
					// The name is chosen in this order: the explicit name, then the constructor's
					// custom name, then CustomPaperString. The new paper is not added to
					// AvailablePaperSizes.
					paperName = _customPaperName ?? PaperSizeCatalog.CustomPaperString;
				}

				var customPaper = new DesignPaperSize(paperName, width, height, PaperKind.Custom);
				_currentPaper = customPaper;
			}
		}

		public DesignPaperSize ChangeSizeSource(SizeSourceDescriptor newDescriptor)
		{
			if (newDescriptor == null) return null;

			var prevPaper = _currentPaper;
			var wasCustom = prevPaper?.PaperKind == PaperKind.Custom;

			// Устанавливаем новый источник
			this.SizeSourceDescriptor = newDescriptor;

			return SelectPaperAfterSourceChange(prevPaper, wasCustom);
		}

		public async Task<DesignPaperSize> ChangeSizeSourceAsync(SizeSourceDescriptor newDescriptor)
		{
			if (newDescriptor == null) return null;

			var prevPaper = _currentPaper;
			var wasCustom = prevPaper?.PaperKind == PaperKind.Custom;

			// Устанавливаем новый источник
			_sizeSourceDescriptor = newDescriptor;
			
			// Асинхронное обновление доступных размеров
			await RefreshAvailablePaperSizesAsync();

			return SelectPaperAfterSourceChange(prevPaper, wasCustom);
		}

		/// <summary>
		/// For example, if the previous paper was Letter and the new printer has no Letter kind,
		/// the custom entry is taken and resized to Letter's width and height. If there is no
		/// custom entry, the source's default paper is used.
		/// </summary>
		private DesignPaperSize SelectPaperAfterSourceChange(DesignPaperSize prevPaper, bool wasCustom)
		{
			if (_availablePaperSizes == null || !_availablePaperSizes.Any())
				return null;

			DesignPaperSize foundSize = null;

			if (wasCustom && prevPaper != null)
			{
				// Если предыдущий был Custom, ищем совпадение по размеру
				if (_customPaperName != null && prevPaper.Name != _customPaperName)
				{
					foundSize = _availablePaperSizes.FirstOrDefault(ps => 
						ps.PaperKind == PaperKind.Custom && 
						ps.Width == prevPaper.Width && 
						ps.Height == prevPaper.Height);
				}

				// Если не нашли по размеру, ищем наш кастомный
				if (foundSize == null)
				{
					foundSize = FindOurCustomPaper();
					if (foundSize != null)
					{
						// Обновляем размеры существующего кастомного размера
						foundSize.Width = prevPaper.Width;
						foundSize.Height = prevPaper.Height;
					}
				}
			}
			else if (prevPaper != null)
			{
				// Ищем по PaperKind
				foundSize = _availablePaperSizes.FirstOrDefault(ps => 
					ps.PaperKind == prevPaper.PaperKind);

				// Если не нашли по PaperKind, ищем наш кастомный
				if (foundSize == null)
				{
					foundSize = FindOurCustomPaper();
					if (foundSize != null)
					{
						// Копируем размеры для кастомного
						foundSize.Width = prevPaper.Width;
						foundSize.Height = prevPaper.Height;
					}
				}
			}

			// Если ничего не найдено, берем дефолтный
			if (foundSize == null)
			{
				foundSize = GetDefaultPaperFromSource();
			}

			if (foundSize != null)
			{
				_currentPaper = foundSize;
			}

			return foundSize;
		}

		private DesignPaperSize FindOurCustomPaper()
		{
			// Without a custom name, the first Custom-kind entry is treated as ours.
			if (_customPaperName == null)
			{
				return _availablePaperSizes.FirstOrDefault(ps => 
					ps.PaperKind == PaperKind.Custom);
			}
			
			return _availablePaperSizes.FirstOrDefault(ps => 
				ps.PaperKind == PaperKind.Custom && ps.Name == _customPaperName);
		}

		private void RefreshAvailablePaperSizes()
		{
			if (_sizeSourceDescriptor == null)
			{
				_availablePaperSizes = GetStandardSizes();
				return;
			}

			// Проверяем тип источника
			if (_sizeSourceDescriptor.SourceType == PaperSizeSource.StandardList)
			{
				_availablePaperSizes = GetStandardSizes();
			}
			else
			{
				var printerName = _sizeSourceDescriptor.GetPrinterNameForQuery();
				// A default-printer descriptor with no query name resolves to whichever printer is
				// the default at the moment of the refresh.
				if (printerName == null && _sizeSourceDescriptor.SourceType == PaperSizeSource.DefaultPrinter)
				{
					printerName = PaperSizeCatalog.GetDefaultPrinter();
				}

				if (string.IsNullOrEmpty(printerName))
				{
					_availablePaperSizes = GetStandardSizes();
				}
				else
				{
					var sizes = PaperSizeCatalog.GetPrinterPaperSizesWithCustom(printerName, _customFirst, _customPaperName);
					// A null or empty result from the printer falls back to the standard list.
					_availablePaperSizes = (sizes != null && sizes.Length > 0) 
						? sizes 
						: GetStandardSizes();
				}
			}
		}

		private async Task RefreshAvailablePaperSizesAsync()
		{
			// Асинхронное обновление размеров бумаги
			if (_sizeSourceDescriptor?.SourceType == PaperSizeSource.StandardList || _sizeSourceDescriptor == null)
			{
				_availablePaperSizes = GetStandardSizes();
			}
			else
			{
				// Для принтера используем асинхронный вызов
				var printerName = _sizeSourceDescriptor.GetPrinterNameForQuery();
				if (printerName == null && _sizeSourceDescriptor.SourceType == PaperSizeSource.DefaultPrinter)
				{
					printerName = PaperSizeCatalog.GetDefaultPrinter();
				}

				if (string.IsNullOrEmpty(printerName))
				{
					_availablePaperSizes = GetStandardSizes();
				}
				else
				{
					// Захватываем переменные для закрытия в лямбде
					var capturedPrinterName = printerName;
					var capturedCustomPaperName = _customPaperName;
					var capturedCustomFirst = _customFirst;
					
					// Only the printer query runs inside Task.Run. GetDefaultPrinter, the
					// standard-list fallbacks and the field writes run outside it.
					var sizes = await Task.Run(() => 
						PaperSizeCatalog.GetPrinterPaperSizesWithCustom(capturedPrinterName, capturedCustomFirst, capturedCustomPaperName));
					_availablePaperSizes = (sizes != null && sizes.Length > 0) 
						? sizes 
						: GetStandardSizes();
				}
			}
		}

		private DesignPaperSize[] GetStandardSizes()
		{
			return PaperSizeCatalog.GetStandardPaperSizesWithCustom(_customFirst, _customPaperName);
		}

		private DesignPaperSize GetDefaultPaperFromSource()
		{
			if (_availablePaperSizes == null || !_availablePaperSizes.Any())
				return null;

			// Get default paper and match by PaperKind
			var defaultPaper = PaperSizeCatalog.DefaultPaperSize;
			if (defaultPaper != null)
			{
				var matchingSize = _availablePaperSizes.FirstOrDefault(ps => 
					ps.PaperKind == defaultPaper.PaperKind);
				if (matchingSize != null) return matchingSize;
			}
			
			return _availablePaperSizes.FirstOrDefault();
		}
	}
}
