/*
 * Gathers the settings for one clash check into a single object: which tests run, their
 * tolerances, the selection groups and sets, the filters and the models to test. Groups, selection
 * sets and filters are stored as their Clone() copies, while the model collection is kept by
 * reference. When exclude files are used, each excluded stock size becomes an extra Equals filter
 * on the StockSize property of StruCad models, added after the cloned filters. ClashOutputPackage
 * holds a result list and an error list.
 */
using TALLENEX.Shared.Geometry;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls.Clash
{
    public class ClashPackage
    {
        #region Members

        bool mbCheckOverlap;
        bool mbCheckMinimumDistance;

        double mOverlapTolerance;
        double mMinimumDistance;

        readonly List<ClashGroup> mSelectionGroups = new List<ClashGroup>();
        readonly List<ClashSelection> mSelectionSets = new List<ClashSelection>();
        readonly List<ClashFilter> mFilters = new List<ClashFilter>();
        readonly ReadOnlyCollection<StruWalkerModel> mModels;
        readonly bool mUseStruCadExcludeFiles;

        #endregion

        #region Constructors/Destructor/Clone

        public ClashPackage(bool bCheckOverlap, bool bCheckMinimumDistance, double overlapTolerance, double minimumDistance, List<ClashGroup> selectionGroups, List<ClashSelection> selectionSets, ReadOnlyCollection<StruWalkerModel> models, List<ClashFilter> filters, bool useExcludeFiles, List<string> memberExclusions, List<string> fittingExclusions)
        {
            mbCheckOverlap = bCheckOverlap;
            mbCheckMinimumDistance = bCheckMinimumDistance;
            mOverlapTolerance = overlapTolerance;
            mMinimumDistance = minimumDistance;
            // A null list argument makes Select throw, and each `as` cast stores null for any
            // clone that is not of the expected type.
            mSelectionGroups.AddRange(selectionGroups.Select(group => group.Clone() as ClashGroup));
            mSelectionSets.AddRange(selectionSets.Select(set => set.Clone() as ClashSelection));
            mModels = models;
            mFilters.AddRange(filters.Select(filter => filter.Clone() as ClashFilter));

            // Member and fitting exclusions produce identical filters, so a size listed in both
            // gives two equal filters. The exclusion lists are read only when useExcludeFiles is
            // true.
            if (useExcludeFiles)
            {
                foreach (string stockSize in memberExclusions)
                {
                    mFilters.Add(new ClashFilter(StruWalkerModel.ModelSource.StruCadBswx,
                        "StockSize",
                        ClashFilter.SimpleType.String,
                        ClashFilter.FilterOperator.Equals,
                        stockSize));
                }

                foreach (string stockSize in fittingExclusions)
                {
                    mFilters.Add(new ClashFilter(StruWalkerModel.ModelSource.StruCadBswx,
                        "StockSize",
                        ClashFilter.SimpleType.String,
                        ClashFilter.FilterOperator.Equals,
                        stockSize));
                }
            }

            mUseStruCadExcludeFiles = useExcludeFiles;
        }

        #endregion

        #region Public Properties

        public bool CheckOverlap
        {
            get { return mbCheckOverlap; }
        }

        public bool CheckMinimumDistance
        {
            get { return mbCheckMinimumDistance; }
        }

        public double OverlapTolerance
        {
            get { return mOverlapTolerance; }
        }

        public double MinimumDistance
        {
            get { return mMinimumDistance; }
        }

        public List<ClashGroup> SelectionGroups
        {
            get { return mSelectionGroups; }
        }

        public List<ClashSelection> SelectionSets
        {
            get { return mSelectionSets; }
        }

        public ReadOnlyCollection<StruWalkerModel> Models
        {
            get { return mModels; }
        }

        /// <summary>
        /// Returns the live list, including the generated stock-size filters, so changes made
        /// through it alter this package.
        /// </summary>
        public List<ClashFilter> Filters
        {
            get { return mFilters; }
        }

        public bool UseStruCadExcludeFiles
        {
            get { return mUseStruCadExcludeFiles; }
        }

        #endregion
    }

    public class ClashOutputPackage
    {
        List<ClashResult> mResults;

        List<string> mErrors;
    }
}
