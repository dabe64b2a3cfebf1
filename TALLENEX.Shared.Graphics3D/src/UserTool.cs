/*
 * Base class for interactive tools of a View3DControl. It holds the control, the cursor and the
 * temporary flag, and offers virtual handlers that subclasses override. The default mouse-up picks
 * a point at the release position unless PickHandled was set earlier, then clears the flag.
 * Protected helpers turn mouse positions into a translation along an axis or a rotation angle
 * about an axis, using the camera ray through the mouse.
 */
using TALLENEX.Shared.Controls.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public class UserTool
    {
        /// <summary>
        /// SelectionWindowTool maps Cross to a Cross pick and Window to a Window pick.
        /// </summary>
        public enum Selection { Window, Cross }

        protected View3DControl mControl;
        protected Cursor mCursor;
        /// <summary>
        /// Set only by subclasses, e.g. SelectionWindowTool.
        /// </summary>
        protected bool mTemporaryTool;

        public UserTool(View3DControl control)
        {
            mControl = control;
        }

        [Browsable(false)]
        public bool TemporaryTool { get { return mTemporaryTool; } }

        [Browsable(false)]
        public Cursor ToolCursor { get { return mCursor; } }

        [Browsable(false)]
        public bool PickHandled { get; set; }

        public virtual void OnUpdate() { }
        public virtual bool OnMouseDown(MouseEventArgs e) { return true; }
        public virtual void OnMouseUp(MouseEventArgs e) 
        {
            if (!PickHandled && mControl != null)
            {
                Point mousePos = e.Location;
                // The y coordinate is flipped against the full control height, not the client
                // rectangle.
                mousePos.Y = mControl.Height - mousePos.Y; //invert to bottom-up y values
                Vector2 pickPoint = new Vector2(mousePos.X, mousePos.Y);

                mControl.Pick(pickPoint, View3DControl.PickType.Point);
            }

            // Reset on every release, so each gesture must set it again.
            PickHandled = false;
        }
        public virtual void OnMouseMove(MouseEventArgs e) { }
        public virtual void OnParentPaint() { }
        public virtual void OnKeyDown(KeyEventArgs e) { }
        protected void LoadCursor(string cursorName)
        {
            try
            {
                // Loads the named cursor resource relative to the runtime subclass type; any
                // failure falls back to the default cursor.
                mCursor = new Cursor(this.GetType(), cursorName);
            }
            catch
            {
                mCursor = Cursors.Default;                
            }
        }

        public event ToolContextPopupEventHandler ToolContextPopupEvent;
        protected void OnContextPopupEvent(EventArgs e)
        {
            if (ToolContextPopupEvent != null)
                ToolContextPopupEvent(this, e);
        }

        /// <summary>
        /// Returns the offset from pickPoint to the point on the translation axis nearest the mouse
        /// ray, or zero when GetClosestPointOnRay returns false.
        /// </summary>
        protected Vector3 GetDistanceMoved(Point mousePoint, Vector3 translationAxis, Vector3 pickPoint)
        {
            Ray worldRay = mControl.Camera.GetCameraRay(mousePoint);
            Ray translationRay = new Ray(pickPoint, translationAxis);
            Vector3 closestPointOnRay;
            if (translationRay.GetClosestPointOnRay(worldRay, out closestPointOnRay))
                return closestPointOnRay - pickPoint;

            return Vector3.Zero;
        }

        protected double GetRotationAngle(Point mousePoint, Vector3 rotationPoint, Vector3 rotationAxis, Vector3 pickPoint)
        {
            Ray worldRay = mControl.Camera.GetCameraRay(mousePoint);
            Plane rotationPlane = new Plane(rotationAxis, pickPoint);

            Vector3 intersection;
            double lineParamter;
            rotationPlane.GetIntersection(worldRay, out intersection, out lineParamter);
            
            Vector3 direction1 = pickPoint - rotationPoint;
            // Here % acts as a dot product and * as a cross product. The projection removes each
            // direction's component along the plane normal.
            direction1 = direction1 - (direction1 % rotationPlane.Normal)*rotationPlane.Normal;
            direction1.Normalize();
            Vector3 direction2 = intersection - rotationPoint;
            direction2 = direction2 - (direction2 % rotationPlane.Normal) * rotationPlane.Normal;
            direction2.Normalize();

            // Clamping keeps rounding error from pushing the cosine outside [-1,1], where Acos
            // returns NaN; the unsigned result lies in [0, π].
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, direction1 % direction2)));
            // The angle is negated when the cross product of the two directions points against the
            // plane normal.
            if ((direction1 * direction2) % rotationPlane.Normal < 0)
                angle = -angle;

            return angle;
        }
        #region Reset and events

        //Called if an action tool is cancelled - such as adding column. True if the tool 
        //has a cancel implementation.
        public virtual bool CancelAction() { return false; }

        //True if zoom/rotate/pan events will not trigger exit tool
        public virtual bool AllowViewChange() { return false; }

        //Use to modify drawing before and after the view3DControl draw

        public virtual void DrawBefore(View3DControl view3DControl) { }
        public virtual void DrawAfter(View3DControl view3DControl) { }

        public virtual void OnToolActivate() 
        {
            // The tool's cursor takes effect only on activation.
            mControl.Cursor = mCursor;
        }

        public virtual void OnToolDeactivate() 
        {
            // Clears the status bar of the parent form, or of that form's parent, whichever is
            // first a BaseRibbonForm.
            if (mControl.ParentForm is BaseRibbonForm)
                ((BaseRibbonForm)mControl.ParentForm).SetStatusBarText(string.Empty);
            else if (mControl.ParentForm != null && 
                mControl.ParentForm.ParentForm is BaseRibbonForm)
                ((BaseRibbonForm)mControl.ParentForm.ParentForm).SetStatusBarText(string.Empty);
        }
        #endregion
    }
}
