/*
 * Repairs flagged weld problems in assemblies and packages every change as one undoable command.
 * FixAssemblies runs FixAssembly over each instance of each assembly. FixAssembly passes each
 * compatible weld through the fixes switched on in the constructor, then trims clashes and
 * isolates edge welds on a reread weld list. The fixes edit welds in place and also record their
 * work in shared state: welds inserted, welds removed, and a memento of each changed weld, which
 * PreModifyWeld takes before the first edit. CreateCommand builds its result from that recorded
 * state, so it is meant to be called after FixAssemblies, and it returns null when nothing was
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Profiles;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Utility.Commands;

namespace TALLENEX.Applications.StruWalker.Controls.Welding {
    /// <summary>
    /// Nothing in the class clears its records, so inserted, removed and changed welds accumulate
    /// across repeated calls to FixAssemblies on the same instance.
    /// </summary>
    public class WeldFixer {
        /// <summary>
        /// Each flag switches on one fix in FixAssembly; they are set once at construction and read
        /// for every weld.
        /// </summary>
        private readonly bool mClearWarnings;
        private readonly bool mInsertMissing;
        private readonly bool mFixOverlap;
        private readonly bool mMergeMultiple;
        private readonly bool mFilletEdges;
        private readonly bool mTrimClash;
        private readonly bool mNoPartContact;
        private readonly bool mIncompleteWelds;
        private readonly bool mFlangeWebSize;
        private readonly bool mMalformedWeldParameters;

        /// <summary>
        /// Rules table given to WeldBatchEditor.ByThicknessRule to size inserted welds;
        /// FixIncompleteWeld skips sizing when it is null, while FixMissingWeld passes it on as it
        /// is.
        /// </summary>
        private readonly DataTable mThicknessData;
        /// <summary>
        /// Welds taken out of the model; later passes and merge searches skip any weld in this
        /// list, and CreateCommand turns it into one delete command.
        /// </summary>
        private readonly List<Weld> mRemovedWelds = new List<Weld>();
        /// <summary>
        /// Welds added by the fixes, turned into one insert command by CreateCommand.
        /// </summary>
        private readonly List<Weld> mInsertedWelds = new List<Weld>();
        /// <summary>
        /// Maps each edited weld to its state before its first edit; PreModifyWeld adds an entry
        /// only once, and fixes remove the entry again when they leave the weld unchanged or delete
        /// it.
        /// </summary>
        private readonly Dictionary<Weld, WeldMemento> mChangedWelds = new Dictionary<Weld, WeldMemento>();

        /// <summary>
        /// Part-order clear commands that FixAssemblies has already executed; CreateCommand puts
        /// them first in the compound command.
        /// </summary>
        private readonly List<ICommand> mClearPartOrderCommands = new List<ICommand>();

        public WeldFixer(
            bool clearWarnings,
            bool insertMissing,
            bool removeOverlap,
            bool mergeMultiple,
            bool filletEdges,
            bool trimClash,
            bool noPartContact,
            bool incompleteWelds,
            bool flangeWebSize,
            DataTable thicknessData,
            bool malformedWeldParameters)
        {
            // Starts empty and is filled by FixAssemblies, once per assembly that had any fix
            // applied.
            this.ModifiedAssemblies = new List<Assembly>();

            this.mClearWarnings = clearWarnings;
            this.mInsertMissing = insertMissing;
            // The removeOverlap argument drives the overlap fix flag.
            this.mFixOverlap = removeOverlap;
            this.mMergeMultiple = mergeMultiple;
            this.mFilletEdges = filletEdges;
            this.mTrimClash = trimClash;
            this.mNoPartContact = noPartContact;
            this.mIncompleteWelds = incompleteWelds;
            this.mFlangeWebSize = flangeWebSize;
            this.mThicknessData = thicknessData;
            this.mMalformedWeldParameters = malformedWeldParameters;
        }

        /// <summary>
        /// Assemblies in which at least one instance was changed, each listed once, in the order
        /// processed.
        /// </summary>
        public List<Assembly> ModifiedAssemblies { get; private set; }

        /// <summary>
        /// Builds the result in a fixed order: part-order clears, then one insert command, then one
        /// delete command, then one change command per recorded memento.
        /// </summary>
        public ICommand CreateCommand() {

            // Copies the stored list so adding the other commands does not alter it.
            var toExecute = new List<ICommand>(this.mClearPartOrderCommands);
            if (this.mInsertedWelds.Count > 0) {
                // One command covers all inserted welds together.
                toExecute.Add(new InsertWeldCommand(null, this.mInsertedWelds));
            }

            if (this.mRemovedWelds.Count > 0) {
                toExecute.Add(new DeleteWeldCommand(null, this.mRemovedWelds));
            }

            // One change command for each weld recorded by PreModifyWeld and still present in the
            // map.
            foreach (var changedWeld in this.mChangedWelds) {
                toExecute.Add(new ChangeWeldCommand(null, string.Empty, changedWeld.Value));
            }

            // Null rather than an empty compound command tells the caller that no fix changed
            // anything.
            if (toExecute.Count == 0) {
                return null;
            }

            return new CompoundCommand(TALLENEX.Shared.StruCad.StruCadSystemStrings.WeldAutoFixCaption, toExecute);
        }

        /// <summary>
        /// For each assembly every instance is fixed in turn; the first instance that reports a
        /// change adds the assembly to ModifiedAssemblies and clears its part order, and later
        /// changes in the same assembly go straight on to the next instance.
        /// </summary>
        public void FixAssemblies(IEnumerable<Assembly> assemblies) {
            foreach (var assembly in assemblies) {
                var assemblyWelding = new AssemblyWelding(assembly);

                var modified = false;
                foreach (var assemblyInstance in assemblyWelding.AllInstances) {
                    // FixAssembly is called before the modified test, so every instance is fixed
                    // even after the assembly has been marked.
                    if (!this.FixAssembly(assemblyWelding, assemblyInstance)) { continue; }

                    if (modified) { continue; }
                    modified = true;

                    this.ModifiedAssemblies.Add(assembly);
                    //Part order only stored on main assembly
                    var clearPartOrder = new PartOrder();
                    // Clears the part-order attributes for the whole assembly welding, not for a
                    // single instance.
                    clearPartOrder.ClearAllAttributes(assemblyWelding);
                    var clearCommand = clearPartOrder.CreateCommand(string.Empty);
                    if (null != clearCommand) {
                        // The clear command is executed here at once and also kept so
                        // CreateCommand can include it; a null command means there was nothing to
                        // clear.
                        clearCommand.Execute();
                        this.mClearPartOrderCommands.Add(clearCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Records the weld's state the first time it is about to change. Returns true if it had
        /// already been recorded and false if this call created the memento; callers use false to
        /// know they may remove the entry again when their edit turns out to change nothing.
        /// </summary>
        private bool PreModifyWeld(Weld weld) {
            if (this.mChangedWelds.ContainsKey(weld)) {
                return true;
            } else {
                this.mChangedWelds.Add(weld, new WeldMemento(weld));
                return false;
            }
        }

        /// <summary>
        /// Runs the enabled fixes on one assembly instance and returns whether any of them reported
        /// a change.
        /// </summary>
        internal bool FixAssembly(AssemblyWelding assemblyWelding, Assembly assembly) {
            var modified = false;

            var welds = assemblyWelding.GetWeldList(assembly);
            var parts = assemblyWelding.GetAssemblyParts(assembly);
            // Part solids built by TrimClashes are cached here and shared by every weld of this
            // instance.
            var solidCache = new Dictionary<Entity, BrepSolid>();

            // Only welds accepted for check-and-fix reach the per-weld fixes; the later passes
            // work on an unfiltered list.
            welds = welds.Where(x => x.IsCompatibleWithCheckAndFix()).ToList();

            // Fixes run in this order for each weld; a weld removed by an earlier fix, in this
            // weld's turn or an earlier one, is skipped.
            foreach (var weld in welds) {
                if (this.mRemovedWelds.Contains(weld)) { continue; }
                if (this.mClearWarnings) {
                    // The call stands before || so it runs even when modified is already true;
                    // swapping the operands would skip every fix after the first success.
                    modified = this.ClearWeldWarnings(weld) || modified;
                }

                if (this.mFlangeWebSize) {
                    modified = this.SwapFlangeWebWeldSizes(weld, assemblyWelding) || modified;
                }

                if (this.mMalformedWeldParameters) {
                    modified = this.FixMalformedWeldParameters(weld, assemblyWelding) || modified;
                }

                if (this.mIncompleteWelds) {
                    modified = this.FixIncompleteWeld(weld, assemblyWelding) || modified;
                }

                if (this.mInsertMissing) {
                    modified = this.FixMissingWeld(weld, assemblyWelding) || modified;
                }

                if (this.mFixOverlap) {
                    // Gets the filtered list, which is not refreshed inside this loop, so it still
                    // holds welds removed by earlier fixes.
                    modified = this.FixOverlappingWelds(weld, welds) || modified;
                }

                if (this.mNoPartContact) {
                    modified = this.FixNoPartContact(weld, assemblyWelding) || modified;
                }

                if (this.mMergeMultiple) {
                    modified = this.MergeMultipleWelds(weld, welds) || modified;
                }

                if (this.mFilletEdges) {
                    modified = this.FixFilletOnEdgeWeld(weld) || modified;
                }
            }

            // Reread after the fixes above, which may have inserted or removed welds.
            welds = assemblyWelding.GetWeldList(assembly);
            // Clash trimming runs over all welds before the second edge pass, so edge legs are
            // isolated on already trimmed paths.
            foreach (var weld in welds) {
                if (this.mRemovedWelds.Contains(weld)) { continue; }
                if (this.mTrimClash) {
                    modified = this.TrimClashes(weld, parts, solidCache) || modified;
                }
            }

            // Second edge-weld pass over the reread list, reaching welds inserted or reshaped by
            // the earlier fixes and by trimming.
            foreach (var weld in welds) {
                if (this.mRemovedWelds.Contains(weld)) { continue; }
                if (this.mFilletEdges) {
                    modified = this.FixFilletOnEdgeWeld(weld) || modified;
                }
            }

            return modified;
        }

        /// <summary>
        /// Tries to replace several welds joining the same main and secondary part with one around
        /// weld held on this weld. Candidates must match this weld's parameters and path parameters
        /// apart from effective throat; their legs are pooled in world space, touching arcs are
        /// joined, and a test around weld is created. The merge only goes ahead if the test weld's
        /// legs match the pooled legs one to one within 0.1, otherwise all welds are left as they
        /// were.
        /// </summary>
        private bool MergeMultipleWelds(Weld weld, IEnumerable<Weld> allWelds) {
            // An around weld is already a single closed weld and is not merged.
            if (weld.Around) {
                return false;
            }

            //Get weld path with correct sizing
            if (weld.ArrowSidePath != null && weld.OtherSidePath != null) {
                // Arrow and other side must agree on everything except effective throat; the
                // throat is copied across for the comparison and restored on both outcomes, so the
                // weld is not changed by the test.
                var oldThroat = weld.OtherSidePath.EffectiveThroat;
                weld.OtherSidePath.EffectiveThroat = weld.ArrowSidePath.EffectiveThroat;
                if (!weld.ArrowSidePath.ParametersMatch(weld.OtherSidePath)) {
                    weld.OtherSidePath.EffectiveThroat = oldThroat;
                    return false;
                }

                weld.OtherSidePath.EffectiveThroat = oldThroat;
            }

            var paths = new List<WeldPath>();
            if (weld.ArrowSidePath != null) {
                paths.Add(weld.ArrowSidePath);
            }

            if (weld.OtherSidePath != null) {
                paths.Add(weld.OtherSidePath);
            }

            if (paths.Count == 0) {
                return false;
            }

            // The first present path, the arrow side when it exists, supplies the throat used to
            // compare candidates.
            var firstPath = paths.First();

            var toMerge = new List<Weld>();

            //Get welds to merge
            foreach (var other in allWelds) {
                // Skips this weld, around welds, already removed welds, and welds between other
                // parts or with differing weld parameters.
                if (weld == other || other.Around || this.mRemovedWelds.Contains(other)) { continue; }
                if (weld.MainPart != other.MainPart || weld.SecondaryPart != other.SecondaryPart) { continue; }
                if (!weld.ParametersMatch(other)) { continue; }
                WeldPath otherArrowPath = null;
                WeldPath otherOtherPath = null;
                Length? inflationArrowSide = null, inflationOtherSide = null;

                // Each candidate path takes the test throat for the comparison and gets its own
                // throat back after it, so candidates are compared without regard to throat.
                if (other.ArrowSidePath != null) {
                    otherArrowPath = other.ArrowSidePath;
                    inflationArrowSide = other.ArrowSidePath.EffectiveThroat; //Save the current effective throat
                    other.ArrowSidePath.EffectiveThroat = paths.First().EffectiveThroat; //Set effective throat to test weld
                }

                if (other.OtherSidePath != null) {
                    otherOtherPath = other.OtherSidePath;
                    inflationOtherSide = other.OtherSidePath.EffectiveThroat; //Save the current effective throat
                    other.OtherSidePath.EffectiveThroat = paths.First().EffectiveThroat; //Set effective throat to test weld
                }

                // A candidate qualifies when each path it has matches firstPath; a missing path
                // counts as a match.
                if (otherArrowPath == null || otherArrowPath.ParametersMatch(firstPath)) {
                    if (otherOtherPath == null || otherOtherPath.ParametersMatch(firstPath)) {
                        toMerge.Add(other);
                    }
                }

                if (inflationArrowSide != null) {
                    other.ArrowSidePath.EffectiveThroat = inflationArrowSide.Value;
                }

                if (inflationOtherSide != null) {
                    other.OtherSidePath.EffectiveThroat = inflationOtherSide.Value;
                }
            }

            // With no qualifying candidate there is nothing to merge.
            if (toMerge.Count <= 0) {
                return false;
            }

            // This weld joins the pool so its own legs are part of the merged outline.
            toMerge.Add(weld);

            //Combine the weld legs
            var allWeldLegs = new List<WeldLeg>();
            // Copies are moved into world space so legs from welds with different entity
            // transforms can be compared and joined; the welds' own paths stay untouched.
            foreach (var toCombine in toMerge) {
                if (null != toCombine.ArrowSidePath) {
                    var pathArrowSide = toCombine.ArrowSidePath.Copy();
                    pathArrowSide.Transform(toCombine.EntityTransform);
                    allWeldLegs.AddRange(pathArrowSide.WeldLegs);
                }

                if (null != toCombine.OtherSidePath) {
                    var pathOtherSide = toCombine.OtherSidePath.Copy();
                    pathOtherSide.Transform(toCombine.EntityTransform);
                    allWeldLegs.AddRange(pathOtherSide.WeldLegs);
                }
            }

            // Arc legs are pulled out of the pool so split arcs can be joined; straight legs stay
            // as they are.
            var arcLegs = new List<ArcWeldLeg>();
            foreach (var leg in allWeldLegs) {
                if (leg is ArcWeldLeg) {
                    arcLegs.Add(leg as ArcWeldLeg);
                }
            }

            arcLegs.ForEach(leg => allWeldLegs.Remove(leg));

            var arraArcLegs = arcLegs.ToArray();
            // Joins pairs of arcs with the same centre and direction where one ends where the
            // other starts. Example: arc A from P to Q and arc B from Q to R give, at i = A and j
            // = B, B.Start equal to A.End, so a new arc from P to R is added and both slots are
            // nulled. Each arc joins at most once, and an arc with no partner goes back into the
            // pool unchanged.
            for (var i = 0; i < arraArcLegs.Length; i++) {
                if (null != arraArcLegs[i]) {
                    // j starts at i, so an arc whose start and end coincide is paired with itself
                    // and added as one new arc with the same ends.
                    for (var j = i; j < arraArcLegs.Length; j++) {
                        if (null == arraArcLegs[j]) { continue; }
                        if (arraArcLegs[i].Centre != arraArcLegs[j].Centre || arraArcLegs[i].Clockwise != arraArcLegs[j].Clockwise) { continue; }
                        if (arraArcLegs[i].StartVertex.Position == arraArcLegs[j].EndVertex.Position) {
                            allWeldLegs.Add(new ArcWeldLeg(arraArcLegs[j].StartVertex, arraArcLegs[i].EndVertex, arraArcLegs[i].Centre, arraArcLegs[i].Clockwise));
                            arraArcLegs[i] = null;
                            arraArcLegs[j] = null;
                            break;
                        }

                        if (arraArcLegs[j].StartVertex.Position == arraArcLegs[i].EndVertex.Position) {
                            allWeldLegs.Add(new ArcWeldLeg(arraArcLegs[i].StartVertex, arraArcLegs[j].EndVertex, arraArcLegs[i].Centre, arraArcLegs[i].Clockwise));
                            arraArcLegs[i] = null;
                            arraArcLegs[j] = null;
                            break;
                        }
                    }

                    if (null != arraArcLegs[i]) {
                        allWeldLegs.Add(arraArcLegs[i]);
                    }
                }
            }

            // Keeps the First calls below from running on an empty pool.
            if (allWeldLegs.Count <= 0) {
                return false;
            }

            //Create new weld
            var inputData = new WeldInputData(weld);
            if (null == inputData.Above && null != inputData.Below) {
                inputData.Above = inputData.Below;
                inputData.Below = null;
            }

            if (null != inputData.Above) {
                inputData.Above.EffectiveThroat = Length.Zero;
            }

            inputData.Around = true;
            //Use inputPoints extremities
            var inputPoints = new[] {
                allWeldLegs.First().StartVertex.Position,
                allWeldLegs.First().EndVertex.Position
            };
            // Created with an identity coordinate system, so its paths are placed by its own
            // entity transform, which is applied below to reach world space.
            var testWeld = Weld.CreateWeld(weld.ParentModel, weld.MainPart, weld.SecondaryPart, new CoordinateSystem(), inputData, inputPoints, false);

            //Compare the testWeld lines with where they should be
            var inflatedWeld = testWeld.Copy(Matrix4.Identity);
            // The copy is transformed so testWeld's own paths stay local, since they are handed to
            // this weld below.
            inflatedWeld.TransformPaths(testWeld.EntityTransform);
            var inflatedWeldLegs = inflatedWeld.GetWeldLegs();
            // A different leg count means the around weld does not trace the pooled outline, so
            // nothing is merged.
            if (inflatedWeldLegs.Count != allWeldLegs.Count) {
                return false;
            }

            // Each created leg must match a distinct pooled leg within 0.1; a matched leg is
            // removed from the pool so it cannot also satisfy another created leg.
            foreach (var leg in inflatedWeldLegs) {
                WeldLeg correspondingLeg = null;
                foreach (var checkLeg in allWeldLegs) {
                    if (checkLeg.IsEqual(leg, Matrix4.Identity, 0.1)) {
                        correspondingLeg = checkLeg;
                        break;
                    }
                }

                if (null == correspondingLeg) {
                    return false;
                }

                allWeldLegs.Remove(correspondingLeg);
            }

            //Update the new weld
            this.PreModifyWeld(weld);
            // The kept weld is taken out of the list so only the other welds are deleted.
            toMerge.Remove(weld);
            Matrix4 inverseTransform;
            weld.EntityTransform.GetInverseAffine(out inverseTransform);
            // Maps from the test weld's frame to this weld's local frame: first to world space by
            // testWeld's transform, then to local space by this weld's inverse.
            var finalTransform = inverseTransform * testWeld.EntityTransform;
            testWeld.ArrowSidePath.Transform(finalTransform);
            weld.Status = testWeld.Status;
            weld.ArrowSidePath = testWeld.ArrowSidePath;
            // The merged around weld keeps only an arrow side path.
            weld.OtherSidePath = null;
            weld.Around = true;
            weld.UpdateSolid();

            // Merged welds go into mRemovedWelds so later passes and later merge searches skip
            // them.
            AssemblyWelding.RemoveWelds(toMerge);
            this.mRemovedWelds.AddRange(toMerge);
            return true;
        }

        /// <summary>
        /// When a fillet path contains edge legs, WeldCalculator.IsolateEdgeWeldLegs fills
        /// edgeWelds and reports success; the new edge welds are inserted and recorded, and this
        /// weld is marked modified. If isolation fails the weld is deleted and its memento dropped.
        /// Returns true whenever the error was present.
        /// </summary>
        private bool FixFilletOnEdgeWeld(Weld weld) {
            if (weld.HasError(Weld.WeldStatusEnum.FilletWeldPathContainsEdgeWelds)) {
                this.PreModifyWeld(weld);

                var edgeWelds = new List<Weld>();
                if (WeldCalculator.IsolateEdgeWeldLegs(weld, edgeWelds)) {
                    AssemblyWelding.InsertWelds(edgeWelds);
                    this.mInsertedWelds.AddRange(edgeWelds);
                    // New edge welds are marked inserted and the source weld modified, which the
                    // overlap fix reads to decide which weld to keep.
                    edgeWelds.ForEach(edgeWeld => edgeWeld.SetHistory(Weld.WeldHistoryEnum.Inserted, false));
                    weld.SetHistory(Weld.WeldHistoryEnum.Modified, false);
                } else {
                    AssemblyWelding.RemoveWeld(weld);
                    this.mRemovedWelds.Add(weld);
                    this.mChangedWelds.Remove(weld);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears only the flags returned by GetWarnings and reports true when there were any.
        /// </summary>
        private bool ClearWeldWarnings(Weld weld) {
            if (weld.HasAnyWarnings()) {
                this.PreModifyWeld(weld);

                var errors = weld.GetWarnings();
                weld.ClearError(errors);
                return true;
            }

            return false;
        }

        /// <summary>
        /// For a weld flagged as overlapping, clips each overlapping weld against it. This weld is
        /// kept and the other clipped, except when this weld was not inserted and the other was, in
        /// which case the inserted weld is kept and this one is clipped. Returns true whenever the
        /// error was present.
        /// </summary>
        private bool FixOverlappingWelds(Weld weld, IEnumerable<Weld> allWelds) {
            if (weld.HasError(Weld.WeldStatusEnum.HasOverlappingWeld)) {
                // Holds whether a memento already existed, so the entry is only dropped below if
                // this call created it.
                var modified = this.PreModifyWeld(weld);

                //Fix overlapping welds
                var success = true;
                foreach (var other in allWelds) {
                    if (weld == other || !WeldChecker.WeldsOverlap(weld, other)) { continue; }

                    success = weld.History != Weld.WeldHistoryEnum.Inserted && other.History == Weld.WeldHistoryEnum.Inserted ? 
                        this.FixOverlappingWelds(other, weld) : 
                        this.FixOverlappingWelds(weld, other);
                }

                // On success the overlap flag is cleared; otherwise a memento created by this call
                // is dropped.
                if (success) {
                    weld.ClearError(Weld.WeldStatusEnum.HasOverlappingWeld);
                } else if (!modified) {
                    this.mChangedWelds.Remove(weld); //No changes
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Clips weldToClip where it overlaps weldToPreserve and reports whether the two still
        /// overlap afterwards. A clipped weld with no legs left is deleted; when nothing was
        /// clipped, a memento this call created is dropped.
        /// </summary>
        private bool FixOverlappingWelds(Weld weldToPreserve, Weld weldToClip) {
            var result = true; //Result is false if there are still overlaps in the end
            var modified = this.PreModifyWeld(weldToClip);
            if (RemoveOverlap(weldToPreserve, weldToClip)) {
                weldToClip.UpdateSolid();

                if (weldToClip.GetWeldLegs().Count == 0) {
                    AssemblyWelding.RemoveWeld(weldToClip);
                    this.mRemovedWelds.Add(weldToClip);
                }
            } else if (!modified) {
                this.mChangedWelds.Remove(weldToClip); //No changes
            }

            if (result && WeldChecker.WeldsOverlap(weldToPreserve, weldToClip)) {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Pairs every path of one weld with every path of the other, four combinations, clipping
        /// only the second weld's paths; welds whose weld parameters differ are left as they are.
        /// </summary>
        private static bool RemoveOverlap(Weld weld, Weld other) {
            var changed = false;
            if (weld.ParametersMatch(other)) {
                changed = RemoveOverlap(weld.ArrowSidePath, other.ArrowSidePath, weld.EntityTransform, other.EntityTransform) || changed;
                changed = RemoveOverlap(weld.ArrowSidePath, other.OtherSidePath, weld.EntityTransform, other.EntityTransform) || changed;
                changed = RemoveOverlap(weld.OtherSidePath, other.ArrowSidePath, weld.EntityTransform, other.EntityTransform) || changed;
                changed = RemoveOverlap(weld.OtherSidePath, other.OtherSidePath, weld.EntityTransform, other.EntityTransform) || changed;
                if (changed) {
                    // Only the clipped weld is marked modified.
                    other.SetHistory(Weld.WeldHistoryEnum.Modified, false);
                }
            }

            return changed;
        }

        private static bool RemoveOverlap(WeldPath weldPath1, WeldPath weldPath2, Matrix4 transform1, Matrix4 transform2) {
            // A missing path on either side or differing path parameters means no clip.
            if (null == weldPath1 || null == weldPath2 || !weldPath1.ParametersMatch(weldPath2)) { return false; }

            var modified = false;

            // The first path's legs are moved into world space once; the second path's legs are
            // moved one at a time below.
            var transformedWeldPath1Legs = new List<Segment3>();
            foreach (var leg in weldPath1.WeldLegs) {
                transformedWeldPath1Legs.Add(transform1 * leg.LineSegment);
            }

            // Iterates over a copy because legs are removed from and inserted into
            // weldPath2.WeldLegs inside the loop.
            foreach (var leg in new List<WeldLeg>(weldPath2.WeldLegs)) {
                var transformedLegLine = transform2 * leg.LineSegment;

                foreach (var checkLine in transformedWeldPath1Legs) {
                    var intersection = checkLine.IntersectionWith(transformedLegLine, WeldCalculatorBase.DistanceTolerance, WeldCalculatorBase.AngularTolerance);
                    // Crossing or touching legs whose shared part is no longer than the distance
                    // tolerance do not count as overlapping.
                    if (null == intersection || intersection.Value.Length <= WeldCalculatorBase.DistanceTolerance) { continue; }

                    // The overlapped leg is dropped whole; only straight legs get their remaining
                    // pieces back.
                    weldPath2.WeldLegs.Remove(leg);
                    modified = true;

                    if (leg.IsArc) {
                        // An overlapped arc leg is dropped without re-inserting any remainder.
                        continue;
                    }

                    Matrix4 localToLocal;
                    // Inverse of the second weld's transform, used to bring world-space pieces
                    // back to the path's local space.
                    transform2.GetInverseAffine(out localToLocal);

                    // Example: a leg from 0 to 100 along x overlapped by a check line from 60 to
                    // 150 leaves 0 to 60, which is inserted as a trimmed leg based on the original
                    // leg.
                    var subtraction = transformedLegLine.Subtract(checkLine, WeldCalculatorBase.DistanceTolerance, WeldCalculatorBase.AngularTolerance);
                    if (null == subtraction) { continue; }

                    foreach (var seg in subtraction) {
                        weldPath2.InsertTrimmedLeg(leg, localToLocal * seg.StartPoint, localToLocal * seg.EndPoint);
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Trims both paths of the weld against one part solid; a path with no legs left is set to
        /// null, and the weld is marked modified and its solid rebuilt only if a leg changed.
        /// </summary>
        private static bool TrimClash(Weld weld, BrepSolid partSolid) {
            var modified = false;
            if (null != weld.ArrowSidePath) {
                modified = TrimClash(weld.ArrowSidePath, weld.EntityTransform, partSolid);
                if (weld.ArrowSidePath.WeldLegs.Count == 0) {
                    weld.ArrowSidePath = null;
                }
            }

            if (null != weld.OtherSidePath) {
                // The call stands before || so the other side is trimmed even when the arrow side
                // already changed.
                modified = TrimClash(weld.OtherSidePath, weld.EntityTransform, partSolid) || modified;
                if (weld.OtherSidePath.WeldLegs.Count == 0) {
                    weld.OtherSidePath = null;
                }
            }

            if (modified) {
                weld.SetHistory(Weld.WeldHistoryEnum.Modified, false);
                weld.UpdateSolid();
            }

            return modified;
        }

        /// <summary>
        /// Removes legs that pass through the solid and re-inserts the pieces outside it.
        /// SolidHelper.IntersectSolid gets an offset of two thirds of the weld size, so a 6 mm weld
        /// gives an offset of 4 mm.
        /// </summary>
        private static bool TrimClash(WeldPath weldPath, Matrix4 weldTransform, BrepSolid partSolid) {
            var modified = false;

            var offset = weldPath.Size.Millimeters * 0.666667;
            const double threshold = 1.0;
            // ToArray copies the legs because the loop removes and inserts legs.
            foreach (var leg in weldPath.WeldLegs.ToArray()) {
                var intersections = SolidHelper.IntersectSolid(leg, weldTransform, partSolid, offset);
                var legRemoved = false;
                foreach (var intersection in intersections) {
                    // Intersections of 1 or less are tolerated; any longer one removes the leg.
                    if (intersection.Length <= threshold) { continue; }

                    weldPath.WeldLegs.Remove(leg);
                    legRemoved = true;
                }

                // A leg with only short intersections is left as it is.
                if (intersections.Count <= 0 || !legRemoved) { continue; }

                //Get intersections in weldline space
                var legCurve = leg.TrimmedCurve;
                var startPoint = legCurve.StartPoint;
                Matrix4 localToLocal;
                weldTransform.GetInverseAffine(out localToLocal);

                var allResults = new List<TrimmedCurve>();
                // Example: a leg from 0 to 100 with intersections 30 to 40 and 70 to 80 gives
                // pieces 0 to 30 and 40 to 70 here, then 80 to 100 after the loop.
                foreach (var intersect in intersections) {
                    var localIntersect = intersect.GetTransformedCopy(localToLocal);
                    allResults.Add(legCurve.GetTrimmedCurve(startPoint, localIntersect.StartPoint));
                    startPoint = localIntersect.EndPoint;
                }

                allResults.Add(legCurve.GetTrimmedCurve(startPoint, legCurve.EndPoint));
                foreach (var result in allResults) {
                    // Pieces no longer than the distance tolerance are discarded.
                    if (result.Length > WeldCalculatorBase.DistanceTolerance) {
                        weldPath.InsertTrimmedLeg(leg, result.StartPoint, result.EndPoint);
                    }
                }

                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// Trims the weld against each other part whose bounding box meets the weld's, using solids
        /// built in world space once per part and kept in solidCache. If trimming empties the weld
        /// it is deleted and its memento dropped; the clash flag is cleared only if no checked part
        /// still clashes. Returns true whenever the error was present.
        /// </summary>
        private bool TrimClashes(Weld weld, IEnumerable<Entity> parts, Dictionary<Entity, BrepSolid> solidCache) {
            if (weld.HasError(Weld.WeldStatusEnum.ClashesWithPart)) {
                this.PreModifyWeld(weld);

                var success = true;
                var modified = false;
                foreach (var part in parts) {
                    // The weld's own main and secondary parts are not tested for clashes.
                    if (part == weld.MainPart || part == weld.SecondaryPart) { continue; }

                    //Check if BB intersects
                    if (!part.WorldBoundingBox.Intersects(weld.WorldBoundingBox)) { continue; }

                    BrepSolid solid = null;
                    if (!solidCache.TryGetValue(part, out solid)) {
                        solid = part.Body.ExtractBrepSolid();
                        solid.Transform(part.EntityTransform);
                        solidCache.Add(part, solid);
                    }

                    if (WeldChecker.CheckClash(weld, solid)) {
                        modified = TrimClash(weld, solid) || modified;
                        // Rechecked after trimming; one remaining clash keeps success false for
                        // the rest of the loop.
                        if (success && WeldChecker.CheckClash(weld, solid)) {
                            success = false;
                        }
                    }
                }

                if (weld.GetWeldLegs().Count == 0) {
                    this.mRemovedWelds.Add(weld);
                    AssemblyWelding.RemoveWeld(weld);
                    this.mChangedWelds.Remove(weld);
                } else if (success) {
                    weld.ClearError(Weld.WeldStatusEnum.ClashesWithPart);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces a weld flagged for a missing weld between secondaries with one new weld per
        /// contact between the main and secondary solids, both taken into world space. New welds
        /// use default input data for the model's weld standard and are sized by the thickness rule
        /// when it gives a value. The original weld is deleted without a memento, and true is
        /// returned even when no contact was found, in which case the weld is only removed.
        /// </summary>
        private bool FixMissingWeld(Weld weld, AssemblyWelding assemblyWelding) {
            if (weld.HasError(Weld.WeldStatusEnum.MissingWeldBetweenSecondaries)) {
                var mainBrep = weld.MainPart.Body.ExtractBrepSolid();
                mainBrep.Transform(weld.MainPart.EntityTransform);
                var secondaryBrep = weld.SecondaryPart.Body.ExtractBrepSolid();
                secondaryBrep.Transform(weld.SecondaryPart.EntityTransform);

                // Contacts are found within the check-and-fix maximum gap; each one is passed as
                // the input points of a new weld.
                var contacts = SolidHelper.CalculateContacts(mainBrep, secondaryBrep, WeldCalculatorBase.CheckAndFixMaxContactGap);

                var newWeldData = new WeldInputData(weld.ParentModel.WeldStandard);
                // The line that carries the size for the standard, Above for ISO and Below
                // otherwise, starts at zero size.
                if (weld.ParentModel.WeldStandard == Weld.WeldStandard.ISO) {
                    newWeldData.Above.Size = Length.Zero;
                } else {
                    newWeldData.Below.Size = Length.Zero;
                }

                var newWelds = new List<Weld>();
                foreach (var line in contacts) {
                    // Each new weld uses the original weld's transform.
                    var weldItem = Weld.CreateWeld(weld.ParentModel, weld.MainPart, weld.SecondaryPart, weld.EntityTransform, newWeldData, line, false);
                    weldItem.SetHistory(Weld.WeldHistoryEnum.Inserted, false);
                    this.mInsertedWelds.Add(weldItem);
                    newWelds.Add(weldItem);

                    // The rule reads the arrow side path; a null result leaves the zero size in
                    // place.
                    var value = WeldBatchEditor.ByThicknessRule(this.mThicknessData, weldItem, weldItem.ArrowSidePath, assemblyWelding);
                    if (null != value) {
                        object inverseCommand = null;
                        // The size goes on Above when that path exists, else on Below, with the
                        // size definition switched to throat before the value is set.
                        if (null != weldItem.AbovePath) {
                            weldItem.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                            weldItem.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "Size", value, ref inverseCommand);
                        } else {
                            // new weld size
                            weldItem.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                            weldItem.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "Size", value, ref inverseCommand);
                        }
                    }
                }

                AssemblyWelding.InsertWelds(newWelds);
                AssemblyWelding.RemoveWeld(weld);
                this.mRemovedWelds.Add(weld);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Completes the welding between this weld's main and secondary parts. If the contact edges
        /// between the two solids call for an around weld, one around weld replaces every existing
        /// weld between the parts. Otherwise a single-sided weld is created for each contact edge
        /// not yet welded, kept only if its legs reproduce that edge, and existing welds
        /// overlapping the new ones are deleted. The flag is cleared once no unwelded edge remains;
        /// true is returned whenever the error was present.
        /// </summary>
        private bool FixIncompleteWeld(Weld weld, AssemblyWelding assemblyWelding) {

            if (weld.HasError(Weld.WeldStatusEnum.IncompleteWeld)) {
                // Gathers every weld of the current assembly that joins the same main and
                // secondary part.
                var allAssemblyWeldsBetweenParts = assemblyWelding.CurrentAssembly.Entities.Where(entity => entity is Weld).Cast<Weld>().
                    Where(assemblyWeld => assemblyWeld.MainPart == weld.MainPart && assemblyWeld.SecondaryPart == weld.SecondaryPart).ToList();

                var allWeldsBetweenParts = allAssemblyWeldsBetweenParts.
                    Where(x => x.MainPart == weld.MainPart && x.SecondaryPart == weld.SecondaryPart).ToList();
                var partToPartWeld = allWeldsBetweenParts.FirstOrDefault();
                // With no weld between the parts, true is returned without any change.
                if (null == partToPartWeld) { return true; }

                var mainBrep = partToPartWeld.MainPart.Body.ExtractBrepSolid();
                mainBrep.Transform(partToPartWeld.MainPart.EntityTransform);
                var secondaryBrep = partToPartWeld.SecondaryPart.Body.ExtractBrepSolid();
                secondaryBrep.Transform(partToPartWeld.SecondaryPart.EntityTransform);

                var aroundWeld = false;
                // aroundWeld is set by the checker; when true, the first edge of the first contact
                // group seeds one around weld.
                var contactLines = WeldChecker.GetContactEdges(assemblyWelding, partToPartWeld, mainBrep, secondaryBrep, out aroundWeld);
                if (aroundWeld) {
                    //Create the complete weld between the participating parts

                    var contactLine = contactLines.First().First();
                    var segment = new Segment3(contactLine.Item1, contactLine.Item2);

                    var inputData = new WeldInputData(partToPartWeld);
                    //Weld around
                    inputData.Around = aroundWeld;
                    assemblyWelding.CreateWeld(partToPartWeld.MainPart, partToPartWeld.SecondaryPart, segment, inputData);
                    // i is decremented then incremented, so it stays at zero and each pass removes
                    // the first remaining weld until the list is empty; every weld between the
                    // parts is deleted and recorded.
                    for (var i = 0; i < allWeldsBetweenParts.Count; i--, i++) {
                        AssemblyWelding.RemoveWeld(allWeldsBetweenParts[i]);
                        this.mRemovedWelds.Add(allWeldsBetweenParts[i]);
                        allWeldsBetweenParts.RemoveAt(i);
                    }

                } else {
                    if (contactLines.Count > 0) {

                        // Single-sided, not around, carrying over this weld's Above and Below
                        // parameters.
                        var weldData = new WeldInputData(weld.ParentModel.WeldStandard);
                        weldData.Around = false;
                        weldData.Sides = WeldInputData.SidesEnum.Single;
                        weldData.Above = weld.AbovePath != null ? weld.AbovePath.ExtractParameters() : null;
                        weldData.Below = weld.BelowPath != null ? weld.BelowPath.ExtractParameters() : null;

                        var newlyCreatedWelds = new List<Weld>();
                        //Find contact lines with no welds
                        WeldChecker.GetContactEdgesWithNoWeld(allWeldsBetweenParts, ref contactLines);

                        // For each line with no weld (For each contact line)
                        foreach (var segmentsCollection in contactLines) {
                            // contactLines is narrowed again after each accepted weld, so
                            // positions shift; weldIndex is stepped back at the end of the block,
                            // and this guard skips indexes that have gone negative.
                            for (var weldIndex = 0; weldIndex < segmentsCollection.Count; weldIndex++) {
                                if (weldIndex >= 0) {
                                    var extremities = new[] {
                                        segmentsCollection[weldIndex].Item1,
                                        segmentsCollection[weldIndex].Item2
                                    };
                                    //Create a weld
                                    var newWeld = Weld.CreateWeld(weld.ParentModel, weld.MainPart, weld.SecondaryPart, weld.EntityTransform, weldData, extremities, false);
                                    bool matchContactLineInPaths = false;
                                    //Check matching vertices in weld legs and contact line
                                    foreach (var path in (weld.ParentModel.WeldStandard == Weld.WeldStandard.ISO ? newWeld.AbovePath.WeldLegs : newWeld.BelowPath.WeldLegs)) {
                                        var pt1 = weld.MainPart.EntityTransform * extremities[0];
                                        var pt2 = weld.MainPart.EntityTransform * extremities[1];
                                        if (path is ArcWeldLeg) {
                                            var arcWeldLeg = (ArcWeldLeg)path;
                                            // The axis starts as Z, is reversed for
                                            // counter-clockwise arcs and reversed again when
                                            // ProfileY % Z is positive; the signed angle below is
                                            // measured about it.
                                            var rotationAxis = Vector3.ZAxis;
                                            if (!arcWeldLeg.Clockwise) {
                                                rotationAxis = -rotationAxis;
                                            }

                                            if (arcWeldLeg.ProfileY % Vector3.ZAxis > 0) {
                                                rotationAxis = - rotationAxis;
                                            }

                                            var subtendedAngle = Vector3.AngleBetween(rotationAxis, arcWeldLeg.StartVertex.Position - arcWeldLeg.Centre, arcWeldLeg.EndVertex.Position - arcWeldLeg.Centre);
                                            // An angle at about -180 degrees is taken as 180, so a
                                            // half circle is stepped forward.
                                            if (subtendedAngle < -180 + WeldCalculatorBase.AngularTolerance) {
                                                subtendedAngle = 180;
                                            }
                                            //Only arcs with a subtended angle above 45 will include the mid point - Tolerance will be used when checking
                                            var increments = (subtendedAngle - 45) < WeldCalculatorBase.AngularTolerance ? 2 : 4;
                                            // Each step turns by the angle divided by increments,
                                            // converted to radians: a 90 degree arc uses 4 steps
                                            // of 22.5 degrees, about 0.393 rad, and a 30 degree
                                            // arc uses 2 steps of 15 degrees.
                                            var curRotationMatrix = Matrix3.AxisAngleRotation(rotationAxis, Math.PI * subtendedAngle / increments / 180);
                                            var c = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, -arcWeldLeg.Centre);
                                            var d = Matrix4.ComposeMatrix(curRotationMatrix, Vector3.One, Vector3.Zero);
                                            // e rotates a point about the arc centre: move the
                                            // centre to the origin, rotate, move it back.
                                            var e = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, arcWeldLeg.Centre) * d * c;
                                            var relPt = path.StartVertex.Position;
                                            // Walks the arc chord by chord: each pass compares the
                                            // chord from relPt to the rotated point with the edge
                                            // ends, then moves relPt on.
                                            for (var x = 0; x < increments; x++) {
                                                var relx = e * relPt;
                                                var absrelx = weld.MainPart.EntityTransform * relPt;
                                                var absx = weld.MainPart.EntityTransform * relx;
                                                if (Math.Abs((absrelx - pt1).Length()) < WeldCalculatorBase.DistanceTolerance && Math.Abs((absx - pt2).Length()) < WeldCalculatorBase.DistanceTolerance || 
                                                    Math.Abs((absrelx - pt2).Length()) < WeldCalculatorBase.DistanceTolerance && Math.Abs((absx - pt1).Length()) < WeldCalculatorBase.DistanceTolerance) {
                                                    matchContactLineInPaths = true;
                                                    break;
                                                }

                                                relPt = relx;
                                            }
                                        } else {
                                            // A straight leg must match the edge ends with its
                                            // whole length, in either order.
                                            var relx = weld.MainPart.EntityTransform * path.StartVertex.Position;
                                            var absx = weld.MainPart.EntityTransform * path.EndVertex.Position;
                                            if (Math.Abs((relx - pt1).Length()) < WeldCalculatorBase.DistanceTolerance && Math.Abs((absx - pt2).Length()) < WeldCalculatorBase.DistanceTolerance || 
                                                Math.Abs((relx - pt2).Length()) < WeldCalculatorBase.DistanceTolerance && Math.Abs((absx - pt1).Length()) < WeldCalculatorBase.DistanceTolerance) {
                                                matchContactLineInPaths = true;
                                            }
                                        }

                                        if (matchContactLineInPaths) {
                                            break;
                                        }
                                    }

                                    if (matchContactLineInPaths) {
                                        Length? value = null;
                                        // Sizing is skipped when no thickness table was given.
                                        if (null != this.mThicknessData) {
                                            value = WeldBatchEditor.ByThicknessRule(this.mThicknessData, newWeld, newWeld.ArrowSidePath, assemblyWelding);
                                        }

                                        if (null != value) {
                                            object inverseCommand = null;
                                            if (null != newWeld.AbovePath) {
                                                newWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                                                newWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "Size", value, ref inverseCommand);
                                            } else {
                                                // new weld size
                                                newWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                                                newWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "Size", value, ref inverseCommand);
                                            }
                                        }

                                        newWeld.SetHistory(Weld.WeldHistoryEnum.Inserted, false);
                                        this.mInsertedWelds.Add(newWeld);
                                        newlyCreatedWelds.Add(newWeld);
                                        // Removes the edges the new weld covers from contactLines,
                                        // so they are not welded twice and the final count no
                                        // longer includes them.
                                        WeldChecker.GetContactEdgesWithNoWeld(new List<Weld>() { newWeld }, ref contactLines);

                                        // Steps back by the new weld's leg count after
                                        // contactLines shrank. Example: at index 2 with a one-leg
                                        // weld the index becomes 1, and the loop's increment
                                        // brings it back to 2.
                                        weldIndex -= newWeld.ParentModel.WeldStandard == Weld.WeldStandard.ISO ? newWeld.AbovePath.WeldLegs.Count : newWeld.BelowPath.WeldLegs.Count;
                                    }
                                }
                            }
                        }

                        // New welds are inserted together before the overlap check, then existing
                        // welds between the parts that overlap any new weld are deleted, each
                        // once.
                        AssemblyWelding.InsertWelds(newlyCreatedWelds);
                        var overlappingWelds = new List<Weld>();
                        foreach (var weldItem in allWeldsBetweenParts) {
                            foreach (var newWeldItem in newlyCreatedWelds) {
                                if (WeldChecker.WeldsOverlap(weldItem, newWeldItem) && !overlappingWelds.Contains(weldItem)) {
                                    overlappingWelds.Add(weldItem);
                                }
                            }
                        }
                        foreach (var remEntity in overlappingWelds) {
                            AssemblyWelding.RemoveWeld(remEntity);
                            this.mRemovedWelds.Add(remEntity);
                        }
                    }
                }

                // Sums edges over all groups; after the around branch contactLines still holds the
                // edges it used, so the flag stays set there.
                if (contactLines.Sum(contact => contact.Count) == 0) {
                    this.PreModifyWeld(weld);
                    weld.ClearError(Weld.WeldStatusEnum.IncompleteWeld);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds a weld that does not touch its parts from the contacts between the main and
        /// secondary solids. The first contact replaces this weld's paths in place; each further
        /// contact becomes a new inserted weld with the same input data. With no contact the
        /// memento is dropped and false is returned.
        /// </summary>
        private bool FixNoPartContact(Weld weld, AssemblyWelding assemblyWelding) {
            if (weld.HasError(Weld.WeldStatusEnum.NoPartContact)) {
                this.PreModifyWeld(weld);

                var mainBrep = weld.MainPart.Body.ExtractBrepSolid();
                mainBrep.Transform(weld.MainPart.EntityTransform);
                var secondaryBrep = weld.SecondaryPart.Body.ExtractBrepSolid();
                secondaryBrep.Transform(weld.SecondaryPart.EntityTransform);

                var contacts = SolidHelper.CalculateContacts(mainBrep, secondaryBrep, WeldCalculatorBase.CheckAndFixMaxContactGap);
                if (contacts.Count > 0) {
                    // Do splitting of lines
                    var newWeldData = new WeldInputData(weld.ParentModel.WeldStandard);
                    // Input data is taken from the existing weld, keeping its parameters and
                    // around setting.
                    newWeldData = new WeldInputData(weld);

                    // Check if weld is around, do splitting at large contact points
                    Weld newWeld;
                    // For a non-around weld each contact polyline is cut down to its longest
                    // segment and the weld made double-sided. Example: points (0,0,0), (100,0,0),
                    // (100,30,0) give segments of squared length 10000 and 900, so the first
                    // segment is kept.
                    if (!weld.Around) {
                        newWeldData.Sides = WeldInputData.SidesEnum.Double;

                        var contactsArray = contacts.ToArray();
                        contacts.Clear();
                        // Find longest
                        foreach (var line in contactsArray) {
                            var longestSegment = new[] { Vector3.Zero, Vector3.Zero };
                            double curvelongestLength = 0;
                            // A polyline with fewer than two points gives a segment from zero to
                            // zero.
                            for (var j = 0; j < line.Length - 1; j++) {
                                var vectorLenSquared = (line[j] - line[j + 1]).LengthSquared();
                                if (vectorLenSquared > curvelongestLength) {
                                    curvelongestLength = vectorLenSquared;
                                    longestSegment[0] = line[j];
                                    longestSegment[1] = line[j + 1];
                                }
                            }
                            contacts.Add(longestSegment);
                        }
                    }

                    //Do the first weld creation
                    newWeld = Weld.CreateWeld(weld.ParentModel, weld.MainPart, weld.SecondaryPart, weld.EntityTransform, newWeldData, contacts.First(), false);

                    //Transfer the paths to this weld (the caller will use the solids though...)
                    Matrix4 inverseTransform;
                    // inverse(weld) * newWeld maps the new paths from the new weld's frame into
                    // this weld's local frame before they are assigned.
                    weld.EntityTransform.GetInverseAffine(out inverseTransform);
                    newWeld.TransformPaths(inverseTransform * newWeld.EntityTransform);
                    if (newWeld.ArrowSidePath != null) {
                        weld.AssignWeldPath(newWeld.ArrowSidePath);
                    }

                    if (newWeld.OtherSidePath != null) {
                        weld.AssignWeldPath(newWeld.OtherSidePath);
                    }

                    weld.UpdateSolid();
                    // Status is taken from the new weld rather than kept from the old paths.
                    weld.Status = newWeld.Status;
                    weld.SetHistory(Weld.WeldHistoryEnum.Modified, false);

                    var newWelds = new List<Weld>();
                    //Do the rest of weld creation
                    foreach (var extremities in contacts.Skip(1)) {
                        var extraWeld = Weld.CreateWeld(weld.ParentModel, weld.MainPart, weld.SecondaryPart, weld.EntityTransform, newWeldData, extremities, false);
                        this.mInsertedWelds.Add(extraWeld);
                        newWelds.Add(extraWeld);
                        extraWeld.SetHistory(Weld.WeldHistoryEnum.Inserted, false);
                    }

                    AssemblyWelding.InsertWelds(newWelds);
                    return true;
                } else {
                    this.mChangedWelds.Remove(weld);
                }
            }

            return false;
        }

        /// <summary>
        /// For I, U and T main parts, brings web and flange weld sizes into line for each main and
        /// secondary pair in the weld's parent assembly. min becomes the largest flange weld size
        /// and max the largest web weld size; web welds at or below min are set to min and flange
        /// welds at or above max are set to max, both as throat sizes. Example: flange welds of 8
        /// and web welds of 5 give min 8 and max 5, so the web welds become 8 and the flange welds
        /// 5. Returns true whenever the error was present, even if no size changed.
        /// </summary>
        private bool SwapFlangeWebWeldSizes(Weld weld, AssemblyWelding assemblyWelding) {
            if (weld.HasError(Weld.WeldStatusEnum.WebWeldLargerThanFlangeWeld)) {
                var flangeWebCheckShapes = new HashSet<string>() { "I", "U", "T" };
                // Only non-around welds on parts with the listed section types are grouped, one
                // group per main and secondary part pair, across the whole parent assembly rather
                // than this weld alone.
                var webFlangeWelds = assemblyWelding.GetWeldList(weld.ParentAssembly).
                    Where(assemblyWeld => !assemblyWeld.Around).
                    Where(nonAroundWeld => {
                        return flangeWebCheckShapes.Contains(assemblyWelding.GetPartSectionType(nonAroundWeld.MainPart));
                    }).
                    GroupBy(validShapeWeld => new { validShapeWeld.MainPart, validShapeWeld.SecondaryPart });

                foreach (var webFlangeWeld in webFlangeWelds) {
                    var webWelds = new List<Weld>();
                    var flangeWelds = new List<Weld>();
                    var mainPartTransform = Matrix4.Identity;
                    // The inverse main-part transform and the part's profile let the checker split
                    // each group into web and flange welds.
                    webFlangeWeld.Key.MainPart.EntityTransform.GetInverseAffine(out mainPartTransform);
                    var profile = Profile.GetEntityProfile(webFlangeWeld.Key.MainPart);
                    WeldChecker.GetWeldsFromConnection(webFlangeWeld, profile, mainPartTransform, out webWelds, out flangeWelds);
                    // A connection needs both kinds of weld to be compared.
                    if (webWelds.Count > 0 && flangeWelds.Count > 0) {
                        double min = 0;
                        // With one flange weld the larger of its Above and Below sizes is used;
                        // with several, the largest Above and largest Below sizes are found and
                        // the larger taken. A missing side counts as 0; the web sizes below follow
                        // the same rule.
                        if (flangeWelds.Count == 1) {
                            var flangeWeldSizeBelow = flangeWelds.First().BelowPath == null ? 0 : flangeWelds.First().BelowPath.Size.Millimeters;
                            var flangeWeldSizeAbove = flangeWelds.First().AbovePath == null ? 0 : flangeWelds.First().AbovePath.Size.Millimeters;
                            min = Math.Max(flangeWeldSizeBelow, flangeWeldSizeAbove);
                        } else {
                            double belowSize = 0, aboveSize = 0;
                            var aboveWeldLengthsList = flangeWelds.Where(flangeWeld => flangeWeld.AbovePath != null);
                            if (aboveWeldLengthsList.Count() > 0) {
                                aboveSize = (double)aboveWeldLengthsList.Where(flangeWeld => flangeWeld.AbovePath != null).Select(flangeWeld => flangeWeld.AbovePath.Size).Max();
                            }

                            var belowWeldLengthsList = flangeWelds.Where(flangeWeld => flangeWeld.BelowPath != null);
                            if (belowWeldLengthsList.Count() > 0) {
                                belowSize = (double)belowWeldLengthsList.Where(flangeWeld => flangeWeld.BelowPath != null).Select(flangeWeld => flangeWeld.BelowPath.Size).Max();
                            }

                            min = Math.Max(belowSize, aboveSize);
                        }

                        double max = 0;
                        if (webWelds.Count == 1) {
                            var webWeldSizeBelow = webWelds.First().BelowPath == null ? 0 : webWelds.First().BelowPath.Size.Millimeters;
                            var webWeldSizeAbove = webWelds.First().AbovePath == null ? 0 : webWelds.First().AbovePath.Size.Millimeters;
                            max = Math.Max(webWeldSizeBelow, webWeldSizeAbove);
                        } else {
                            double belowSize = 0, aboveSize = 0;
                            var aboveWeldLengthsList = webWelds.Where(webWeld => webWeld.AbovePath != null);
                            if (aboveWeldLengthsList.Count() > 0) {
                                aboveSize = (double)aboveWeldLengthsList.Where(webWeld => webWeld.AbovePath != null).Select(webWeld => webWeld.AbovePath.Size).Max();
                            }

                            var belowWeldLengthsList = webWelds.Where(webWeld => webWeld.BelowPath != null);
                            if (belowWeldLengthsList.Count() > 0) {
                                belowSize = (double)belowWeldLengthsList.Where(webWeld => webWeld.BelowPath != null).Select(webWeld => webWeld.BelowPath.Size).Max();
                            }

                            max = Math.Max(belowSize, aboveSize);
                        }

                        // Undo data from ModifyWeldProperty is collected here and not used further
                        // in this method; the mementos from PreModifyWeld record each weld before
                        // its change.
                        object inverseCommand = null;
                        foreach (var webCheckWeld in webWelds) {
                            if (webCheckWeld.AbovePath != null && (double)webCheckWeld.AbovePath.Size <= min) {
                                // PreModifyWeld may run twice for one weld here; only the first
                                // call records its state.
                                this.PreModifyWeld(webCheckWeld);
                                webCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                                webCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "Size", (Length)min, ref inverseCommand);
                                webCheckWeld.ClearError(Weld.WeldStatusEnum.WebWeldLargerThanFlangeWeld);
                            }

                            if (webCheckWeld.BelowPath != null && (double)webCheckWeld.BelowPath.Size <= min) {
                                this.PreModifyWeld(webCheckWeld);
                                webCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                                webCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "Size", (Length)min, ref inverseCommand);
                                webCheckWeld.ClearError(Weld.WeldStatusEnum.WebWeldLargerThanFlangeWeld);
                            }
                        }

                        foreach (var flangeCheckWeld in flangeWelds) {
                            if (flangeCheckWeld.AbovePath != null && (double)flangeCheckWeld.AbovePath.Size >= max) {
                                this.PreModifyWeld(flangeCheckWeld);
                                flangeCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                                flangeCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Above, "Size", (Length)max, ref inverseCommand);
                                flangeCheckWeld.ClearError(Weld.WeldStatusEnum.WebWeldLargerThanFlangeWeld);
                            }

                            if (flangeCheckWeld.BelowPath != null && (double)flangeCheckWeld.BelowPath.Size >= max) {
                                this.PreModifyWeld(flangeCheckWeld);
                                flangeCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "SizeDefinition", Weld.WeldSizeDefinitionEnum.Throat, ref inverseCommand);
                                flangeCheckWeld.ModifyWeldProperty(Weld.WeldLinePositionEnum.Below, "Size", (Length)max, ref inverseCommand);
                                flangeCheckWeld.ClearError(Weld.WeldStatusEnum.WebWeldLargerThanFlangeWeld);
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Recalculates the effective throat of both paths from the weld's root opening and clears
        /// the flag if the checker then finds no malformed parameters. Returns true only when the
        /// flag was cleared; the memento stays recorded either way.
        /// </summary>
        private bool FixMalformedWeldParameters(Weld weld, AssemblyWelding assemblyWelding) {
            var fixed_ = false;

            if (weld.HasError(Weld.WeldStatusEnum.MalformedWeldParameters)) {
                this.PreModifyWeld(weld);

                FixWeldPathMalformedParameters(weld, Weld.WeldPositionEnum.ArrowSideLine);
                FixWeldPathMalformedParameters(weld, Weld.WeldPositionEnum.OtherSideLine);

                if (!WeldChecker.WeldHasMalformedParameters(weld)) {
                    weld.ClearError(Weld.WeldStatusEnum.MalformedWeldParameters);
                    fixed_ = true;
                }
            }

            return fixed_;
        }

        /// <summary>
        /// Picks the arrow or other side path by position; a missing path is skipped.
        /// </summary>
        private void FixWeldPathMalformedParameters(Weld weld, Weld.WeldPositionEnum pathPosition) {
            var path = pathPosition == Weld.WeldPositionEnum.ArrowSideLine ? weld.ArrowSidePath : weld.OtherSidePath;

            if (path != null) {
                path.RecalculateEffectiveThroat(weld.RootOpening);
            }
        }
    }
}
