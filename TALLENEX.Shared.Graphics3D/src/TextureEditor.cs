using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing;

using TALLENEX.Shared.StruCad;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Property-grid editor for Texture. It shows a thumbnail and opens a file dialog to choose a
	/// new image.
	/// </summary>
	public class TextureEditor : BitmapEditor
	{
		private Texture mTexture;
		private IWindowsFormsEditorService mService;

		//Return whether the Paint Value is supported. In our case, we want tp tell the Property Browser that it is so it will call
		//the PaintValue() method.
		public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Returning true makes the property grid call PaintValue to draw a thumbnail.
			return true;
		}

		//
		//The PaintValue() method draws a preview of the texture.  We simply get the Value parameter of the event args
		//(which is our texture), then we obtain the texture bitmap and draw it into the Graphics object.
		public override void PaintValue(PaintValueEventArgs e)
		{
			// e.Value can be null for an unset property, hence the check below.
			Texture texture = (Texture)e.Value;

			if (texture != null && texture.Image != null)
				e.Graphics.DrawImage(texture.Image, e.Bounds);
		}


		//
		//GetEditStyle() is used to determine whether this class supports a File Selection UI (enough to just return 
		//UITypeEditorEditStyle.Modal).
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		//
		//The EditValue() method is where most of the work for this type converter is done. 
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			//First we obtain our EditorService from the provider.
			mService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// Kept so that a cancelled dialog returns the original texture.
			mTexture = (Texture)value;

			//If the service exists...
			if (mService != null)
			{
				//Create a new OpenFileDialog
				OpenFileDialog fileDialog = new OpenFileDialog();

				//Use the 'bitmap' filter.
				fileDialog.Filter = StruCadSystemStrings.SupportedImagesCaption + "|*.bmp;*.gif;*.jpg;*.png|Bitmaps (*.bmp)|*.bmp|GIFs (*.gif)|*.gif|JPEGs (*.jpg)|*.jpg|PNGs (*.png)|*.png";
				// Filter indices start at 1, so 0 here ends up showing the first filter, the
				// combined image types.
				fileDialog.FilterIndex = 0;

				//Show the dialog
				DialogResult result = fileDialog.ShowDialog();

				//If the result is 'OK', we'll update the texture with our new value.
				if (result == DialogResult.OK)
				{
					// The stream is only opened to confirm the file can be read. It is closed
					// before the factory loads the texture by path.
					Stream stream = fileDialog.OpenFile();

					//Make sure the Stream isn't null.
					if (stream != null)
					{
						stream.Dispose();
						// Replaces the texture with a new one from the factory instead of changing
						// the existing instance.
						mTexture = Render.Factory.CreateTexture(fileDialog.FileName);
					}
				}

				fileDialog = null;

				//Return our modified value, based off of what happened in the dialog.
				return mTexture;
			}

			//Otherwise, return Value unchanged.
			return value;
		}
	}
}
