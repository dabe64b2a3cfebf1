/*
 * Animates an erection sequence by fading model entities in group by group.
 * GenerateErectionSequenceFromAttribute groups every entity by its value of one attribute and
 * orders the distinct values. It gives each group its own fade window in mEntityTimings, then
 * resets the animation clock. Update, called per frame while Enabled, advances that clock, sets
 * each group's Transparency from its window and redraws. It starts again from zero once the total
 * time is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public class ErectionSequenceAnimator : BaseSequenceAnimator
	{
		#region Constructor
		public ErectionSequenceAnimator(StruWalkerControl struWalkerControl) : base(struWalkerControl)
		{
			
		}
		#endregion
		#region Static Members
		/// <summary>
		/// Length in seconds of each group's fade window, and also of the hold that follows the
		/// last window.
		/// </summary>
		private static readonly double SequenceTime = 3D;
		#endregion
		#region Public Properties
		public bool ErectionSequenceDefined
		{
			get
			{
				return mEntityTimings.Count > 0;
			}
		}
		#endregion
		#region Private Members
		/// <summary>
		/// Keyed by attribute value, with null values stored under string.Empty; cleared and
		/// rebuilt on each generate call.
		/// </summary>
		private Dictionary<object, EntityTimeSequence> mEntityTimings = new Dictionary<object, EntityTimeSequence>();
		#endregion
		#region Base Class Overrides
		public override void Update(TimeSpan elapsedTime)
		{
			if (!Enabled)
				return;

			if (this.AnimationTime < AnimationTotalTime)
			{
                #region Calculate animation time

                // Scaled by AnimationSpeedModifier, so a modifier of 2 plays the whole sequence
                // twice as fast.
                AnimationTime += TimeSpan.FromSeconds(elapsedTime.TotalSeconds * AnimationSpeedModifier);

                #endregion
                #region Show/Hide entities

                foreach (var item in mEntityTimings)
                {
                    // Position inside the group's window: for a 3–6 s window at 4.5 s this is 0.5,
                    // which gives Transparency 127 after clamping and the byte cast; before the
                    // window it is 0, after it 255.
                    double fraction = (AnimationTime - item.Value.StartFadeInTime).TotalSeconds /
                                      (item.Value.EndFadeInTime - item.Value.StartFadeInTime).TotalSeconds;

                    if (fraction < 0)
                        fraction = 0;

                    if (fraction > 1.0)
                        fraction = 1.0;

                    item.Value.SequenceEntities.ForEach(x => { x.Transparency = (byte)((fraction) * 255); });
                }
                #endregion
                #region Invalidate

                StruWalkerControl.View3DControl.Invalidate();
                #endregion
            }
            else
            {
                // Once the total is reached the clock wraps to zero, so the sequence loops; the
                // wrapping frame itself changes no transparency.
                AnimationTime = TimeSpan.Zero;
            }
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Returns false if any step throws, for example when the comparer meets values of mixed or
		/// unsupported types or the Mark cast meets a non-string value.
		/// </summary>
		public bool GenerateErectionSequenceFromAttribute(AttributeDefinition attribute)
		{
			try
			{
				mEntityTimings.Clear();

				IEnumerable<Entity> entities = StruWalkerControl.GetAllEntities();
				HashSet<object> values = new HashSet<object>();

				foreach (Entity entity in entities)
				{
					object value;

					// The entity's own attribute takes precedence over its body's; missing in both
					// counts as null.
					if (!entity.Attributes.TryGetValue(attribute, out value) &&
						!entity.Body.Attributes.TryGetValue(attribute, out value))
						value = null;

					values.Add(value);
				}

				// Null and the empty string share the string.Empty key later, so keeping both
				// would add a duplicate key.
				if (values.Contains(string.Empty))
					values.Remove(null);

				TimeSpan timeFadeIn = TimeSpan.FromSeconds(SequenceTime);
				TimeSpan newEntityFadeInTime = TimeSpan.FromSeconds(SequenceTime);
				// One window per distinct value plus a 3 s hold: four values give 4 × 3 + 3 = 15
				// s.
				TimeSpan totalTime = TimeSpan.FromSeconds(values.Count * newEntityFadeInTime.TotalSeconds + timeFadeIn.TotalSeconds);

				if (attribute.Key == "Mark")
					CreateStringSequenceTimes(newEntityFadeInTime, values.Cast<string>().OrderBy(value => value, new MarkSorter()));
				else
					CreateGeneralSequenceTimes(newEntityFadeInTime, values.OrderBy(value => value, new CompareAttributeValue()));

				//Now add the entity to the sequence list
				foreach (Entity entity in entities)
				{
					object value;

					if (!entity.Attributes.TryGetValue(attribute, out value) &&
						!entity.Body.Attributes.TryGetValue(attribute, out value))
						value = null;

					// Every value met here was gathered by the same lookup above, so a timing
					// entry exists for it.
					mEntityTimings[value ?? string.Empty].SequenceEntities.Add(entity);
				}

				this.AnimationTime = TimeSpan.Zero;
				this.AnimationTotalTime = totalTime;

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Value i fades in from 3i to 3(i+1) seconds: i = 0 gives 0–3 s and i = 2 gives 6–9 s, so
		/// the windows follow one another without overlap.
		/// </summary>
		private void CreateGeneralSequenceTimes(TimeSpan fadeInTime, IOrderedEnumerable<object> orderedValues)
		{
			for (int i = 0; i < orderedValues.Count(); i++)
			{
				EntityTimeSequence sequenceStruct = new EntityTimeSequence();

				if (i == 0)
                    sequenceStruct.StartFadeInTime = TimeSpan.FromSeconds(0);
				else
					sequenceStruct.StartFadeInTime = fadeInTime.Add(TimeSpan.FromSeconds(SequenceTime * (i - 1)));

				sequenceStruct.EndFadeInTime = fadeInTime.Add(TimeSpan.FromSeconds(SequenceTime * i));

				sequenceStruct.SequenceEntities = new List<Entity>();

				mEntityTimings.Add(orderedValues.ElementAt(i) ?? string.Empty, sequenceStruct);
			}
		}

		/// <summary>
		/// Same window layout as CreateGeneralSequenceTimes, used for the string values of the Mark
		/// attribute ordered by MarkSorter.
		/// </summary>
		private void CreateStringSequenceTimes(TimeSpan fadeInTime, IOrderedEnumerable<string> orderedValues)
		{
			for (int i = 0; i < orderedValues.Count(); i++)
			{
				EntityTimeSequence sequenceStruct = new EntityTimeSequence();

				if (i == 0)
					sequenceStruct.StartFadeInTime = TimeSpan.FromSeconds(0);
				else
					sequenceStruct.StartFadeInTime = fadeInTime.Add(TimeSpan.FromSeconds(SequenceTime * (i - 1)));

				sequenceStruct.EndFadeInTime = fadeInTime.Add(TimeSpan.FromSeconds(SequenceTime * i));

				sequenceStruct.SequenceEntities = new List<Entity>();

				mEntityTimings.Add(orderedValues.ElementAt(i) ?? string.Empty, sequenceStruct);
			}
		}
		#endregion
	}

	/// <summary>
	/// Orders attribute values with null before anything else, then like-typed values by their
	/// natural order. Strings ignore case, and false sorts before true. Any other pairing,
	/// including two different types, throws NotSupportedException.
	/// </summary>
	public class CompareAttributeValue : IComparer<object>
	{
		public int Compare(object x, object y)
		{
			if (x == null && y != null)
				return -1;
			if (x != null && y == null)
				return 1;
			if (x == null && y == null)
				return 0;

			if (x is int && y is int)
				return (int)x - (int)y;

			if (x is float && y is float)
				return ((float)x).CompareTo((float)y);

			// Unit types are compared through their double conversions.
			if (x is Length && y is Length)
				return ((double)(Length)x).CompareTo((double)(Length)y);

			if (x is Mass && y is Mass)
				return ((double)(Mass)x).CompareTo((double)(Mass)y);

			if (x is Area && y is Area)
				return ((double)(Area)x).CompareTo((double)(Area)y);

			if (x is Volume && y is Volume)
				return ((double)(Volume)x).CompareTo((double)(Volume)y);

			if (x is string && y is string)
				return string.Compare(x.ToString(), y.ToString(), true);

			if (x is DateTime && y is DateTime)
				return ((DateTime)x).CompareTo((DateTime)y);

			if (x is bool && y is bool)
				return Convert.ToInt32(x) - Convert.ToInt32(y);

			if (x is FileListAttribute && y is FileListAttribute)
			{
				FileListAttribute valueX = (FileListAttribute)x;
				FileListAttribute valueY = (FileListAttribute)y;
				return valueX.CompareTo(valueY);
			}

			if (x is Enum && y is Enum)
				return ((Enum)x).CompareTo((Enum)y);

			throw new NotSupportedException();
		}
	}
}
