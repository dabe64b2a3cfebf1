using System;
using System.Collections.Generic;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// One stop of a camera path: the camera setup it shows.
    /// </summary>
    [Serializable]
    public class CameraKeyFrame
    {
        public CameraKeyFrame(CameraSetup cameraSetup)
        {
            CameraSetup = cameraSetup;
        }

        public CameraSetup CameraSetup { get; set; }
    }

    /// <summary>
    /// A path the camera flies through its key frames, one after another (back to the first when
    /// looped). While Enabled, Update moves the camera along it; each leg between two key frames
    /// takes KeyFrameTime, divided by AnimationSpeedModifier.
    /// </summary>
    [Serializable]
    public class CameraPath
    {
        public static readonly TimeSpan KeyFrameTime = TimeSpan.FromSeconds(3);

        private readonly Camera mCamera;
        private readonly List<CameraKeyFrame> mCameraKeyFrames = new List<CameraKeyFrame>();
        private bool mEnabled;
        private TimeSpan mTime = TimeSpan.Zero;

        [field: NonSerialized]
        public event EventHandler EnabledChanged;

        public CameraPath(Camera camera)
        {
            mCamera = camera;
            AnimationSpeedModifier = 1.0;
        }

        public List<CameraKeyFrame> CameraKeyFrames { get { return mCameraKeyFrames; } }

        public bool Loop { get; set; }

        public double AnimationSpeedModifier { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Playing; turning it on or off raises EnabledChanged.
        /// </summary>
        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// How far along the path playback is, from zero to TotalTime.
        /// </summary>
        public TimeSpan Time
        {
            get { return mTime; }
            set { mTime = value; }
        }

        public TimeSpan TotalTime
        {
            get
            {
                int legs = mCameraKeyFrames.Count < 2 ? 0 : (Loop ? mCameraKeyFrames.Count : mCameraKeyFrames.Count - 1);
                return TimeSpan.FromTicks(KeyFrameTime.Ticks * legs);
            }
        }

        public void AddKeyFrame()
        {
            mCameraKeyFrames.Add(new CameraKeyFrame(mCamera.CameraSetup));
        }

        public void InsertKeyFrame(int index)
        {
            mCameraKeyFrames.Insert(index, new CameraKeyFrame(mCamera.CameraSetup));
        }

        public void ReplaceKeyFrame(int index)
        {
            mCameraKeyFrames[index] = new CameraKeyFrame(mCamera.CameraSetup);
        }

        public void RemoveKeyFrame(int index)
        {
            mCameraKeyFrames.RemoveAt(index);
        }

        public void ClearKeyFrames()
        {
            mCameraKeyFrames.Clear();
            mTime = TimeSpan.Zero;
        }

        public void MoveKeyFrameUp(int index)
        {
            if (index > 0 && index < mCameraKeyFrames.Count)
                Swap(index, index - 1);
        }

        public void MoveKeyFrameDown(int index)
        {
            if (index >= 0 && index < mCameraKeyFrames.Count - 1)
                Swap(index, index + 1);
        }

        private void Swap(int a, int b)
        {
            CameraKeyFrame frame = mCameraKeyFrames[a];
            mCameraKeyFrames[a] = mCameraKeyFrames[b];
            mCameraKeyFrames[b] = frame;
        }

        /// <summary>
        /// Replaces the key frames with copies of the given ones.
        /// </summary>
        public void CopyKeyFrames(IEnumerable<CameraKeyFrame> keyFrames)
        {
            mCameraKeyFrames.Clear();
            foreach (CameraKeyFrame keyFrame in keyFrames)
                mCameraKeyFrames.Add(new CameraKeyFrame(keyFrame.CameraSetup));
        }

        /// <summary>
        /// The camera a fraction f of the way from one key frame to the next, as the camera moves
        /// there: the field of view changes evenly, target, scale and rotation ease in and out.
        /// position is where the eye is.
        /// </summary>
        public void InterpolateCameraKeyFrames(CameraKeyFrame from, CameraKeyFrame to, double f, out CameraSetup setup, out Vector3 position, out Quaternion rotation)
        {
            CameraSetup start = from.CameraSetup;
            CameraSetup end = to.CameraSetup;
            double u = (3 * f * f) - (2 * f * f * f);

            setup = new CameraSetup();
            setup.Fov = start.Fov + f * (end.Fov - start.Fov);
            setup.Target = Vector3.Lerp(start.Target, end.Target, u);
            setup.Scale = start.Scale + u * (end.Scale - start.Scale);
            setup.Rotation = Quaternion.Slerp(start.Rotation, end.Rotation, u, true);

            rotation = setup.Rotation;
            double eyeDistance = Camera.CalculateEyeDistance(setup.Scale, setup.Fov, mCamera.ModelSize, Camera.CalculateIsPerspective(setup.Fov));
            position = Camera.CalculatePosition(rotation, setup.Target, eyeDistance);
        }

        /// <summary>
        /// Moves playback on and puts the camera where the path is. At the end an open path stops;
        /// a looped one starts over.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            TimeSpan total = TotalTime;
            if (!mEnabled || total <= TimeSpan.Zero)
            {
                Enabled = false;
                return;
            }

            mTime += TimeSpan.FromTicks((long)(elapsedTime.Ticks * AnimationSpeedModifier));
            if (mTime >= total)
            {
                if (Loop)
                {
                    mTime = TimeSpan.FromTicks(mTime.Ticks % total.Ticks);
                }
                else
                {
                    mTime = total;
                }
            }

            int leg = (int)(mTime.Ticks / KeyFrameTime.Ticks);
            double fraction = (double)(mTime.Ticks - leg * KeyFrameTime.Ticks) / KeyFrameTime.Ticks;
            if (leg >= mCameraKeyFrames.Count - (Loop ? 0 : 1))
            {
                // The very end of an open path.
                leg = mCameraKeyFrames.Count - 2;
                fraction = 1.0;
            }

            CameraKeyFrame from = mCameraKeyFrames[leg];
            CameraKeyFrame to = mCameraKeyFrames[(leg + 1) % mCameraKeyFrames.Count];
            mCamera.InterpolateCameraPosition(from.CameraSetup, to.CameraSetup, fraction);

            if (!Loop && mTime >= total)
                Enabled = false;
        }
    }
}
