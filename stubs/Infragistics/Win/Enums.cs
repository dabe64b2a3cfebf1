// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win): the shared enumerations.
// Each starts with Default, the "not set" value that lets a control fall back to its own setting.
using System;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum HAlign { Default, Left, Center, Right }

    public enum VAlign { Default, Top, Middle }

    public enum Alpha { Default, Transparent }

    public enum GradientStyle { Default, Vertical, Horizontal, Elliptical }

    public enum GradientAlignment { Default, Element }

    public enum UIElementBorderStyle { Default, None, Solid, Dotted, TwoColor, RaisedSoft }

    public enum UIElementButtonStyle { Default, Office2007Button, Office2013Button, WindowsVista }

    public enum EmbeddableElementDisplayStyle { Default, Office2007, VisualStudio2005 }

    public enum AutoCompleteMode { Default, None, Append }

    public enum TextTrimming { Default, EllipsisCharacter }

    public enum TextPlacement { Default, BottomCentered }

    public enum HeaderStyle { Default, Standard, XPThemed }

    public enum ImageBackgroundStyle { Default, Stretched, Tiled, Centered }

    public enum ToolTipDisplayStyle { Default, Office2007 }

    public enum ToolTipTextStyle { Default, Formatted }

    /// <summary>Points of an element's drawing at which a draw filter may step in.</summary>
    [Flags]
    public enum DrawPhase
    {
        None = 0,
        BeforeDrawForeground = 1,
        BeforeDrawFocus = 2,
    }

    public enum Office2007ColorScheme { Default, Blue, Black, Silver, Aqua }

    public enum Office2010ColorScheme { Blue, Silver, Black }

    /// <summary>Which way an editor data filter converts a value.</summary>
    public enum ConversionDirection { EditorToDisplay, DisplayToEditor }
}
