/*
 * Wraps an IAnnotation in an abstract overlay item view and forwards layout, drawing, hit testing
 * and interface queries to it. The parent view is the overlay's plot view, taken at construction.
 * _refresh first runs the customization hook and then rebuilds the annotation's style from a clone
 * of the owner's annotation style plus this item's style. Conditional format rules run just before
 * that refresh. Layout is skipped while no annotation is set or the parent point view is filtered,
 * and drawing is skipped while no annotation is set.
 */
using System;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _AnnotationOverlayItemView : _BaseOverlayItemView<IAnnotationOverlayView>, IAnnotationOverlayItemView
	{
		string _bindState;

		public _AnnotationOverlayItemView(IAnnotationOverlayView overlayView)
			: base(overlayView)
		{
			// Captured once, so _getParentView returns this fixed reference instead of the overlay
			// view itself.
			___parentView = overlayView._getPlotView();
		}

		protected IView ___parentView;

		public override IView _getParentView()
		{
			return ___parentView;
		}

		protected IAnnotation _annotation;

		public IAnnotation _getAnnotation()
		{
			return _annotation;
		}

		public void _updateAnnotation(IAnnotation value)
		{
			// A null value is ignored and the current annotation stays, so this method cannot
			// clear it.
			if (value != null)
			{
				_annotation = value;
			}
		}

		/// <summary>
		/// Parses str with the default Excel syntax engine and evaluates it against this item's
		/// identifiers and the owner definition's plugins. When parsing yields null, the input
		/// comes back unchanged, and a null evaluation result becomes an empty string.
		/// </summary>
		public String _parseExcelExpression(String str)
		{
			DataValueType value = null;
			_ExcelSyntaxEngine actionEngine = _ExcelSyntaxEngine._defaultSyntaxEngine();
			ISyntaxExpression syntax = actionEngine.parse(str);

			if (syntax != null)
			{
				IIdentifierProxy identifiers = _identifierProxy();

				value = actionEngine.evaluate(syntax, identifiers, _ownerView._getDefinition()._plotConfigOption.plugins, _ownerView._getDefinition()._pluginCollection);

				return value is null ? "" : value.toString();
			}

			return str;
		}

		protected string bindStateType
		{
			get { return _bindState; }
		}

		public void _destruct()
		{
			if (_annotation != null)
			{
				_annotation._destruct();
			}
		}

		public bool _bindAttachmentManager(AttachmentAgentManager attachManager, string bindStateType)
		{
			bool result = false;

			// The annotation is bound through a proxy that wraps the manager together with this
			// item. The bind state is recorded only when an agent comes back, and that agent is
			// notified of the attachment first.
			if (_annotation != null && attachManager != null)
			{
				IAttachmentAgent agent = _annotation.BindToManager(new ProxyAttachmentAgentManager(attachManager, this));

				if (agent != null)
				{
					agent._onAttached(this);

					result = true;

					_bindState = bindStateType;
				}
			}

			return result;
		}

		public override void _runConditionalFormatRules()
		{
			new _OverlayItemConditionalFormattingRuleRunner()._apply(this);

			// Refresh comes after the rules so that any style changes they make on this item reach
			// the annotation.
			_refresh();
		}

		protected virtual bool _isLayoutContextReady()
		{
			if (_annotation == null
				|| (___parentView is IPointView
				&& (___parentView as IPointView)._isFiltered())
				)
			{
				return false;
			}

			return true;
		}

		protected virtual void _customizeAnnotation(IAnnotation annotation)
		{

		}

		protected virtual void _customizeAnnotationStyle(IAnnotation annotation)
		{
			IStyle style = null;

			// Working on a clone keeps the owner's shared annotation style from being changed by
			// this item's style or by the hover colors.
			style = _StyleCloneMaker._styleCloneMaker._cloneOf(_ownerView._annotationStyle());
			_StyleUtility._applyAllStyle(style, this.style);

			if (_isHover())
			{
				_CssColor color = new _CssColor("red");
				_StyleUtility._applyFill(style, color);
				_StyleUtility._applyStroke(style, color);
			}

			annotation?._applyCustomStyle(style);
		}

		public void _refresh()
		{
			_customizeAnnotation(_annotation);

			_customizeAnnotationStyle(_annotation);
		}

		protected virtual void _beforeAnnotationLayout()
		{

		}

		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			if (!_isLayoutContextReady())
			{
				// When layout is skipped, a rotatable annotation's matrix is reset with null.
				if (_annotation is IRotatableAnnotation)
				{
					(_annotation as IRotatableAnnotation)._updateMatrix(null);
				}

				return;
			}

			_beforeAnnotationLayout();
			_annotation._layout(render, context);
		}

		protected virtual bool _isRenderContextReady()
		{
			if (_annotation == null)
			{
				return false;
			}

			return true;
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			if (_isRenderContextReady())
			{
				_annotation._render(render, context);
			}
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Only IBoxBounded is delegated to the annotation; any other name, or a null result
			// from the annotation, falls back to the base lookup.
			if (name == "IBoxBounded" && _annotation != null)
			{
				var impl = _annotation.queryInterface(name);

				if (impl != null)
				{
					return impl;
				}
			}

			return base.queryInterface(name);
		}

		public override HitTestResult _hitTest(IPoint point
			, int currentZLevel
			, IPrediction<HitTestResult> prediction
		)
		{
			// Items on another z-level never report a hit. On the current level, the point must
			// lie on the annotation's stroke and, if a prediction is given, pass it.
			if (!(_zLevel == currentZLevel)
			)
			{
				return null;
			}

			var annotation = _annotation;

			if (annotation != null)
			{
				if (!annotation._containStroke(point))
				{
					return null;
				}

				HitTestResult result = new HitTestResult(point, this, this, ElementType.OverlayItem, null);

				if (prediction == null || prediction.predicate(result))
				{
					return result;
				}

				return null;
			}

			return null;
		}

		public IAnnotationOverlayView _getAnnotationOverlayView()
		{
			return this._ownerView;
		}

		public override IOverlayView _getOverlayView()
		{
			return this._ownerView;
		}
	}
}
