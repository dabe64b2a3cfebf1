/*
 * Handles selection and connection import in the 3D view. A left click picks a point, and a left
 * drag beyond 5 pixels becomes a box pick whose marquee is drawn during the drag. A right click
 * picks a 2D vertex, and a middle drag with no left press pending rotates the camera. Enter passes
 * a chosen file to ImportConnection, which looks up one connection manager per model and refreshes
 * the control's model on success. CancelAction abandons a pending drag.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BIMConnect;

namespace TALLENEX.Applications.StruWalker.Controls.UserTools
{
    public class BIMConnectionTool : UserTool
    {
        public BIMConnectionTool(StruWalkerControl control)
            : base(control.View3DControl)
        {
            mStruWalkerControl = control;

            LoadCursor("Cursors.Selection.cur");
        }

        public override bool AllowViewChange()
        {
            // View changes are allowed only while no left press is pending.
            return !(mMouseDownPosition != null);
        }

        public override bool CancelAction()
        {
            if (mMouseDownPosition != null || mPreviousMousePosition != null)
            {
                mMouseDownPosition = mPreviousMousePosition = null;
                mControl.Invalidate();

                return true;
            }

            return base.CancelAction();
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                mMouseDownPosition = e.Location;
                mWindowSelect = false;
            }
            else if (e.Button == MouseButtons.Right)
            {
                var screenPos = e.Location;
                // Pick coordinates are bottom-up, so Y is flipped against the control height.
                screenPos.Y = mControl.Height - screenPos.Y;

                var screenPosition = new Vector2(screenPos.X, screenPos.Y);
                mControl.Pick(screenPosition, View3DControl.PickType.VERTEX_2D);
            }

            return false;
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            // The marquee is removed on any button release once a drag has turned into a box pick.
            if (mWindowSelect)
            {
                mControl.DisableSelectionMarquee();
            }

            if (e.Button == MouseButtons.Left && mMouseDownPosition != null)
            {
                if (mWindowSelect)
                {
                    var screenPos1 = mMouseDownPosition.Value;
                    var screenPos2 = e.Location;

                    screenPos1.Y = mControl.Height - screenPos1.Y;
                    screenPos2.Y = mControl.Height - screenPos2.Y;
                    // For example, a press at (100, 50) and a release at (300, 150) in a
                    // 600-pixel-high control flip to Y values 550 and 450. That gives a center of
                    // (200, 500) and a size of (200, 100).
                    var screenCenter = new Vector2(0.5 * (screenPos1.X + screenPos2.X), 0.5 * (screenPos1.Y + screenPos2.Y));
                    var screenSize = new Vector2(Math.Abs(screenPos1.X - screenPos2.X), Math.Abs(screenPos1.Y - screenPos2.Y));

                    View3DControl.PickType pickType;
                    // Dragging rightwards picks everything the box touches. Dragging leftwards, or
                    // straight up or down, picks only what lies fully inside the box.
                    if (screenPos2.X > screenPos1.X)
                    {
                        pickType = View3DControl.PickType.BOX_3D_BOTH_TOUCHING;
                    }
                    else
                    {
                        pickType = View3DControl.PickType.BOX_3D_ALL_INSIDE;
                    }

                    mControl.Pick(screenCenter, screenSize, pickType);
                }
                else
                {
                    // Without a drag, the pick uses the press position, not the release position.
                    var screenPos = mMouseDownPosition.Value;

                    screenPos.Y = mControl.Height - screenPos.Y;

                    var screenPosition = new Vector2(screenPos.X, screenPos.Y);
                    mControl.Pick(screenPosition, View3DControl.PickType.POINT_3D);
                }

                mMouseDownPosition = null;
            }

            mPreviousMousePosition = null;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (mMouseDownPosition != null)
            {
                var disX = e.Location.X - mMouseDownPosition.Value.X;
                var disY = e.Location.Y - mMouseDownPosition.Value.Y;

                // Moving more than 5 pixels along either axis from the press turns the click into
                // a box pick. It stays one until the next left press resets mWindowSelect.
                if (Math.Abs(disX) > 5 || Math.Abs(disY) > 5)
                {
                    mWindowSelect = true;
                }

                if (mWindowSelect)
                {
                    mControl.EnableSelectionMarquee(mMouseDownPosition.Value, e.Location);
                    mPreviousMousePosition = e.Location;
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // The first middle-button move only records the position, and later moves rotate
                // by the delta from the previous move.
                if (mPreviousMousePosition != null)
                {
                    var deltaMove = new Point(e.Location.X - mPreviousMousePosition.Value.X, e.Location.Y - mPreviousMousePosition.Value.Y);

                    var needsUpdate = false;

                    needsUpdate |= mControl.Camera.Rotate(deltaMove, mControl.ClientRectangle);

                    if (needsUpdate)
                    {
                        mControl.Invalidate();
                    }
                }

                mPreviousMousePosition = e.Location;
            }
        }

        /// <summary>
        /// Enter asks for a connection file and imports it onto the selected members.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = BIMConnectionStrings.BIMConnectCaption;
                if (dialog.ShowDialog(mControl) == DialogResult.OK)
                    ImportConnection(dialog.FileName);
            }
        }

        /// <summary>
        /// Builds the connection of the file into the model at the joint of the selected members,
        /// under a connection named after the file, and redraws. The model's connections are
        /// kept from one import to the next, so each joint gets a group id of its own.
        /// </summary>
        public bool ImportConnection(string fileName)
        {
            var members = mStruWalkerControl.GetSelectedEntities().ToList();
            // An empty selection imports nothing and shows no message.
            if (members.Count == 0)
                return false;
            // Managers are cached in a ConditionalWeakTable keyed by the first member's
            // ParentModel. An entry is created on first use and does not keep its model alive.
            var manager = sManagers.GetValue(members[0].ParentModel, model => new BIMConnectManager(model));
            var name = Path.GetFileNameWithoutExtension(fileName);
            // Names over the manager's limit are cut to that length only if the user answers Yes;
            // any other answer cancels the import.
            if (name.Length > BIMConnectManager.MaxConnectionNameLength)
            {
                if (MessageBox.Show(BIMConnectionStrings.BIMConnectNameMaxLengthErrorQuestion, BIMConnectionStrings.BIMConnectCaption, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return false;
                name = name.Substring(0, BIMConnectManager.MaxConnectionNameLength);
            }
            // A null result is reported as an unsupported connection, and the model is not
            // refreshed.
            if (manager.ImportConnection(fileName, name, members) == null)
            {
                MessageBox.Show(BIMConnectionStrings.BIMConnectConnectionNotSupported, BIMConnectionStrings.BIMConnectCaption);
                return false;
            }
            mStruWalkerControl.UpdateModel();
            return true;
        }

        private static readonly ConditionalWeakTable<StruWalkerModel, BIMConnectManager> sManagers = new ConditionalWeakTable<StruWalkerModel, BIMConnectManager>();
        private StruWalkerControl mStruWalkerControl;
        /// <summary>
        /// Set by a left press and cleared on release or by CancelAction; while it is set, moves
        /// track a possible box pick.
        /// </summary>
        private Point? mMouseDownPosition = null;
        /// <summary>
        /// Set once a left drag passes the 5-pixel threshold, and reset on each left press.
        /// </summary>
        private bool mWindowSelect;
        /// <summary>
        /// Holds the last drag position for middle-button rotation deltas; it is cleared on mouse
        /// up and by CancelAction.
        /// </summary>
        private Point? mPreviousMousePosition = null;
    }
}
