/*
 * Forwards a CSS value's text and value type from a wrapped instance, so any existing value can be
 * held as this CssValue subclass. Two wrappers are equal when their wrapped values are equal, and
 * the hash comes from the wrapped value to stay consistent with that.
 */
using System;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CssValueWrapper : CssValue
    {
        #region Private Fields

        private CssValue _cssValue;

        #endregion

        #region Constructors and Destructor

        public CssValueWrapper(CssValue cssValue)
        {
            _cssValue = cssValue;
        }

        #endregion

        #region Public Properties

        public override string CssText 
        {
            get { return _cssValue.CssText; }
        }

        public override CssValueType CssValueType
        {
            get { return _cssValue.CssValueType; }
        }

        #endregion

        #region Public Methods

        public override int GetHashCode()
        {
            return _cssValue.GetHashCode();
        }

        /// <summary>
        /// A wrapper equals only another wrapper, never the bare wrapped value.
        /// </summary>
        public override bool Equals(object other)
        {
            if(other == null)
            {
                return false;
            }
            if ((object)this == other)
            {
                return true;
            }

            CssValueWrapper dccv = other as CssValueWrapper;

            return dccv != null && _cssValue.Equals(dccv._cssValue);
        }
        #endregion
    }
}
