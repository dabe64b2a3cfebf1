/*
 * Defines a clash-detection job: its settings, selection groups, filters and results, a background
 * run over the document's models, and binary persistence. Start snapshots the settings into a
 * ClashPackage and hands it to a BackgroundWorker. DoWork gathers one entity list per selection
 * group and bins entity boxes into an octree. It clashes the entities that share a leaf, pair by
 * pair, and can run a second octree pass for minimum distance. The completion handler merges the
 * new results into the existing ones by location, sets the status and raises the progress and
 * complete events. Serialize and Deserialize must keep the same field order and the same version
 * gate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using System.ComponentModel;
using TALLENEX.Shared.Utility;
using System.Drawing;

namespace TALLENEX.Applications.StruWalker.Controls.Clash
{
    /// <summary>
    /// Holds one clash job's state between runs. The worker, the cancel flag and the merge-error
    /// count are per-instance state that Serialize never writes.
    /// </summary>
    public class ClashJob
    {
        #region Constants

        #endregion

        #region Enum declarations

        /// <summary>
        /// Stored as an Int32 by Serialize, so reordering these members changes how saved files
        /// load. On completion the numeric value is also sent as the first ProgressEventArgs
        /// argument.
        /// </summary>
        public enum ClashStatus
        {
            NotRun = 0,
            Running,
            Aborted,
            Completed,
            Error,
            Imported
        }

        /// <summary>
        /// Sent as the BackgroundWorker user state and unboxed again in
        /// BackgroundWorker_ProgressChanged. While a run is in progress, listeners get these values
        /// in the same ProgressEventArgs slot that carries a ClashStatus once the run has finished.
        /// </summary>
        public enum ProgressPhase
        {
            Initialising,
            CalculatingObjects,
            MinimumDistance,
            Clashing,
            InitialisingResults,
            Complete
        }

        #endregion

        #region Delegates and the like

        /// <summary>
        /// Without a document, the dummy and weld filters that the other constructor creates are
        /// not added.
        /// </summary>
        public ClashJob(UnitsOfMeasurement defaultUnits)
            : this(defaultUnits, null)
        {

        }

        /// <summary>
        /// Wires the worker handlers once per instance and loads one colour for each of the six
        /// result statuses from the application settings. Dictionary.Add would throw if a status
        /// appeared twice.
        /// </summary>
        public ClashJob(UnitsOfMeasurement defaultUnits, StruWalkerDocument document)
        {
            OverlapUnits = defaultUnits;
            MinimumDistanceUnits = defaultUnits;
            mBackgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            mBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            mBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            mBackgroundWorker.WorkerReportsProgress = true;
            mBackgroundWorker.WorkerSupportsCancellation = true;
            mClashStatusColours.Add(ClashResult.ResultStatus.Critical, TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.ClashCriticalColour);
            mClashStatusColours.Add(ClashResult.ResultStatus.Logged, TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.ClashLoggedColour);
            mClashStatusColours.Add(ClashResult.ResultStatus.NoAction, TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.ClashNoActionColour);
            mClashStatusColours.Add(ClashResult.ResultStatus.NotReviewed, TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.ClashNotReviewedColour);
            mClashStatusColours.Add(ClashResult.ResultStatus.Resolved, TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.ClashResolvedColour);
            mClashStatusColours.Add(ClashResult.ResultStatus.Reviewed, TALLENEX.Applications.StruWalker.Core.Properties.StruWalkerSettings.Default.ClashReviewedColour);

            // ClashBusinessLogic receives this job, so the filters it creates come from the
            // document's models when the job is built.
            if (document != null)
            {
                ClashBusinessLogic.CreateDummyFilter(document.Models, this);
                ClashBusinessLogic.CreateWeldFilter(document.Models, this);
            }
        }

        /// <summary>
        /// ProgressEvent is raised by Start, by the worker's progress handler and by the completion
        /// handler. CompleteEvent is raised only on the completed and aborted paths, never on
        /// error.
        /// </summary>
        public event ProgressEventHandler ProgressEvent;
        public event CompleteEventHandler CompleteEvent;

        #endregion

        #region Members

        /// <summary>
        /// The same percentage is passed to RecursiveSubdivide for both the overlap octree and the
        /// minimum-distance octree.
        /// </summary>
        private static readonly int RecursiveSubDivideOverlapPercentage = 25;

        private string mClashJobName = string.Empty;
        private ClashStatus mClashStatus;
        /// <summary>
        /// Serialize writes this value, not mClashStatus. It is updated on load, completion, error
        /// and abort, but not when Start sets Running, so a job saved mid-run records its last
        /// settled status.
        /// </summary>
        private ClashStatus mPreviousClashStatus;
        private int mClashProgress;
        private bool mbCheckOverlap = true;
        private bool mbCheckMinimumDistance = false;
        private double mOverlapTolerance = 1;
        private double mMinimumDistance = 5;
        private DateTime mCompletedDataTime = DateTime.Now;
        private List<ClashGroup> mSelectionGroups = new List<ClashGroup>();
        private List<ClashFilter> mFilters = new List<ClashFilter>();
        private List<ClashResult> mResults = new List<ClashResult>();
        /// <summary>
        /// Each new job gets a fresh GUID string, which Deserialize overwrites with the stored one.
        /// </summary>
        private string mIdentifier = Guid.NewGuid().ToString();
        private UnitsOfMeasurement mOverlapUnits;
        private UnitsOfMeasurement mMinimumDistanceUnits;
        /// <summary>
        /// Next reference number to hand out. Each new result takes the current value and
        /// increments it. The counter is persisted, so numbering continues after a reload.
        /// </summary>
        private int mReferenceCount = 1;
        [NonSerialized]
        private bool mbActive = false;
        [NonSerialized]
        private bool mbBackgroundWorkerCancelled;
        [NonSerialized]
        private bool mbNew = false;
        /// <summary>
        /// Built in the constructor from settings and replaced wholesale by Deserialize with the
        /// stored colours.
        /// </summary>
        private Dictionary<ClashResult.ResultStatus, Color> mClashStatusColours = new Dictionary<ClashResult.ResultStatus, Color>();
        private ClashBusinessLogic.OmitFlags mOmitObjectFlags = ClashBusinessLogic.OmitFlags.OmitDummyObjects | ClashBusinessLogic.OmitFlags.OmitWelds;
        private bool mLocked;
        private bool mUseStruCadExcludeFiles = false;
        private string mExclusionFilesFolderPath = string.Empty;
        private List<string> mExcludedMemberSizes = new List<string>();
        private List<string> mExcludedFittingSizes = new List<string>();
        /// <summary>
        /// Number of new results whose location matched more than one existing result during the
        /// last merge.
        /// </summary>
        [NonSerialized]
        private int mMergeErrors = 0;
        [NonSerialized]
        private BackgroundWorker mBackgroundWorker = new BackgroundWorker();
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the clash job name
        /// </summary>
        public string Name
        {
            get { return mClashJobName; }
            set { mClashJobName = value; }
        }

        /// <summary>
        /// Gets or sets the status of this clash job
        /// </summary>
        public ClashStatus Status
        {
            get { return mClashStatus; }
            set { mClashStatus = value; }
        }

        /// <summary>
        /// Sets the previous status
        /// </summary>
        public ClashStatus PreviousStatus
        {
            // Write-only. The stored previous status can only be read back through Serialize.
            set { mPreviousClashStatus = value; }
        }

        /// <summary>
        /// Gets or sets the progress with running this clash job
        /// </summary>
        public int Progress
        {
            get { return mClashProgress; }
            set { mClashProgress = value; }
        }

        /// <summary>
        /// Gets or sets if overlap checks should be carried out
        /// </summary>
        public bool CheckOverlap
        {
            get { return mbCheckOverlap; }
            set { mbCheckOverlap = value; }
        }

        /// <summary>
        /// Gets or sets if minimum distance checks should be carried out
        /// </summary>
        public bool CheckMinimumDistance
        {
            get { return mbCheckMinimumDistance; }
            set { mbCheckMinimumDistance = value; }
        }

        /// <summary>
        /// Gets or sets the overlap tolerance
        /// </summary>
        public double OverlapTolerance
        {
            get { return mOverlapTolerance; }
            set { mOverlapTolerance = value; }
        }

        /// <summary>
        /// Gets or sets the minimum distance
        /// </summary>
        public double MinimumDistance
        {
            get { return mMinimumDistance; }
            set { mMinimumDistance = value; }
        }

        /// <summary>
        /// Gets or sets the datetime stamp of the last running of this Clash job
        /// </summary>
        public DateTime CompletedDataTime
        {
            get { return mCompletedDataTime; }
            set { mCompletedDataTime = value; }
        }

        /// <summary>
        /// Gets or sets the identifier
        /// </summary>
        public string Identifier
        {
            get { return mIdentifier; }
            set { mIdentifier = value; }
        }

        /// <summary>
        /// Gets or sets the units of measurement of the overlap tolerance
        /// </summary>
        public UnitsOfMeasurement OverlapUnits
        {
            get { return mOverlapUnits; }
            set { mOverlapUnits = value; }
        }

        /// <summary>
        /// Gets or sets the units of measurement of the minimum distance
        /// </summary>
        public UnitsOfMeasurement MinimumDistanceUnits
        {
            get { return mMinimumDistanceUnits; }
            set { mMinimumDistanceUnits = value; }
        }

        /// <summary>
        /// Returns true if there are selections for this Clash job
        /// </summary>
        public bool HasSelections
        {
            // Start refuses to run when this is false.
            get { return mSelectionGroups.Count > 0; }
        }

        /// <summary>
        /// Returns true if there are results for this Clash job
        /// </summary>
        public bool HasResults
        {
            get { return mResults.Count > 0; }
        }

        /// <summary>
        /// Returns true if there are filters for this Clash job
        /// </summary>
        public bool HasFilters
        {
            get { return mFilters.Count > 0; }
        }

        /// <summary>
        /// The setter replaces the list reference, and Start passes whatever list is current at
        /// that moment into the package.
        /// </summary>
        public List<ClashGroup> SelectionGroups
        {
            get { return mSelectionGroups; }
            set { mSelectionGroups = value; }
        }

        /// <summary>
        /// BackgroundWorker_RunWorkerCompleted replaces or rebuilds this list when a run ends.
        /// </summary>
        public List<ClashResult> Results
        {
            get { return mResults; }
            set { mResults = value; }
        }

        public List<ClashFilter> Filters
        {
            get { return mFilters; }
            set { mFilters = value; }
        }

        public bool Active
        {
            get { return mbActive; }
            set { mbActive = value; }
        }

        public bool New
        {
            get { return mbNew; }
            set { mbNew = value; }
        }

        public Dictionary<ClashResult.ResultStatus, Color> ClashStatusColours
        {
            get { return mClashStatusColours; }
            set { mClashStatusColours = value; }
        }

        public ClashBusinessLogic.OmitFlags OmitObjectFlags
        {
            get { return mOmitObjectFlags; }
            set { mOmitObjectFlags = value; }
        }

        public bool Locked
        {
            get { return mLocked; }
            set { mLocked = value; }
        }

        public bool UseStruCadExcludeFiles
        {
            get { return mUseStruCadExcludeFiles; }
            set { mUseStruCadExcludeFiles = value; }
        }

        public string ExclusionFilesFolderPath
        {
            get { return mExclusionFilesFolderPath; }
            set { mExclusionFilesFolderPath = value; }
        }

        public List<string> ExcludedMemberSizes
        {
            get { return mExcludedMemberSizes; }
            set { mExcludedMemberSizes = value; }
        }

        public List<string> ExcludedFittingSizes
        {
            get { return mExcludedFittingSizes; }
            set { mExcludedFittingSizes = value; }
        }

        /// <summary>
        /// Recomputed by every successful run.
        /// </summary>
        public int MergeErrors
        {
            get { return mMergeErrors; }
            set { mMergeErrors = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Start the Clash job
        /// </summary>
        /// <param name="document">The StruWalker document</param>
        /// <returns>True if the Clash job has successfully been started, false on error or if the Clash job is already running</returns>
        public bool Start(StruWalkerDocument document)
        {
            // A run is refused when one is already in progress, when there is nothing to clash,
            // when no document is given or when the job is locked. Because of this check,
            // RunWorkerAsync is never called on a busy worker from this method.
            if (mClashStatus == ClashStatus.Running || !HasSelections || document == null || mLocked)
            {
                return false;
            }

            // The package gathers the job settings together with the document's selection sets and
            // models. DoWork reads its inputs from this package, apart from mReferenceCount and
            // the worker itself.
            ClashPackage clashPackage = new ClashPackage(mbCheckOverlap, mbCheckMinimumDistance, 
                                                        mOverlapTolerance, mMinimumDistance, 
                                                        mSelectionGroups,
                                                        document.ClashSelectionSets, document.Models, mFilters,
                                                        mUseStruCadExcludeFiles, mExcludedMemberSizes, mExcludedFittingSizes);

            // Running is set before the worker starts, so a second Start made before DoWork begins
            // is already refused.
            mClashStatus = ClashStatus.Running;
            OnProgressEvent(new ProgressEventArgs((int)ProgressPhase.Initialising, 0, 100));
            mBackgroundWorker.RunWorkerAsync(clashPackage);

            return true;
        }

        /// <summary>
        /// Stop the running job
        /// </summary>
        public void Stop()
        {
            // A job that is not Running ignores Stop. CancelAsync only raises CancellationPending,
            // which DoWork checks after each leaf node.
            if (mClashStatus == ClashStatus.Running)
            {
                mbBackgroundWorkerCancelled = true;
                mBackgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Must read fields in exactly the order Serialize writes them. Selection groups, results
        /// and filters are appended to the lists this instance already holds, while the colours and
        /// excluded sizes are replaced.
        /// </summary>
        internal void Deserialize(BinaryReader reader, System.Collections.ObjectModel.ReadOnlyCollection<StruWalkerModel> models, byte documentFileVersion)
        {
            mClashJobName = reader.ReadString();
            mClashStatus = (ClashStatus)reader.ReadInt32();
            // The stored status was the previous status at save time, so both fields start equal.
            mPreviousClashStatus = mClashStatus;
            mClashProgress = reader.ReadInt32();
            mbCheckOverlap = reader.ReadBoolean();
            mbCheckMinimumDistance = reader.ReadBoolean();
            mOverlapTolerance = reader.ReadDouble();
            mMinimumDistance = reader.ReadDouble();
            // Rebuilt from the raw tick count that Serialize writes. The DateTime(long)
            // constructor gives an Unspecified kind.
            mCompletedDataTime = new DateTime(reader.ReadInt64());
            mIdentifier = reader.ReadString();
            mOverlapUnits = (UnitsOfMeasurement)reader.ReadInt32();
            mMinimumDistanceUnits = (UnitsOfMeasurement)reader.ReadInt32();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                ClashGroup group = new ClashGroup();
                group.Deserialize(reader);
                mSelectionGroups.Add(group);
            }

            // Lets each result resolve its objects by model identifier. Dictionary.Add throws if
            // two models share an identifier.
            Dictionary<string, StruWalkerModel> dictionaryModels = new Dictionary<string, StruWalkerModel>();
            
            foreach (StruWalkerModel model in models)
            {
                dictionaryModels.Add(model.Identifier, model);
            }

            // Restores the reference counter so results created after a reload keep numbering
            // upward.
            mReferenceCount = reader.ReadInt32();

            int colourCount = reader.ReadInt32();
            mClashStatusColours = new Dictionary<ClashResult.ResultStatus, Color>();

            for (int i = 0; i < colourCount; i++)
            {
                short status = reader.ReadInt16();
                // The colour comes back from the string that Serialize produced with
                // Color.ToString.
                Color colour = ColorHelper.StringToColor(reader.ReadString());
                mClashStatusColours.Add((ClashResult.ResultStatus)status, colour);
            }

            count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                // The result is built with this job as owner and given the model lookup so it can
                // reattach its entities.
                ClashResult clashResult = new ClashResult(this);
                clashResult.Deserialize(reader, this, dictionaryModels);
                mResults.Add(clashResult);
            }

            mOmitObjectFlags = (ClashBusinessLogic.OmitFlags)reader.ReadInt32();
            mLocked = reader.ReadBoolean();
            mUseStruCadExcludeFiles = reader.ReadBoolean();
            mExclusionFilesFolderPath = reader.ReadString();

            int memberCount = reader.ReadInt32();
            mExcludedMemberSizes = new List<string>();

            for (int i = 0; i < memberCount; i++)
            {
                mExcludedMemberSizes.Add(reader.ReadString());
            }

            int fittingCount = reader.ReadInt32();
            mExcludedFittingSizes = new List<string>();

            for (int i = 0; i < fittingCount; i++)
            {
                mExcludedFittingSizes.Add(reader.ReadString());
            }

            // Filters exist only in file versions above 3. For older files the filter list keeps
            // whatever it already holds, such as filters created by the constructor.
            if (documentFileVersion > 3)
            {
                int filterCount = reader.ReadInt32();

                for (int i = 0; i < filterCount; i++)
                {
                    ClashFilter filter = new ClashFilter();
                    filter.Deserialize(reader);
                    mFilters.Add(filter);
                }
            }
        }

        /// <summary>
        /// The write order here is the read order in Deserialize. Adding a field means changing
        /// both methods, and gating it on documentFileVersion the way the filters are gated.
        /// </summary>
        internal void Serialize(BinaryWriter writer, byte documentFileVersion)
        {
            writer.Write(mClashJobName);
            // Writes the previous status in the status slot, so a Running state is never
            // persisted.
            writer.Write((int)mPreviousClashStatus);
            writer.Write(mClashProgress);
            writer.Write(mbCheckOverlap);
            writer.Write(mbCheckMinimumDistance);
            writer.Write(mOverlapTolerance);
            writer.Write(mMinimumDistance);
            writer.Write(mCompletedDataTime.Ticks);
            writer.Write(mIdentifier);
            writer.Write((int)mOverlapUnits);
            writer.Write((int)mMinimumDistanceUnits);

            writer.Write(mSelectionGroups.Count);
            mSelectionGroups.ForEach(group => group.Serialize(writer));

            writer.Write(mReferenceCount);

            writer.Write(mClashStatusColours.Count);
            foreach (var item in mClashStatusColours)
            {
                // Written as a short, which Deserialize reads with ReadInt16.
                writer.Write((short)item.Key);
                writer.Write(item.Value.ToString());
            }

            writer.Write(mResults.Count);
            mResults.ForEach(result => result.Serialize(writer));

            writer.Write((int)mOmitObjectFlags);
            writer.Write(mLocked);
            writer.Write(mUseStruCadExcludeFiles);
            writer.Write(mExclusionFilesFolderPath);

            writer.Write(mExcludedMemberSizes.Count);

            foreach (var member in mExcludedMemberSizes)
            {
                writer.Write(member);
            }

            writer.Write(mExcludedFittingSizes.Count);

            foreach (var fitting in mExcludedFittingSizes)
            {
                writer.Write(fitting);
            }

            // The same version gate as in Deserialize. Writing filters for version 3 or below
            // would misalign every later read.
            if (documentFileVersion > 3)
            {
                writer.Write(mFilters.Count);
                mFilters.ForEach(filter => filter.Serialize(writer));
            }
        }

        public void OnProgressEvent(ProgressEventArgs e)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(this, e);
            }
        }

        public void OnCompleteEvent(EventArgs e)
        {
            if (CompleteEvent != null)
            {
                CompleteEvent(this, e);
            }
        }

        /// <summary>
        /// Keeps a symmetric adjacency map of pairs already tested and returns true only when the
        /// pair was new in both directions. Calling (A,B) first adds each to the other's list and
        /// returns true, and a later (B,A) finds B in A's list and returns false. When A and B are
        /// the same entity, the first branch adds it to its own list and the second finds it, so
        /// the call returns false.
        /// </summary>
        private bool UpdateEntityMap(Dictionary<Entity, List<Entity>> entityMap, Entity entityA, Entity entityB)
        {
            bool notProcessed = true;

            if (!entityMap.ContainsKey(entityA))
            {
                entityMap.Add(entityA, new List<Entity>());
            }

            if (!entityMap.ContainsKey(entityB))
            {
                entityMap.Add(entityB, new List<Entity>());
            }

            if (!entityMap[entityA].Contains(entityB))
            {
                entityMap[entityA].Add(entityB);
            }
            else
            {
                notProcessed = false;
            }

            if (!entityMap[entityB].Contains(entityA))
            {
                entityMap[entityB].Add(entityA);
            }
            else
            {
                notProcessed = false;
            }

            return notProcessed;
        }

        /// <summary>
        /// Builds, once per model, a map from each filter that applies to the model to the
        /// attribute definition named by that filter's key. A model with no matching definitions
        /// gets no entry, so the next selection group on that model checks it again.
        /// </summary>
        private static void UpdateModelAttributeDefinitions(ClashPackage clashPackage, Dictionary<StruWalkerModel, Dictionary<ClashFilter, AttributeDefinition>> attributeDefinitionMap, StruWalkerModel currentModel)
        {
            if (!attributeDefinitionMap.ContainsKey(currentModel))
            {
                Dictionary<ClashFilter, AttributeDefinition> currentFilterDefinitionMap = new Dictionary<ClashFilter, AttributeDefinition>();

                foreach (ClashFilter filter in clashPackage.Filters)
                {
                    // if it applies to the current model
                    if (filter.Source == currentModel.Source || (filter.Source == StruWalkerModel.ModelSource.StruCadBswx && currentModel.Source == default(StruWalkerModel.ModelSource)))
                    {
                        if (!currentFilterDefinitionMap.ContainsKey(filter))
                        {                        
                            AttributeDefinition definition = currentModel.GetAttributeDefinitionByName(filter.AttributeKey);

                            if (definition != null)
                            {
                                currentFilterDefinitionMap.Add(filter, definition);
                            }
                        }
                    }
                }

                if (currentFilterDefinitionMap.Count > 0)
                {
                    attributeDefinitionMap.Add(currentModel, currentFilterDefinitionMap);
                }
            }
        }

        /// <summary>
        /// Runs the geometric clash for one pair and records a result only for an overlap type.
        /// Other types are returned without a stored result. rawSolidA is passed by ref so the
        /// solid built for entity A can be reused across the inner loop in DoWork.
        /// </summary>
        private ClashResult.ResultType ClashEntitiesStoreResult(ClashPackage clashPackage, Dictionary<Entity, BrepSolid> clashEntityCache, KeyValuePair<Entity, Box> entityBoxA, KeyValuePair<Entity, Box> entityBoxB, List<ClashResult> results, ref BrepSolid rawSolidA, double clashTolerance, double clashttolerance)
        {
            Vector3 intersectionCentre = Vector3.Zero;
            string notes = string.Empty;
            ClashResult.ResultType clashResultType = ClashResult.ResultType.NoResult;
            clashResultType = ClashBusinessLogic.ClashEntities(clashPackage, clashEntityCache, entityBoxA, entityBoxB, ref rawSolidA, out notes, out intersectionCentre, clashTolerance, clashttolerance);

            if ((clashResultType != ClashResult.ResultType.Overlap)
             && (clashResultType != ClashResult.ResultType.OverlapWithErrors))
            {
                return clashResultType;
            }
            // Here we Add the result
            ClashResult result = new ClashResult(this);
            // Takes the current counter value and then increments it. DoWork runs on the worker
            // thread, so this counter changes during a run.
            result.Reference = mReferenceCount++;
            result.Location = intersectionCentre;
            result.ObjectA = entityBoxA.Key;
            result.ObjectB = entityBoxB.Key;
            result.Type = clashResultType;

            // Notes from the clash call are kept only when the overlap came with errors.
            if (clashResultType == ClashResult.ResultType.OverlapWithErrors)
            {
                result.Notes = notes;
            }

            results.Add(result);

            return clashResultType;
        }

        /// <summary>
        /// Carries user-edited fields from old results over to new results found at exactly the
        /// same location, and returns the number of ambiguous matches. Example: old results at L1
        /// (reference 4, Resolved) and L2, new results at L1 and L3. The new L1 takes reference 4
        /// and Resolved, L3 keeps its own, and L2 is dropped. The final order is matched results
        /// first, then unmatched new ones.
        /// </summary>
        private int MergeResults(List<ClashResult> newResults, ref List<ClashResult> existingResults)
        {
            int mergeErrors = 0;

            if (newResults != null)
            {
                // When either list is empty the new list simply replaces the old one. A run that
                // finds nothing therefore clears all earlier results, while a null newResults
                // leaves them untouched.
                if ((newResults.Count > 0) && (existingResults != null) && (existingResults.Count > 0))
                {
                    List<ClashResult> resultsToMerge = new List<ClashResult>();

                    foreach (var newResult in newResults)
                    {
                        // Matching uses equality of Location, so any shift in the computed
                        // intersection centre breaks the link to the old result.
                        List<ClashResult> existingLocationMatches = existingResults.FindAll(result => result.Location == newResult.Location);

                        if (existingLocationMatches.Count > 0)
                        {
                            if (existingLocationMatches.Count == 1)
                            {
                                // copy across the notes, visibility and cameraviewpoint
                                newResult.Notes = existingLocationMatches[0].Notes;
                                newResult.Visible = existingLocationMatches[0].Visible;
                                newResult.ViewpointIdentifier = existingLocationMatches[0].ViewpointIdentifier;

                                // re-assigned and status
                                newResult.AssignedTo = existingLocationMatches[0].AssignedTo;
                                newResult.Status = existingLocationMatches[0].Status;
                                newResult.Reference = existingLocationMatches[0].Reference;

                                resultsToMerge.Add(newResult);
                                // Removing the matched old result stops a second new result at the
                                // same location from inheriting the same fields.
                                existingResults.Remove(existingLocationMatches[0]);
                            }
                            else
                            {
                                // With several old results at one location none is chosen. The new
                                // result keeps its fresh fields and the ambiguity is counted.
                                mergeErrors++;
                            }
                        }
                    }

                    // Old results that matched nothing are discarded here.
                    existingResults.Clear();
                    existingResults.AddRange(resultsToMerge);
                    existingResults.AddRange(newResults.Except(resultsToMerge));
                }
                else
                {
                    existingResults = newResults;
                }
            }

            return mergeErrors;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Worker-thread body. It turns each selection group into an entity list tagged with its
        /// self-clash flag, runs the overlap pass over shared octree leaves, then optionally runs
        /// the minimum-distance pass. The result list goes out through e.Result in every path.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ClashPackage clashPackage = (e.Argument as ClashPackage);
            List<ClashResult> results = new List<ClashResult>();
            var attributeDefinitionMap = new Dictionary<StruWalkerModel, Dictionary<ClashFilter, AttributeDefinition>>();

            if (clashPackage != null)
            {
                List<KeyValuePair<List<Entity>, bool>> mutlitpleEntityInformation = new List<KeyValuePair<List<Entity>, bool>>();
                mBackgroundWorker.ReportProgress(0, (int)ProgressPhase.CalculatingObjects);

                foreach (var selectionGroup in clashPackage.SelectionGroups)
                {
                    // A group with an empty model identifier leaves this null, which ends the
                    // whole run below.
                    var currentModel = default(StruWalkerModel);

                    if (!string.IsNullOrEmpty(selectionGroup.ModelIdentifier))
                    {
                        currentModel = clashPackage.Models.FirstOrDefault(modelsearch => modelsearch.Identifier == selectionGroup.ModelIdentifier);
                    }

                    // proceed?
                    if (currentModel != null)
                    {
                        switch (selectionGroup.GroupType)
                        {
                            case ClashGroup.SelectionGroupType.All:
                                // Each list's position in this collection is later read back
                                // through entity Tag values, and the bool records whether the
                                // group may clash with itself.
                                mutlitpleEntityInformation.Add(new KeyValuePair<List<Entity>, bool>(currentModel.Entities.ToList(), selectionGroup.SelfClash));
                                break;
                            case ClashGroup.SelectionGroupType.Visible:
                                mutlitpleEntityInformation.Add(new KeyValuePair<List<Entity>, bool>(currentModel.Entities.Where(entity => !entity.Hidden).ToList(), selectionGroup.SelfClash));
                                break;
                            case ClashGroup.SelectionGroupType.Attribute:
                                AttributeDefinition definition = currentModel.AttributeDefinitions.FirstOrDefault(attribute => attribute.Name == selectionGroup.SelectionKey);

                                if (definition != null)
                                {
                                    // An entity qualifies when either its own attributes or its
                                    // body's attributes hold the selected value for the named
                                    // attribute. When no definition has that name, the group adds
                                    // nothing.
                                    mutlitpleEntityInformation.Add(new KeyValuePair<List<Entity>, bool>(currentModel.Entities.Where(entity => entity.Attributes.HasStringValue(definition, selectionGroup.SelectionValue) || entity.Body.Attributes.HasStringValue(definition, selectionGroup.SelectionValue)).ToList(), selectionGroup.SelfClash));
                                }
                                break;
                            case ClashGroup.SelectionGroupType.Selection:
                                var selectionSet = clashPackage.SelectionSets.Find(set => set.Name == selectionGroup.SelectionKey);

                                if (selectionSet != null && selectionSet.EntityIndexes.Count > 0)
                                {
                                    // Selection sets store entity indexes, so each entity's index
                                    // in the model is looked up and tested. The selected entities'
                                    // child entities are then appended to the same list.
                                    List<Entity> entities = currentModel.Entities.Where(entity => selectionSet.EntityIndexes.Contains(currentModel.Entities.IndexOf(entity))).ToList();
                                    List<Entity> childEntities = new List<Entity>();
                                    foreach (Entity entity in entities)
                                    {
                                        childEntities.AddRange(entity.GetChildEntities(true));
                                    }
                                    entities.AddRange(childEntities);
                                    mutlitpleEntityInformation.Add(new KeyValuePair<List<Entity>, bool>(entities, selectionGroup.SelfClash));                                   
                                }
                                break;
                        }
                        // Runs for every group whose model was found, including groups that added
                        // no list.
                        UpdateModelAttributeDefinitions(clashPackage, attributeDefinitionMap, currentModel);

                    }
                    else
                    {
                        // A null result means no new results. MergeResults then leaves the
                        // existing results unchanged, and completion still reports Completed.
                        e.Result = null;
                        return;
                    }
                }

                // Clashing needs at least two group lists, or a single list that is allowed to
                // clash with itself. Otherwise the run returns an empty list.
                if (mutlitpleEntityInformation.Count>1 || (mutlitpleEntityInformation.Count>0 && mutlitpleEntityInformation[0].Value))
                {
                    // Half the overlap tolerance is used, with a secondary tolerance of 3% of that
                    // value but never below 0.03. Example: a tolerance of 1 gives 0.5 and 0.015,
                    // raised to 0.03. A tolerance of 10 gives 5 and 0.15.
                    double clashTolerance = clashPackage.OverlapTolerance * 0.5;
                    double clashtTolerance = Math.Abs(0.03 * clashTolerance);

                    if (clashtTolerance < 0.03)
                    {
                        clashtTolerance = 0.03;
                    }

                    // initialise caches
                    Dictionary<Entity, BrepSolid> entityRawBrepCache = new Dictionary<Entity, BrepSolid>();                    
                    Dictionary<Entity, BrepSolid> rawSolidCache = new Dictionary<Entity, BrepSolid>();

                    // initialise the OcTree
                    BoxOcTree<Entity> ocTree = new BoxOcTree<Entity>(clashPackage.Models[0].ParentDocument.BoundingBox);
                    ocTree.Subdivide();                    
                    // Passes the negated half tolerance for the overlap pass. A null remove list
                    // is given here, unlike the minimum-distance pass.
                    ClashBusinessLogic.PopulateOcTree(clashPackage.CheckOverlap, clashPackage, attributeDefinitionMap, mutlitpleEntityInformation, -clashTolerance, ocTree, mBackgroundWorker, null);

                    mBackgroundWorker.ReportProgress(0, (int)ProgressPhase.Clashing);
                    
                    ocTree.RecursiveSubdivide(RecursiveSubDivideOverlapPercentage, ocTree, (int)ProgressPhase.CalculatingObjects, (int)ProgressPhase.Initialising, 6);

                    // find all the leaf nodes that contain more than one item
                    List<List<KeyValuePair<Entity, Box>>> entitiesToBeClashed = new List<List<KeyValuePair<Entity, Box>>>();

                    // Each inner list holds the entity-box pairs of one leaf, and the same pair
                    // may appear in several leaves.
                    ocTree.RecursiveLeafMultiNodeFind(entitiesToBeClashed, ocTree);

                    // maintain an entity map so as not to process the same entity twice  
                    // allocate it here as it is used in the minimum distance check
                    Dictionary<Entity, List<Entity>> mappedEntityMap = new Dictionary<Entity, List<Entity>>();

                    // proceed through each leaf node with multiple results and clash the contents
                    int previousProgress = 0;
                        
                        // Visits every unordered pair within each leaf. mappedEntityMap ensures
                        // each pair is tested once across all leaves, and the brep cache is
                        // cleared for each new entity A.
                        for (int i = 0; i < entitiesToBeClashed.Count; i++)
                        {
                            for (int j = 0; j < entitiesToBeClashed[i].Count; j++)
                            {
                                BrepSolid rawSolidA = null;
                                entityRawBrepCache.Clear();
                                Entity entityA = entitiesToBeClashed[i][j].Key;

                                for (int k = j + 1; k < entitiesToBeClashed[i].Count; k++)
                                {
                                    Entity entityB = entitiesToBeClashed[i][k].Key;

                                    // have they already been processed?
                                    if (!UpdateEntityMap(mappedEntityMap, entityA, entityB))
                                        continue;

                                    if (entityA == entityB)
                                        continue;

                                    // Tag is used as the index of the entity's group list. Two
                                    // entities from the same group are clashed only when that
                                    // group's self-clash flag is set.
                                    if ((int)entityA.Tag == (int)entityB.Tag)
                                    {
                                        if (!mutlitpleEntityInformation[(int)entityA.Tag].Value /* against itself*/)
                                            continue;
                                    }

                                    ClashEntitiesStoreResult(clashPackage, entityRawBrepCache, entitiesToBeClashed[i][j], entitiesToBeClashed[i][k], results, ref rawSolidA, clashTolerance, clashtTolerance);
                                }
                            }

                            // Progress is the share of leaves finished. Example: i = 3 of 10 gives
                            // 30. It is reported only when it rises, so the last report in this
                            // loop stays below 100.
                            int progress = (int)(((double)i / (double)entitiesToBeClashed.Count) * 100.0);

                            if (progress > previousProgress)
                            {
                                mBackgroundWorker.ReportProgress(progress, (int)ProgressPhase.Clashing);
                                previousProgress = progress;
                            }

                            // Cancellation is checked only after a whole leaf, and the results
                            // found so far are handed back.
                            if (mBackgroundWorker.CancellationPending)
                            {
                                e.Result = results;
                                return;
                            }
                        }

                    // A second octree is populated with half of (MinimumDistance - 0.001), and the
                    // pair map is cleared so pairs already tested for overlap are tested again
                    // here.
                    if (clashPackage.CheckMinimumDistance)
                    {
                        // now make sure we clear the entityRawBrepCache and process the minimumdistance
                        int minimumDistanceMergeErrors = 0;
                        var removeList = new List<Entity>();
                        mappedEntityMap.Clear();
                        // Example: a MinimumDistance of 5 gives 2.4995 with a secondary tolerance
                        // of 0.074985. A MinimumDistance of 1 gives 0.4995, whose 3% value of
                        // 0.014985 is raised to 0.03.
                        double clashMinimumDistance = ((clashPackage.MinimumDistance - 0.001) * 0.5);
                        double minimumDistancetTolerance = Math.Abs(0.03 * clashMinimumDistance);

                        if (minimumDistancetTolerance < 0.03)
                        {
                            minimumDistancetTolerance = 0.03;
                        }

                        mBackgroundWorker.ReportProgress(0, (int)ProgressPhase.CalculatingObjects);

                        BoxOcTree<Entity> minimumDistanceOcTree = new BoxOcTree<Entity>(clashPackage.Models[0].ParentDocument.BoundingBox);
                        minimumDistanceOcTree.Subdivide();
                        // Receives removeList, whose entries are later left out of the entities
                        // reported by this pass.
                        ClashBusinessLogic.PopulateOcTree(clashPackage.CheckMinimumDistance, clashPackage, attributeDefinitionMap, mutlitpleEntityInformation, clashMinimumDistance, minimumDistanceOcTree, mBackgroundWorker, removeList);
                        minimumDistanceOcTree.RecursiveSubdivide(RecursiveSubDivideOverlapPercentage, minimumDistanceOcTree, (int)ProgressPhase.MinimumDistance, (int)ProgressPhase.Initialising, 6);

                        var minimumDistanceEntitiesToBeClashed = new List<List<KeyValuePair<Entity, Box>>>();
                        minimumDistanceOcTree.RecursiveLeafMultiNodeFind(minimumDistanceEntitiesToBeClashed, minimumDistanceOcTree);

                        var testedEntities = new List<Entity>();

                        // proceed through each leaf node with multiple results and clash the contents
                        int minimumDistancepreviousProgress = 0;

                        for (int i = 0; i < minimumDistanceEntitiesToBeClashed.Count; i++)
                        {
                            for (int j = 0; j < minimumDistanceEntitiesToBeClashed[i].Count; j++)
                            {
                                Entity entityA = minimumDistanceEntitiesToBeClashed[i][j].Key;

                                for (int k = j + 1; k < minimumDistanceEntitiesToBeClashed[i].Count; k++)
                                {
                                    // Unlike the overlap pass, the solid for A and the cache are
                                    // reset for every pair.
                                    BrepSolid rawSolidA = null;
                                    rawSolidCache.Clear();
                                    Entity entityB = minimumDistanceEntitiesToBeClashed[i][k].Key;

                                    // have they already been processed?
                                    if (!UpdateEntityMap(mappedEntityMap, entityA, entityB))
                                        continue;

                                    if (entityA == entityB)
                                        continue;

                                    if ((int)entityA.Tag == (int)entityB.Tag)
                                    {
                                        if (!mutlitpleEntityInformation[(int)entityA.Tag].Value /* against itself*/)
                                            continue;
                                    }

                                    // clash time
                                    string notes = string.Empty;
                                    // The outcome decides only whether the pair's entities count
                                    // as tested. No result is stored for the pair itself.
                                    ClashResult.ResultType result = ClashBusinessLogic.MinimumDistanceEntities(clashMinimumDistance, minimumDistancetTolerance, rawSolidCache, minimumDistanceEntitiesToBeClashed[i][j], minimumDistanceEntitiesToBeClashed[i][k], rawSolidA, clashPackage, out notes);

                                    // A MinimumDistance outcome skips the pair without marking
                                    // either entity. A with-errors outcome also counts an error,
                                    // which later changes the type of every result this pass
                                    // reports.
                                    if (result == ClashResult.ResultType.MinimumDistance || result == ClashResult.ResultType.MinimumDistanceWithErrors)
                                    {
                                        if (result == ClashResult.ResultType.MinimumDistanceWithErrors)
                                        {
                                            minimumDistanceMergeErrors++;
                                        }
                                        continue;
                                    }

                                    // Entities enter testedEntities only through pairs whose
                                    // outcome was some other type.
                                    if (!testedEntities.Contains(entityA))
                                    {
                                        testedEntities.Add(entityA);
                                    }

                                    if (!testedEntities.Contains(entityB))
                                    {
                                        testedEntities.Add(entityB);
                                    }
                                }
                            }

                            int progress = (int)(((double)i / (double)minimumDistanceEntitiesToBeClashed.Count) * 100.0);

                            if (progress > minimumDistancepreviousProgress)
                            {
                                mBackgroundWorker.ReportProgress(progress, (int)ProgressPhase.MinimumDistance);
                                minimumDistancepreviousProgress = progress;
                            }

                            if (mBackgroundWorker.CancellationPending)
                            {
                                e.Result = results;
                                return;
                            }
                        }

                        // Repeats the cancellation check after the last leaf, so no
                        // minimum-distance results are added to a cancelled run.
                        if (mBackgroundWorker.CancellationPending)
                        {
                            e.Result = results;
                            return;
                        }

                        // Every distinct entity from all group lists that is neither in removeList
                        // nor marked as tested is reported.
                        var removeEntities = new List<Entity>(mutlitpleEntityInformation.SelectMany(pair => pair.Key).Distinct().Except(removeList).Except(testedEntities));

                        foreach (var entity in removeEntities)
                        {
                            // Each reported entity gets its own reference number, no ObjectB, and
                            // the centre of its bounding box as its location.
                            ClashResult result = new ClashResult(this);
                            result.Reference = mReferenceCount++;
                            result.ObjectA = entity;
                            result.Location = entity.BoundingBox.Centre;
                            result.Type = minimumDistanceMergeErrors > 0 ? ClashResult.ResultType.MinimumDistanceWithErrors : ClashResult.ResultType.MinimumDistance;
                            results.Add(result);
                        }
                    }
                }
            }

            e.Result = results;
        }

        /// <summary>
        /// Runs after DoWork ends and picks one of three paths from the cancel flag and e.Error:
        /// merge and Completed, Error, or Aborted. The finally block clears the cancel flag so the
        /// next run starts unflagged.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (!mbBackgroundWorkerCancelled)
                {
                    if (e.Error == null)
                    {
                        // The merge can replace mResults with the worker's list or rebuild it in
                        // place. The merge-error count is overwritten on every successful run.
                        mMergeErrors = MergeResults(e.Result as List<ClashResult>, ref mResults);

                        if (mResults != null)
                        {
                            mClashStatus = ClashStatus.Completed;
                            mPreviousClashStatus = mClashStatus;
                            mCompletedDataTime = DateTime.Now;
                            OnProgressEvent(new ProgressEventArgs((int)mClashStatus, 100, 100));
                            OnCompleteEvent(new EventArgs());
                        }
                    }
                    else
                    {                        
                        // On error the existing results stay as they were, and only a progress
                        // event is raised.
                        mClashStatus = ClashStatus.Error;
                        mPreviousClashStatus = mClashStatus;
                        OnProgressEvent(new ProgressEventArgs((int)mClashStatus, 100, 100));
                    }
                }
                else
                {
                    mClashStatus = ClashStatus.Aborted;
                    mPreviousClashStatus = mClashStatus;

                    // An aborted run adopts its partial results only when the job had none.
                    // Otherwise the earlier results are kept and the partial ones are dropped. The
                    // inner catch discards any exception from reading e.Result.
                    if (mResults == null || mResults.Count==0)
                    {
                        try
                        {
                            mResults = (e.Result as List<ClashResult>) ?? new List<ClashResult>();
                        }
                        catch { }
                        mCompletedDataTime = DateTime.Now;
                    }
                        OnProgressEvent(new ProgressEventArgs((int)mClashStatus, 100, 100));
                        OnCompleteEvent(new EventArgs());
                }
            }
            finally
            {
                mbBackgroundWorkerCancelled = false;
            }
        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Each ReportProgress call in DoWork passes an int phase as user state, which is
            // unboxed here and forwarded with a maximum of 100.
            OnProgressEvent(new ProgressEventArgs((int)e.UserState, e.ProgressPercentage, 100));
        }

        #endregion
    }
}
