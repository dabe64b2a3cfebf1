/*
 * Shell contracts in which the base interface looks up application interfaces by type and opens
 * drawings, CAM files and the options form. Two derived shells add a settable PreventClose flag,
 * and then either read-only display settings or StruWalker file loading.
 */
using System.Collections.Generic;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTabbedMdi;

namespace TALLENEX.Shared.Controls
{
    public interface IShellInterface
    {
      /// <summary>
      /// T must be a reference type implementing IApplicationInterface; this method returns a
      /// single match, the next one a list.
      /// </summary>
      T GetApplicationInterface<T>() where T : class, IApplicationInterface;
      List<T> GetApplicationInterfaces<T>() where T : class, IApplicationInterface;

      IDrawingViewerInterface LoadDrawing(string filename);
      ICamViewerInterface LoadCamFile(string filename);
      UltraTabbedMdiManager GetTabManager();
      void ShowOptionsForm();
      void ShowOptionsForm(int groupIndex);
      void ShowOptionsForm(string groupName);
    }

    public interface IStruCNCShellInterface : IShellInterface
    {
      bool PreventClose { get; set; }

      bool DisplayLimits { get; }
      bool DisplaySectionLines { get; }
      bool DisplayAllFaces { get; }
      bool FirstAngleProjection { get; }
      TALLENEX.Shared.Utility.UnitsOfMeasurement Units { get; }
      int ImperialPrecision { get; }
    }

    public interface IStruWalkerShellInterface : IShellInterface
    {
      bool PreventClose { get; set; }

      void LoadStruWalker(string fileName);
    }
}
