// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win): UI elements and draw filters.
// A UI element is a rectangle of a control that shows one object (a cell, a header, an item); a draw filter
// may take over drawing it at the phases it asks for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public class UIElement
    {
        private readonly List<UIElement> mChildElements = new List<UIElement>();

        internal UIElement(UIElement parent, Rectangle rect, object context)
        {
            Parent = parent;
            Rect = rect;
            Context = context;
            if (parent != null)
            {
                parent.mChildElements.Add(this);
            }
        }

        internal UIElement Parent { get; private set; }

        public Rectangle Rect { get; set; }

        /// <summary>The area inside a one pixel border.</summary>
        public Rectangle RectInsideBorders
        {
            get
            {
                Rectangle r = Rect;
                r.Inflate(-1, -1);
                return r;
            }
        }

        public List<UIElement> ChildElements { get { return mChildElements; } }

        /// <summary>The object this element shows.</summary>
        internal object Context { get; set; }

        /// <summary>The object of type <paramref name="type"/> that this element or one of its ancestors shows.</summary>
        public object GetContext(Type type)
        {
            for (UIElement e = this; e != null; e = e.Parent)
            {
                if (e.Context != null && type.IsInstanceOfType(e.Context))
                {
                    return e.Context;
                }
            }
            return null;
        }

        public UIElement GetAncestor(Type type)
        {
            for (UIElement e = Parent; e != null; e = e.Parent)
            {
                if (type.IsInstanceOfType(e))
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>The deepest element under <paramref name="point"/>.</summary>
        public virtual UIElement ElementFromPoint(Point point)
        {
            if (!Rect.Contains(point))
            {
                return null;
            }
            for (int i = mChildElements.Count - 1; i >= 0; i--)
            {
                UIElement hit = mChildElements[i].ElementFromPoint(point);
                if (hit != null)
                {
                    return hit;
                }
            }
            return this;
        }
    }

    /// <summary>What a draw filter gets: the element and the graphics it is drawn on.</summary>
    public struct UIElementDrawParams
    {
        private readonly UIElement mElement;
        private readonly Graphics mGraphics;

        internal UIElementDrawParams(UIElement element, Graphics graphics)
        {
            mElement = element;
            mGraphics = graphics;
        }

        public UIElement Element { get { return mElement; } }

        public Graphics Graphics { get { return mGraphics; } }

        public void DrawImage(Image image, Rectangle rect, bool preserveAspectRatio, ImageAttributes imageAttributes)
        {
            if (image == null || mGraphics == null) return;
            Rectangle target = rect;
            if (preserveAspectRatio && image.Width > 0 && image.Height > 0)
            {
                float scale = Math.Min((float)rect.Width / image.Width, (float)rect.Height / image.Height);
                Size size = new Size((int)(image.Width * scale), (int)(image.Height * scale));
                target = Appearance.Align(size, rect, ContentAlignment.MiddleCenter);
            }
            if (imageAttributes != null)
                mGraphics.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
            else
                mGraphics.DrawImage(image, target);
        }
    }

    /// <summary>Lets a caller take over drawing elements of a control.</summary>
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);

        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    internal static class DrawFilterHelper
    {
        /// <summary>Asks <paramref name="filter"/> to draw <paramref name="element"/> at <paramref name="phase"/>; true when it did.</summary>
        internal static bool Filter(IUIElementDrawFilter filter, UIElement element, Graphics g, DrawPhase phase)
        {
            if (filter == null) return false;
            UIElementDrawParams p = new UIElementDrawParams(element, g);
            if ((filter.GetPhasesToFilter(ref p) & phase) == 0) return false;
            return filter.DrawElement(phase, ref p);
        }
    }
}
