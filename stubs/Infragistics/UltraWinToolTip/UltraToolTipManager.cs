// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinToolTip): tool tips of
// controls, shown by a plain ToolTip. Formatted tool tip text shows as its plain text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.FormattedLinkLabel;

namespace Infragistics.Win.UltraWinToolTip
{
    public enum ToolTipImage { Default }

    public class UltraToolTipInfo
    {
        public UltraToolTipInfo() { }

        public string ToolTipText { get; set; }
        public string ToolTipTextFormatted { get; set; }
        public ToolTipTextStyle ToolTipTextStyle { get; set; }
        public ToolTipImage ToolTipImage { get; set; }

        /// <summary>The text shown: the plain text of the formatted text when the style is Formatted.</summary>
        internal string DisplayText
        {
            get
            {
                if (ToolTipTextStyle == ToolTipTextStyle.Formatted && !string.IsNullOrEmpty(ToolTipTextFormatted)) return FormattedText.ToPlainText(ToolTipTextFormatted);
                return ToolTipText ?? string.Empty;
            }
        }
    }

    public class UltraToolTipManager : Component
    {
        private readonly ToolTip mToolTip = new ToolTip();
        private readonly Dictionary<Control, UltraToolTipInfo> mInfos = new Dictionary<Control, UltraToolTipInfo>();
        private Control mShownOn;
        private Appearance mAppearance;

        public UltraToolTipManager(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public Control ContainingControl { get; set; }

        public ToolTipDisplayStyle DisplayStyle { get; set; }

        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }

        /// <summary>How long a tool tip stays, in milliseconds; 0 keeps it until it is hidden.</summary>
        public int AutoPopDelay
        {
            get { return mToolTip.AutoPopDelay; }
            set { mToolTip.AutoPopDelay = value <= 0 ? 32767 : value; }
        }

        /// <summary>The tool tip of <paramref name="control"/>, made empty the first time.</summary>
        public UltraToolTipInfo GetUltraToolTip(Control control)
        {
            UltraToolTipInfo info;
            if (!mInfos.TryGetValue(control, out info))
            {
                info = new UltraToolTipInfo();
                mInfos.Add(control, info);
            }
            return info;
        }

        /// <summary>Gives <paramref name="control"/> the tool tip shown when the mouse rests on it.</summary>
        public void SetUltraToolTip(Control control, UltraToolTipInfo info)
        {
            if (info == null)
            {
                mInfos.Remove(control);
                mToolTip.SetToolTip(control, null);
                return;
            }
            mInfos[control] = info;
            mToolTip.SetToolTip(control, info.DisplayText);
        }

        /// <summary>Shows the tool tip of <paramref name="control"/> at <paramref name="screenLocation"/>.</summary>
        public void ShowToolTip(Control control, Point screenLocation)
        {
            UltraToolTipInfo info = GetUltraToolTip(control);
            mToolTip.Show(info.DisplayText, control, control.PointToClient(screenLocation));
            mShownOn = control;
        }

        public void ShowToolTip(Control control)
        {
            ShowToolTip(control, Cursor.Position);
        }

        public bool IsToolTipVisible(Control control)
        {
            return mShownOn == control;
        }

        public void HideToolTip()
        {
            if (mShownOn != null && !mShownOn.IsDisposed) mToolTip.Hide(mShownOn);
            mShownOn = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) mToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
