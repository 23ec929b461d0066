using GrapeCity.ActiveReports.Document.Section;
using System;
using System.ComponentModel;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	/// <summary>
	/// Manages the Left, Top, Right, and Bottom sides of a rectangle object.
	/// This class defines a rectangle by its outer edges. This allows the user to distinguish between tables that use different borders.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public class Edges : IDisposable, ICloneable
	{
		#region Properties Block
		/// <summary>
		/// Absolute values cached by CalculateValues; they go stale until it is called again after
		/// an edge changes.
		/// </summary>
		private float calculatedLeft = 0.0f;
		private float calculatedTop = 0.0f;
		private float calculatedRight = 0.0f;
		private float calculatedBottom = 0.0f;
		private NumericUnit left = new NumericUnit();
		private NumericUnit top = new NumericUnit();
		private NumericUnit right = new NumericUnit();
		private NumericUnit bottom = new NumericUnit();


		internal float CalculatedLeft
		{
			get
			{
				return calculatedLeft;
			}
		}
		/// <summary>
		/// Gets or sets the distance between the left edge.
		/// </summary>
		public NumericUnit Left
		{
			get
			{
				return left;
			}
			set
			{
				// Replacing the unit does not move the PropertyChanged hook from the old one to
				// the new, so edits to the new unit are not forwarded.
				if (left != value)
				{
					left = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Left"));
				}
			}
		}

		internal float CalculatedTop
		{
			get
			{
				return calculatedTop;
			}
		}
		/// <summary>
		/// Gets or set the distance between the top edge.
		/// </summary>
		public NumericUnit Top
		{
			get
			{
				return top;
			}
			set
			{
				if (top != value)
				{
					top = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Top"));
				}
			}
		}

		internal float CalculatedRight
		{
			get
			{
				return calculatedRight;
			}
		}
		/// <summary>
		/// Gets or sets the distance between the right edge.
		/// </summary>
		public NumericUnit Right
		{
			get
			{
				return right;
			}
			set
			{
				if (right != value)
				{
					right = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Right"));
				}
			}
		}

		internal float CalculatedBottom
		{
			get
			{
				return calculatedBottom;
			}
		}
		/// <summary>
		/// Gets or sets the distance between the bottom edge.
		/// </summary>
		public NumericUnit Bottom
		{
			get
			{
				return bottom;
			}
			set
			{
				if (bottom != value)
				{
					bottom = value;
					if (this.PropertyChanged != null)
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Bottom"));
				}
			}
		}

		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="Edges"/> class.
		/// </summary>
		public Edges()
		{
			// Forwarding each side's changes lets one Edges listener hear about any edge.
			left.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
			top.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
			right.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
			bottom.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
		}


		#region IDisposable Members
		/// <summary>
		/// Whether the Dispose method has been called.
		/// </summary>
		protected bool disposed = false;
		/// <summary>
		/// Clean up unmanaged stuff here.
		/// </summary>
		/// <param name="disposing"></param>
		public virtual void Dispose(bool disposing)
		{
			// Each side is unhooked before disposal; the disposed flag makes repeat calls
			// harmless.
			if (disposing)
			{
				if (!disposed)
				{
					if (left != null)
					{
						left.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
						left.Dispose();
						left = null;
					}
					if (top != null)
					{
						top.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
						top.Dispose();
						top = null;
					}
					if (right != null)
					{
						right.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
						right.Dispose();
						right = null;
					}
					if (bottom != null)
					{
						bottom.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PropertyChangedEventHandler);
						bottom.Dispose();
						bottom = null;
					}
					disposed = true;
				}
			}
		}

		/// <summary>
		/// Disposes the edges object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Every side, top and bottom included, is computed against dpiX and the container width.
		/// </summary>
		internal void CalculateValues(float dpiX, float containersWidth)
		{

			calculatedLeft = left.CalculateValue(dpiX, containersWidth);
			calculatedTop = top.CalculateValue(dpiX, containersWidth);
			calculatedRight = right.CalculateValue(dpiX, containersWidth);
			calculatedBottom = bottom.CalculateValue(dpiX, containersWidth);
		}

		#region Class Members Block

		/// <summary>
		/// Notifies the edges when one of its properties has changed.
		/// </summary>
		internal System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the value for all edges.
		/// </summary>
		public float Value
		{
			get
			{
				// Value is read from the left side alone and is twice it; after setting 4, each
				// side holds 2 and Value returns 4.
				return left.Value * 2f;
			}
			set
			{
				// Splits the total in half on every side, for example 10 gives 5 per edge.
				left.Value = value / 2f;
				top.Value = value / 2f;
				bottom.Value = value / 2f;
				right.Value = value / 2f;
			}
		}
		/// <summary>
		/// Gets or sets the unit type for all edges.
		/// </summary>
		/// <remarks>
		/// An edge is considered to be horizontal if it is a top or bottom edge and 
		/// vertical if its a left or right edge.
		/// </remarks>
		public UnitType Type
		{
			get
			{
				// Reports only the left side's unit, so it is accurate only while all four sides
				// share one type.
				return Left.Type;
			}
			set
			{
				left.Type = value;
				top.Type = value;
				bottom.Type = value;
				right.Type = value;
			}
		}

		/// <summary>
		/// Writes all properties to a BinaryWriter object.
		/// </summary>
		/// <param name="writer">The BinaryWriter object to write the properties to.</param>
		/// <param name="fileVersion">The file version of the save.</param>
		internal virtual void Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			// Order left, top, right, bottom must match Load; the file version is not used.
			left.Save(writer);
			top.Save(writer);
			right.Save(writer);
			bottom.Save(writer);
		}
		/// <summary>
		/// Reads all properties from a BinaryReader object.
		/// </summary>
		/// <param name="reader">The BinaryReader object to read the properties from.</param>
		/// <param name="fileVersion">The file version of the save.</param>
		internal virtual void Load(System.IO.BinaryReader reader, short fileVersion)
		{
			left.Load(reader);
			top.Load(reader);
			right.Load(reader);
			bottom.Load(reader);
		}

		internal virtual bool WriteXml(System.Xml.XmlElement controlNode, string prefix)
		{
			// The prefix lets several Edges share one element, for example a prefix of Cell gives
			// CellLeft through CellBottom.
			left.WriteXml(prefix + "Left", controlNode);
			top.WriteXml(prefix + "Top", controlNode);
			right.WriteXml(prefix + "Right", controlNode);
			bottom.WriteXml(prefix + "Bottom", controlNode);
			return true;
		}
		internal virtual bool ReadXml(System.Xml.XmlNode controlNode, string prefix)
		{
			left.ReadXml(prefix + "Left", controlNode);
			top.ReadXml(prefix + "Top", controlNode);
			right.ReadXml(prefix + "Right", controlNode);
			bottom.ReadXml(prefix + "Bottom", controlNode);
			return true;
		}

		#endregion
		private void PropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
				PropertyChanged(this, e);
		}
		/// <summary>
		/// Gets the highest precision string representation of an <see cref="Edges"/> object.
		/// </summary>
		/// <returns>The highest precision string representation of an <see cref="Edges"/> object.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Left: {0} Top: {1} Right: {2} Bottom: {3}",
				left.ToString(), top.ToString(), right.ToString(), bottom.ToString());
			return sb.ToString();
		}
		/// <summary>
		/// Gets a clone the current <see cref="Edges"/> object.
		/// </summary>
		/// <returns>Returns a deep copy of the <see cref="Edges"/> object.</returns>
		public object Clone()
		{
			// The object initializer replaces the constructor's units, so the clone's sides are
			// not hooked to its PropertyChanged.
			Edges clone = new Edges
			{
				left = left.Clone(),
				right = right.Clone(),
				top = top.Clone(),
				bottom = bottom.Clone(),
				// Save time on CalculateValues by doing this
				calculatedTop = this.calculatedTop,
				calculatedBottom = this.CalculatedBottom,
				calculatedLeft = this.calculatedLeft,
				calculatedRight = this.calculatedRight
			};
			return clone;
		}
	}
}
