/*
 * Groups adjacent radial bar data labels that cover one angular span and lays them out so they do
 * not overlap. The constructor adds up the sweeps of the labels' point views and links each label
 * back to the group. _spreadLabels fixes the middle label, or the two middle labels, first. It
 * then spreads each side outward through _spreadItems, which tries _positionLabel for each label
 * and falls back to the recursive _pushItems. _push moves a whole group by an angle, while
 * _isOverlapWith, getNext and getPrevious compare neighbouring groups in a sorted ring. Label
 * state is backed up before each attempt and restored or released afterwards.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _RadialBarDataLabelViewExGroup
	{
		public _RadialBarDataLabelViewExGroup(List<_RadialBarDataLabelViewEx> items)
		{
			// A group needs at least one label, because the start angle is read from the first
			// item.
			if (items == null || items.Count <= 0)
				throw new AssertError(ErrorCode.InvalidArgument, items);
			this._items = items;
			double sweep = 0;
			foreach (_RadialBarDataLabelViewEx lbl in items)
			{
				// The cast to the radial bar point view gives access to each label's sweep for the
				// group total.
				IBarRadialCartesianPointView pv = lbl._dataLabelView()._getPointView() as IBarRadialCartesianPointView;
				sweep += pv._getSweep();
				// set back reference of _RadialBarDataLabelViewEx to group
				lbl.group = this;
			}
			this._sweep = sweep;
			// angle() treats the first item's start as the start of the whole group.
			this._startAngle = items[0].startAngle();
		}
		readonly List<_RadialBarDataLabelViewEx> _items;
		private readonly double _sweep;
		private readonly double _startAngle;

		public double sweep()
		{
			return this._sweep;
		}
		public double startAngle()
		{
			return this._startAngle;
		}
		public double angle() //return the average angle of sectors in the group
		{
			// Example: start 5.5 and sweep 1.6 give 6.3, and taking it modulo 2π (about 6.283)
			// wraps it to about 0.017.
			return (this._startAngle + this._sweep / 2) % _Utility._PI2;
		}
		public List<_RadialBarDataLabelViewEx> items()
		{
			return this._items;
		}

		public List<_RadialBarDataLabelViewEx> getItemsNeedConsiderCheck()
		{
			// Labels that _spreadItems marked skipProcess are left out of overlap checks and
			// pushes.
			return (this._items).filter((a) => {
				return !a.skipProcess;
			});
		}

		static List<_RadialBarDataLabelViewEx> _getHalfItems(List<_RadialBarDataLabelViewEx> labels, bool firstHalf)
		{
			// With zero or one label, both halves are a copy of the whole list, so a single label
			// counts as both the leading and the trailing edge.
			if (!(labels.Count > 1))
			{
				return labels.slice(0);
			}
			// On odd counts the first half gets the extra item: 5 labels give half = 3, so indices
			// 0-2 and 3-4; 4 labels split 2 and 2.
			var half = (int)Math.floor((labels.Count + 1) / 2.0);
			if (firstHalf)
			{
				return labels.slice(0, half);
			}
			else
			{
				return labels.slice(half);
			}
		}

		public bool _isOverlapWith(_RadialBarDataLabelViewExGroup otherGroup, bool clockwise)
		{
			List<_RadialBarDataLabelViewEx> items = this.getItemsNeedConsiderCheck().slice();
			List<_RadialBarDataLabelViewEx> otherItems = otherGroup.getItemsNeedConsiderCheck().slice();
			// The swap makes items the group whose trailing half meets the other group's leading
			// half in the given direction.
			if (clockwise)
			{
				List<_RadialBarDataLabelViewEx> swap = items;
				items = otherItems;
				otherItems = swap;
			}

			var lastHalf = _RadialBarDataLabelViewExGroup._getHalfItems(items, false);
			// Reversed so the labels nearest the shared boundary are tested first.
			lastHalf.reverse();
			var firstHalf = _RadialBarDataLabelViewExGroup._getHalfItems(otherItems, true);
			foreach (var item in lastHalf)
			{
				var rect = item._getRotatedRectangle();
				var linePoints = item.linePoints;
				// The rotated rectangle and connecting lines of each trailing label are tested
				// against every leading label, and the first hit ends the search.
				if (firstHalf.some((lbl) => { return lbl._intersectsWithRotatedRectangleAndLines(rect, linePoints, item.connectingLineWidth()); }))
				{
					return true;
				}
			}
			return false;
		}

		public _RadialBarDataLabelViewExGroup getNext(List<_RadialBarDataLabelViewExGroup> sortedGroups)
		{
			// Neighbours wrap around the ring: the last group's next is the first. A group not in
			// the list gets null.
			var i = sortedGroups.indexOf(this);
			if (i == -1)
				return null;
			if (i == sortedGroups.Count - 1)
				return sortedGroups.get(0);
			return sortedGroups.get(i + 1);
		}

		public _RadialBarDataLabelViewExGroup getPrevious(List<_RadialBarDataLabelViewExGroup> sortedGroups)
		{
			var i = sortedGroups.indexOf(this);
			if (i == -1)
				return null;
			if (i == 0)
				return sortedGroups.get(sortedGroups.Count - 1);
			return sortedGroups.get(i - 1);
		}

		public static void _backupLabels(List<_RadialBarDataLabelViewEx> labels)
		{

			if (labels != null)
			{
				foreach (var l in labels)
				{
					l._backupLabelInformation();
				}
			}
		}
		public static List<_LabelPositionInformation> _getLabelInformations(List<_RadialBarDataLabelViewEx> labels)
		{


			// A null list yields an empty list rather than an error.
			return labels == null ? new List<_LabelPositionInformation>() : labels.map<_LabelPositionInformation, _RadialBarDataLabelViewEx>((label) =>
			{
				return label._getCurrentLabelInformation();
			});
		}

		public static void _setLabelInfos(List<_RadialBarDataLabelViewEx> labels, List<_LabelPositionInformation> informations)
		{

			// Labels and informations pair up by index, so a null list or a count mismatch raises
			// an assertion error.
			if (labels != null && informations != null && labels.Count == informations.Count)
			{
				for (int i = 0, count = labels.Count; i < count; ++i)
				{
					labels.get(i)._setLabelInfo(informations.get(i));
				}
			}
			else
			{
				throw new AssertError(ErrorCode.UnexpectedValue, labels);
			}
		}

		public static void _restoreLabels(List<_RadialBarDataLabelViewEx> labels, bool releaseOnly)
		{


			if (labels != null)
			{
				foreach (var l in labels)
				{
					l._restoreLabelInfo(releaseOnly);
				}
			}
		}

		/// <summary>
		/// Places the last label of items, pushing the remaining labels out of its way when needed.
		/// Returns true once that label reaches a successful position; otherwise the remaining
		/// labels are restored and it returns false.
		/// </summary>
		private bool _pushItems(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, bool clockwise, List<_RadialBarDataLabelViewEx> items, List<ICondition> conditions, List<ICondition> groupConditions, bool isPush, bool tryOnly = false)
		{
			if (items.Count > 0)
			{
				items = items.slice();
				// Popping works on a copy, so each recursion level handles one fewer label and the
				// caller's list stays intact.
				var label = items.pop();
				var findSolutionOnly = tryOnly;
				_backupLabels(items);
				// Failed positions are cached per label under an "x_y" key built from the
				// connection point, so a start point already known to fail ends at once.
				var key = new List<double>() { label.connectionPoint.x, label.connectionPoint.y }.join("_");
				if (_Util.hasKey<string>(label.cacheFailedPoints, key) && label.cacheFailedPoints.get(key))
				{
					return false;
				}
				var backup = new List<_RadialBarDataLabelViewEx>() { label };
				_backupLabels(backup);
				for (; ; )
				{
					// With tryOnly the popped label moves against the given direction, while the
					// nested pushes below use the given direction.
					var result = this._positionLabel(viewRect, pieCenter, layoutOption, label, tryOnly ? !clockwise : clockwise, items, conditions, groupConditions, isPush, findSolutionOnly);
					if (result.success)
					{
						return true;
					}
					if (items.Count == 0)
					{
						return false;
					}
					// canRetry is false only on NoSpace, when the label ran out of locations, so
					// its position is rolled back.
					if (!result.canRetry)
					{
						_restoreLabels(backup, false);
						break;
					}
					// The remaining labels are pushed under an extra condition tied to this label,
					// so they must make room for its current position.
					if (this._pushItems(viewRect, pieCenter, layoutOption, clockwise, items, conditions, groupConditions.concat(new ICondition[] {
						new PushGroupItemsCondition(new List<_RadialBarDataLabelViewEx>(){ label }) }), isPush, false))
					{
						return true;
					}
					label.cacheFailedPoints.set(key, true);
					// _positionLabel may have moved the connection point, so the key is rebuilt.
					// Later passes only need to find some solution.
					key = new List<double>() { label.connectionPoint.x, label.connectionPoint.y }.join("_");
					findSolutionOnly = true;
					if (items.Count <= 0)
					{
						break;
					}
				}
				label.cacheFailedPoints.set(key, true);
				// Clearing these caches lets later attempts try again points that failed only
				// under this label's position.
				foreach (var item in items)
				{
					item.cacheFailedPoints = new Dictionary<string, bool>();
				}
				_restoreLabels(items, false);
			}
			return false;
		}
		private static _ValidateInformation _createValidateInformation(_LabelPositionInformation posInfo, IRectangle viewRect, IPoint pieCenter, bool clockwise, _LabelLayoutInfo layoutOption)
		{
			return new _ValidateInformation()
			{
				posInfo = posInfo,
				pieCenter = pieCenter,
				viewRect = viewRect,
				layoutOption = layoutOption,
				clockwise = clockwise
			};
		}

		_PositionLabelResult _positionLabel(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, _RadialBarDataLabelViewEx label, bool clockwise, List<_RadialBarDataLabelViewEx> placedItems, List<ICondition> conditions, List<ICondition> groupConditions, bool isPush, bool findSolutionOnly)
		{
			// Every candidate must pass the connection point, offset and view rectangle checks
			// before the caller's and the group's conditions are tried.
			var baseConditions = new List<ICondition> { new ConnectionPointCondition(), new OffsetCondition(), new ViewRectangleCondition() };
			var current = new _Location();
			current.point = label.connectionPoint;
			current.radius = label.offsetRadius;
			current.angle = label.labelAngle;
			// The search starts from the location after the label's current one.
			var location = label._getNextLocation(layoutOption, current, isPush, clockwise, viewRect);
			double radius, angle;
			_LabelPositionInformation posInfo;
			_ValidateInformation validateInfo;
			for (; ; )
			{
				// last valid label location?
				if (location == null)
				{
					// NoSpace with canRetry false makes _pushItems roll back and stop.
					return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.NoSpace, false);
				}
				radius = location.radius;
				angle = location.angle;
				posInfo = label._getLabelPositionEx(location.point, radius, angle, pieCenter, viewRect, layoutOption);
				validateInfo = _RadialBarDataLabelViewExGroup._createValidateInformation(posInfo, viewRect, pieCenter, clockwise, layoutOption);
				if (label.validate(baseConditions, validateInfo) && label.validate(conditions, validateInfo) && label.validate(groupConditions, validateInfo))
				{
					// During a push, the first valid location is committed even if it overlaps;
					// Overlap tells _pushItems to move the remaining labels.
					if (groupConditions.Count > 0)
					{
						label._updateLabelInformation(posInfo.rotatedRectangle, radius, angle, posInfo.linePoints, posInfo.connectionPoint);
						return LayoutHelper.__getPositionlabelResult(label.intersectWith(posInfo, placedItems) ? PositionLabelResultCode.Overlap : PositionLabelResultCode.Success, true);
					}
					// Without group conditions, the label must also keep its order relative to the
					// placed labels.
					if (label._isInOrder(posInfo, placedItems, pieCenter, clockwise))
					{
						if (!label.intersectWith(posInfo, placedItems))
						{
							label._updateLabelInformation(posInfo.rotatedRectangle, radius, angle, posInfo.linePoints, posInfo.connectionPoint);
							return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.Success, true);
						}
						// when process with backupcache, try to find a solution only
						if (findSolutionOnly)
						{
							// The position is committed so the pushes that follow start from it.
							label._updateLabelInformation(posInfo.rotatedRectangle, radius, angle, posInfo.linePoints, posInfo.connectionPoint);
							return LayoutHelper.__getPositionlabelResult(PositionLabelResultCode.Overlap, true);
						}
					}
				}

				// Rejected locations fall through to the next candidate in the given direction.
				location = label._getNextLocation(layoutOption, location, isPush, clockwise, viewRect);
			}
		}

		void _spreadItems(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, List<_RadialBarDataLabelViewEx> labels, bool clockwise, _RadialBarDataLabelViewEx middleLabel, List<ICondition> conditions)
		{
			labels = labels.slice();
			if (!clockwise)
			{
				// Reversing the counterclockwise side makes both sides start next to the middle
				// and move outward.
				labels.reverse();
			}

			List<_RadialBarDataLabelViewEx> placed = new List<_RadialBarDataLabelViewEx>();
			List<_RadialBarDataLabelViewEx> checkedLabels = new List<_RadialBarDataLabelViewEx>();
			// A fixed middle label is seeded as checked so side labels must avoid it; with an even
			// count the list starts empty.
			if (middleLabel != null)
			{
				checkedLabels.push(new _RadialBarDataLabelViewEx[] { middleLabel });
			}
			List<_RadialBarDataLabelViewEx> skipped = new List<_RadialBarDataLabelViewEx>();

			foreach (var label in labels)
			{
				// A label that already clears all checked labels keeps its position. While nothing
				// is checked yet, the first label always goes through positioning.
				if (checkedLabels.Count > 0 && !label.intersectWith(label._getCurrentLabelInformation(), checkedLabels))
				{
					checkedLabels.push(new _RadialBarDataLabelViewEx[] { label });
					placed.push(new _RadialBarDataLabelViewEx[] { label });
					continue;
				}

				// Placed labels are backed up because the push below may move them.
				_backupLabels(placed);
				List<_RadialBarDataLabelViewEx> candidates = new List<_RadialBarDataLabelViewEx>();
				candidates = candidates.concat(placed);
				// The new label goes last so _pushItems pops and positions it first.
				candidates = candidates.concat(new _RadialBarDataLabelViewEx[] { label });

				bool success = this._positionLabel(viewRect, pieCenter, layoutOption, label, clockwise, placed, conditions, new List<ICondition>(), false, false).success;
				if (!success)
				{
					_backupLabels(new List<_RadialBarDataLabelViewEx>() { label });
					// Passing the opposite direction together with tryOnly reverses it again for
					// the new label. The new label keeps this side's direction while the placed
					// labels are pushed the other way.
					success = this._pushItems(viewRect, pieCenter, layoutOption, !clockwise, candidates, conditions, new List<ICondition>(), false, true);
					// On success the backup is only released; otherwise the label goes back to its
					// earlier position.
					_restoreLabels(new List<_RadialBarDataLabelViewEx>() { label }, success);
				}

				if (success)
				{
					checkedLabels.push(new _RadialBarDataLabelViewEx[] { label });
					placed.push(new _RadialBarDataLabelViewEx[] { label });
				}
				else
				{
					// A label that fits nowhere is marked skipProcess and excluded from later
					// checks and group pushes.
					label.skipProcess = true;
					skipped.push(new _RadialBarDataLabelViewEx[] { label });
				}
				// Placed labels keep their pushed positions only when the push succeeded.
				_restoreLabels(placed, success);
			}
		}

		public void _spreadLabels(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption)
		{
			var items = this.items();
			var count = items.Count;
			_RadialBarDataLabelViewEx middleLabel = null;
			var conditions = _Utility.__undef<List<ICondition>>();
			var leftItems = _Utility.__undef<List<_RadialBarDataLabelViewEx>>();
			var rightItems = _Utility.__undef<List<_RadialBarDataLabelViewEx>>();
			// A single label is not spread.
			if (count > 1)
			{
				if (count % 2 == 1)
				{
					// Odd count: the middle label is fixed first. For 5 labels that is index 2,
					// with left 0-1 and right 3-4.
					var middleItemIndex = (int)((count - 1) / 2);
					middleLabel = items.get(middleItemIndex);
					middleLabel._layoutMiddleItemPosition(viewRect, pieCenter, layoutOption);
					var middleLabelCondition = new MiddleLabelCondition(middleLabel);
					leftItems = items.slice(0, middleItemIndex);
					rightItems = items.slice(middleItemIndex + 1);
					conditions = new List<ICondition>() { middleLabelCondition };
				}
				else
				{
					// Even count: both central labels are laid out at the middle, and the boundary
					// is the later one's start angle. For 4 labels that gives index 2, with left
					// 0-1 and right 2-3.
					var middleItemIndex = (int)(count / 2);
					items.get(middleItemIndex - 1)._layoutMiddleItemPosition(viewRect, pieCenter, layoutOption);
					items.get(middleItemIndex)._layoutMiddleItemPosition(viewRect, pieCenter, layoutOption);
					var middleCondition = new MiddleCondition(items.get(middleItemIndex).startAngle());
					leftItems = items.slice(0, middleItemIndex);
					rightItems = items.slice(middleItemIndex);
					conditions = new List<ICondition>() { middleCondition };
				}
				// The left side goes first because the right side's condition refers to the left
				// items' final positions.
				this._spreadItems(viewRect, pieCenter, layoutOption, leftItems, false, middleLabel, new List<ICondition>() { conditions.get(0) });
				this._spreadItems(viewRect, pieCenter, layoutOption, rightItems, true, middleLabel, new List<ICondition>() { conditions.get(0), new PlacedGroupItemsCondition(leftItems) });
			}
		}

		/// <summary>
		/// Moves the group by pushAngle from its leading label and fails early if that label would
		/// leave its allowed angle window.
		/// </summary>
		public bool _push(IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption, bool clockwise, double pushAngle, List<ICondition> groupConditions, _RadialBarDataLabelViewExGroup previousGroup)
		{
			var items = this.getItemsNeedConsiderCheck();
			var count = items.Count;
			_RadialBarDataLabelViewEx label;
			if (clockwise)
			{
				// The leading label is the first one when pushing clockwise and the last one when
				// pushing counterclockwise.
				label = items.get(0);
			}
			else
			{
				label = items.get(count - 1);
			}
			var angle = _Utility.__undef<double>();
			if (clockwise)
			{
				angle = label.labelAngle + pushAngle;
			}
			else
			{
				angle = label.labelAngle - pushAngle;
			}

			// The window is centred on the label's own angle: an angleRange of 1.0 with an angle
			// of 2.0 gives 1.5 to 2.5.
			var halfRange = layoutOption.angleRange / 2;
			var startAngle = label.angle();
			var min = startAngle - halfRange;
			var max = startAngle + halfRange;

			// the group is not fit in device screen
			if (!LayoutHelper.__isFitAngle(angle, min, max))
			{
				return false;
			}

			var conditions = new List<ICondition>() { new GroupBoundCondition(label.connectionPoint.clone(), pushAngle) };
			if (!clockwise)
			{
				// Counterclockwise pushes are also checked against the previous group.
				conditions.push(new ICondition[] { new CheckGroupCondition(previousGroup) });
			}

			items = items.slice();
			if (clockwise)
			{
				// Reversing puts the leading label last, so _pushItems pops it first in both
				// directions.
				items.reverse();
			}

			var rsts = new List<ICondition>();
			bool success = this._pushItems(viewRect, pieCenter, layoutOption, clockwise, items, rsts, conditions.concat(groupConditions), true, false);

			return success;
		}
	}
}
