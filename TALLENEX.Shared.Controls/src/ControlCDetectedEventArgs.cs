/*
 * Event data holding a single flag, ControlCDetected, which the constructor sets and which stays
 * writable afterwards through the property.
 */
using System;

namespace TALLENEX.Shared.Controls
{
    public class ControlCDetectedEventArgs : EventArgs
    {
        #region Public Accessors

        public bool ControlCDetected
        {
            get
            {
                return mControlCDetected;
            }
            set
            {
                mControlCDetected = value;
            }
        }
        #endregion

        #region Private Members
        private bool mControlCDetected = false;
        #endregion

        #region Constructor
        public ControlCDetectedEventArgs(bool controlCDetected)
        {
            mControlCDetected = controlCDetected;            
        }
        #endregion 
    }
}
