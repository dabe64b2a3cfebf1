/*
 * Watches the project's master.asproj for outside changes and applies its model list to the
 * document on request. Each change the folder monitor reports for this file restarts a 10-second
 * timer, so a burst of writes leads to a single check. That check sets Changed when the length
 * differs from the last recorded size and raises UpdateEvent. ImplementChanges adds the models
 * that exist only in the file, removes those missing from it, and records the size again. Save
 * only clears the flag and records the size.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
	public class BIMShare_ProjectFile
	{
		public delegate void UpdateDelegate(object o);

		private string folder;

		private string filename;

		private bool changed;

		private long filesize;

		private BIMShare_FolderMonitor foldermonitor;

		private bool failed;

		private StruWalkerDocument document;

		private Timer checktimer;

		public string FileName
		{
			get
			{
				return filename;
			}
		}

		public bool Changed
		{
			get
			{
				return changed;
			}
			set
			{
				changed = value;
			}
		}

		public bool FailedUpdate
		{
			get
			{
				return failed;
			}
		}

		public event UpdateDelegate UpdateEvent;

		public BIMShare_ProjectFile(string folder, StruWalkerDocument document)
		{
			this.folder = folder;
			this.document = document;
			filename = this.folder + "\\master.asproj";
			InitialiseFolder();
			// The timer stays stopped until FileChanged starts it and stops itself on Elapsed, so
			// each burst of changes triggers it once.
			checktimer = new Timer(10000.0);
			checktimer.Stop();
			checktimer.Elapsed += checktimer_Elapsed;
		}

		private void checktimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			checktimer.Stop();
			if (new FileInfo(filename).Length != filesize)
			{
				changed = true;
			}
			if (this.UpdateEvent != null)
			{
				this.UpdateEvent(this);
			}
		}

		public void InitialiseFolder()
		{
			// Without an existing master.asproj, no monitor is created and filesize stays 0.
			if (File.Exists(folder + "\\master.asproj"))
			{
				filename = folder + "\\master.asproj";
				foldermonitor = new BIMShare_FolderMonitor(folder, "project");
				filesize = new FileInfo(filename).Length;
				foldermonitor.FileChanged += FileChanged;
			}
		}

		public void FileChanged(object o, FileChangeEventType fileevent, string filename)
		{
			// File names are compared case-insensitively.
			if (fileevent == FileChangeEventType.CHANGED_FILE && filename.ToLower() == this.filename.ToLower())
			{
				checktimer.Stop();
				checktimer.Start();
			}
		}

		public void ImplementChanges()
		{
			StruWalkerDocument fileversion;
			try
			{
				fileversion = StruWalkerDocument.DeserialiseShareHeaderOnly(filename);
			}
			catch
			{
				// When the header cannot be read, the document is left untouched and changed stays
				// set.
				failed = true;
				return;
			}
			foreach (StruWalkerModel filemodel in fileversion.Models)
			{
				if (document.Models.Where((StruWalkerModel model) => model.Identifier == filemodel.Identifier)
					.FirstOrDefault() == null)
				{
					// A new model is loaded from its Models\<Identifier> subfolder before it is
					// added to the document.
					filemodel.DeserializeFromFolder(folder + "\\Models\\" + filemodel.Identifier);
					document.AddModel(filemodel);
				}
			}
			// Walks backwards so that RemoveModel does not shift entries that are still to be
			// visited.
			for (int modelloop = document.Models.Count - 1; modelloop > -1; modelloop--)
			{
				if (fileversion.Models.Where((StruWalkerModel model) => model.Identifier == document.Models[modelloop].Identifier)
					.FirstOrDefault() == null)
				{
					document.RemoveModel(document.Models[modelloop]);
				}
			}
			if (this.UpdateEvent != null)
			{
				this.UpdateEvent(this);
			}
			filesize = new FileInfo(filename).Length;
			changed = false;
			failed = false;
		}

		public void Save()
		{
			changed = false;
			filesize = new FileInfo(filename).Length;
		}
	}
}
