/*
 * Tracks one model's model.asf in its own folder and reloads the model when that file changes.
 * Changes reported by the folder monitor restart a 10-second timer; when it fires, Changed is set
 * if the file length differs from the last recorded length, and UpdateEvent is raised.
 * ImplementChangesToFile runs only while Changed is set: it finds this model's entry by Identifier
 * in the project's master.asproj header, copies its attribute definitions, and reloads the model
 * data from the folder. Save serialises the model to the folder and records the length again.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare.Models
{
	public class BIMShare_Model
	{
		public delegate void UpdateDelegate(object o);

		private string folder;

		private string projectfolder;

		private string filename;

		private bool changed;

		private long filelength;

		private BIMShare_FolderMonitor foldermonitor;

		private StruWalkerModel model;

		private StruWalkerDocument document;

		private bool failed;

		private Timer changetimer;

		public string FileName
		{
			get
			{
				return this.filename;
			}
		}

		public bool Changed
		{
			get
			{
				return this.changed;
			}
			set
			{
				this.changed = value;
			}
		}

		public bool UpdateFailed
		{
			get
			{
				return this.failed;
			}
		}

		public event UpdateDelegate UpdateEvent;

		public BIMShare_Model(string folder, string projectfolder, StruWalkerModel model, StruWalkerDocument document)
		{
			this.folder = folder;
			this.projectfolder = projectfolder;
			this.model = model;
			this.document = document;
			this.filename = this.folder + "\\model.asf";
			this.InitialiseFolder();
		}

		/// <summary>
		/// The monitor and changetimer exist only if model.asf was present when this ran;
		/// FileChanged relies on that timer.
		/// </summary>
		public void InitialiseFolder()
		{
			if (File.Exists(this.folder + "\\model.asf"))
			{
				this.filename = this.folder + "\\model.asf";
				this.foldermonitor = new BIMShare_FolderMonitor(this.folder, "model");
				this.filelength = new FileInfo(this.filename).Length;
				this.foldermonitor.FileChanged += this.FileChanged;
				this.changetimer = new Timer(10000.0);
				this.changetimer.Stop();
				this.changetimer.Elapsed += this.changetimer_Elapsed;
			}
		}

		private void changetimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			this.changetimer.Stop();
			if (this.filelength != new FileInfo(this.filename).Length)
			{
				this.changed = true;
			}
			if (this.UpdateEvent != null)
			{
				this.UpdateEvent(this);
			}
		}

		public void FileChanged(object o, FileChangeEventType fileevent, string filename)
		{
			if (fileevent == FileChangeEventType.CHANGED_FILE && filename.ToLower() == this.filename.ToLower())
			{
				this.changetimer.Stop();
				this.changetimer.Start();
			}
		}

		public void Save()
		{
			// Changed is cleared after the write. If the length cannot be read, the error is
			// swallowed and the previous length is kept.
			this.model.SerializeToFolder(this.folder, true);
			this.changed = false;
			try
			{
				this.filelength = new FileInfo(this.filename).Length;
			}
			catch
			{
			}
			if (this.UpdateEvent != null)
			{
				this.UpdateEvent(this);
			}
		}

		public void ImplementChangesToFile()
		{
			if (this.changed)
			{
				// Reading the project header sits outside the try block, so an error there reaches
				// the caller with changed and failed unchanged. When no header entry matches this
				// model, nothing happens and changed stays set.
				StruWalkerModel fileversion = StruWalkerDocument.DeserialiseShareHeaderOnly(this.projectfolder + "\\master.asproj").Models.Where((StruWalkerModel mod) => mod.Identifier == this.model.Identifier)
					.FirstOrDefault();
				if (fileversion != null)
				{
					try
					{
						this.model.SetAttributeDefinitions = fileversion.SetAttributeDefinitions;
						this.model.DeserialiseUpdateModel(this.folder);
						this.filelength = new FileInfo(this.filename).Length;
						this.changed = false;
						if (this.UpdateEvent != null)
						{
							this.UpdateEvent(this);
						}
						this.failed = false;
					}
					catch
					{
						// Changed stays true after a failed reload, so a later call tries again.
						this.changed = true;
						this.failed = true;
						if (this.UpdateEvent != null)
						{
							this.UpdateEvent(this);
						}
					}
				}
			}
		}
	}
}
