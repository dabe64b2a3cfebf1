/*
 * A draw filter that removes focus rectangles: it asks only for the BeforeDrawFocus phase and
 * returns true there, which marks the focus drawing as handled, so none is drawn.
 */
using System;

using Infragistics.Win;

namespace TALLENEX.Shared.Controls
{
    [Serializable()]
    public class NoFocusRect : IUIElementDrawFilter
    {
        #region Constructors
        public NoFocusRect()
        {
            // need a default constructor
        }
        #endregion

        #region IUIElementDrawFilter Members

        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            return true;
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            return DrawPhase.BeforeDrawFocus;
        }

        #endregion
    }
}
