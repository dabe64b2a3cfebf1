namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
	/// <summary>
	/// The leading Int32 of each shared item file, naming what it holds. The values are the format
	/// tags that each item set writes first (viewports 1, markups 2, clashes 3, annotations 4,
	/// measurements 5).
	/// </summary>
	public enum BIMShareFileHeaders
	{
		ViewPorts = 1,
		Markups = 2,
		Clash = 3,
		Annotations = 4,
		Measurements = 5,
		Attributes = 6
	}

	/// <summary>
	/// Where a shared file stands against the copy last read or written.
	/// </summary>
	public enum BIMShare_FileState
	{
		NoChange,
		New,
		Changed,
		Deleted
	}

	/// <summary>
	/// What the folder monitor saw happen to a file.
	/// </summary>
	public enum FileChangeEventType
	{
		NEW_FILE,
		CHANGED_FILE,
		DELETED_FILE
	}

	/// <summary>
	/// One kind of shared item set: its counts of records added, changed and deleted by other
	/// copies, merging them in and writing the local ones out.
	/// </summary>
	public interface BIMShare_ItemInterface
	{
		int NewItemsCount { get; }

		int ChangedItemsCount { get; }

		int DeletedItemsCount { get; }

		bool Changed { get; }

		void ImplementChangesToFile();

		void Save();
	}
}
