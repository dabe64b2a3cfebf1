using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TALLENEX.Shared.Utility.Commands;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// A group of parts welded together, in the order they are fitted: the first is not welded to
    /// any part before it.
    /// </summary>
    public class PartCluster
    {
        public List<Entity> Parts { get; } = new List<Entity>();
    }

    /// <summary>
    /// A weld that cannot be made before a part is in place.
    /// </summary>
    public class Dependency
    {
        public Dependency(Weld weld, Entity part)
        {
            Weld = weld;
            Part = part;
            Active = true;
        }

        public Weld Weld { get; private set; }
        public Entity Part { get; private set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// The instance of an assembly that its part order was found on.
    /// </summary>
    public class AssemblyInstance
    {
        public AssemblyInstance(Assembly assembly)
        {
            Assembly = assembly;
        }

        public Assembly Assembly { get; private set; }
    }

    /// <summary>
    /// The order in which an assembly's parts are fitted and its welds made. It is kept as
    /// attributes of the main assembly: "Part Order" lists the clusters and "Weld Dependencies"
    /// the dependencies, and each weld gets its place in the weld order.
    /// </summary>
    public class PartOrder
    {
        internal const string PartOrderAttribute = "Part Order";
        internal const string DependencyAttribute = "Weld Dependencies";
        internal const string WeldOrderAttribute = "Weld Order";

        public enum Status
        {
            /// <summary>The assembly has no welds, so no order matters.</summary>
            NotCritical,
            /// <summary>No order is stored.</summary>
            NotCalculated,
            /// <summary>The stored order was read.</summary>
            Found
        }

        /// <summary>
        /// Attribute changes waiting for CreateCommand: owner, key and new value (null removes).
        /// </summary>
        private readonly List<Tuple<object, string, string>> mPendingChanges = new List<Tuple<object, string, string>>();

        /// <summary>
        /// Reads the stored order of the assembly into the lists. otherParts gets the parts that
        /// are in no cluster.
        /// </summary>
        public Status FindPartOrder(AssemblyWelding assemblyWelding, out AssemblyInstance assemblyInstance, List<PartCluster> clusters, List<Entity> otherParts, List<Dependency> dependencies)
        {
            Assembly assembly = assemblyWelding.CurrentAssembly;
            assemblyInstance = new AssemblyInstance(assembly);
            if (assemblyWelding.GetWeldList(assembly).Count == 0)
            {
                return Status.NotCritical;
            }

            string order;
            if (!assembly.GetAttribute(PartOrderAttribute, out order) || string.IsNullOrEmpty(order))
            {
                return Status.NotCalculated;
            }

            Dictionary<string, Entity> byId = assembly.Entities.Where(e => e.InstanceID != null).ToDictionary(e => e.InstanceID);
            clusters.Clear();
            foreach (string clusterText in order.Split(';'))
            {
                var cluster = new PartCluster();
                foreach (string id in clusterText.Split(','))
                {
                    Entity part;
                    if (byId.TryGetValue(id, out part))
                    {
                        cluster.Parts.Add(part);
                    }
                }
                if (cluster.Parts.Count > 0)
                {
                    clusters.Add(cluster);
                }
            }

            otherParts.Clear();
            otherParts.AddRange(assemblyWelding.GetAssemblyParts(assembly).Where(part => !clusters.Any(c => c.Parts.Contains(part))));

            dependencies.Clear();
            string dependencyText;
            if (assembly.GetAttribute(DependencyAttribute, out dependencyText) && !string.IsNullOrEmpty(dependencyText))
            {
                foreach (string item in dependencyText.Split(';'))
                {
                    string[] fields = item.Split(':');
                    Entity weld, part;
                    if (fields.Length == 3 && byId.TryGetValue(fields[0], out weld) && weld is Weld && byId.TryGetValue(fields[1], out part))
                    {
                        dependencies.Add(new Dependency((Weld)weld, part) { Active = fields[2] == "1" });
                    }
                }
            }
            return Status.Found;
        }

        /// <summary>
        /// Works out an order from the welds: each cluster starts from a part and takes the parts
        /// welded to those already in it, nearest first, the main part's cluster first. A weld
        /// between two secondary parts depends on the part it is made on.
        /// </summary>
        public void CalculatePartOrder(AssemblyWelding assemblyWelding, out List<PartCluster> clusters, out List<Dependency> dependencies)
        {
            Assembly assembly = assemblyWelding.CurrentAssembly;
            List<Weld> welds = assemblyWelding.GetWeldList(assembly);
            List<Entity> parts = assemblyWelding.GetAssemblyParts(assembly);
            Entity mainPart = assemblyWelding.GetMainPart(assembly);

            clusters = new List<PartCluster>();
            var placed = new HashSet<Entity>();
            var starts = new List<Entity>();
            if (mainPart != null)
            {
                starts.Add(mainPart);
            }
            starts.AddRange(parts.Where(part => part != mainPart));

            foreach (Entity start in starts)
            {
                if (placed.Contains(start) || !welds.Any(w => w.MainPart == start || w.SecondaryPart == start))
                {
                    continue;
                }
                var cluster = new PartCluster();
                var queue = new Queue<Entity>();
                queue.Enqueue(start);
                placed.Add(start);
                while (queue.Count > 0)
                {
                    Entity part = queue.Dequeue();
                    cluster.Parts.Add(part);
                    foreach (Weld weld in welds.Where(w => w.MainPart == part || w.SecondaryPart == part))
                    {
                        Entity next = weld.MainPart == part ? weld.SecondaryPart : weld.MainPart;
                        if (next != null && placed.Add(next))
                        {
                            queue.Enqueue(next);
                        }
                    }
                }
                clusters.Add(cluster);
            }

            dependencies = welds.Where(weld => weld.MainPart != mainPart && weld.MainPart != null)
                .Select(weld => new Dependency(weld, weld.MainPart)).ToList();
        }

        /// <summary>
        /// Numbers the welds in the order their secondary parts are fitted; a weld waits for the
        /// parts it depends on. The numbers are kept in each weld's weld order attribute.
        /// </summary>
        public void OrderWelds(AssemblyWelding assemblyWelding, List<PartCluster> clusters, List<Dependency> dependencies)
        {
            List<Weld> welds = assemblyWelding.GetWeldList(assemblyWelding.CurrentAssembly);
            var fitOrder = new Dictionary<Entity, int>();
            foreach (PartCluster cluster in clusters)
            {
                foreach (Entity part in cluster.Parts)
                {
                    if (!fitOrder.ContainsKey(part))
                    {
                        fitOrder.Add(part, fitOrder.Count);
                    }
                }
            }

            int Rank(Weld weld)
            {
                int rank = Math.Max(Position(weld.MainPart), Position(weld.SecondaryPart));
                foreach (Dependency dependency in dependencies.Where(d => d.Active && d.Weld == weld))
                {
                    rank = Math.Max(rank, Position(dependency.Part));
                }
                return rank;
            }
            int Position(Entity part)
            {
                int position;
                return part != null && fitOrder.TryGetValue(part, out position) ? position : fitOrder.Count;
            }

            AssemblyWelding.EnsureAttributeDefinition(assemblyWelding.CurrentAssembly.ParentModel, WeldOrderAttribute);
            int index = 0;
            foreach (Weld weld in welds.OrderBy(Rank))
            {
                weld.SetAttribute(WeldOrderAttribute, index.ToString(CultureInfo.InvariantCulture));
                index++;
            }
        }

        /// <summary>
        /// Marks the stored order of the assembly and of its welds for removal. The change is made
        /// by the command CreateCommand returns.
        /// </summary>
        public void ClearAllAttributes(AssemblyWelding assemblyWelding)
        {
            Assembly assembly = assemblyWelding.CurrentAssembly;
            mPendingChanges.Add(Tuple.Create((object)assembly, PartOrderAttribute, (string)null));
            mPendingChanges.Add(Tuple.Create((object)assembly, DependencyAttribute, (string)null));
            foreach (Weld weld in assemblyWelding.GetWeldList(assembly))
            {
                mPendingChanges.Add(Tuple.Create((object)weld, WeldOrderAttribute, (string)null));
            }
        }

        /// <summary>
        /// A command that makes the marked changes; null when there are none.
        /// </summary>
        public ICommand CreateCommand(string caption)
        {
            return mPendingChanges.Count == 0 ? null : new AttributeChangeCommand(caption, mPendingChanges);
        }

        /// <summary>
        /// Sets or removes string attributes of assemblies and entities, and puts the old values
        /// back when undone.
        /// </summary>
        private class AttributeChangeCommand : ICommand
        {
            private readonly List<Tuple<object, string, string>> mChanges;
            private readonly List<Tuple<object, string, string>> mOldValues = new List<Tuple<object, string, string>>();

            public AttributeChangeCommand(string caption, IEnumerable<Tuple<object, string, string>> changes)
            {
                Caption = caption;
                mChanges = changes.ToList();
            }

            public string Caption { get; private set; }

            public void Execute()
            {
                mOldValues.Clear();
                foreach (Tuple<object, string, string> change in mChanges)
                {
                    mOldValues.Add(Tuple.Create(change.Item1, change.Item2, Get(change.Item1, change.Item2)));
                    Set(change.Item1, change.Item2, change.Item3);
                }
            }

            public void UnExecute()
            {
                for (int i = mOldValues.Count - 1; i >= 0; i--)
                {
                    Set(mOldValues[i].Item1, mOldValues[i].Item2, mOldValues[i].Item3);
                }
            }

            private static string Get(object owner, string key)
            {
                string value;
                bool found = owner is Assembly ? ((Assembly)owner).GetAttribute(key, out value) : ((Entity)owner).GetAttribute(key, out value);
                return found ? value : null;
            }

            private static void Set(object owner, string key, string value)
            {
                var assembly = owner as Assembly;
                var entity = owner as Entity;
                if (value == null && Get(owner, key) == null)
                {
                    return;
                }
                if (value == null)
                {
                    if (assembly != null) assembly.RemoveAttribute(key); else entity.RemoveAttribute(key);
                }
                else
                {
                    AssemblyWelding.EnsureAttributeDefinition(assembly != null ? assembly.ParentModel : entity.ParentModel, key);
                    if (assembly != null) assembly.SetAttribute(key, value); else entity.SetAttribute(key, value);
                }
            }
        }
    }
}
