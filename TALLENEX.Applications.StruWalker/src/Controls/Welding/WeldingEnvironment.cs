using System.IO;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;
using TALLENEX.DSTV;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Utility.Commands;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// What the welding environment does to the assembly it is opened on: check and fix its
    /// welds, and write its welding file and its main part's weld marks. Changes are kept in the
    /// assembly's command manager so that they can be undone.
    /// </summary>
    public class WeldingEnvironment
    {
        public WeldingEnvironment(Assembly assembly)
        {
            Assembly = assembly;
            Welding = new AssemblyWelding(assembly);
        }

        public Assembly Assembly { get; private set; }
        public AssemblyWelding Welding { get; private set; }

        /// <summary>
        /// Sets the status of each weld of the assembly from the checks.
        /// </summary>
        public void CheckWelds()
        {
            WeldChecker.CheckWelds(Welding, Assembly);
        }

        /// <summary>
        /// Checks the welds, applies the fixer to the assembly and keeps what it did as one step
        /// that can be undone. Returns false when nothing needed fixing.
        /// </summary>
        public bool FixWelds(WeldFixer fixer)
        {
            CheckWelds();
            fixer.FixAssemblies(new[] { Assembly });
            ICommand command = fixer.CreateCommand();
            if (command == null)
            {
                return false;
            }
            Welding.CommandManager.Store(command);
            return true;
        }

        /// <summary>
        /// Writes the assembly's welding file; false when nothing could be written.
        /// </summary>
        public bool ExportAws(string fileName)
        {
            new AWS.AwsExport().Export(UnitsOfMeasurement.Metric, Assembly, Welding, fileName);
            return File.Exists(fileName);
        }

        /// <summary>
        /// Writes the main part's NC file with the weld marks into the folder, with the marking
        /// settings of the program; gives the file written, or null.
        /// </summary>
        public string ExportWeldMarks(string folder)
        {
            var export = new WeldMarkingDSTVExport();
            export.MarkingProperties.GatherStruWalkerWeldMarkSettings();
            return export.Export(Assembly, folder);
        }

        /// <summary>
        /// Writes the main part's NC file with the layout marks of the secondary parts into the
        /// folder, with the layout options of the program; gives the file written, or null.
        /// </summary>
        public string ExportLayoutMarks(string folder)
        {
            Entity mainPart = new WeldMarking.AssemblyMarking(Assembly).MainPart;
            string camFile = mainPart == null ? string.Empty : mainPart.GetCamFileName();
            DstvData data = DstvDataExtensions.GetDstvData(camFile);
            if (data == null)
            {
                return null;
            }
            var settings = new LayoutMarkingSettings();
            settings.GatherLayoutSettings();
            new AssemblyLayoutMarking(settings).MarkAssembly(Assembly, mainPart, data);
            string fileName = Path.Combine(folder, Path.GetFileName(camFile));
            DstvWriter.Write(data, fileName);
            return fileName;
        }
    }
}
