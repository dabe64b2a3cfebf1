using System;
using System.IO;
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;
using TALLENEX.Shared.StruCad.GenericContainers;

namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// DrawFilter used to draw thumbnail images for an <see cref="UltraListViewIconicImageAreaUIElement"/> that actually belongs
	/// to an <see cref="UltraListViewItemUIElement"/> representing an image file.
	/// </summary>
	public class ACUltraListViewThumbnailDrawFilter : IUIElementDrawFilter
	{
		/// <summary>
		/// Initializes a new <see cref="ACUltraListViewThumbnailDrawFilter"/>
		/// </summary>
		public ACUltraListViewThumbnailDrawFilter()
		{
		}

		#region IUIElementDrawFilter Members

		/// <summary>
		/// Returns the <see cref="DrawPhase"/>s for which the filter should be invoked
		/// </summary>
		/// <param name="drawParams">A <see cref="UIElementDrawParams"/> instance passed by reference containing information about the drawing operation</param>
		/// <returns>A <see cref="DrawPhase"/> indicating the drawing phases that should be filtered by this object</returns>
		public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
		{
			// We only want to filter the BeforeDrawForeground phase, and only for
			// <see cref="UltraListViewIconicImageAreaUIElement"/>s which belong to an item
			UltraListViewIconicImageAreaUIElement element = drawParams.Element as UltraListViewIconicImageAreaUIElement;
			if (element != null)
			{
				UltraListViewItemUIElement itemElement = element.GetAncestor(typeof(UltraListViewItemUIElement)) as UltraListViewItemUIElement;

				if (itemElement != null && itemElement.Item != null)
				{
					// Only the foreground phase is filtered, and only for image areas that belong
					// to an actual item, because DrawElement reads that item's value.
					return DrawPhase.BeforeDrawForeground;
				}
			}

			return DrawPhase.None;
		}

		/// <summary>
		/// Invoked for drawing-related events
		/// </summary>
		/// <param name="drawPhase">A <see cref="DrawPhase"/> value indicating the current drawing phase</param>
		/// <param name="drawParams">A <see cref="UIElementDrawParams"/> instance passed by reference which contains
		/// information about the draw request</param>
		/// <returns>If False is returned the object to which this filter is attached will perform its normal drawing. If True is returned the 
		/// object will not perform any drawing for this element.</returns>
		public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
		{
			UltraListViewIconicImageAreaUIElement element = drawParams.Element as UltraListViewIconicImageAreaUIElement;

			if (element != null)
			{
				// Get the item this element belongs to
                UltraListViewItem item = element.GetContext(typeof(UltraListViewItem)) as UltraListViewItem;
			                
                // Only image files get a thumbnail
                ACFileAttribute attrib = (ACFileAttribute)item.Value;
                // The extension test is case-sensitive, so names such as "PHOTO.JPG" keep the
                // normal icon.
                if (attrib.FileName.EndsWith(".bmp") || attrib.FileName.EndsWith(".jpg") || attrib.FileName.EndsWith(".jpeg")
                    || attrib.FileName.EndsWith(".png") || attrib.FileName.EndsWith(".gif") || attrib.FileName.EndsWith(".tiff")
                    || attrib.FileName.EndsWith(".tif"))
                {
                    // The thumbnail is built only once per item and cached in Tag. Later draws
                    // reuse it even if the element is resized, and anything else stored in Tag
                    // would be cast to Image below.
                    if (item.Tag == null)
                    { // no thumbnail yet
                        Image picture;
                        try
                        {
                            // The MemoryStream is never disposed here. The library expects the
                            // stream to stay open for the image's lifetime, and the picture itself
                            // is disposed once the thumbnail exists.
                            picture = Image.FromStream(new System.IO.MemoryStream(attrib.Data));                            
                            // invalid parameter exception will happen if format is not supported
                        } catch(ArgumentException)
                        {
                            // Unreadable data falls back to the normal icon. Tag stays null, so
                            // decoding is retried on every paint.
                            return false;                            
                        }
                        Size newDimensions = Size.Empty;
                        Rectangle imageRect = element.Rect;
                        // Leaves a 4-pixel margin on every side, so a 100x100 element gives a
                        // 92x92 box.
                        imageRect.Inflate(-4, -4);
                        // A zero-height picture makes this ratio infinity or NaN; the code does
                        // not guard against it.
                        Size originalDimensions = picture.Size;
                        double original_ratio = (double)originalDimensions.Width / (double)originalDimensions.Height;
                        // Landscape pictures take the full width, square or portrait ones the full
                        // height. The other side is scaled from the inset rectangle's own size,
                        // not the side just set, so the thumbnail keeps the picture's ratio only
                        // when that rectangle is square. Example: a 100x100 area inset to 92x92
                        // with an 800x400 picture gives ratio 2 and a 92x46 thumbnail.
                        bool fitByWidth = original_ratio > 1;
                        if (fitByWidth)
                        {
                            newDimensions.Width = imageRect.Width;
                            newDimensions.Height = (int)(imageRect.Height / original_ratio);
                        }
                        else
                        {
                            newDimensions.Height = imageRect.Height;
                            newDimensions.Width = (int)(imageRect.Width * original_ratio);
                        }
                        Image thumbnail = picture.GetThumbnailImage(newDimensions.Width, newDimensions.Height,
                                                                    delegate
                                                                    { return false; },
                                                                    IntPtr.Zero);
                        item.Tag = thumbnail;
                        picture.Dispose();
                    }
                    

                    // If we have a thumbnail, draw it
                    if (item.Tag != null)
                    {
                        Image thumbnail = (Image)item.Tag;

                        Rectangle insertionRectangle = element.RectInsideBorders;
                        Point newImagePoint = insertionRectangle.Location;
                        // Centres the thumbnail in the area inside the borders. Integer halving
                        // can shift it by one pixel.
                        newImagePoint.X += (insertionRectangle.Width / 2) - thumbnail.Size.Width / 2;
                        newImagePoint.Y += (insertionRectangle.Height / 2) - thumbnail.Size.Height / 2;
                        
                        Rectangle imageRectangle = new Rectangle(newImagePoint, thumbnail.Size);
                        // Clearing the children stops the standard icon element from drawing over
                        // the thumbnail.
                        element.ChildElements.Clear();
                        drawParams.Graphics.DrawImage(thumbnail, imageRectangle);

                        // Return true, to abort normal drawing
                        return true;
                    }
                }
			}
			return false;
		}
        
		#endregion

	}
}
