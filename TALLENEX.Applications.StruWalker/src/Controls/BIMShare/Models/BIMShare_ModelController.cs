/*
 * Groups the three shared-file synchronisers for one document model: the model itself, its
 * annotations and its measurements, all rooted at folderroot. It subscribes to each one's update
 * event and re-raises ChangeDetected with itself as the sender, so listeners see one source per
 * model. Changed, Save and ImplementChangesToModel pass the call on to all three parts, and
 * changes are applied to annotations first, then measurements, then the model.
 */
using TALLENEX.Shared.Geometry;
using System.Linq;

namespace TALLENEX.Applications.StruWalker.Controls.BIMShare.Models
{
    public class BIMShare_ModelController
    {
        string modelid;
        string rootdirectory;
        BIMShare_Model model;
        BIMShare_ModelAnnotations annotations;
        BIMShare_ModelMeasurements measurements;

        public event ChangeEventDelegate ChangeDetected;
        public delegate void ChangeEventDelegate(object o);

        /// <summary>
        /// modelid must match a model in document.Models; otherwise the three parts stay null and
        /// the members that pass calls on to them dereference null. rootfolder is passed only to
        /// BIMShare_Model.
        /// </summary>
        public BIMShare_ModelController(string modelid, string rootfolder, string folderroot, StruWalkerDocument document)
        {
            this.modelid = modelid;
            // This stores folderroot, not rootfolder.
            this.rootdirectory = folderroot;

            StruWalkerModel fmodel = document.Models.Where(m => m.Identifier == modelid).FirstOrDefault();
            if (fmodel != null)
            {
                this.model = new BIMShare_Model(folderroot, rootfolder, fmodel, document);
                this.annotations = new BIMShare_ModelAnnotations(folderroot, document, fmodel);
                this.measurements = new BIMShare_ModelMeasurements(folderroot, document, fmodel);

                this.annotations.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(this.UpdateEventCallback);
                this.measurements.UpdateEvent += new BIMShare_ItemBase.UpdateDelegate(this.UpdateEventCallback);
                this.model.UpdateEvent += new BIMShare_Model.UpdateDelegate(this.UpdateEventCallback);
            }
        }

        public BIMShare_ModelAnnotations Annotations
        {
            get { return annotations; }
        }

        public BIMShare_ModelMeasurements Measurements
        {
            get { return measurements; }
        }

        public BIMShare_Model Model
        {
            get
            {
                return model;
            }
        }
        public string ID
        {
            get
            {
                return this.modelid;
            }
        }

        
        /// <summary>
        /// Returns true as soon as any part reports a change, checking the model first, then
        /// annotations, then measurements.
        /// </summary>
        public bool Changed
        {
            get
            {
                if (this.model.Changed)
                    return true;
                if (this.annotations.Changed)
                    return true;
                if (this.measurements.Changed)
                    return true;
                return false;
            }
        }

        public void Save()
        {
            this.model.Save();
            this.annotations.Save();
            this.measurements.Save();
        }


        public void ImplementChangesToModel()
        {
            this.annotations.ImplementChangesToFile();
            this.measurements.ImplementChangesToFile();
            this.model.ImplementChangesToFile();
        }

        /// <summary>
        /// The argument o is not used; subscribers always receive this controller as the sender.
        /// </summary>
        public void UpdateEventCallback(object o)
        {
            if (ChangeDetected != null)
            {
                ChangeDetected(this);
            }
        }
    }
}
