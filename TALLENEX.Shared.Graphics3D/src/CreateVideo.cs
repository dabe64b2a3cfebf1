/*
 * Holds settings for capturing rendered frames to a video file, and an EventArgs type that carries
 * those settings to compression event handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TALLENEX.Shared.Graphics3D
{
    public class VideoCaptureSettings
    {
        public string OutputPath;
        public string TempPath;
        public TimeSpan Duration = TimeSpan.Zero;
        /// <summary>
        /// Truncates toward zero: 10 s at the default 24 fps gives 240 frames, 1.03 s gives 24.72
        /// and so 24, and the default zero Duration gives 0.
        /// </summary>
        public int TotalFrames { get { return (int)(Duration.TotalSeconds * FrameRate); } }
        public int FrameRate = 24;
        public int BitRate;
        public Size VideoResolution = Size.Empty;
    }

    public class CompressVideoEventArgs : EventArgs
    {
        private VideoCaptureSettings mVideoCaptureSettings;

        public CompressVideoEventArgs(VideoCaptureSettings videoCaptureSettings)
        {
            mVideoCaptureSettings = videoCaptureSettings;
        }

        public VideoCaptureSettings VideoCaptureSettings { get { return mVideoCaptureSettings; } }
    }
}
