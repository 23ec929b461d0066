/*
 * Decides whether an annotation overlay item should take its color from the palette, based on its
 * annotation type and on which style colors its option already sets.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _AnnotationOverlayItemViewColorBuilder
    {
		private readonly IAnnotationOverlayView _annotaionOverlayView;
		#region public methods
		public _AnnotationOverlayItemViewColorBuilder(IAnnotationOverlayView annotaionOverlayView)
		{
			_annotaionOverlayView = annotaionOverlayView; 
		}
		/// <summary>
		/// Returns false when no view was given, and false for Text and Image. A Line uses the
		/// palette unless its style sets a stroke. Any other type uses the palette when it has no
		/// style or no fill; once a fill is set, it does so only if stroke is also unset.
		/// </summary>
		public bool _shouldApplyColorFromPalette()
		{
			if (_annotaionOverlayView != null)
			{
				GrapeCity.DataVisualization.Options.IAnnotationOverlayOption definition = _annotaionOverlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption();
				string type = definition.type;
				switch (type)
				{
					case "Text":
					case "Image":
						return false; //do not apply series color to annotations
					case "Line":
						if (definition.style != null)
						{
							return definition.style.stroke == null;
						}
						else
						{
							return true;
						}
					default:
                        if (definition.style != null)
                        {
							if (definition.style.fill != null)
							{
								return definition.style.stroke == null;
							}
							else
							{
								return true;
							}
						}
						else
						{
							return true;
						}
				}
			}
			return false;
		}
        #endregion
    }
}
