using System;
using System.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using System.Drawing;
using GrapeCity.ActiveReports.BarCodes;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal class MicroQRBarcode : BarcodeBase {
		#region Constants
		/// <summary>
		/// Minimum module size in userunits
		/// </summary>
		private const double MinModuleSize = 250;
		#endregion
		#region Fields
		/// <summary>
		/// QR code Bit Matrix
		/// </summary>
		private ModuleMatrix matrix;
		/// <summary>
		/// Encoding
		/// </summary>
		public int EncodingCodePage;
		#endregion
		#region Properties
		/// <summary>
		/// Error correction level
		/// </summary>
		public MicroQRCodeErrorLevel ErrorLevel = MicroQRCodeErrorLevel.L; //The error correction level of QR code.

		/// <summary>
		/// Bitmask (optional)
		/// </summary>
		public MicroQRCodeMask Mask = MicroQRCodeMask.Auto;

		/// <summary>
		/// MicroQR version (optional)
		/// </summary>
		public MicroQRVersion Version = MicroQRVersion.Auto;

		#endregion    

		#region Methods

		/// <summary>
		/// Set defaults for numeric properties
		/// </summary>
		protected override void CalculateAutoModuleSize()
		{
			// Rows and columns have the same count, so the outer array length gives both
			// dimensions.
			double matrixSize = matrix.Array.Length; //QR code matrix has square shape, hence Width = Height = matrix.Length
			// The floor of 250 is applied before DPI scaling, so the scaled size starts from at
			// least that value.
			InnerModuleSize = Math.Max(InnerModuleSize, MinModuleSize);
			if (DpiX != -1)
			{
				ApplyDpiScaling();
			}
			// When a clip width is set, modules grow so the symbol fills that width but never
			// shrink below the floor. For example, a clip width of 4500 over 15 modules gives 300.
			if (ClipSize.Width > 0)
			{
				InnerModuleSize = Math.Max(ClipSize.Width / matrixSize, InnerModuleSize);
			}
		}

		/// <summary>
		/// Calculate image size and cell size
		/// </summary>
		/// <returns></returns>
		protected override SizeF MeasureContentSize()
		{
			var matrixSize = matrix.Array.Length; //QR code matrix has square shape, hence Width = Height = matrix.Length
			// Vertical module size follows the DPI aspect ratio so modules stay square on devices
			// whose X and Y resolutions differ.
			scaledModuleSize = InnerModuleSize;
			if (DpiX != -1)
			{
				scaledModuleSize = scaledModuleSize * DpiY / DpiX;
			}
			// Clamped to 1 so that a tiny ratio cannot make rows collapse to zero height.
			if (scaledModuleSize < 1)
			{
				scaledModuleSize = 1;
			}
			// Width uses the unscaled module size and height uses the scaled one. The rounded
			// width is kept in barcodeWidth.
			barcodeWidth = Math.Round(matrixSize * InnerModuleSize);
			return new SizeF((float)barcodeWidth, (float)Math.Round(matrixSize * scaledModuleSize));
		}

		/// <summary>
		/// Creates matrix code
		/// </summary>
		protected override void ValidateInput()
		{
			// The base checks run first, and the matrix is rebuilt here. Sizing and drawing read
			// this matrix, so this step must run before them.
			base.ValidateInput();
			matrix = new MicroQREncoder().encode(
				Value, 
				new System.Collections.Hashtable {
					{ 
						com.google.zxing.EncodeHintType.MICROQRCODE_VERSION, Version 
					},
					{
						com.google.zxing.EncodeHintType.ERROR_CORRECTION, ErrorLevel 
					},
					{
						com.google.zxing.EncodeHintType.CHARACTER_SET, Encoding.GetEncoding(EncodingCodePage).WebName
					},
					{
						com.google.zxing.EncodeHintType.MASK, Mask
					}
				});
		}

		/// <summary>
		/// Renders matrix code to image
		/// </summary>
		/// <param name="device">IDrawingDevice implementation</param>
		protected override void DrawContent(IDrawingDevice device)
		{
			var matrixSize = matrix.Array.Length; //QR code matrix has square shape, hence Width = Height = matrix.Length
			// p and q build up in double precision and are truncated only per module, so rounding
			// errors do not accumulate across the row.
			var p = 0.0;
			for (var i = 0; i < matrixSize; i++)
			{
				var q = 0.0;
				for (var j = 0; j < matrixSize; j++)
				{
					if (matrix.Array[i][j] == 1)
					{
						var x = (int)q;
						var y = (int)p;
						var x1 = (int)(q + InnerModuleSize);
						var y1 = (int)(p + scaledModuleSize);
						// Truncation can leave the last column short of the measured width, so it
						// is stretched to the same rounded total used in MeasureContentSize.
						if (j == matrixSize - 1)
						{
							x1 = (int)System.Math.Round(matrixSize * InnerModuleSize); //to render last column
						}
						if (i == matrixSize - 1)
						{
							y1 = (int)System.Math.Round(matrixSize * scaledModuleSize); //to render last row
						}
						DrawBar(device, x, y, x1, y1);
					}
					q += InnerModuleSize;
				}
				p += scaledModuleSize;
			}
		}

		#endregion
	}
}
