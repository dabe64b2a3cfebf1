/*
 * Draws text with OpenGL display lists that are built lazily, one per character, and cached by
 * character for reuse. The first time a character is drawn or measured, AddCharacter selects the
 * font into the current WGL device context and records the glyph's metrics. It then builds either
 * a flat outline list or a bitmap list, depending on the outline flag. DrawSingleLine sets the
 * raster position and calls each character's list in turn, and Dispose deletes every cached list.
 */
using System.Drawing;
using TALLENEX.Shared.Imports;
using System;
using System.Collections.Generic;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{	
	/// <summary>
	/// OpenGL implementation of FontManager to draw texts.
	/// </summary>
	public class GLFontManager : FontManager
	{
        /// <summary>
        /// Holds one glyph per character; the display lists stored here are released only by
        /// Dispose.
        /// </summary>
        private Dictionary<char, CharacterGlyph> mCharacterList = new Dictionary<char, CharacterGlyph>();

		public GLFontManager(Font font) : base(font) {}
		
		public GLFontManager(Font font, bool useOutlines) : base(font, useOutlines)
		{
			mFont = font;
			mLineSpacing = mFont.Height;
			mUseOutlines = useOutlines;
		}

		/// <summary>
		/// Callers check the cache first, because Dictionary.Add throws if the character is already
		/// present.
		/// </summary>
		private CharacterGlyph AddCharacter(char character)
		{
			if (mUseOutlines)
			{
				IntPtr hDC = OpenGL.wglGetCurrentDC();
				
				//See 'Creating Bitmap Display Lists' and 'Creating Outline Display Lists' in MSDN (using wglUseFontBitmaps or wglUseFontOutlines).
				//The display lists are created but handles aren't freed by API, so have to free them manually.
				uint displayListHandle = OpenGL.glGenLists(1);
				// A new GDI font handle is made for each glyph. The previous font is selected back
				// before this one is deleted, because a font still selected into a device context
				// must not be deleted.
				IntPtr hFont = mFont.ToHfont();
				IntPtr hOJ = Gdi32_DLL.SelectObject(hDC, hFont);
				OpenGL.GLYPHMETRICSFLOAT[] glyphMetrics = new OpenGL.GLYPHMETRICSFLOAT[1];
				// An extrusion of 0 keeps the outline flat and 0.001 is the allowed chordal
				// deviation. The one-element metrics array receives this glyph's measurements.
				OpenGL.wglUseFontOutlines(hDC, character, 1, displayListHandle, 1.0f / 1000, 0.0f, 1, glyphMetrics);
				Gdi32_DLL.SelectObject(hDC, hOJ);          //restore to default font
            
				Gdi32_DLL.DeleteObject(hFont);

				CharacterGlyph charGlyph = new CharacterGlyph();
				charGlyph.DisplayListIndex= displayListHandle;
				charGlyph.Size.Width = glyphMetrics[0].gmBlackBoxX;
				charGlyph.Size.Height = glyphMetrics[0].gmBlackBoxY;
				charGlyph.Origin.X = glyphMetrics[0].gmptGlyphOrigin.X;
				charGlyph.Origin.Y = glyphMetrics[0].gmptGlyphOrigin.Y;
				charGlyph.Move.X = glyphMetrics[0].gmCellIncX;
				charGlyph.Move.Y = glyphMetrics[0].gmCellIncY;

				mCharacterList.Add(character, charGlyph);

				return charGlyph;
			}
			else
			{
				IntPtr hdc = OpenGL.wglGetCurrentDC();
				uint displayListHandle = OpenGL.glGenLists(1);
				
	            IntPtr hFont = mFont.ToHfont();
			    IntPtr hOldFont = Gdi32_DLL.SelectObject(hdc, hFont);  
			
				Gdi32_DLL.GLYPHMETRICS gm; 
				// This is an identity transform. Format 0 asks GetGlyphOutline for metrics only,
				// so no buffer is supplied.
				Gdi32_DLL.MAT2 mat = new Gdi32_DLL.MAT2();
				mat.eM11.value = 1;
				mat.eM22.value = 1;
				Gdi32_DLL.GetGlyphOutline(hdc, (uint)character, 0, out gm, 0, IntPtr.Zero, ref mat);      

				CharacterGlyph charGlyph = new CharacterGlyph();
				charGlyph.DisplayListIndex= displayListHandle;
				charGlyph.Size.Width = gm.gmBlackBoxX;
				charGlyph.Size.Height = gm.gmBlackBoxY;
				charGlyph.Origin.X = gm.gmptGlyphOrigin.x;
				charGlyph.Origin.Y = gm.gmptGlyphOrigin.y;
				charGlyph.Move.X = gm.gmCellIncX;
				charGlyph.Move.Y = gm.gmCellIncY;

				if (!OpenGL.wglUseFontBitmaps(hdc, character, 1, displayListHandle))
				{
					//wglUseFontBitmaps sometimes fails the first time.
					OpenGL.wglUseFontBitmaps(hdc, character, 1, displayListHandle);
				}
            	
				Gdi32_DLL.SelectObject(hdc, hOldFont);    //restore to default font
				Gdi32_DLL.DeleteObject(hFont);
				mCharacterList.Add(character, charGlyph);

				return charGlyph;
			}

		}

        protected override void DrawSingleLine(Vector3 textPos, Vector2 offset2d, string line)
		{
			OpenGL.glRasterPos(textPos);
			// A zero-size glBitmap with no data draws nothing but moves the raster position by the
			// 2D offset. This nudges the line in pixels away from the projected 3D point.
			OpenGL.glBitmap(0, 0, 0, 0, (float)offset2d.X, (float)offset2d.Y, null);

			string textLine = line;
			for (int i = 0; i < textLine.Length; ++i)
			{
				char character = textLine[i];
				CharacterGlyph charGlyph;
				if (!mCharacterList.TryGetValue(character, out charGlyph))
				{
                    charGlyph = AddCharacter(character);
				}												

				// Each list draws its character and moves on to the next character position, so
				// the line is drawn left to right.
				OpenGL.glCallList(charGlyph.DisplayListIndex);
			}
		}		

		protected override Size GetGlyphSize(char character)
		{
			CharacterGlyph charGlyph;

			if (!mCharacterList.TryGetValue(character, out charGlyph))
			{
				// Without a current device context no glyph is built or cached, so a later call
				// made with a context can still add it.
				if (OpenGL.wglGetCurrentDC() != IntPtr.Zero)			
					charGlyph = AddCharacter(character);				
			}

			return new Size((int)charGlyph.Size.Width, (int)charGlyph.Size.Height);
		}

		protected override Vector2 GetGlyphMove(char character)
		{
			CharacterGlyph charGlyph;

			if (!mCharacterList.TryGetValue(character, out charGlyph))
			{
				if (OpenGL.wglGetCurrentDC() != IntPtr.Zero)
					charGlyph = AddCharacter(character);				
			}

			return new Vector2(charGlyph.Move.X, charGlyph.Move.Y);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				foreach (KeyValuePair<char, CharacterGlyph> charGlyph in mCharacterList)
				{
					OpenGL.glDeleteLists(charGlyph.Value.DisplayListIndex, 1);
				}
				mCharacterList.Clear();
			}

			base.Dispose(disposing);
		}
	}
}
