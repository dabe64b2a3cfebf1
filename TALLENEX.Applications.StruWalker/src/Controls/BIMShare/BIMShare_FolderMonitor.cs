using System.IO;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
    /// <summary>
    /// Forwards create, delete and change events for files directly in one folder as
    /// FileChangeEventType values with the full path. Subfolders are not watched.
    /// </summary>
    public class BIMShare_FolderMonitor
    {
        public delegate void FileChangeDelegate(object o, FileChangeEventType fileevent, string filename);
        public event FileChangeDelegate FileChanged;

        FileSystemWatcher monitor;
        string key;
        string folder;

        public BIMShare_FolderMonitor(string folder, string key)
        {
            // Events arrive on thread-pool threads, and a single save can raise several Changed
            // events; BIMShare_ItemBase debounces them.
            // The folder is named with the platform's separator, as the watcher takes the path as
            // it is given.
            monitor = new FileSystemWatcher(folder.Replace('\\', Path.DirectorySeparatorChar));
            monitor.Created += new FileSystemEventHandler(ItemAdded);
            monitor.Deleted += new FileSystemEventHandler(ItemDeleted);
            monitor.Changed += new FileSystemEventHandler(ItemChanged);
            // Watching starts during construction.
            monitor.EnableRaisingEvents = true;
            this.key = key;
            this.folder = folder;
        }

        /// <summary>
        /// The path as the item sets build it, folder + "\\" + name, whatever separator the
        /// platform reports.
        /// </summary>
        private string FullPath(FileSystemEventArgs e)
        {
            return folder + "\\" + e.Name;
        }

        public void ItemAdded(object sender, FileSystemEventArgs e)
        {
            if (FileChanged != null)
                FileChanged(this, FileChangeEventType.NEW_FILE, FullPath(e));
        }
        public void ItemDeleted(object sender, FileSystemEventArgs e)
        {
            if (FileChanged != null)
                FileChanged(this, FileChangeEventType.DELETED_FILE, FullPath(e));
        }
        public void ItemChanged(object sender, FileSystemEventArgs e)
        {
            if (FileChanged != null)
                FileChanged(this, FileChangeEventType.CHANGED_FILE, FullPath(e));
        }
    }
}
