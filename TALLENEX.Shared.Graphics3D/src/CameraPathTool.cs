/*
 * Edits, plays back and draws the camera path held by the control's camera. Editing methods
 * forward to CameraPath and then invalidate the control so the overlay is redrawn. Playback works
 * by switching CameraPath.Enabled and resetting Time. The tool's only state is a set of selected
 * key-frame indices, which DrawAfter uses to colour the arrows and labels. While the path is
 * enabled, DrawAfter returns at once, so the overlay shows only when playback is stopped or
 * paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using System.Drawing;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Shared.Graphics3D
{
    public class CameraPathTool : UserTool
    {
        /// <summary>
        /// Holds positions in CameraPath.CameraKeyFrames, not frame objects, so after an insert,
        /// remove or move they mark whichever frame now sits at each index.
        /// </summary>
        private HashSet<int> mSelectedKeyFrames = new HashSet<int>();

        public CameraPathTool(View3DControl view3DControl)
            : base(view3DControl)
        {
            LoadCursor("Cursors.Selection.cur");
        }

        /// <summary>
        /// Read fresh on each access, so it always follows the path the camera holds at that
        /// moment.
        /// </summary>
        public CameraPath CameraPath 
        {
            get
            {
                return mControl.Camera.CameraPath;
            }
        }

        public void AddKeyFrame()
        {
            CameraPath.AddKeyFrame();
            mControl.Invalidate();
        }

        public void RemoveKeyFrame(int index)
        {
            CameraPath.RemoveKeyFrame(index);
            mControl.Invalidate();
        }

        public void ClearKeyFrames()
        {
            CameraPath.ClearKeyFrames();
            mControl.Invalidate();
        }

        public void InsertKeyFrame(int index)
        {
            CameraPath.InsertKeyFrame(index);
            mControl.Invalidate();
        }

        public void MoveKeyFrameUp(int index)
        {
            CameraPath.MoveKeyFrameUp(index);
            mControl.Invalidate();
        }

        public void MoveKeyFrameDown(int index)
        {
            CameraPath.MoveKeyFrameDown(index);
            mControl.Invalidate();
        }

        public void ReplaceKeyFrame(int index)
        {
            CameraPath.ReplaceKeyFrame(index);
            mControl.Invalidate();
        }

        /// <summary>
        /// Replaces the selection instead of merging with it; duplicates collapse in the set, and
        /// an empty list clears every highlight.
        /// </summary>
        public void SetSelectedKeyFrames(List<int> selected)
        {
            mSelectedKeyFrames.Clear();
            foreach (int index in selected)
            {
                mSelectedKeyFrames.Add(index);
            }
            mControl.Invalidate();
        }

        public void PlayCameraPathAnimation()
        {
            CameraPath.Enabled = true;
            // Resumes from the current time unless playback already reached the end, e.g. Time 10s
            // with TotalTime 10s restarts from zero.
            if (CameraPath.Time >= CameraPath.TotalTime) CameraPath.Time = TimeSpan.Zero;
        }

        public void StartVideoCapture(VideoCaptureSettings settings)
        {
            CameraPath.Enabled = true;
            // Capture always starts from zero, unlike PlayCameraPathAnimation, which may resume
            // mid-path.
            CameraPath.Time = TimeSpan.Zero;
            mControl.StartVideoCapture(settings);
        }

        public void StopCameraPathAnimation()
        {
            CameraPath.Enabled = false;
            // Rewinding is what separates Stop from Pause, which leaves Time where it was.
            CameraPath.Time = TimeSpan.Zero;
            mControl.Invalidate();
        }

        public void PauseCameraPathAnimation()
        {
            CameraPath.Enabled = false;
            mControl.Invalidate();
        }

        public void SetCameraToKeyframe(int keyframeIndex)
        {
            CameraSetup setup = CameraPath.CameraKeyFrames[keyframeIndex].CameraSetup;
            // With animation on, one combined call moves every camera property at once; otherwise
            // each setter receives false and applies its value immediately, so the control is
            // invalidated here.
            if (View3DControl.AnimateViews)
            {
                mControl.Camera.AnimateCameraTo(setup.Target, setup.Rotation, setup.Scale, setup.Fov);
            }
            else
            {
                mControl.Camera.SetTarget(setup.Target, View3DControl.AnimateViews);
                mControl.Camera.SetRotation(setup.Rotation, View3DControl.AnimateViews);
                mControl.Camera.SetScale(setup.Scale, View3DControl.AnimateViews);
                mControl.Camera.SetFieldOfView(setup.Fov, View3DControl.AnimateViews);
                mControl.Invalidate();
            }
        }

        public void SetLooped(bool loop)
        {
            CameraPath.Loop = loop;
            mControl.Invalidate();
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        public override void DrawAfter(View3DControl view3DControl)
        {
            // No overlay is drawn while the path is playing.
            if (CameraPath.Enabled) return;
            Render.Impl.SetLightingEnabled(true);
            CameraPath cameraPath = CameraPath;
            int n = 0;

            foreach (CameraKeyFrame cameraKeyFrame in cameraPath.CameraKeyFrames)
            {
                double arrowLength;
                Vector3 position, direction;
                GetArrowPose(cameraKeyFrame.CameraSetup, out position, out direction, out arrowLength);
                // Arrow proportions follow its length, e.g. a length of 2 gives shaft d 0.2, width
                // 0.4 and thickness 0.8.
                double d = arrowLength / 10.0;
                double arrowWidth = d * 2;
                double arrowThickness = d * 4;
                var c = Color.LightBlue;
                if (mSelectedKeyFrames.Contains(n))
                {
                    c = Color.LightCoral;
                }
                Render.Impl.Draw3DArrow(position, direction, arrowLength, d, arrowWidth, arrowThickness, c);

                n++;
            }
            Render.Impl.SetLightingEnabled(false);
            int N = cameraPath.CameraKeyFrames.Count;
            int additionalPts = 20;
            List<Vector3> pts = new List<Vector3>();
            for (int i = 0; i < N; i++)
            {
                // An open path has N-1 segments, so three frames give segments 0-1 and 1-2. A
                // looped path adds segment N-1 to 0 through the modulo.
                if (!cameraPath.Loop && (i == N - 1)) break;
                for (int j = 0; j < additionalPts; j++)
                {
                    // f runs from 0 to 0.95 and never reaches 1, so each segment's end comes from
                    // the next segment's start. On an open path the line stops one step short of
                    // the last frame.
                    double f = j / (double)additionalPts;
                    CameraSetup setup;
                    Vector3 position;
                    Quaternion rotation;
                    cameraPath.InterpolateCameraKeyFrames(cameraPath.CameraKeyFrames[i], cameraPath.CameraKeyFrames[(i + 1) % N], f, out setup, out position, out rotation);
                    pts.Add(position);
                }
            }
            Render.Impl.SetLineWidth(4);
            Render.Impl.SetColor(Color.Yellow);
            // LineLoop joins the last sampled point back to the first, closing a looped path.
            if (cameraPath.Loop)
            {
                Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
            }
            else
            {
                Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineStrip);
            }

            foreach (Vector3 pt in pts)
            {
                Render.Impl.Vertex3(pt);
            }
            Render.Impl.EndPrimitive();
            Render.Impl.SetLineWidth(1);

            // Labels are drawn after the path with depth testing and translucent blending, so
            // their semi-transparent boxes blend over the geometry behind them.
            Render.Impl.SetDepthFunction(RenderConst.Function.Less);
            Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
            Render.Impl.SetColor(Color.Black);

            n = 0;
            foreach (CameraKeyFrame cameraKeyFrame in cameraPath.CameraKeyFrames)
            {
                double arrowLength;
                Vector3 position, direction;
                GetArrowPose(cameraKeyFrame.CameraSetup, out position, out direction, out arrowLength);

                Color backColor = Color.FromArgb(128, Color.White);
                if (mSelectedKeyFrames.Contains(n))
                {
                    backColor = Color.FromArgb(196, Color.LightCoral);
                }
                // The caption numbers frames from 1, while n stays zero-based to match the
                // selection indices.
                Render.Impl.DrawTextWithBox(position, string.Format("{0} {1}", StruCadSystemStrings.KeyFrameCaption, n + 1), FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre, Color.Black, backColor, Color.Black, false);

                n++;
            }
            Render.Impl.ResetRenderStates();
        }

        /// <summary>
        /// Both passes in DrawAfter use this so that each label sits at its arrow. The arrow lies
        /// along the view direction behind the target, e.g. Scale 4 gives length 1 and distance 4 /
        /// tan(π/8) + 1 ≈ 10.66.
        /// </summary>
        private void GetArrowPose(CameraSetup cameraSetup, out Vector3 position, out Vector3 direction, out double arrowLength)
        {
            arrowLength = cameraSetup.Scale / 4;
            double targetDist = cameraSetup.Scale / Math.Tan(Math.PI / 8);
            targetDist += arrowLength;
            // Rotating the negative Z axis by the frame's rotation gives the direction the camera
            // looks.
            direction = cameraSetup.Rotation * -Vector3.ZAxis;
            position = cameraSetup.Target - targetDist * direction;
        }
    }
}
