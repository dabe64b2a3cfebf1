using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.MarkUps
{
	/// <summary>
	/// Red lines drawn over a view of the models, kept with the camera and a snapshot of the view
	/// they were drawn on.
	/// </summary>
	public class MarkUp
	{
		private List<RedLine> mRedLines = new List<RedLine>();
		private List<string> mModelIdentifiers = new List<string>();
		private List<string> mReplies = new List<string>();
		private Rectangle mDisplayRectangle;
		private RedLine mActiveRedLine;

		/// <summary>
		/// Raised when the red line being drawn changes.
		/// </summary>
		public event EventHandler OnMarkUpChanged;

		public MarkUp()
		{
		}

		public MarkUp(List<string> modelIdentifiers, Rectangle displayRectangle)
		{
			mModelIdentifiers = new List<string>(modelIdentifiers);
			mDisplayRectangle = displayRectangle;
		}

		public string Identifier { get; private set; } = Guid.NewGuid().ToString();

		/// <summary>
		/// The name the markup's snapshot is saved under.
		/// </summary>
		public string Overview => Identifier;

		public List<RedLine> RedLines => mRedLines;

		/// <summary>
		/// The identifiers of the models shown when the markup was made.
		/// </summary>
		public List<string> ModelIdentifiers => mModelIdentifiers;

		/// <summary>
		/// The replies written to the markup.
		/// </summary>
		public List<string> MarUpReplies => mReplies;

		public RedLine ActiveRedLine
		{
			get
			{
				return mActiveRedLine;
			}
			set
			{
				mActiveRedLine = value;
				OnMarkUpChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool Visible { get; set; } = true;

		public bool Editing { get; set; }

		public Image ViewPointImage { get; set; }

		public CameraSetup Viewpoint { get; set; }

		public DateTime MarkUpDateTime { get; set; } = DateTime.Now;

		/// <summary>
		/// Draws the red lines over the view.
		/// </summary>
		public void Draw(View3DControl view3DControl)
		{
			foreach (RedLine redLine in mRedLines)
			{
				redLine.Draw(view3DControl);
			}
		}

		/// <summary>
		/// Writes the markup; the snapshot is written as PNG.
		/// </summary>
		internal void Serialize(BinaryWriter writer, byte documentFileVersion)
		{
			writer.Write(Identifier);
			writer.Write(MarkUpDateTime.Ticks);
			writer.Write(Visible);
			writer.Write(mDisplayRectangle.X);
			writer.Write(mDisplayRectangle.Y);
			writer.Write(mDisplayRectangle.Width);
			writer.Write(mDisplayRectangle.Height);
			Viewpoint.Serialize(writer);
			writer.Write(mModelIdentifiers.Count);
			foreach (string identifier in mModelIdentifiers)
			{
				writer.Write(identifier);
			}
			writer.Write(mReplies.Count);
			foreach (string reply in mReplies)
			{
				writer.Write(reply);
			}
			writer.Write(mRedLines.Count);
			foreach (RedLine redLine in mRedLines)
			{
				redLine.Serialize(writer);
			}
			writer.Write(ViewPointImage != null);
			if (ViewPointImage != null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					ViewPointImage.Save(stream, ImageFormat.Png);
					writer.Write((int)stream.Length);
					writer.Write(stream.ToArray());
				}
			}
		}

		internal void Deserialize(BinaryReader reader, byte documentFileVersion)
		{
			Identifier = reader.ReadString();
			MarkUpDateTime = new DateTime(reader.ReadInt64());
			Visible = reader.ReadBoolean();
			mDisplayRectangle = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
			CameraSetup viewpoint = new CameraSetup();
			viewpoint.Deserialize(reader);
			Viewpoint = viewpoint;
			mModelIdentifiers.Clear();
			int identifierCount = reader.ReadInt32();
			for (int i = 0; i < identifierCount; i++)
			{
				mModelIdentifiers.Add(reader.ReadString());
			}
			mReplies.Clear();
			int replyCount = reader.ReadInt32();
			for (int i = 0; i < replyCount; i++)
			{
				mReplies.Add(reader.ReadString());
			}
			mRedLines.Clear();
			int redLineCount = reader.ReadInt32();
			for (int i = 0; i < redLineCount; i++)
			{
				RedLine redLine = new RedLine();
				redLine.Deserialize(reader);
				mRedLines.Add(redLine);
			}
			if (reader.ReadBoolean())
			{
				byte[] image = reader.ReadBytes(reader.ReadInt32());
				ViewPointImage = Image.FromStream(new MemoryStream(image));
			}
		}
	}
}
