using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Profiles;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Utility.Commands;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// The welds of one assembly, and of the other assemblies of the model with the same mark:
    /// creating, listing, changing, inserting and removing them. Changes go through the command
    /// manager so that they can be undone.
    /// </summary>
    public class AssemblyWelding
    {
        private const string AssemblyMarkAttribute = "Assembly Number";

        public AssemblyWelding(Assembly assembly)
        {
            CurrentAssembly = assembly;
            CommandManager = new CommandManager();
        }

        public Assembly CurrentAssembly { get; private set; }

        public CommandManager CommandManager { get; private set; }

        /// <summary>
        /// The assemblies of the model with this assembly's mark, this one included. An assembly
        /// without a mark is its only instance.
        /// </summary>
        public List<Assembly> AllInstances
        {
            get
            {
                string mark;
                if (!CurrentAssembly.GetAttribute(AssemblyMarkAttribute, out mark) || string.IsNullOrEmpty(mark))
                {
                    return new List<Assembly> { CurrentAssembly };
                }
                var instances = CurrentAssembly.ParentModel.Assemblies.Where(assembly =>
                {
                    string otherMark;
                    return assembly.GetAttribute(AssemblyMarkAttribute, out otherMark) && otherMark == mark;
                }).ToList();
                if (!instances.Contains(CurrentAssembly))
                {
                    instances.Insert(0, CurrentAssembly);
                }
                return instances;
            }
        }

        public List<Weld> GetWeldList(Assembly assembly)
        {
            return assembly.Entities.OfType<Weld>().ToList();
        }

        /// <summary>
        /// The parts of the assembly: everything but its welds.
        /// </summary>
        public List<Entity> GetAssemblyParts(Assembly assembly)
        {
            return assembly.Entities.Where(entity => !(entity is Weld)).ToList();
        }

        /// <summary>
        /// The parts of the assembly being welded, which the tools let the user pick from.
        /// </summary>
        public List<Entity> GetTemplateAssemblyParts()
        {
            return GetAssemblyParts(CurrentAssembly);
        }

        /// <summary>
        /// The part that the "Main Part Number" attribute names; failing that the main part of the
        /// first weld, and failing that the first part that is not a weld.
        /// </summary>
        public Entity GetMainPart(Assembly assembly)
        {
            string mainPartName;
            if (assembly.GetAttribute("Main Part Number", out mainPartName))
            {
                foreach (Entity entity in assembly.Entities)
                {
                    string partNumber;
                    if (entity.GetAttribute("Part Number", out partNumber) && partNumber == mainPartName)
                    {
                        return entity;
                    }
                }
            }
            Weld firstWeld = assembly.Entities.OfType<Weld>().FirstOrDefault();
            if (firstWeld != null)
            {
                return firstWeld.MainPart;
            }
            return assembly.Entities.FirstOrDefault(entity => !(entity is Weld));
        }

        /// <summary>
        /// The kind of section of a part, by its profile: I, U, T or CHS; empty when it has none.
        /// </summary>
        public string GetPartSectionType(Entity part)
        {
            Profile profile = Profile.GetEntityProfile(part);
            return profile == null ? string.Empty : profile.Shape.ToString();
        }

        /// <summary>
        /// The thickness a weld on the part must suit: the flange of an I, U or T section, the
        /// wall of a tube, or for other parts the smallest extent of the part.
        /// </summary>
        public Length? GetPartThickness(Entity part)
        {
            Profile profile = Profile.GetEntityProfile(part);
            if (profile is IProfile)
            {
                return (Length)((IProfile)profile).FlangeThickness;
            }
            if (profile is UProfile)
            {
                return (Length)((UProfile)profile).FlangeThickness;
            }
            if (profile is TProfile)
            {
                return (Length)((TProfile)profile).FlangeThickness;
            }
            if (profile is CHSProfile)
            {
                return (Length)((CHSProfile)profile).Thickness;
            }
            if (part.Body == null)
            {
                return null;
            }
            Box box = part.Body.GetBoundingBox(Matrix4.Identity);
            double thickness = Math.Min(box.Size.X, Math.Min(box.Size.Y, box.Size.Z));
            return (Length)(thickness / part.ParentModel.ModelScale.X);
        }

        /// <summary>
        /// Makes a weld between two parts along the segment (in model space) and adds it to the
        /// assembly as an undoable step. Returns false when the parts do not meet along it.
        /// </summary>
        public bool CreateWeld(Entity mainPart, Entity secondaryPart, Segment3 segment, WeldInputData inputData)
        {
            Weld weld = Weld.CreateWeld(mainPart.ParentModel, mainPart, secondaryPart, new CoordinateSystem(), inputData,
                new[] { segment.StartPoint, segment.EndPoint }, false);
            if (weld.HasError(Weld.WeldStatusEnum.NoPartContact))
            {
                return false;
            }
            weld.SetHistory(Weld.WeldHistoryEnum.Inserted, true);
            CommandManager.StoreAndExecute(new InsertWeldCommand(this, new List<Weld> { weld }));
            return true;
        }

        /// <summary>
        /// Changes a property on each weld, each change a step of the command manager.
        /// </summary>
        public bool BatchEdit(List<Weld> welds, Weld.WeldLinePositionEnum? position, string propertyName, object value)
        {
            bool success = true;
            foreach (Weld weld in welds)
            {
                success = ModifyWeldProperty(weld, position ?? Weld.WeldLinePositionEnum.Both, propertyName, value) && success;
            }
            return success;
        }

        /// <summary>
        /// Changes a property of the weld, or of its paths at position, as a step of the command
        /// manager. Returns false when the weld has no such property.
        /// </summary>
        public bool ModifyWeldProperty(Weld weld, Weld.WeldLinePositionEnum position, string propertyName, object value)
        {
            var command = new ModifyWeldCommand(weld, position, propertyName, value);
            CommandManager.StoreAndExecute(command);
            return command.PropertyFound;
        }

        /// <summary>
        /// Puts the welds into the assemblies and models of their main parts.
        /// </summary>
        public static void InsertWelds(IEnumerable<Weld> welds)
        {
            foreach (Weld weld in welds)
            {
                Assembly assembly = weld.ParentAssembly ?? weld.MainPart.ParentAssembly;
                if (assembly != null && !assembly.Entities.Contains(weld))
                {
                    assembly.AddEntity(weld);
                }
                if (!weld.ParentModel.Entities.Contains(weld))
                {
                    weld.ParentModel.AddEntity(weld);
                }
            }
        }

        /// <summary>
        /// Takes the weld out of its assembly and model.
        /// </summary>
        public static void RemoveWeld(Weld weld)
        {
            Assembly assembly = weld.ParentAssembly;
            if (assembly != null)
            {
                assembly.RemoveEntity(weld);
                // The weld keeps its assembly so that it can be put back.
                weld.ParentAssembly = assembly;
            }
            weld.ParentModel.RemoveEntities(new[] { weld });
        }

        /// <summary>
        /// Adds a string attribute to the model's definitions when it has none of that name.
        /// </summary>
        internal static void EnsureAttributeDefinition(StruWalkerModel model, string key)
        {
            if (model.GetAttributeDefinition(key) == null)
            {
                model.AddAttributeDefinition(key, typeof(string));
            }
        }

        public static void RemoveWelds(IEnumerable<Weld> welds)
        {
            foreach (Weld weld in welds.ToList())
            {
                RemoveWeld(weld);
            }
        }
    }
}
