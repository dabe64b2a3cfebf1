/*
 * Collects weld-marking settings from StruWalkerSettings.Default and passes them to the
 * WeldMarkingDSTVExport given to the constructor. The constructor only stores that export, so the
 * distance, tool and text-height defaults of 10 and 5 stay in effect until
 * GatherStruWalkerWeldMarkSettings runs and overwrites them from settings. That method also writes
 * into the export: it adds mark face preferences per shape, sets exclusion flags and refills
 * ExcludeWeldSizes. The getters only read the fields, so their values depend on whether the gather
 * step has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.StruCam;
using static TALLENEX.DSTV.DstvUtility;
using TALLENEX.Applications.StruWalker.Controls.Welding;


namespace TALLENEX.Applications.StruWalker
{
	/// <summary>
	/// The different options for text placements in the drawings
	/// </summary>
	public class MarkingProperties
	{
		internal readonly double mExcludeWeldSizeAll = -1.0; // < 0; negative means exclude all sizes of the weld type.
		private WeldMarkingDSTVExport _weldMarkingDstvExport; // The associated WeldMarkingDSTVExport
		
		/// <summary>
		/// Set only while gathering settings; when true, the preferred face order for channel
		/// shapes is changed so the back face is tried first.
		/// </summary>
		private bool mMarkBacksideOfUSections;
		private DSTV.DstvScribeContour.MarkType mWeldScribeMarkType;
		private DSTV.DstvScribeContour.MarkType mLayoutScribeMarkType;
		private bool mLayoutTextUseSIBlock;
		private double mMinimumDistanceToHole = 10;
		private double mMinimumDistanceToEdge = 10;
		private double mToolDiameter = 10;
		private double mToolSafetyMargin = 5;
		private double mMinimumTextHeight = 10;
		private double mPreferredTextHeight = 10;
		public MarkingProperties(WeldMarkingDSTVExport weldMarkingDstvExport)
		{
			_weldMarkingDstvExport = weldMarkingDstvExport;
		}
		public double MinimumDistanceToHole
		{
			get { return mMinimumDistanceToHole; }
		}
		public double MinimumDistanceToEdge
		{
			get { return mMinimumDistanceToEdge; }
		}		
		public double ToolDiameter
		{
			get { return mToolDiameter; }
		}
		public double ToolSafetyMargin
		{
			get { return mToolSafetyMargin; }
		}		
		public double MinimumTextHeight
		{
			get { return mMinimumTextHeight; }
		}
		public double PreferredTextHeight
		{
			get { return mPreferredTextHeight; }
		}		
		public DSTV.DstvScribeContour.MarkType WeldScribeMarkType
		{
			get { return mWeldScribeMarkType; }
		}
		public DSTV.DstvScribeContour.MarkType LayoutScribeMarkType
		{
			get { return mLayoutScribeMarkType; }
		}		
		public bool LayoutTextUseSIBlock
		{
			get { return mLayoutTextUseSIBlock; }
		}
		
		/// <summary>
		/// Face preferences are added for the listed shapes first, because the channel swap below
		/// indexes the list just added for Shape.Channel. With MarksUBackside on, the channel order
		/// becomes BackFace, FrontFace, TopFace, BottomFace, None.
		/// </summary>
		public void GatherStruWalkerWeldMarkSettings()
		{
			// Configure mark face preferences.
			foreach (Shape shape in new List<Shape>()
			         {
			         	Shape.Primary, 
			         	Shape.Secondary, 
			         	Shape.L, 
			         	Shape.Plate, 
			         	Shape.Tube, 
			         	Shape.I, 
			         	Shape.Ring, 
			         	Shape.Service, 
			         	Shape.Joist,
			         	Shape.Channel
			         })
			{		
				_weldMarkingDstvExport.mMarkFacePreferences.Add(shape, new List<Face>(){Face.FrontFace,
								Face.BackFace,
								Face.TopFace,
								Face.BottomFace,
								Face.None});
			}
			// Modified Face preferences for U profiles backside marking.
			mMarkBacksideOfUSections = StruWalkerSettings.Default.MarksUBackside;
			if (mMarkBacksideOfUSections)
			{
				_weldMarkingDstvExport.mMarkFacePreferences[Shape.Channel][0] = Face.BackFace;
				_weldMarkingDstvExport.mMarkFacePreferences[Shape.Channel][1] = Face.FrontFace;
			}

			mMinimumDistanceToHole = StruWalkerSettings.Default.MinimumHoleDistance;
			mMinimumDistanceToEdge = StruWalkerSettings.Default.MinimumEdgeDistance;
			mToolDiameter = StruWalkerSettings.Default.ToolDiameter;
			mToolSafetyMargin = StruWalkerSettings.Default.ToolSafetyMargin;
			mPreferredTextHeight = StruWalkerSettings.Default.PreferredTextHeight;
			mMinimumTextHeight = StruWalkerSettings.Default.MinimumTextHeight;
			// A block setting of 0 selects the weld stroke font; any other value selects the SI
			// stroke font.
			mWeldScribeMarkType = (StruWalkerSettings.Default.WeldScribeMarkBlock == 0) ? DSTV.DstvScribeContour.MarkType.UseWeldStrokeFont : DSTV.DstvScribeContour.MarkType.UseSIStrokeFont;
			mLayoutScribeMarkType = (StruWalkerSettings.Default.LayoutScribeMarkBlock == 0) ? DSTV.DstvScribeContour.MarkType.UseWeldStrokeFont : DSTV.DstvScribeContour.MarkType.UseSIStrokeFont;
			mLayoutTextUseSIBlock = StruWalkerSettings.Default.LayoutSIForText;
			
			
			// Cleared first so entries left from an earlier call do not remain alongside the ones
			// parsed below.
			_weldMarkingDstvExport.ExcludeWeldSizes.Clear();

			// Size filters are enabled only when the settings do not ask to include all weld
			// sizes.
			_weldMarkingDstvExport.ExcludeFiltersEnabled = !StruWalkerSettings.Default.IncludeAllWeldSizes;
			_weldMarkingDstvExport.ExcludeWeldTypes = StruWalkerSettings.Default.ExcludeAllSiteOrShopWelds;
			
			_weldMarkingDstvExport.ExcludeWeldFilterType = StruWalkerSettings.Default.ExcludeWeldFilterType;
			foreach (string weldFilterSetting in StruWalkerSettings.Default.ExcludedWeldSizeList)
			{
				// Each entry has the form Type_Size or Type_Size_True. For example, "Edge_6"
				// excludes Edge welds of size 6.0, and "Edge_6_True" stores -1.0 to exclude every
				// Edge size. An entry without an underscore fails when reading the size part. An
				// unknown type name makes Enum.Parse throw.
				var filterSetting = weldFilterSetting.Split('_');
				
				var weldType = (Controls.Welding.Weld.WeldTypeEnum)Enum.Parse(typeof(Controls.Welding.Weld.WeldTypeEnum), filterSetting[0]);
				// The invariant culture means the size is always written with a dot, such as 6.5,
				// whatever the machine locale is.
				var weldSize = double.Parse(filterSetting[1], CultureInfo.InvariantCulture);
				// The third part must match bool.TrueString exactly. Any other text, or no third
				// part, keeps the parsed size.
				var excludeAll = filterSetting.Length > 2 && filterSetting[2] == bool.TrueString;
				_weldMarkingDstvExport.ExcludeWeldSizes.Add(weldType, excludeAll ? mExcludeWeldSizeAll : weldSize);
			}
			
			_weldMarkingDstvExport.TailInformationEnabled = StruWalkerSettings.Default.AddTailInformation;
			_weldMarkingDstvExport.IndicateAdditionalSides = StruWalkerSettings.Default.IndicateAdditionalSides;
			// Reset before the check, so a null value list leaves reference text disabled.
			// Otherwise it is enabled only when the list holds the exact entry ReferenceText_1.
			_weldMarkingDstvExport.mReferenceTextEnabled = false;
			if(StruWalkerSettings.Default.WeldTailInformationValues != null)
				_weldMarkingDstvExport.mReferenceTextEnabled = StruWalkerSettings.Default.WeldTailInformationValues.Contains("ReferenceText_1");
		}
	}
}
