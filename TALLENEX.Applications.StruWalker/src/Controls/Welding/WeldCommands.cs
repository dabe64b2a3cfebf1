using System.Collections.Generic;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Utility.Commands;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Puts welds into their assemblies; undoing takes them out again.
    /// </summary>
    public class InsertWeldCommand : ICommand
    {
        private readonly List<Weld> mWelds;

        public InsertWeldCommand(AssemblyWelding assemblyWelding, List<Weld> welds)
        {
            mWelds = new List<Weld>(welds);
        }

        public string Caption
        {
            get { return "Insert weld"; }
        }

        public void Execute()
        {
            AssemblyWelding.InsertWelds(mWelds);
        }

        public void UnExecute()
        {
            AssemblyWelding.RemoveWelds(mWelds);
        }
    }

    /// <summary>
    /// Takes welds out of their assemblies; undoing puts them back.
    /// </summary>
    public class DeleteWeldCommand : ICommand
    {
        private readonly List<Weld> mWelds;

        public DeleteWeldCommand(AssemblyWelding assemblyWelding, List<Weld> welds)
        {
            mWelds = new List<Weld>(welds);
        }

        public string Caption
        {
            get { return "Delete weld"; }
        }

        public void Execute()
        {
            AssemblyWelding.RemoveWelds(mWelds);
        }

        public void UnExecute()
        {
            AssemblyWelding.InsertWelds(mWelds);
        }
    }

    /// <summary>
    /// A weld changed in several ways at once: undoing puts back the state the memento holds,
    /// redoing the state it had when undone.
    /// </summary>
    public class ChangeWeldCommand : ICommand
    {
        private WeldMemento mOther;
        private readonly string mCaption;

        public ChangeWeldCommand(AssemblyWelding assemblyWelding, string caption, WeldMemento before)
        {
            mCaption = caption;
            mOther = before;
        }

        public string Caption
        {
            get { return mCaption; }
        }

        public void Execute()
        {
            Swap();
        }

        public void UnExecute()
        {
            Swap();
        }

        private void Swap()
        {
            var current = new WeldMemento(mOther.Weld);
            mOther.Restore();
            mOther = current;
        }
    }

    /// <summary>
    /// A change of one property of a weld, or of its paths.
    /// </summary>
    public class ModifyWeldCommand : ICommand
    {
        private readonly Weld mWeld;
        private readonly Weld.WeldLinePositionEnum mPosition;
        private readonly string mPropertyName;
        private readonly object mValue;
        private object mInverse;

        public ModifyWeldCommand(Weld weld, Weld.WeldLinePositionEnum position, string propertyName, object value)
        {
            mWeld = weld;
            mPosition = position;
            mPropertyName = propertyName;
            mValue = value;
        }

        public string Caption
        {
            get { return mPropertyName; }
        }

        /// <summary>
        /// Whether running the command changed the weld.
        /// </summary>
        public bool ValueChanged { get; private set; }

        /// <summary>
        /// Whether the weld or its paths have the property.
        /// </summary>
        internal bool PropertyFound
        {
            get { return mInverse != null; }
        }

        public void Execute()
        {
            object inverse = null;
            ValueChanged = mWeld.ModifyWeldProperty(mPosition, mPropertyName, mValue, ref inverse);
            mInverse = inverse;
        }

        public void UnExecute()
        {
            mWeld.RestoreWeldProperty(mPropertyName, mInverse);
        }
    }

    /// <summary>
    /// A change of a model's weld standard. It is made before the standard is set, so it keeps
    /// the old one.
    /// </summary>
    public class ModelWeldStandardCommand : ICommand
    {
        private readonly StruWalkerModel mModel;
        private Weld.WeldStandard mOther;

        public ModelWeldStandardCommand(StruWalkerModel model)
        {
            mModel = model;
            mOther = model.WeldStandard;
        }

        public string Caption
        {
            get { return "Change weld standard"; }
        }

        public void Execute()
        {
            Swap();
        }

        public void UnExecute()
        {
            Swap();
        }

        private void Swap()
        {
            Weld.WeldStandard current = mModel.WeldStandard;
            mModel.WeldStandard = mOther;
            mOther = current;
        }
    }

    /// <summary>
    /// What a weld was at one moment: its paths, settings, status, history and place.
    /// </summary>
    public class WeldMemento
    {
        private readonly Weld mCopy;
        private readonly Matrix4 mTransform;

        public WeldMemento(Weld weld)
        {
            Weld = weld;
            mTransform = weld.EntityTransform;
            mCopy = weld.Copy(weld.EntityTransform);
        }

        public Weld Weld { get; private set; }

        internal void Restore()
        {
            Weld.AbovePath = mCopy.AbovePath?.Copy();
            Weld.BelowPath = mCopy.BelowPath?.Copy();
            Weld.CopySettingsFrom(mCopy);
            Weld.SetHistory(mCopy.History, true);
            Weld.SetTransform(mTransform);
            Weld.UpdateSolid();
        }
    }
}
