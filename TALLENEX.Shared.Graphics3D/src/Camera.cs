using System;
using System.Drawing;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Imports;


namespace TALLENEX.Shared.Graphics3D 
{
	/// <summary>
	/// Contains viewpoints information and manipulation tools.
	/// </summary>
	[Serializable]
	public partial class Camera
	{
		#region Embedded classes

		public enum ControlMode
		{
			Normal = 0,
			Fly = 1
		}

		public enum StandardView
		{
			ISO = 0,
			ISO2 = 1,
			ISO3 = 2,
			ISO4 = 3,
			PLAN = 4,
			FRONT = 5,
			BACK = 6,
			RIGHT = 7,
			LEFT = 8,
            PLANBELOW = 9,
            ISOBELOW = 10,
            ISO2BELOW = 11,
            ISO3BELOW = 12,
            ISO4BELOW = 13
        }
	
		#endregion

		#region Class Members
	    /// <summary>
	    /// Fitted views are 1 % larger than the tight fit.
	    /// </summary>
	    private const double FitBorderScale = 1.01; // 1% Border for FitBox.

        private const double MinimumNearClip = 10;

        #region Camera setup
        protected Vector3 mTarget = Vector3.Zero;                       ///< Camera centre position.
		protected Quaternion mRotation = Quaternion.Identity;           ///< Camera orientation.
	    /// <summary>
	    /// Half the vertical view height at the target.
	    /// </summary>
	    protected double mScale;                                        ///< Scale, Vertial height of frustum at zero distance.
		protected double mFov;                                          ///< Field of view in degrees.  >4 = perspective projection.
	    protected double mModelSize;
		private ControlMode mCameraMode;
        [NonSerialized]
		protected int mViewWidth;
        [NonSerialized]
		protected int mViewHeight;
        [NonSerialized]
        private double mScalePerPixel;

        [NonSerialized]
	    private Frustum mViewFrustum;

	    private bool mForceStraightCamera = true;
        #endregion

        #region Animation stuff
        [NonSerialized]
        private CameraSetup mStartCameraSetup;

        [NonSerialized]
        private CameraSetup mEndCameraSetup;

        [NonSerialized]
	    private double mAnimationTimeLeft;          // 0.0 if not animating.

        [NonSerialized]
	    private double mAnimationTimeTotal;

        [field: NonSerialized]
        public event CameraAnimationCompleteHandler CameraAnimationCompleteEvent;
        #endregion

        [field: NonSerializedAttribute()]
	    public event EventHandler ViewChanged;

        #region Fly camera stuff
        [NonSerialized]
        private const double RadianValue = Math.PI / 180.0;

        [NonSerialized]
        private bool mRotatedCameraInFlyModeWithoutUpdate;

        [NonSerialized]
        protected double mFlySpeed;
        #endregion

        protected CameraPath mCameraPath;
		#endregion
	
		#region Class constructors
		protected Camera()
		{
		    mCameraPath = new CameraPath(this);
		}

	    /// <summary>
	    /// Copies the setup and path settings; viewport size and matrices are not copied and must
	    /// be set again.
	    /// </summary>
	    protected Camera(Camera other)
		{
			mTarget = other.Target;
			mRotation = other.Rotation;
			mScale = other.Scale;
			mFov = other.FieldOfView;
			mModelSize = other.ModelSize;
			mCameraMode = other.CameraMode;
			mForceStraightCamera = true;

            mCameraPath = new CameraPath(this);
		    if (other.CameraPath != null)
		    {
		        mCameraPath.Loop = other.CameraPath.Loop;
                mCameraPath.AnimationSpeedModifier = other.mCameraPath.AnimationSpeedModifier;
                mCameraPath.Version = other.mCameraPath.Version;

				CameraPath.CopyKeyFrames( other.CameraPath.CameraKeyFrames);
		    }
		}
		#endregion

        #region Class attributes

        public Vector2 ViewportSize
        {
            get { return new Vector2(mViewWidth, mViewHeight); }
        }

        public Vector3 EyePosition => mEyePosition;

        public Vector3 Right
		{
			get { return (mRotation * Vector3.XAxis); }
		}
		
		public Vector3 Up
		{
			get { return (mRotation * Vector3.YAxis); }
		}

        public Vector3 Out => mOut;

        public Vector3 Left
        {
            get { return  (mRotation * -Vector3.XAxis); }
        }

        public Vector3 Down
        {
            get { return (mRotation * -Vector3.YAxis); }
        }
		
		public Vector3 Forward
		{
            get { return (mRotation * -Vector3.ZAxis); }
		}

		public Vector3 Target
		{
			get { return (mTarget); }
		}

        public double ModelSize
        {
            get { return (mModelSize); }
        }

        public Matrix4 ViewProjectionMatrix => mViewProjectionMatrix;

        public Matrix4 ProjectionMatrix => mProjectionMatrix;

        public Matrix4 ViewMatrix => mViewMatrix;

        public bool IsPerspective
        {
            get { return (CalculateIsPerspective(mFov)); }
        }

        /// <summary>
        /// The near plane sits ten model sizes in front of the eye but never closer than 10; the
        /// far plane sits ten model sizes behind.
        /// </summary>
        public double NearClip
        {
            get
            {
                return (Math.Max(MinimumNearClip, EyeDistance - mModelSize * MinimumNearClip));
            }
        }

        public double FarClip
        {
            get
            {
                return (EyeDistance + mModelSize * MinimumNearClip);
            }
        }


        public double EyeDistance
        {
            get { return (CalculateEyeDistance(mScale, mFov, mModelSize, IsPerspective));}
        }

        public double AspectRatio
        {
            get { return (double)mViewWidth / (double)mViewHeight; }
        }

        public Frustum ViewFrustum => mViewFrustum;

        public ControlMode CameraMode
        {
            get { return (mCameraMode); }
        }

        public double FieldOfView
        {
            get { return (mFov); }
        }

        public double Scale
        {
            get { return (mScale); }
        }

        public Quaternion Rotation
        {
            get { return (mRotation); }
        }

        public bool IsAnimating { get { return (mAnimationTimeLeft > 0.0);} }

        public double FlySpeed
        {
            get { return (mFlySpeed); }
            set { mFlySpeed = value; }
        }

        public bool NeedsUpdate
        {
            get { return IsAnimating || mCameraPath.Enabled || (mCameraMode == ControlMode.Fly && mFlySpeed != 0);}
        }

        public CameraPath CameraPath
        {
            get { return mCameraPath; }
        }

        public bool ForceStraightCamera
        {
            get { return mForceStraightCamera; }
            set { mForceStraightCamera = value;}
        }

        [NonSerialized]
        private double mMinimumScale = MinimumNearClip;

        public double MinimumScale
        {
            get { return mMinimumScale;}
            set { mMinimumScale = value;}
        }

        public CameraSetup CameraSetup
        {
            get { return new CameraSetup(){ Fov = mFov, Rotation = mRotation, Scale = mScale, Target = mTarget }; }

            set
            {
                mFov = value.Fov;
                mRotation = value.Rotation;
                mScale = value.Scale;
                mTarget = value.Target;
                StopAnimation();
                OnViewChanged();
            }
        }

        [NonSerialized]
        private Vector3 mEyePosition = Vector3.Zero;
        [NonSerialized]
        private Vector3 mOut = Vector3.Zero;
    

        public Vector3 OrthoCameraPosition
        {
            get
            {
                // Places a notional eye as if the view were 45° perspective at the same scale.
                return this.mScale / Math.Tan((((45.0 / 2.0) * RadianValue))) * -Forward + Target;
            }
        }

        #endregion

        #region public method

        /// <summary>
        /// Fields of view of 4° or less are treated as orthographic.
        /// </summary>
        public static bool CalculateIsPerspective(double fov)
        {
            return (fov > 4.0);
        }

        /// <summary>
        /// Perspective: scale / tan(fov/2); scale 10 at 45° gives 10 / 0.414 ≈ 24.1. Orthographic:
        /// a fixed ten model sizes, so the eye stays outside the model.
        /// </summary>
        public static double CalculateEyeDistance(double scale, double fov, double modelSize, bool isPerspective)
        {
            if (isPerspective)
            {
                return scale / Math.Tan((0.5 * fov * RadianValue));
            }
            else
            {
                return (modelSize * MinimumNearClip);
            }
        }

        public static Vector3 CalculateLookVector(Quaternion rotation)
        {
            return (rotation * -Vector3.ZAxis);
        }

        public static Vector3 CalculatePosition(Quaternion rotation, Vector3 target, double eyeDistance)
        {
            Vector3 lookVector = -CalculateLookVector(rotation);
            return (target + (lookVector * (eyeDistance)));
        }


        /// <summary>
        /// World size of one pixel at the point. In perspective it grows linearly with distance
        /// from the eye relative to the target distance.
        /// </summary>
        public double GetScalePerPixel(Vector3 point)
        {
            if (!IsPerspective)
            {
                return(mScalePerPixel);
            }

            double scaleFactor = (point.DistanceToPoint(EyePosition) / EyeDistance);

            return (mScalePerPixel * scaleFactor);
        }

        public double ConvertDistanceToPixels(Vector3 point, double distance)
        {
            return (distance / GetScalePerPixel(point));
        }

        public double ConvertAreaToPixels(Vector3 point, double area)
        {
            double scale = GetScalePerPixel(point);

            return (area / (scale * scale));
        }

        public bool IsVisible(Box box)
        {
            return (mViewFrustum.GetIntersection(box) != Frustum.Intersection.NotIntersecting);
        }

        /// <summary>
        /// Estimates on-screen area by projecting each pair of box edges onto the plane across the
        /// view direction and summing the three face areas.
        /// </summary>
        public double GetNumVisiblePixels(Box box)
        {
            Vector3 boxExtents = box.Size;
            Vector3 up;

            Vector3 centre = box.Centre;
            if (IsPerspective)
            {
                up = (centre - EyePosition);
                up.Normalize();
            }
            else
            {
                up = Forward;
            }

            // Removes the component of the X edge along the view direction; likewise for Y and Z
            // below.
            Vector3 yz = -boxExtents.X * up.X * up;
            yz.X += boxExtents.X;

            Vector3 zx = -boxExtents.Y * up.Y * up;
            zx.Y += boxExtents.Y;

            Vector3 xy = -boxExtents.Z * up.Z * up;
            xy.Z += boxExtents.Z;

            double yzArea = (yz * zx).Length();
            double zxArea = (zx * xy).Length();
            double xyArea = (xy * yz).Length();

            double visiblePixels = ConvertAreaToPixels(centre, yzArea + zxArea + xyArea);

            return (visiblePixels);
        }

        public double CalculateDistanceToSizeRatio(Box box)
        {
            double distanceToBox = 0;

            if (IsPerspective)
            {
                distanceToBox = (EyePosition - box.Centre).Length();
            }
            else
            {
                distanceToBox = (Scale / Math.Tan((((45.0 / 2.0) * RadianValue))) * -Forward + Target - box.Centre).Length();
            }

            return (distanceToBox / box.Size.Length());
        }

        /// <summary>
        /// The viewport size must be set before fitting, because the fit scale depends on the
        /// aspect ratio.
        /// </summary>
        public void Initialize(int viewWidth, int viewHeight, Box boundingBox)
        {
            mViewWidth = viewWidth;
            mViewHeight = viewHeight;

			SetStandardView(StandardView.ISO, false);
            FitBox(boundingBox, false);

            UpdateModelSize(boundingBox);
        }

		public void Initialize(Vector3 target, Vector3 eye, Vector3 up, float scale, float distance, Box boundingBox)
		{
			mTarget = target;
			mScale = scale;

			// Across and out are built from up and the target-to-eye direction before normalising,
			// so they are perpendicular to up.
			Vector3 across = up * (eye - mTarget);
			Vector3 out_ = across * up;

			out_.Normalize();
			across.Normalize();
			up.Normalize();

			mRotation = Quaternion.AxesRotation(across, up, out_);

			UpdateModelSize(boundingBox);
		}

        public void UpdateModelSize(Box boundingBox)
        {
            mModelSize = (boundingBox.MaxPoint - boundingBox.MinPoint).Length();
        }

        /// <summary>
        /// Measures how far the box corners reach along the camera's right and up axes from the box
        /// centre. An undefined box is fitted as the unit cube at the origin.
        /// </summary>
        public double GetFitBoxScale(Box boundingBox)
        {
            Vector2 maxExtents = Vector2.Zero;
            Vector3 toPoint;
            Vector3 centre = boundingBox.Centre;
            Vector3 right = Right;
            Vector3 up = Up;
            // Box is passed by value, so this substitute does not change the caller's box.
            if (!boundingBox.IsDefined)
            {
                boundingBox.MinPoint = Vector3.Zero;
                boundingBox.MaxPoint = Vector3.One;
                centre = boundingBox.Centre;
            }

            var vertexArray = boundingBox.GetBoundaryVertices();
            foreach (Vector3 v in vertexArray)
            {
                toPoint = v - centre;
                maxExtents.X = Math.Max(maxExtents.X, Math.Abs(toPoint % right));
                maxExtents.Y = Math.Max(maxExtents.Y, Math.Abs(toPoint % up));
            }

            return GetScaleFromExtents(maxExtents);
        }

        public void FitBox(Box boundingBox, bool animate)
        {
            // An undefined box is targeted at the centre of the unit cube GetFitBoxScale fits.
            Vector3 centre = boundingBox.IsDefined ? boundingBox.Centre : 0.5 * Vector3.One;
            double scale = GetFitBoxScale(boundingBox);

            if (animate)
            {
                AnimateCameraTo(centre, null, scale, null);
            }
            else
            {
                StopAnimation();
                mTarget = centre;
                mScale = scale;
                OnViewChanged();
            }
        }

		/// <summary>
		/// Changing mode zeroes fly speed. Entering fly mode straightens the view, animated.
		/// </summary>
		public void SetCameraMode(ControlMode cameraMode)
		{
			if(cameraMode == mCameraMode) 
			{ 
				return; 
			}

			mFlySpeed = 0.0;
			mCameraMode = cameraMode;

			if(cameraMode == ControlMode.Fly)
			{
				StraightenCamera(true);
			}
		}

		/// <summary>
		/// Rolls about Forward so Right lies in the world XY plane while the view direction is
		/// kept. Looking straight along Z, the right axis falls back to world X.
		/// </summary>
		public void StraightenCamera(bool animate)
		{
			//The Z axis represents the straight up direction
			Vector3 straightenedRight = Forward * Vector3.ZAxis;

			//Normalise to get the straight right direction, e.g. perpendicular
			if (!straightenedRight.Normalize())
			{
				//In case the camera is heading direcly up, the right is along the X axis
				straightenedRight = Vector3.XAxis;
			}

			Vector3 straightenedUp = straightenedRight*Forward;
			double angle = straightenedRight%Right;
			// Signed roll angle between the current Right and the level right, measured in the
			// plane whose other axis is the level up.
			double rAngle = Math.Atan2((Right - angle*straightenedRight)%straightenedUp,angle);
			Quaternion straightenedQuaternion = Quaternion.AxisAngleRotation(Forward,rAngle) * mRotation;
			if(animate)
			{
				AnimateCameraTo(null, straightenedQuaternion, null, null);
			}
			else
			{
				mRotation = straightenedQuaternion;
			}
		}

        public void SetFieldOfView(double fov, bool animate)
        {
            if (animate)
            {
                AnimateCameraTo(null, null, null, fov);
            }
            else
            {
                StopAnimation();
                mFov = fov;
                OnViewChanged();
            }
        }

        public void SetScale(double scale, bool animate)
        {
            if (animate)
            {
                AnimateCameraTo(null, null, scale, null);
            }
            else
            {
                StopAnimation();
                mScale = scale;
                OnViewChanged();
            }
        }

        public void SetRotation(Quaternion rotation, bool animate)
        {
            if (animate)
            {
                AnimateCameraTo(null, rotation, null, null);
            }
            else
            {
                StopAnimation();
                mRotation = rotation;
                OnViewChanged();
            }
        }

        /// <summary>
        /// Turns half-extents in the view plane into a scale, the half-height of the view. The
        /// fitting side is chosen by comparing extent ratios against the window ratio. For 800×600
        /// with extents (4, 2), the width limits: 4 / 1.333 = 3, then 3 × 1.01 = 3.03.
        /// </summary>
        public double GetScaleFromExtents(Vector2 extents)
        {
            // True when the box is relatively wider than the window, so the horizontal extent
            // decides the fit.
            bool constrainAwayFromHorizontal = ((extents.Y * mViewWidth) < (extents.X * mViewHeight));

            double newScale;
            if (AspectRatio < 1.0)
            {
                if (constrainAwayFromHorizontal)
                {
                    newScale = extents.X;
                }
                else
                {
                    newScale = AspectRatio * extents.Y;
                }
            }
            else
            {
                if (constrainAwayFromHorizontal)
                {
                    newScale = extents.X / AspectRatio;
                }
                else
                {
                    newScale = extents.Y;
                }
            }

            newScale *= FitBorderScale;

            return newScale;
        }

        public void SizeChanged(int sx, int sy)
		{
			mViewWidth = sx;
			mViewHeight = sy;
		}


        #region mapping functions
        [NonSerialized]
        private double[,] m2DVertexBuffer = new double[1,2];
        /// <summary>
        /// Projects points orthographically about the target into pixel coordinates. The output is
        /// a buffer the camera owns and reuses, so it is overwritten by the next call.
        /// </summary>
        public void MapVectors(Vector3[] inputArray, ref double[,] outputArray)
        {
            int outCount = m2DVertexBuffer.Length;
            int inCount = inputArray.Length;
            // Length counts both columns, so a row holds one point. The buffer only grows.
            if (inCount * 2 > outCount)
            {
                m2DVertexBuffer = new double[inCount, 2];
            }

            outputArray = m2DVertexBuffer;
            Vector3 right = this.Right;
            Vector3 up = this.Up;

            for (int n = 0; n < inCount; n++)
            {
                Vector3 toPoint = inputArray[n] - mTarget;
                outputArray[n, 0] = 0.5 * ((toPoint % right) / mScale) * mViewWidth;
                outputArray[n, 1] = 0.5 * ((toPoint % up) / mScale) * mViewHeight;
                if (AspectRatio < 1.0)
                {
                    outputArray[n, 1] *= AspectRatio;
                }
                else
                {
                    outputArray[n, 0] /= AspectRatio;
                }
                outputArray[n, 0] += 0.5 * mViewWidth;
                outputArray[n, 1] += 0.5 * mViewHeight;
            }
        }

        /// <summary>
        /// Returns the world-space offset from the target of the pixel under the cursor in the view
        /// plane. Screen Y grows downward, so it is negated.
        /// </summary>
        public Vector3 MapPoint(Point point)
        {
            Vector3 right = new Vector3();
            Vector3 up = new Vector3();
            right = this.Right;
            up = this.Up; 

            double imageX = 2.0 * ((double)point.X - 0.5 * mViewWidth) * mScale / mViewWidth;
            double imageY = -2.0 * ((double)point.Y - 0.5 * mViewHeight) * mScale / mViewHeight;
            if (AspectRatio < 1.0)
            {
                imageY /= (float)AspectRatio;
            }
            else
            {
                imageX *= (float)AspectRatio;
            }
            return ((imageX * right) + (imageY * up));

        }

        /// <summary>
        /// Uses the last matrices built. The result has Y measured from the bottom and no divide by
        /// w.
        /// </summary>
        public Vector2 MapPoint(Vector3 position)
        {
            Vector3 projectedPos = mViewProjectionMatrix * position;
            projectedPos.X = ((projectedPos.X + 1) * 0.5) * mViewWidth;
            projectedPos.Y = ((projectedPos.Y + 1) * 0.5) * mViewHeight;

            return new Vector2(projectedPos.X, projectedPos.Y);
        }

        #endregion

        #region mouse handling

        /// <summary>
        /// In fly mode the wheel only changes fly speed. With Shift it is a plain zoom; otherwise
        /// it zooms toward the point under the cursor.
        /// </summary>
        public void MouseWheel(int delta, Point mousePos)
		{
			StopAnimation();
			if(mCameraMode == ControlMode.Fly)
			{
				mFlySpeed -= 20*delta;
				return;
			}

            bool shiftDown = User32_DLL.GetKeyState(User32_DLL.VK_SHIFT) < 0;
            if (shiftDown)
			{
				Zoom(delta, mViewHeight);
				return;
			}

            // A positive delta gives a negative amount, so the scale grows and the view zooms out.
            // With a delta of -120 on a 600 px view, the amount is 0.2, the scale becomes 0.8×,
            // and the target moves 20 % toward the cursor point, which keeps that point under the
            // cursor.
            double inverseScalePowWheelAmount = (-Convert.ToDouble(delta)) / mViewHeight;

            // Smooth the wheel division at near-zero speeds to more closer matches that of the keyboard zoom
            // (+-) speed, note that keyboard zoom in and out is multiplicative where this form mixes for some usage.
            if (inverseScalePowWheelAmount > 0.95)
            {
                inverseScalePowWheelAmount = 0.95;
            }

            Vector3 mousePosInWorld = MapPoint(mousePos);

            Vector3 dirMove = inverseScalePowWheelAmount * mousePosInWorld;

            mScale *= (1 - inverseScalePowWheelAmount);

            // At the minimum scale the target is left alone, so the view does not creep sideways
            // while it cannot zoom further.
            if (mScale < mMinimumScale)
            {
                mScale = mMinimumScale;
            }
            else
            {
                mTarget += dirMove;
            }

            OnViewChanged();

		}

        /// <summary>
        /// Orbits around the target by mouse delta. One full turn costs the smaller viewport side
        /// in pixels, or four times that in fly mode. Returns true when any rotation is applied.
        /// </summary>
        public bool Rotate(Point moveMouse, Rectangle rect)
        {
            StopAnimation();

            bool changed = false;
            double pixelSize = Math.Min(rect.Height, rect.Width);
            // Left Ctrl keeps only the turn about the vertical. Right Ctrl keeps only the tilt.
            bool rotateXZOnly = User32_DLL.GetKeyState(User32_DLL.VK_LCONTROL) < 0;
            bool rotateYOnly = User32_DLL.GetKeyState(User32_DLL.VK_RCONTROL) < 0;

            double rotationAboutX = -moveMouse.X;
            double rotationAboutY = -moveMouse.Y;

            if (rotateXZOnly)
            {
                rotationAboutY = 0;
            }
            else if (rotateYOnly)
            {
                rotationAboutX = 0;
            }

            double pixelAngle = (2 * Math.PI) / pixelSize;

            if (mCameraMode == ControlMode.Fly)
            {
                pixelAngle = pixelAngle / 4.0;
            }

            rotationAboutY *= pixelAngle;
            rotationAboutX *= pixelAngle;

            // Straight mode forces a world-Z up axis, so the horizon never rolls.
            bool makeStraight = rotateXZOnly || mCameraMode == ControlMode.Fly || mForceStraightCamera;

            if (Math.Abs(rotationAboutY) > 0 || Math.Abs(rotationAboutX) > 0)
            {
                Vector3 upAxis = Up;
                Vector3 rightAxis = Right;

                if (makeStraight)
                {
                    StraightenCamera(false);
                    upAxis = Vector3.ZAxis;

                    // Angle between world Z and the view direction, clamped so Acos stays defined.
                    double value = Vector3.ZAxis % Forward;
                    if (value > 1.0)
                    {
                        value = 1.0;
                    }
                    else if (value < -1.0)
                    {
                        value = -1.0;
                    }

                    double angle = Math.Acos(value);

                    // The tilt is limited to keep the view direction at least 0.01° from straight
                    // up or down. At the poles the right axis from StraightenCamera would be
                    // undefined and the view would flip.
                    const double maximumPolar = 0.01 * RadianValue;
                    if (angle - rotationAboutY < maximumPolar)
                    {
                        rotationAboutY = angle - maximumPolar;
                    }
                    else if (angle - rotationAboutY > Math.PI - maximumPolar)
                    {
                        rotationAboutY = angle - (Math.PI - maximumPolar);
                    }
                }

                Quaternion rotX = Quaternion.AxisAngleRotation(upAxis, rotationAboutX);
                Quaternion rotY = Quaternion.AxisAngleRotation(rightAxis, rotationAboutY);

                Quaternion combinedRot = rotX * rotY;
                // The eye position is captured before rotating. In fly mode the target is shifted
                // by the eye's motion, so the camera turns in place instead of orbiting.
                Vector3 eyePreRot = EyePosition;

                // Pre-multiplying applies the turn in world terms. Renormalising stops drift over
                // many small drags.
                mRotation = combinedRot * mRotation;
                mRotation.Normalize();

                changed = true;
                OnViewChanged();

                if (mCameraMode == ControlMode.Fly)
                {
                    if (User32_DLL.GetKeyState(User32_DLL.VK_SHIFT) >= 0)
                        // Do not update if fly speed is temporarily inverted (i.e. shift is down)
                    {
                        mRotatedCameraInFlyModeWithoutUpdate = true;
                    }
                    mTarget += eyePreRot - EyePosition;
                }

                changed = true;
                OnViewChanged();
            }

            return changed;
        }

        #endregion

        public Quaternion GetStandardView(StandardView viewName)
        {
            Vector3 right;
            Vector3 out_;

            switch (viewName)
            {
                case StandardView.ISO:
                    right = new Vector3(1, 1, 0);
                    out_ = new Vector3(1, -1, 1);
                    break;
                case StandardView.ISO2:
                    right = new Vector3(-1, 1, 0);
                    out_ = new Vector3(1, 1, 1);
                    break;
                case StandardView.ISO3:
                    right = new Vector3(-1, -1, 0);
                    out_ = new Vector3(-1, 1, 1);
                    break;
                case StandardView.ISO4:
                    right = new Vector3(1, -1, 0);
                    out_ = new Vector3(-1, -1, 1);
                    break;
                case StandardView.ISOBELOW:
                    right = new Vector3(1, 1, 0);
                    out_ = new Vector3(1, -1, -1);
                    break;
                case StandardView.ISO2BELOW:
                    right = new Vector3(-1, 1, 0);
                    out_ = new Vector3(1, 1, -1);
                    break;
                case StandardView.ISO3BELOW:
                    right = new Vector3(-1, -1, 0);
                    out_ = new Vector3(-1, 1, -1);
                    break;
                case StandardView.ISO4BELOW:
                    right = new Vector3(1, -1, 0);
                    out_ = new Vector3(-1, -1, -1);
                    break;
                case StandardView.PLANBELOW:
                    right = new Vector3(1, 0, 0);
                    out_ = new Vector3(0, 0, -1);
                    break;
                case StandardView.PLAN:
                    right = new Vector3(1, 0, 0);
                    out_ = new Vector3(0, 0, 1);
                    break;
                case StandardView.FRONT:
                    right = new Vector3(1, 0, 0);
                    out_ = new Vector3(0, -1, 0);
                    break;
                case StandardView.BACK:
                    right = new Vector3(-1, 0, 0);
                    out_ = new Vector3(0, 1, 0);
                    break;
                case StandardView.RIGHT:
                    right = new Vector3(0, 1, 0);
                    out_ = new Vector3(1, 0, 0);
                    break;
                case StandardView.LEFT:
                    right = new Vector3(0, -1, 0);
                    out_ = new Vector3(-1, 0, 0);
                    break;
                default:
                    return Quaternion.Identity;
            }

            // Up is out × right, so each view gets a right-handed frame; right is always
            // horizontal, so these views are level.
            Vector3 up = out_ * right;
            up.Normalize();
            right.Normalize();
            out_.Normalize();
            return Quaternion.AxesRotation(right, up, out_);
        }

        public bool SetStandardView(StandardView viewName, bool animate)
        {
            bool changed = false;

            if (!animate)
            {
                StopAnimation();
                mRotation = GetStandardView(viewName);
                OnViewChanged();
                return changed;
            }

            // animated

            Quaternion rotation = GetStandardView(viewName);

            AnimateCameraTo(null, rotation, null, null);
            return changed;
        }


        /// <summary>
        /// Same end-setup rules as the overload below, but uses the caller's duration instead of
        /// deriving one.
        /// </summary>
        public void AnimateCameraTo(Vector3? target, Quaternion? rotation, double? scale, double? fov, double animationTime)
        {
            // Set up start of animation to the current camera setup

            mStartCameraSetup.Target = mTarget;
            mStartCameraSetup.Rotation = mRotation;
            mStartCameraSetup.Scale = mScale;
            mStartCameraSetup.Fov = mFov;

            // Set up end of animation according to the settings provided (values that
            // were not supplied remain unchanged from the current camera setup).
            if (this.IsAnimating)
            {
                mEndCameraSetup.Target = target ?? mEndCameraSetup.Target;
                mEndCameraSetup.Rotation = rotation ?? mEndCameraSetup.Rotation;
                mEndCameraSetup.Scale = scale ?? mEndCameraSetup.Scale;
                mEndCameraSetup.Fov = fov ?? mEndCameraSetup.Fov;
            }
            else
            {
                mEndCameraSetup.Target = target ?? mTarget;
                mEndCameraSetup.Rotation = rotation ?? mRotation;
                mEndCameraSetup.Scale = scale ?? mScale;
                mEndCameraSetup.Fov = fov ?? mFov;
            }

            mAnimationTimeLeft = mAnimationTimeTotal = animationTime;
        }

        /// <summary>
        /// Starts an animation from the current setup and picks its length from how far the view
        /// changes, capped at 2 s. Arguments left null keep their end value.
        /// </summary>
        public double AnimateCameraTo(Vector3? target, Quaternion? rotation, double? scale, double? fov)
        {
            // Set up start of animation to the current camera setup

            mStartCameraSetup.Target = mTarget;
            mStartCameraSetup.Rotation = mRotation;
            mStartCameraSetup.Scale = mScale;
            mStartCameraSetup.Fov = mFov;

            // Set up end of animation according to the settings provided (values that
            // were not supplied remain unchanged from the current camera setup).
            if (this.IsAnimating)
            {
                mEndCameraSetup.Target = target ?? mEndCameraSetup.Target;
                mEndCameraSetup.Rotation = rotation ?? mEndCameraSetup.Rotation;
                mEndCameraSetup.Scale = scale ?? mEndCameraSetup.Scale;
                mEndCameraSetup.Fov = fov ?? mEndCameraSetup.Fov;
            }
            else
            {
                mEndCameraSetup.Target = target ?? mTarget;
                mEndCameraSetup.Rotation = rotation ?? mRotation;
                mEndCameraSetup.Scale = scale ?? mScale;
                mEndCameraSetup.Fov = fov ?? mFov;
            }

            //
            // Calculate a sensible animation duration based on:-
            //      the distance travelled by target,
            //      the rotation angle
            //      and the scale change.
            //      the Fov change
            // Maximum duration is 2s.
            // If all parameters are 0 then duration is 0s.
            //

            // Ratio of distance travelled to scale change.
            double animationTime = 0.0;
            Vector3 distance = mEndCameraSetup.Target - mStartCameraSetup.Target;
            // Only screen-plane travel counts. Moving 10 units sideways at scale 5 gives 0.5 · 10
            // / 5 = 1 s.
            distance -= (distance % Forward) * Forward;
            double distanceLength = distance.Length();
            animationTime = Math.Max(animationTime, (0.5 * distanceLength / mScale));

            // Animation duration inversely proportional to change in rotation angle.
            double dotValue = mStartCameraSetup.Rotation % mEndCameraSetup.Rotation;
            if (dotValue < 0)
            {
                dotValue = -dotValue;
            }
            else if (dotValue > 1.0)
            {
                dotValue = 1.0;
            }
            double rotationAngle = Math.Acos(dotValue);
            animationTime = Math.Max(animationTime, rotationAngle);

            // Animation duration proportional to scale difference;
            double scaleDifferenceAbs = Math.Abs(mEndCameraSetup.Scale - mStartCameraSetup.Scale);
            double scaleDifferenceMax = Math.Max(mEndCameraSetup.Scale, mStartCameraSetup.Scale);
            // A relative scale change of 100 % adds at most 1 s. If both scales are zero this
            // yields NaN, which the check below turns into the full 2 s.
            double scaleDifferenceRatio = scaleDifferenceAbs / scaleDifferenceMax;
            animationTime = Math.Max(animationTime, scaleDifferenceRatio);

            // Animation duration proportional to change in Fov
            const double modifier = 100;
            double fovDifference = Math.Abs(mEndCameraSetup.Fov - mStartCameraSetup.Fov);
            // Each 100 degrees of field-of-view change adds one second.
            animationTime = Math.Max(animationTime, fovDifference / modifier);

            if (animationTime > 2.0)
            {
                animationTime = 2.0;
            }

            if (double.IsNaN(animationTime))
            {
                animationTime = 2.0;
            }

            mAnimationTimeLeft = mAnimationTimeTotal = animationTime;

            return animationTime;
        }

        /// <summary>
        /// Advances one frame. A running animation takes priority over the camera path; fly
        /// movement is applied after either.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            if (mAnimationTimeLeft > 0.0)
            {
                mAnimationTimeLeft -= elapsedTime.TotalSeconds;
                if (mAnimationTimeLeft <= 0.0)
                {
                    // Clamped so u below ends at exactly 1 and the end setup is reached exactly,
                    // with the completion event raised once.
                    mAnimationTimeLeft = 0.0; // No negative!!
                }

                // u runs 0 → 1 as time runs out. A total of 0 never reaches here, because time
                // left must be above 0.
                double u = 1.0 - mAnimationTimeLeft / mAnimationTimeTotal;
                InterpolateCameraPosition(mStartCameraSetup, mEndCameraSetup, u);

                if (mAnimationTimeLeft == 0.0)
                {
                    if (CameraAnimationCompleteEvent != null)
                    {
                        CameraAnimationCompleteEvent(this);
                    }
                }
            }
            else if (mCameraPath.Enabled)
            {
                mCameraPath.Update(elapsedTime);
            }
            
            // A fly speed of zero keeps the camera still, and NeedsUpdate then stops requesting
            // frames.
            if (mCameraMode == ControlMode.Fly && mFlySpeed != 0)
            {
				// After a mouse rotation in fly mode, one step of forward motion is skipped.
				// Rotate has already moved the target that frame.
				if (mRotatedCameraInFlyModeWithoutUpdate)
				{
					mRotatedCameraInFlyModeWithoutUpdate = false;
					return;
				}

				// Fly speed is in world units per second along Forward. Mouse wheel steps change
				// it by 20 per unit of delta.
				double deltaT = mFlySpeed*elapsedTime.TotalSeconds;

				Vector3 forward = Forward;
				mTarget += deltaT * forward;

				OnViewChanged();
            }
        }

        /// <summary>
        /// Field of view is blended linearly with raw u. Target, scale and rotation use the
        /// smoothstep 3u² − 2u³, which has zero slope at both ends.
        /// </summary>
        public void InterpolateCameraPosition(CameraSetup startCamera, CameraSetup endCamera, double u)
        {
            // Linear interpolation
            mFov = startCamera.Fov + u * (endCamera.Fov - startCamera.Fov);

            // Ease in/out
            u = (3 * u * u) - (2 * u * u * u);

            // Interpolate translation
            mTarget = Vector3.Lerp(startCamera.Target, endCamera.Target, u);

            // Interpolate zoom
            InterpolateScale(startCamera, endCamera, u);

            // Interpolate rotation
            mRotation = Quaternion.Slerp(startCamera.Rotation, endCamera.Rotation, u, true);

            OnViewChanged();
        }


        /// <summary>
        /// Interpolates the Scale, so that far away targets move faster than near ones.
        /// </summary>
        private void InterpolateScale(CameraSetup startCamera, CameraSetup endCamera, double u)
        {
            // Find the distance from position S to position E (Manhattan distance) along the plane of the screen.
            // The maximum Manhattan length of view is double the scale/radius, 
            // so we take one quarter of the distance along the plane of the screen
            Vector3 translation = endCamera.Target - startCamera.Target;
            Matrix3 rotationMatrix = startCamera.Rotation.GetRotationMatrix();
            Vector3 viewNormal = -rotationMatrix.Column3;
            // Drops the part of the move along the view normal, since depth motion does not move
            // the image across the screen.
            translation -= (translation % viewNormal) * viewNormal;
            double maxLength = translation.Length() / 4.0;

            double s = startCamera.Scale;
            double e = endCamera.Scale;

            // When either end scale already covers a quarter of the move, plain linear
            // interpolation is used and the quadratic below is skipped.
            if ((maxLength <= s) || (maxLength <= e))
            {
                // If we leave the scale constant, then we should keep the view entirely in view. 
                // In this case, linear interpolation provides the correct transition
                mScale = s + u * (e - s);
                return;
            }

            // Otherwise we solve the quadratic expression f(u) = b*u*u + c*u + d, 
            const double p = 4.0;
            // b and c are seeded from maxLength; only c carries into the root below, while nb and
            // nc are solved from f(0) = s and f(1) = e.
            double b = p * (maxLength - s) * (e - s);
            double c = -p * (maxLength - s);
            double d = s;

            // Since we know that f(0) = s and f(1) = e, we need to determine b and c.

            // From f(1) = e we can isolate c to get c = e - d - b.
            double nb = (-c + Math.Sqrt(c * c - 4 * b)) / 2;
            double nc = e - d - nb;

            // Now calculate final position along Manhattan plane.
            mScale = d + nb * u + nc * u * u;
        }

        public void SetTarget(Vector3 position, bool animate)
        {
            if (animate)
            {
                AnimateCameraTo(position, null, null, null);
            }
            else
            {
                StopAnimation();
                mTarget = position;
                OnViewChanged();
            }
        }

        /// <summary>
        /// Same multiplicative zoom as the wheel but about the target. The 0.95 cap keeps the scale
        /// positive and the result is floored at MinimumScale.
        /// </summary>
        public bool Zoom(int moveMouseY, int height)
        {
            StopAnimation();
            bool changed = false;

            double amount = (-1.0 * (double)moveMouseY) / height;

            // Smooth the wheel division at near-zero speeds to more closer matches that of the keyboard zoom
            // (+-) speed, note that keyboard zoom in and out is multiplicative where this form mixes for some usage.
            if (amount > 0.95)
            {
                amount = 0.95;
            }

            mScale *= (1 - amount);

            if (mScale < mMinimumScale)
            {
                mScale = mMinimumScale;
            }

            OnViewChanged();
            changed = true;

            return changed;
        }

        /// <summary>
        /// Moves the target so the scene follows the mouse. 2·scale spans the short side of the
        /// view, so a drag across the full height moves the target by 2·scale along Up. Fly mode
        /// reverses the direction.
        /// </summary>
        public bool Pan(Point moveMouse, Rectangle rect)
        {
            StopAnimation();
            bool changed = false;

            double moveAcross = 2 * moveMouse.X * (mScale / rect.Width);
            double moveUp = -2 * moveMouse.Y * (mScale / rect.Height);

            if(mCameraMode == ControlMode.Fly)
            {
                moveAcross *= -1.0;
                moveUp *= -1.0;
            }

            if (AspectRatio < 1.0)
            {
                moveUp /= AspectRatio;
            }
            else
            {
                moveAcross *= AspectRatio;
            }

            Vector3 dirMove = -moveAcross * Right - moveUp * Up;
            mTarget += dirMove;

            OnViewChanged();
            changed = true;

            return changed;
        }

        /// <summary>
        /// Zooms to the rectangle between two screen points. The target goes to the rectangle
        /// centre, and the scale shrinks by the larger of the width and height fractions, so the
        /// whole rectangle stays in view.
        /// </summary>
        public bool WindowIn(Point point1, Point point2, Rectangle rect)
        {
            StopAnimation();
            bool changed = false;

            // The sum of the two corners minus the view size is twice the centre's offset from the
            // middle of the view; the scale/size factor turns that into half the world offset per
            // pixel.
            double moveAcross = (point1.X + point2.X - rect.Width) * (mScale / rect.Width);
            double moveUp = (point1.Y + point2.Y - rect.Height) * (mScale / rect.Height);

            if (AspectRatio < 1.0)
            {
                moveUp /= AspectRatio;
            }
            else
            {
                moveAcross *= AspectRatio;
            }

            Vector3 dirMove = moveAcross * Right - moveUp * Up;

            Vector3 newTargetPoint = mTarget + dirMove;

            double ratio = Math.Abs((Convert.ToDouble(point2.X - point1.X) / rect.Width));
            double ratioY = Math.Abs((Convert.ToDouble(
                                          point2.Y -
                                          point1.Y)/rect.Height));

            if(ratioY>ratio)
                ratio = ratioY;

            double newScale = mScale*ratio;

            // One call either starts an animation or applies target and scale directly.
            if (View3DControl.AnimateViews)
            {
                AnimateCameraTo(newTargetPoint, null, newScale, null);
            }
            else
            {
                SetTarget(newTargetPoint, View3DControl.AnimateViews);
                SetScale(newScale, View3DControl.AnimateViews);
            }

            changed = true;
            return changed;
        }

        /// <summary>
        /// Any direct change cancels both a running animation and camera-path playback.
        /// </summary>
        private void StopAnimation()
        {
            mAnimationTimeLeft = 0.0;
            mCameraPath.Enabled = false;
        }

        #region pick ray functions
        [NonSerialized]
        private Matrix4 mPickInverseViewProjectionMatrix = Matrix4.Identity;
        [NonSerialized]
        private Matrix4 mViewProjectionMatrix = Matrix4.Identity;
        [NonSerialized]
        private Matrix4 mProjectionMatrix = Matrix4.Identity;
        [NonSerialized]
        private Matrix4 mViewMatrix = Matrix4.Identity;

        /// <summary>
        /// Gets the world position from screen coordinates, expressed as normalized device coordinates.  
        /// We use Direct3D style NDC which has the same left/right/bottom/top, but a different
        /// near/far clip range.  In Direct3D this is [0,1] versus [-1,1] in OpenGL.
        /// </summary>
        /// <param name="normalizedDepth">A value between 0 (near clip plane) and 1 (far clip plane).</param>
        public Vector3 GetWorldPickPosition(double normalizedDepth)
        {
            Vector3 clipSpaceMin = GetClipSpaceMin();
            double zRange = GetClipSpaceMax().Z - clipSpaceMin.Z;
            Vector3 normalizedDeviceCoordinates = new Vector3(0, 0, clipSpaceMin.Z + normalizedDepth * zRange);
            return mPickInverseViewProjectionMatrix * normalizedDeviceCoordinates;
        }

        /// <summary>
        /// Treats the camera as a pick tool, returning a ray from the near plane to the far plane.
        /// </summary>
        public Ray GetWorldPickRay()
        {
            Vector3 start = GetWorldPickPosition(0.0);
            Vector3 end = GetWorldPickPosition(1.0);

            Ray ray = new Ray(start, end - start);
            ray.Direction.Normalize();
            return ray;
        }

        /// <summary>
        /// Gets the ray going into the scene from the specified window position.
        /// </summary>
        public Ray GetCameraRay(Vector2 screenPosition)
        {
            Matrix4 inverseViewProjectionMatrix;
            mViewProjectionMatrix.GetInverse(out inverseViewProjectionMatrix);
            // Takes screen positions already in NDC, -1..1 on both axes.
            Vector3 nearPosition = inverseViewProjectionMatrix * new Vector3(screenPosition, GetClipSpaceMin().Z);
            Vector3 farPosition = inverseViewProjectionMatrix * new Vector3(screenPosition, GetClipSpaceMax().Z);
            Vector3 direction = farPosition - nearPosition;
            direction.Normalize();
            return new Ray(nearPosition, direction);
        }

        /// <summary>
        /// Gets the ray going into the scene from the specified window position.
        /// </summary>
        public Ray GetCameraRay(Point point)
        {
            Vector2 screenPosition;
            // Maps pixels to NDC without flipping Y.
            screenPosition.X = 2.0 * point.X / mViewWidth - 1.0;
            screenPosition.Y = 2.0 * point.Y / mViewHeight - 1.0;
            return GetCameraRay(screenPosition);
        }
        #endregion

		#region View updating
        /// <summary>
        /// Handlers run before the eye position and out vector are recomputed, so they see the
        /// values from before this change.
        /// </summary>
        private void OnViewChanged()
        {
            if (ViewChanged != null)
            {
                ViewChanged(this, new EventArgs());
            }

            UpdateValues();
        }

        public void UpdateValues()
        {
            mOut = -CalculateLookVector(mRotation);
            mEyePosition = CalculatePosition(mRotation, mTarget, EyeDistance);
        }

        /// <summary>
        /// Updates the camera to the supplied position. 
        /// </summary>
        public void UpdateValues(Vector3 pos, Quaternion rot)
        {
            mRotation = rot;
            mEyePosition = pos;
            mOut = -CalculateLookVector(mRotation);
        }
        #endregion

		#region Camera rendering
		/// <summary>
		/// Initialises the matrix stacks to draw from the camera's parameters.
		/// </summary>
		public void SetupCameraDrawMatrices()
        {
            // Below this scale no matrices are built and the previous ones stay in effect.
            const double MinScale = 0.0000000001;

            if (mScale <= MinScale)
            {
                // Do not enable.
                return;
            }

            double scalePerPixel;
            Matrix4 projectionMatrix, viewMatrix;
            CalcViewProjectMatrices(out projectionMatrix, out viewMatrix, out scalePerPixel);
            SetProjectAndViewMatrices(projectionMatrix, viewMatrix, scalePerPixel);
            
            OnCameraDrawMatricesUpdated();
        }
        #endregion

        #region Matrix building methods
        /// <summary>
        /// This is the replacement for the OpenGL equivalent that comes from GLUT.
        /// It returns the matrix as it doesn't modify state.
        /// </summary>
        public Matrix4 BuildProjectionMatrixOrtho2D(double left, double right, double bottom, double top)
        {
            Matrix4 mat4;

            const double ortho_zNear = -1;
            const double ortho_zFar = 1;

            // Near and far are fixed at -1 and 1, so depth passes through unchanged apart from
            // sign.
            double zFarMinusZnear = 1.0 / (ortho_zFar - ortho_zNear);
            double topMinusBottom = 1.0 / (top - bottom);
            double rightMinusLeft = 1.0 / (right - left);


            mat4.M11 = 2.0 * rightMinusLeft;
            mat4.M12 = 0.0;
            mat4.M13 = 0.0;
            mat4.M14 = 0.0;

            mat4.M21 = 0.0;
            mat4.M22 = 2.0 * topMinusBottom;
            mat4.M23 = 0.0;
            mat4.M24 = 0.0;

            mat4.M31 = 0.0;
            mat4.M32 = 0.0;
            mat4.M33 = -2.0 * zFarMinusZnear;
            mat4.M34 = 0.0;

            mat4.M41 = -(right + left) * rightMinusLeft;
            mat4.M42 = -(top + bottom) * topMinusBottom;
            mat4.M43 = -(ortho_zFar + ortho_zNear) * zFarMinusZnear;
            mat4.M44 = 1.0;

            mat4.Transpose();
            return mat4;
        }

        public Matrix4 BuildProjectionMatrixPerspective(double fov, double znear, double zfar)
        {
            Matrix4 mat4 = new Matrix4();

            const double Deg2Rads = Math.PI * 5.0 / 180.0;

            double f = 1.0 / Math.Tan(fov * Deg2Rads);

            double aspectratio = f / AspectRatio;

            double zFarMinusZnear = zfar / (znear - zfar);
            double zFarTimesZnear = (znear * zfar) / (znear - zfar);

            mat4.M11 = aspectratio;
            mat4.M12 = 0.0;
            mat4.M13 = 0.0;
            mat4.M14 = 0.0;

            mat4.M21 = 0.0;
            mat4.M22 = f;
            mat4.M23 = 0.0;
            mat4.M24 = 0.0;

            mat4.M31 = 0.0;
            mat4.M32 = 0.0;
            mat4.M33 = zFarMinusZnear;
            mat4.M34 = -1.0;

            mat4.M41 = 0.0;
            mat4.M42 = 0.0;
            mat4.M43 = zFarTimesZnear;
            mat4.M44 = 0.0;

            mat4.Transpose();
            return mat4;
        }

        /// <summary>
        /// (mScale / EyeDistance) is just tan(fov/2)=tan(Camera Vertical Angle/2).
        /// Since fov applies to the vertical, and we want the same horizontal visibility, then fov applies:
        ///     fov/2 = atan((mScale / EyeDistance) / AspectRatio);
        /// </summary>
        /// <returns>A projection matrix</returns>
        public Matrix4 BuildProjectionMatrixPerspectiveInfiniteFar(double znear, out double scalePerPixel)
        {
            // zfar is at infinity!
            // near and far clip planes correspond to top and bottom of frustum

            Matrix4 mat4 = new Matrix4();

            // This bit of code sets up the shape of the frustum where no
            // normalization or translation is applied
            double left, right, bottom, top;

            // The shorter side of the view gets the ±scale extent at the target distance; the
            // longer side is widened by the aspect ratio.
            if (AspectRatio < 1.0)
            {
                // 'portrait' aspect ratio, height (scale) defines the frustum
                // calculate (-1 * half-height, 1 * half-height)
                left = -this.Scale;
                right = this.Scale;

                // calculate (-1 * half-width, 1 * half-width) adjusted for ratio
                bottom = -this.Scale / this.AspectRatio;
                top = this.Scale / this.AspectRatio;

                // ratio of 2*half-height at a unit distance, split down the vertical resolution to find out how big each pixel is
                // taking into consideration the aspect ratio
                scalePerPixel = 2.0 * this.Scale / this.ViewportSize.X;
            }
            else
            {
                // 'landscape' aspect ratio, width (scale * aspect) defines the frustum
                // calculate (-1 * half-width, 1 * half-width)
                left = -this.Scale * this.AspectRatio;
                right = this.Scale * this.AspectRatio;

                // calculate (-1 * half-height, 1 * half-height)
                bottom = -this.Scale;
                top = this.Scale;

                // ratio of 2*half-height at a unit distance, split down the vertical resolution to find out how big each pixel is
                // taking into consideration that there is no aspect ratio
                scalePerPixel = 2.0 * this.Scale / this.ViewportSize.Y;
            }

            // Now scale the frustum width/height for the near clip plane (visible at the bottom of the pyramid, or the
            // rectangle nearest the viewpoint), we use EyeDistance because we don't want to modify the Fov property to
            // get this distance.
            double nearClipFrustumWidth = znear / EyeDistance;
            left *= nearClipFrustumWidth;
            right *= nearClipFrustumWidth;
            bottom *= nearClipFrustumWidth;
            top *= nearClipFrustumWidth;

            // Lets create the projection matrix
            const double c = 0.001; // Constant modifier, relative closeness of near (znear) to far plane (set to a million)

            // The first part of the projection matrix is scaling x and y so the index pixel ends up in the top right corner (-1 to +1 range)
            mat4.M11 = 2 * znear / (right - left);
            mat4.M22 = 2 * znear / (top - bottom);
            mat4.M33 = c - 1;

            // We are always staring down the negative z axis, we may have a viewing windows that isn't aligned at 0 for either the width or height
            // So we offset the vertices back to this point.
            mat4.M13 = (right + left) / (right - left);
            mat4.M23 = (top + bottom) / (top - bottom);
            mat4.M43 = -1;

            //This bit literally moves (translates) the resulting coordinates out to the far plane, where the objects are "viewed" from (this is done
            //with a MATRIX instead of in the shader).  The near plane was translated at the start.
            mat4.M34 = znear * (c - 2);

            return mat4;
        }

        /// <summary>
        /// This is the replacement for the OpenGL equivalent that comes from GLUT.
        /// Source code came from http://www.manpagez.com/man/3/gluLookAt/, we tweaked it
        /// to return the matrix as it doesn't modify state but sets up its own internal 
        /// matrix for subsequent operation.
        /// </summary>
        public Matrix4 BuildLookAtMatrix(Vector3 eye, Vector3 target, Vector3 up)
        {
            Matrix4 mat4 = new Matrix4();

            Vector3 out_ = eye - target;
            out_.Normalize();
        
            // Right comes from up × out, and the true up is rebuilt from out × right, so the frame
            // is orthonormal even if the given up is tilted.
            Vector3 right = up * out_;
            right.Normalize();

            Vector3 vUp = out_ * right;


            mat4.M11 = right.X;
            mat4.M12 = vUp.X;
            mat4.M13 = out_.X;
            mat4.M14 = 0;


            mat4.M21 = right.Y;
            mat4.M22 = vUp.Y;
            mat4.M23 = out_.Y;
            mat4.M24 = 0;

            mat4.M31 = right.Z;
            mat4.M32 = vUp.Z;
            mat4.M33 = out_.Z;
            mat4.M34 = 0;


            // The translation row is the eye expressed in the camera axes, negated.
            mat4.M41 = -right % eye;
            mat4.M42 = -vUp % eye;
            mat4.M43 = -out_ % eye;
            mat4.M44 = 1;

            mat4.Transpose();
            return mat4;
        }

        /// <summary>
        /// Builds a pick matrix in the manner of gluPickMatrix.
        /// </summary>
        public Matrix4 BuildPickMatrix(double x, double y, double width, double height, int[] viewport)
        {
            Matrix4 pickMatrix = new Matrix4();

            // Convert from Window coordinates to Normalized Device coordinates
            // Normalized Device is between (-1) and (1)

            double scale0 = viewport[2] / width;
            double scale1 = viewport[3] / height;

            double trans0 = (viewport[2] + 2.0 * (viewport[0] - x)) / width;
            double trans1 = (viewport[3] + 2.0 * (viewport[1] - y)) / height;

/*
 * [	 scaleX   0.0f        0.0f    transX  ]
 * [	 0.0f     scaleY      0.0f    transY  ]
 * [	 0.0f     0.0f        1.0f    0.0f    ]
 * [	 0.0f     0.0f        0.0f    1.0f    ]
 */
            pickMatrix.M11 = scale0;
            pickMatrix.M12 = 0;
            pickMatrix.M13 = 0;
            pickMatrix.M14 = trans0;

            pickMatrix.M21 = 0;
            pickMatrix.M22 = scale1;
            pickMatrix.M23 = 0;
            pickMatrix.M24 = trans1;

            pickMatrix.M31 = 0;
            pickMatrix.M32 = 0;
            pickMatrix.M33 = 1;
            pickMatrix.M34 = 0;

            pickMatrix.M41 = 0;
            pickMatrix.M42 = 0;
            pickMatrix.M43 = 0;
            pickMatrix.M44 = 1;

            return pickMatrix;
        }

        public void SetupCameraPickMatrices(Vector2 centre, Vector2 size)
        {
            const double MinScale = 0.0000000001;

            if (mScale <= MinScale)
            {
                // Do not enable.
                return;
            }


            int[] viewport = new int[4];
            viewport[0] = 0;
            viewport[1] = 0;
            viewport[2] = Render.Impl.GetViewPortSize().Width;
            viewport[3] = Render.Impl.GetViewPortSize().Height;

            Matrix4 pickMatrix;
            pickMatrix = BuildPickMatrix(centre.X, centre.Y, size.X, size.Y, viewport);

            double scalePerPixel;
            Matrix4 projectionMatrix, viewMatrix;
            CalcViewProjectMatrices(out projectionMatrix, out viewMatrix, out scalePerPixel);
            
            // *must* multiply after the projection (it changes it), the order *does* matter
            projectionMatrix = pickMatrix * projectionMatrix;
            SetProjectAndViewMatrices(projectionMatrix, viewMatrix, scalePerPixel);

            Matrix4 inverseViewProjection;
            // Stored for GetWorldPickPosition, which inverts the pick-restricted view-projection.
            ViewProjectionMatrix.GetInverse(out inverseViewProjection);
            SetPickInverseViewProjectionMatrix(inverseViewProjection);

            OnCameraDrawMatricesUpdated();
        }

		public void SetupCameraPickMatrices2D(Vector2 centre, Vector2 size)
		{
			const double MinScale = 0.0000000001;

			if (mScale <= MinScale)
			{
				// Do not enable.
				return;
			}

			int[] viewport = new int[4];
			viewport[0] = 0;
			viewport[1] = 0;
            viewport[2] = Render.Impl.GetViewPortSize().Width;
            viewport[3] = Render.Impl.GetViewPortSize().Height;

			Matrix4 pickMatrix;
			pickMatrix = BuildPickMatrix(centre.X, centre.Y, size.X, size.Y, viewport);

		    Matrix4 projectionMatrix = BuildProjectionMatrixOrtho2D(viewport[0], viewport[2], viewport[1], viewport[3]);

			
			// *must* multiply after the projection (it changes it), the order *does* matter
			projectionMatrix = pickMatrix * projectionMatrix;

			Matrix4 modelViewMatrix = Matrix4.Identity;
			SetProjectAndViewMatrices(projectionMatrix, modelViewMatrix);

			Matrix4 inverseViewProjection;
			ViewProjectionMatrix.GetInverse(out inverseViewProjection);
			SetPickInverseViewProjectionMatrix(inverseViewProjection);

			OnCameraDrawMatricesUpdated();
		}
		#endregion

        #region Matrix setting, as a matrix stack eventually need the same for modelview
        /// <summary>
        /// The frustum is rebuilt from the combined matrix, so visibility tests follow the last
        /// matrices set.
        /// </summary>
        public void SetProjectAndViewMatrices(Matrix4 projection, Matrix4 view, double scalePerPixel)
        {
            mScalePerPixel = scalePerPixel;
            mProjectionMatrix = projection;
            mViewMatrix = view;
            mViewProjectionMatrix = mProjectionMatrix * mViewMatrix;
            mViewFrustum = new Frustum(mViewProjectionMatrix);
        }

        /// <summary>
        /// Used in High MULTIPASS rendering to overrides the camera matrices to render representational to the screen.
        /// </summary>
        public void SetProjectAndViewMatrices(Matrix4 projection, Matrix4 view)
        {
            mProjectionMatrix = projection;
            mViewMatrix = view;
            mViewProjectionMatrix = mProjectionMatrix * mViewMatrix;
            mViewFrustum = new Frustum(mViewProjectionMatrix);
        }

        public void SetPickInverseViewProjectionMatrix(Matrix4 m)
        {
            mPickInverseViewProjectionMatrix = m;
        }
        #endregion

        protected void OnCameraDrawMatricesUpdated()
        {
            // Flags a camera change during shader picking for the renderer.
            if (Render.Impl.IsShaderPicking)
            {
                Render.Impl.CameraChangeDuringPickDetected = true;
            }

            Render.Impl.SetMatrixStack(RenderConst.MatrixStack.Projection);
            Render.Impl.LoadMatrix(mProjectionMatrix);

            Render.Impl.SetMatrixStack(RenderConst.MatrixStack.ModelView);
            Render.Impl.LoadMatrix(mViewMatrix);
        }

        protected void CalcViewProjectMatrices(
            out Matrix4 projectionMatrix, 
            out Matrix4 viewMatrix, 
            out double scalePerPixel)
        {
            // While a path is playing, the eye from UpdateValues(pos, rot) is kept instead of
            // being recomputed from the target.
            if (!mCameraPath.Enabled)
            {
                UpdateValues();
            }

            if (IsPerspective)
            {
                projectionMatrix = BuildProjectionMatrixPerspectiveInfiniteFar(NearClip, out scalePerPixel);
            }
            else
            {
                projectionMatrix = BuildProjectionMatrixOrtho(NearClip, FarClip, out scalePerPixel);
            }

            viewMatrix = BuildLookAtMatrix(EyePosition, Target, Up);
        }
        #endregion
    }
}
