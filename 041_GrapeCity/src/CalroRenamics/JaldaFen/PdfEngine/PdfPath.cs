/*
 * Builds the operators of a PDF path (m, l, c, re, h) as text, converting page coordinates into
 * PDF points with the y axis flipped for the destination page. Every drawing call multiplies by 72
 * and divides by the page's UserUnit, and uses the invariant culture with at most two decimals, so
 * the decimal separator is always '.'. Write and Read save and restore the text and page height.
 * After Read, the Page setter must supply the page before any more drawing calls, because those
 * calls use destPage.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Drawing;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	internal class PdfPath : System.ICloneable, System.IDisposable
	{
		StringBuilder pathBuffer;
		float destPageHeight;
		PsPage destPage;

		public PdfPath(PointF startingPoint, PsPage destinationPage)
		{
			pathBuffer = new StringBuilder();
			destPage = destinationPage;
			destPageHeight = destPage.Size.Height;
			BeginNewSubPath(startingPoint);
		}

		public PdfPath(PsPage destinationPage)
		{
			pathBuffer = new StringBuilder();
			destPage = destinationPage;
			destPageHeight = destPage.Size.Height;
		}

		/// <summary>
		/// Leaves destPage unset, for use with Read followed by the Page setter.
		/// </summary>
		internal PdfPath() 
		{
			pathBuffer = new StringBuilder();
		}

		public void BeginNewSubPath(PointF point)
		{
			this.pathBuffer.AppendFormat(CultureInfo.InvariantCulture, "\r\n {0:0.##} {1:0.##} m\r\n", point.X * 72 / destPage.UserUnit, this.TransformY(point.Y * 72 / destPage.UserUnit));
		}

		float TransformY(float y)
		{
			// Turns a top-down y into PDF's bottom-up y. With a page height of 11 and a UserUnit
			// of 1, y = 1 becomes 72, and 792 − 72 = 720.
			return destPageHeight * 72 - y;
		}

		private PdfPath(PsPage destinationPage, StringBuilder pathBuffer)
		{
			this.destPage = destinationPage;
			this.destPageHeight = destPage.Size.Height;
			this.pathBuffer = pathBuffer;
		}

		public void LineTo(PointF point)
		{
			this.pathBuffer.AppendFormat(CultureInfo.InvariantCulture, "\r\n {0:0.##} {1:0.##} l\r\n", point.X * 72 / destPage.UserUnit, TransformY(point.Y * 72 / destPage.UserUnit));
		}

		public void BezierTo(PointF controlPoint1, PointF controlPoint2, PointF endPoint)
		{
			this.pathBuffer.AppendFormat(CultureInfo.InvariantCulture, "\r\n {0:0.##} {1:0.##} {2:0.##} {3:0.##} {4:0.##} {5:0.##} c\r\n", controlPoint1.X * 72 / destPage.UserUnit, TransformY(controlPoint1.Y * 72 / destPage.UserUnit), controlPoint2.X * 72 / destPage.UserUnit, TransformY(controlPoint2.Y * 72 / destPage.UserUnit), endPoint.X * 72 / destPage.UserUnit, TransformY(endPoint.Y * 72 / destPage.UserUnit));
		}

		public void AddRectangleSubpath(float x, float y, float width, float height)
		{
			// The PDF re operator takes the lower-left corner, so the bottom edge y + height is
			// flipped rather than y.
			this.pathBuffer.AppendFormat(CultureInfo.InvariantCulture, "\r\n {0:0.##} {1:0.##} {2:0.##} {3:0.##} re\r\n", x * 72 / destPage.UserUnit, TransformY((y + height) * 72 / destPage.UserUnit), width * 72 / destPage.UserUnit, height * 72/destPage.UserUnit);
			
		}

		public void ClosePath()
		{
			this.pathBuffer.Append("\r\n h\r\n");
		}

		public override string ToString()
		{
			return this.pathBuffer.ToString();
		}

		public object Clone()
		{
			// The clone gets the same StringBuilder and page objects, not copies, so text appended
			// to one path shows in the other.
			return new PdfPath(this.destPage, this.pathBuffer);
		}

		void IDisposable.Dispose()
		{
			if (this.pathBuffer != null)
			{
				this.pathBuffer = null;
			}
			if (this.destPage != null)
			{
				// Disposing the path also disposes the page it refers to.
				this.destPage.Dispose();
				this.destPage = null;
			}
		}

		public void Dispose()
		{
			((IDisposable)this).Dispose();
		}

		internal void Write(BinaryWriter writer)
		{
			System.Diagnostics.Debug.Assert(writer != null);

			// Writes the path text and then the page height; Read must read them back in this same
			// order.
			writer.Write(pathBuffer.ToString());
			writer.Write(destPageHeight);

		}
		internal void Read(BinaryReader reader)
		{
			System.Diagnostics.Debug.Assert(reader != null);
		
			pathBuffer = new StringBuilder(string.Intern(reader.ReadString()));
			destPageHeight = reader.ReadSingle();

		}

		/// <summary>
		/// Should be called during Read operation.
		/// </summary>
		internal PsPage Page
		{
			set
			{
				destPage = value;
			}
		}
	}
}
