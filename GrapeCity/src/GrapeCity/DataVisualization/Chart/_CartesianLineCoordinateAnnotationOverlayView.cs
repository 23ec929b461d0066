/*
 * Builds line-shaped annotation overlays on a Cartesian plot, with endpoints given as coordinate
 * values. After the base build, the overlay view creates one item view per group view when the
 * definition's line option has both start and end. It picks a plain line item or a needle (gauge)
 * item by the overlay type and seeds the item's endpoints from the option, parsed as Excel
 * expressions. Each item prefers an inner "start" or "end" property that parses as a coordinate
 * and otherwise falls back to the seeded value. It exposes the endpoints as x and y pairs and,
 * when bound to "Line.Coordinate", as ILineCoordinateValues through queryInterface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianLineCoordinateAnnotationOverlayView : _CartesianAnnotationOverlayView<ICartesianPlotView>
	{
		public _CartesianLineCoordinateAnnotationOverlayView(ICartesianPlotView ownerView, ILineAnnotationDefinition definition):base(ownerView,definition)
		{
			
		}
		
		public ILineAnnotationDefinition _lineAnnotationOverlayDefinition()
		{
			return this._definition as ILineAnnotationDefinition;
		}
		
		/// <summary>
		/// The factory returns null for any type other than "Line" or "Needle"; the null check then
		/// skips seeding, and the null is returned as is.
		/// </summary>
		protected ICartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
		{
			_CartesianLineCoordinateAnnotationOverlayItemView self;
			
			self=this._createLineOverlayItemView(this,overlayGroupView);
			
			if(self!=null)
			{
				// An expression that does not parse as a coordinate leaves the endpoint unset,
				// because _setStart and _setEnd ignore failed parses.
				self._setStart(self._parseExcelExpression(this._lineAnnotationOverlayDefinition()._getLineOverlayOption().start));
				self._setEnd(self._parseExcelExpression(this._lineAnnotationOverlayDefinition()._getLineOverlayOption().end));
			}
			return self;
		}
		
		private _CartesianLineCoordinateAnnotationOverlayItemView _createLineOverlayItemView(_CartesianLineCoordinateAnnotationOverlayView overlayView,ICartesianOverlayGroupView overlayGroupView)
		{
			// The type string must match "Line" or "Needle" exactly, including case.
			switch (overlayView._type())
			{
				case "Line":{
					return new _CartesianLineCoordinateLineAnnotationOverlayItemView(overlayView,overlayGroupView);
				}
				
				case "Needle":{
					return new _CartesianLineCoordinateGaugeAnnotationOverlayItemView(overlayView,overlayGroupView);
				}
			} 
			return null;
		}
		public override void _buildOverlayItemViews()
		{
			base._buildOverlayItemViews();
			foreach (var groupView in this._getGroupViews())
			{
				// The option does not depend on the group view, so either every group view gets an
				// item or none does.
				var lineOverlayOption=this._lineAnnotationOverlayDefinition()._getLineOverlayOption();
				if(lineOverlayOption.start!=null&&lineOverlayOption.end!=null)
				{
					var annotationOverlayItemView=this._createOverlayItemView(groupView);
					ArrayExtension.push<IAnnotationOverlayItemView>(this._getAnnotationOverlayItemViews(),annotationOverlayItemView);
				}
			}
		}
	}
	public abstract class _CartesianLineCoordinateAnnotationOverlayItemView : _CartesianAnnotationOverlayItemView, ILineCoordinateValues, ILineOverlayItemModel
	{
		private ICoordinateValue _startValue;
		
		private ICoordinateValue _endValue;
		
		public _CartesianLineCoordinateAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView):base(overlayView,overlayGroupView)
		{
			// The binding key "Line.Coordinate" is the state type that queryInterface later
			// requires before exposing the endpoints.
			AttachmentAgentManager agentManager=this._getAttachmentAgentManager();
			this._bindAttachmentManager(agentManager,"Line.Coordinate");
		}
		
		protected override string _createIdentityContent()
		{
			// The identity mixes the owner's id with the owner's item count at the time of the
			// call. For example, id "p" with 2 items hashes "overlay-itemp2", so items of one
			// owner differ by creation order.
			return _Util.HashCode((((("overlay-item" + this._ownerView._id()).ToString()) + this._ownerView._getAnnotationOverlayItemViews().Count).ToString()));
		}
		
		/// <summary>
		/// 线的起始坐标
		/// </summary>
		public void _setStart(string value)
		{
			// A string that fails to parse keeps the earlier value, so a bad input never clears an
			// endpoint that was already set.
			ICoordinateValue coordinateValue=AnnotationLib._parseCoordinateValue(value);
			if(coordinateValue!=null)
			{
				this._startValue=coordinateValue;
			}
		}
		
		/// <summary>
		/// 线的结束坐标
		/// </summary>
		public void _setEnd(string value)
		{
			ICoordinateValue coordinateValue=AnnotationLib._parseCoordinateValue(value);
			if(coordinateValue!=null)
			{
				this._endValue=coordinateValue;
			}
		}
		
		/// <summary>
		/// 线的起始坐标
		/// </summary>
		public ICoordinateValue _start()
		{
			// An inner "start" property wins only if it parses; otherwise the value set through
			// _setStart is used, and it may be null.
			object startProperty=this._innerProperty("start",null,false);
			if(startProperty!=null)
			{
				ICoordinateValue coordinateValue=AnnotationLib._parseCoordinateValue(_AnyTypeUtility._toStringOrNull(startProperty));
				if(coordinateValue!=null)
				{
					return coordinateValue;
				}
			}
			return this._startValue;
		}
		
		/// <summary>
		/// 线的结束坐标
		/// </summary>
		public ICoordinateValue _end()
		{
			object endProperty=this._innerProperty("end",null,false);
			if(endProperty!=null)
			{
				ICoordinateValue coordinateValue=AnnotationLib._parseCoordinateValue(_AnyTypeUtility._toStringOrNull(endProperty));
				if(coordinateValue!=null)
				{
					return coordinateValue;
				}
			}
			return this._endValue;
		}
		
		/// <summary>
		/// 线起始坐标的string表达形式
		/// </summary>
		public string start
		{
			get
			{
				// The loop returns on its first pass, so it acts as an if; _start() is resolved
				// again for the string.
				while(!(this._start()==null))
				{
					return this._start()._toString();
				}
				
				return null;
			}
		}
		
		/// <summary>
		/// 线结束坐标的string表达形式
		/// </summary>
		public string end
		{
			get
			{
				while(!(this._end()==null))
				{
					return this._end()._toString();
				}
				
				return null;
			}
		}
		
		public AttachmentAgentManager _getAttachmentAgentManager()
		{
			// Each call builds a new manager holding a single coordinate-line agent for the
			// group's Cartesian view.
			AttachmentAgent lineCoorodinateAttachmentAgent=new _CartesianCoordinateLineAttachmentAgent(this._overlayGroupView._getCartesianGroupView());
			return new AttachmentAgentManager(new AttachmentAgent[] {lineCoorodinateAttachmentAgent});
		}
		
		public override List<double> _xs()
		{
			// Both endpoints are needed. For example, start (1,2) and end (3,4) give xs [1,3] and
			// ys [2,4]; if either is missing, the result is null.
			if(this._start()!=null&&this._end()!=null)
			{
				return new List<double> {this._start().x,this._end().x};
			}
			return null;
		}
		
		public override List<double> _ys()
		{
			if(this._start()!=null&&this._end()!=null)
			{
				return new List<double> {this._start().y,this._end().y};
			}
			return null;
		}
		
		public override IQueryInterface queryInterface(string name)
		{
			// All three checks must hold; otherwise the request falls through to the base lookup.
			if(name=="ILineCoordinateValues"&&this.bindStateType=="Line.Coordinate"&&this._start()!=null&&this._end()!=null)
			{
				return this;
			}
			return base.queryInterface(name);
		}
	}
	public class _CartesianLineCoordinateGaugeAnnotationOverlayItemView : _CartesianLineCoordinateAnnotationOverlayItemView, INeedleOverlayItemModel
	{
		public _CartesianLineCoordinateGaugeAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView):base(overlayView,overlayGroupView)
		{
			
		}
		
		protected override IAnnotation _createAnnotation()
		{
			// The needle starts with both values null, then takes its width and end offset from
			// the owner's needle option.
			_LineGaugeAnnotation annotation=new _LineGaugeAnnotation(default(double?),default(double?));
			INeedleOverlayOption needleOverlayOption=this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as INeedleOverlayOption;
			annotation.width=needleOverlayOption.width;
			annotation.endOffset=needleOverlayOption.endOffset;
			return annotation;
		}
	}
	public class _CartesianLineCoordinateLineAnnotationOverlayItemView : _CartesianLineCoordinateAnnotationOverlayItemView
	{
		public _CartesianLineCoordinateLineAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView):base(overlayView,overlayGroupView)
		{
			
		}
		
		protected override IAnnotation _createAnnotation()
		{
			// The plain line variant adds no settings beyond the default annotation.
			return new _LineAnnotation();
		}
	}
	public class _NeedleCartesianLineCoordinateAnnotationOverlayView : _CartesianLineCoordinateAnnotationOverlayView
	{
		public _NeedleCartesianLineCoordinateAnnotationOverlayView(ICartesianPlotView ownerView, _NeedleAnnotationOverlayDefinition definition):base(ownerView,definition)
		{
			
		}
		
		public _NeedleAnnotationOverlayDefinition _meedleAnnotationOverlayDefinition()
		{
			// The constructor only accepts this definition type, so the cast matches whatever was
			// passed there.
			return this._definition as _NeedleAnnotationOverlayDefinition;
		}
	}
}
