/*
 * Base class for line-shaped annotation items whose two endpoints are coordinate pairs. Each
 * endpoint is read from a parseable "start" or "end" inner property and otherwise falls back to
 * the value stored through _setStart or _setEnd. The resolved endpoints feed _xs, _ys, the start
 * and end strings and the ILineCoordinateValues interface. The constructor binds a single
 * coordinate-line attachment agent under the "Line.Coordinate" state.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public abstract class _CartesianLineCoordinateAnnotationOverlayItemView : _CartesianAnnotationOverlayItemView, ILineCoordinateValues
	{
		public _CartesianLineCoordinateAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
			:base(overlayView, overlayGroupView)
		{
			// The state name passed here is the same string that queryInterface compares
			// bindStateType with.
			var manager = this._getAttachmentAgentManager();
			this._bindAttachmentManager(manager, "Line.Coordinate");
		}

		/// <override />
		protected override string _createIdentityContent()
		{
			// The owner's current item count is part of the hashed text, so items created when the
			// list holds 0 and when it holds 1 entries hash different inputs.
			return _Util.HashCode($"overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count.ToString());
		}


		#region Coordinates

		private ICoordinateValue _startCoordinateValue;
		private ICoordinateValue _endCoordinateValue;

		/// <summary>
		/// A value that fails to parse leaves the earlier start in place rather than clearing it.
		/// </summary>
		public void _setStart(string value)
		{
			var coordinate = AnnotationLib._parseCoordinateValue(value);
			if (coordinate!=null)
            {
				this._startCoordinateValue = coordinate;
            }

        }
		public void _setEnd(string value)
		{
			var coordinate = AnnotationLib._parseCoordinateValue(value);
			if (coordinate != null)
			{
				this._endCoordinateValue = coordinate;
			}

        }

		public ICoordinateValue _start()
		{

			// A parseable "start" inner property takes priority over the stored start; a missing
			// or unparseable one falls back to the value from _setStart, which may still be null.
			var value = this._innerProperty("start", null);
			ICoordinateValue coordinate = null;
			if (value != null)
			{
				coordinate = AnnotationLib._parseCoordinateValue(_AnyTypeUtility._toStringOrNull(value));
			}
			if(coordinate!=null)
            {
				return coordinate;
            }
			return this._startCoordinateValue;
		}

		public ICoordinateValue _end()
		{
			var value = this._innerProperty("end", null);
			ICoordinateValue coordinate = null;
			if (value != null)
			{
				coordinate = AnnotationLib._parseCoordinateValue(_AnyTypeUtility._toStringOrNull(value));
			}
			if (coordinate != null)
			{
				return coordinate;
			}
			return this._endCoordinateValue;
		}
        #endregion
		/// <summary>
		/// Null when no start is available by either route.
		/// </summary>
		public string start
		{
			get
			{
				var start = this._start();
				if (start != null)
				{
					return start._toString();
                }
				return null;
			}
        }
		public string end
        {
			get
			{
				var end = this._end();
				if (end != null)
				{
					return end._toString();
				}
				return null;
			}
        }


		#region

		public AttachmentAgentManager _getAttachmentAgentManager()
		{
			return new AttachmentAgentManager(
				new AttachmentAgent[]
				{
					new _CartesianCoordinateLineAttachmentAgent(this._overlayGroupView._getCartesianGroupView()),
				}
			);
		}


		#endregion

		/// <override />
		public override List<double> _xs()
		{
			// Both ends are needed, so with either missing no x list is produced. Each call to
			// _start() or _end() reads and parses the property again.
			if (this._start()  != null && this._end() != null)
			{
				 return new List<double>
				{
					this._start().x,
					this._end().x
				};
			}
			return null;



		}
		/// <override />
		public override List<double> _ys()
		{
			if (this._start() != null && this._end() != null)
			{
				return new List<double>
				{
					this._start().y,
					this._end().y
				};
			}

			return null;
        }
		/// <override />
		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case ("ILineCoordinateValues"):
					// The interface is offered only for the coordinate binding and only when both
					// endpoints resolve; otherwise lookup falls through to the base class.
					if (bindStateType == "Line.Coordinate" && this._start() != null && this._end() != null)
					{
						return this;
					}
					break;
			}

			return base.queryInterface(name);
		}



	}
}
