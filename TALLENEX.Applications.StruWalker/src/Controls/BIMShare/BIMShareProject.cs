/*
 * Links a shared project folder to a loaded StruWalker document. It keeps one monitor for each
 * shared area (markups, clashes, viewports and the project file) plus one controller per model,
 * and raises ChangeDetected whenever any of them reports a change. The fields stay null after the
 * parameterless constructor, so the document constructor or NewBimShareProject must run before any
 * other method. RefreshRequired polls the monitors. Reload applies the detected changes between
 * BeforeChangesImport and FileReloaded. Save writes every area back, and Recompile brings the
 * model controllers into line with the document's current models.
 */
using System.Collections.Generic;
using System.IO;
using TALLENEX.Applications.StruWalker.Controls.BIMShare.Models;
using TALLENEX.Shared.Geometry;
using System.Linq;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare
{
    public class BIMShareProject
    {
        /// <summary>
        /// One signature serves all three events, and each is raised with this project as its
        /// argument.
        /// </summary>
        public delegate void ChangeDetectedDelegate(object o);

        /// <summary>
        /// Raised from FileStatus_Update when any monitor or model controller reports a change, and
        /// again at the end of Recompile.
        /// </summary>
        public event ChangeDetectedDelegate ChangeDetected;
        /// <summary>
        /// Raised at the start of Reload, before any detected change is applied.
        /// </summary>
        public event ChangeDetectedDelegate BeforeChangesImport;
        /// <summary>
        /// Raised at the end of Reload, after every area has applied its changes.
        /// </summary>
        public event ChangeDetectedDelegate FileReloaded;


        /// <summary>
        /// Root of the shared layout; every subfolder and file path is built by appending a
        /// backslash and a name to it.
        /// </summary>
        string projectfolder;
        BIMShare_ProjectFile projectfile;
        BIMShare_Markups markups;
        BIMShare_Clash clashes;
        BIMShare_ViewPorts viewpoints;
        List<BIMShare_ModelController> models;
        byte documentversion;
        /// <summary>
        /// The same document instance is handed to every monitor and controller built here.
        /// </summary>
        StruWalkerDocument document;

        public BIMShareProject()
        {

        }

        /// <summary>
        /// The argument is a file path, and its directory becomes the project folder.
        /// </summary>
        public BIMShareProject(string projectfile, bool loadclash, bool loadmarkup, bool loadnotes, StruWalkerDocument document)
        {
            projectfolder = Path.GetDirectoryName(projectfile);

            documentversion = document.DocumentFileVersion;

            this.document = document;

            models = new List<BIMShare_ModelController>();

            foreach (StruWalkerModel model in this.document.Models)
                models.Add(new BIMShare_ModelController(model.Identifier, projectfolder, projectfolder + "\\Models\\" + model.Identifier, this.document));

            // Controllers are subscribed only after the list is complete, so every controller in
            // it is wired.
            foreach (BIMShare_ModelController ctrl in models)
                ctrl.ChangeDetected += new BIMShare_ModelController.ChangeEventDelegate(FileStatus_Update);

            markups = new BIMShare_Markups(projectfolder + "\\Markups", this.document);
            clashes = new BIMShare_Clash(projectfolder + "\\Clash", this.document);
            viewpoints = new BIMShare_ViewPorts(projectfolder + "\\Viewports", this.document);
            this.projectfile = new BIMShare_ProjectFile(projectfolder, this.document);

            // All four monitors share one handler, so listeners get the same ChangeDetected event
            // whatever area changed.
            markups.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(FileStatus_Update);
            clashes.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(FileStatus_Update);
            viewpoints.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(FileStatus_Update);
            this.projectfile.UpdateEvent += new BIMShare_ProjectFile.UpdateDelegate(FileStatus_Update);

        }

        #region Public Properties

        public BIMShare_Markups Markups
        {
            get { return markups; }
        }

        public BIMShare_Clash Clashes
        {
            get { return clashes; }
        }

        public BIMShare_ViewPorts Viewpoints
        {
            get { return viewpoints; }
        }

        public BIMShare_ProjectFile ProjectFileMonitor
        {
            get { return projectfile; }
        }

        public List<BIMShare_ModelController> Models
        {
            get { return models; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the folder layout, writes the document into it and then sets up the same monitors
        /// as the document constructor. Returns false only when the root folder cannot be created;
        /// failures while creating subfolders or serializing are not caught and reach the caller.
        /// </summary>
        public bool NewBimShareProject(StruWalkerDocument document, string folderpath)
        {
            projectfolder = folderpath;

            if (!Directory.Exists(folderpath))
            {
                try
                {
                    Directory.CreateDirectory(folderpath);
                }
                catch
                {
                    return false;
                }
            }

            // Each subfolder is created only when missing, so running this over an existing
            // project keeps its contents.
            if (!Directory.Exists(folderpath + "\\Markups"))
                Directory.CreateDirectory(folderpath + "\\Markups");

            if (!Directory.Exists(folderpath + "\\Notes"))
                Directory.CreateDirectory(folderpath + "\\Notes");

            if (!Directory.Exists(folderpath + "\\Models"))
                Directory.CreateDirectory(folderpath + "\\Models");

            if (!Directory.Exists(folderpath + "\\Clash"))
                Directory.CreateDirectory(folderpath + "\\Clash");

            // The version is raised before writing, so the files on disk and the documentversion
            // recorded below both hold the latest version.
            document.SetToLatestDocumentVersion();

            document.SerializeToFolder(folderpath, StruWalkerDocument.FileFormat.Binary, new AdditionalSerialisedData());

            projectfolder = folderpath;

            documentversion = document.DocumentFileVersion;

            this.document = document;

            // Replaces any earlier list and monitors with new ones bound to the new folder and
            // document.
            models = new List<BIMShare_ModelController>();

            foreach (StruWalkerModel model in this.document.Models)
                models.Add(new BIMShare_ModelController(model.Identifier, projectfolder, projectfolder + "\\Models\\" + model.Identifier, this.document));

            foreach (BIMShare_ModelController ctrl in models)
                ctrl.ChangeDetected += new BIMShare_ModelController.ChangeEventDelegate(FileStatus_Update);

            markups = new BIMShare_Markups(projectfolder + "\\Markups", this.document);
            clashes = new BIMShare_Clash(projectfolder + "\\Clash", this.document);
            viewpoints = new BIMShare_ViewPorts(projectfolder + "\\Viewports", this.document);
            projectfile = new BIMShare_ProjectFile(projectfolder, this.document);

            markups.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(FileStatus_Update);
            clashes.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(FileStatus_Update);
            viewpoints.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(FileStatus_Update);
            projectfile.UpdateEvent += new BIMShare_ProjectFile.UpdateDelegate(FileStatus_Update);

            return true;
        }

        /// <summary>
        /// The sender is ignored; listeners always receive this project.
        /// </summary>
        public void FileStatus_Update(object o)
        {
            if (ChangeDetected != null)
                ChangeDetected(this);
        }

        /// <summary>
        /// Returns true at the first changed area, checked in the order project file, models,
        /// clashes, markups, viewpoints. With an empty model list the loop is skipped.
        /// </summary>
        public bool RefreshRequired()
        {
            if (projectfile.Changed)
                return true;

            for (int i = 0; i < models.Count; i++)
            {
                if (models[i].Changed)
                    return true;
            }

            if (clashes.Changed)
                return true;

            if (markups.Changed)
                return true;

            if (viewpoints.Changed)
                return true;

            return false;
        }

        public void Save()
        {
            // master.asproj is written first, each area then saves its own data, and the project
            // file monitor saves last.
            document.WriteBIMShareProjectFile(projectfolder + "\\master.asproj", StruWalkerDocument.FileFormat.Binary, new AdditionalSerialisedData());

            markups.Save();

            viewpoints.Save();

            clashes.Save();

            foreach (BIMShare_ModelController ctrl in models)
                ctrl.Save();

            projectfile.Save();
        }

        public void Reload()
        {
            if (BeforeChangesImport != null)
                BeforeChangesImport(this);

            // Project file changes are applied before the item collections.
            if (projectfile.Changed)
                projectfile.ImplementChanges();

            // A collection is applied only when it counts at least one new, changed or deleted
            // item; model controllers below are always asked.
            if (markups.NewItemsCount > 0 || markups.ChangedItemsCount > 0 || markups.DeletedItemsCount > 0)
                markups.ImplementChangesToFile();

            if (viewpoints.NewItemsCount > 0 || viewpoints.ChangedItemsCount > 0 || viewpoints.DeletedItemsCount > 0)
                viewpoints.ImplementChangesToFile();

            if (clashes.NewItemsCount > 0 || clashes.ChangedItemsCount > 0 || clashes.DeletedItemsCount > 0)
                clashes.ImplementChangesToFile();

            foreach (BIMShare_ModelController ctrl in models)
                ctrl.ImplementChangesToModel();

            if(FileReloaded != null)
                FileReloaded(this);
        }

        /// <summary>
        /// Runs two passes. The first adds a controller for each document model that has none,
        /// creating its folder and Model.asf only when missing, so existing files are kept. The
        /// second removes controllers whose ID no longer matches any document model.
        /// </summary>
        public void Recompile()
        {
            foreach (StruWalkerModel model in document.Models)
            {
                var currentModel = models.Where(i => model.Identifier == i.ID).FirstOrDefault();
                if (currentModel == null)
                {
                    if (!Directory.Exists(projectfolder + "\\Models\\" + model.Identifier))
                        Directory.CreateDirectory(projectfolder + "\\Models\\" + model.Identifier);

                    if (!File.Exists(projectfolder + "\\Models\\" + model.Identifier + "\\Model.asf"))
                        model.SerializeToFolder(projectfolder + "\\Models\\" + model.Identifier, false);

                    var newSubmodel = new BIMShare_ModelController(model.Identifier, projectfolder, projectfolder + "\\Models\\" + model.Identifier, document);

                    models.Add(newSubmodel);

                    newSubmodel.ChangeDetected += new BIMShare_ModelController.ChangeEventDelegate(FileStatus_Update);

                }
            }

            // The loop walks backwards so RemoveAt does not shift entries not yet visited; for
            // controllers [A,B,C] with B gone, i=2 keeps C, i=1 removes B and i=0 keeps A.
            for (int i = models.Count - 1; i > -1; i--)
                if (document.Models.Where(model => model.Identifier == models[i].ID).FirstOrDefault() == null)
                    models.RemoveAt(i);

            // Raised even when no controller was added or removed.
            if (ChangeDetected != null)
                ChangeDetected(this);
        }

        /// <summary>
        /// Called once the loaded document is in place: the models it ended up with get their
        /// shared folders and controllers, and those it no longer has are dropped.
        /// </summary>
        public void Finalise()
        {
            Recompile();
        }

        #endregion
    }
}
