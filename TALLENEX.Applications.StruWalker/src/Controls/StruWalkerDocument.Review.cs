/*
 * Holds the document's clash jobs, clash selection sets, viewpoints and markups, and writes and
 * reads them inside the document stream, between the models and the clip planes. Jobs, selection
 * sets and viewpoints are stored only for file versions above 2, while markups are always stored.
 * WriteReviewData and ReadReviewData must keep the same order and version test, or every later
 * field in the stream is misread.
 */
using System.Collections.Generic;
using System.IO;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The review data of a document: clash jobs and selection sets, viewpoints and markups.
	/// </summary>
	public partial class StruWalkerDocument
	{
		/// <summary>
		/// Reading appends to these lists, so ReadReviewData relies on a freshly made document
		/// whose lists are empty.
		/// </summary>
		private List<ClashJob> mClashJobs = new List<ClashJob>();
		private List<ClashSelection> mClashSelectionSets = new List<ClashSelection>();
		private List<ViewPoint> mViewPoints = new List<ViewPoint>();
		private List<MarkUp> mMarkUps = new List<MarkUp>();

		public List<ClashJob> ClashJobs
		{
			get { return mClashJobs; }
			set { mClashJobs = value; }
		}

		public List<ClashSelection> ClashSelectionSets
		{
			get { return mClashSelectionSets; }
			set { mClashSelectionSets = value; }
		}

		public List<ViewPoint> ViewPoints
		{
			get { return mViewPoints; }
			set { mViewPoints = value; }
		}

		public List<MarkUp> MarkUps
		{
			get { return mMarkUps; }
			set { mMarkUps = value; }
		}

		/// <summary>
		/// Takes the removed model's entities out of each viewpoint's hidden list, so no viewpoint
		/// keeps referring to them.
		/// </summary>
		partial void OnModelRemoved(StruWalkerModel model)
		{
			foreach (ViewPoint viewPoint in mViewPoints)
			{
				viewPoint.HiddenEntities.RemoveAll(entity => entity.ParentModel == model);
			}
		}

		partial void WriteReviewData(BinaryWriter writer)
		{
			// A version 2 file holds only the markup count and the markups. From version 3 the
			// jobs, the selection sets and the viewpoints come first, each preceded by its count.
			if (mDocumentFileVersion > 2)
			{
				writer.Write(mClashJobs.Count);
				foreach (ClashJob job in mClashJobs)
				{
					job.Serialize(writer, mDocumentFileVersion);
				}
				writer.Write(mClashSelectionSets.Count);
				foreach (ClashSelection selectionSet in mClashSelectionSets)
				{
					selectionSet.Serialize(writer);
				}
				writer.Write(mViewPoints.Count);
				foreach (ViewPoint viewPoint in mViewPoints)
				{
					viewPoint.Serialize(writer, mDocumentFileVersion);
				}
			}

			writer.Write(mMarkUps.Count);
			foreach (MarkUp markUp in mMarkUps)
			{
				markUp.Serialize(writer, mDocumentFileVersion);
			}
		}

		partial void ReadReviewData(BinaryReader reader)
		{
			// mDocumentFileVersion here is the version read from the file header, so the test
			// picks the same layout that was written.
			if (mDocumentFileVersion > 2)
			{
				int jobCount = reader.ReadInt32();
				for (int i = 0; i < jobCount; i++)
				{
					ClashJob job = new ClashJob(Units);
					// ReadDocument has already filled Models, which the jobs are resolved against.
					job.Deserialize(reader, Models, mDocumentFileVersion);
					mClashJobs.Add(job);
				}
				int selectionSetCount = reader.ReadInt32();
				for (int i = 0; i < selectionSetCount; i++)
				{
					ClashSelection selectionSet = new ClashSelection();
					selectionSet.Deserialize(reader);
					mClashSelectionSets.Add(selectionSet);
				}
				int viewPointCount = reader.ReadInt32();
				for (int i = 0; i < viewPointCount; i++)
				{
					ViewPoint viewPoint = new ViewPoint();
					viewPoint.Deserialize(reader, this);
					mViewPoints.Add(viewPoint);
				}
			}

			int markUpCount = reader.ReadInt32();
			for (int i = 0; i < markUpCount; i++)
			{
				MarkUp markUp = new MarkUp();
				markUp.Deserialize(reader, mDocumentFileVersion);
				mMarkUps.Add(markUp);
			}
		}
	}
}
