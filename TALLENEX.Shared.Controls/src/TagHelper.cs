/*
 * Wraps an object meant for a control's Tag together with a Dynamic flag; both are fixed at
 * construction, and the one-argument constructor sets Dynamic to true.
 */
using Infragistics.Win.UltraWinToolTip;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Helper class to manage data to Control.Tag property
    /// </summary>
    public class TagHelper
    {
        #region Fields

        private object mTag = null;
        private bool mbDynamic = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so every instance is built with a tag value.
        /// </summary>
        private TagHelper()
        {
        }

        public TagHelper(object tag)
            : this(tag, true)
        {
        }

        public TagHelper(object tag, bool bDynamic)
        {
            mTag = tag;
            mbDynamic = bDynamic;
        }

        #endregion

        #region Properties

        public object Tag
        {
            get { return mTag; }
        }

        public bool Dynamic
        {
            get { return mbDynamic; }
        }

        #endregion
    }
}
