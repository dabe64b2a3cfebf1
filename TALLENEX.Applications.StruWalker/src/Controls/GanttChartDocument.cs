using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Infragistics.Win.UltraWinSchedule;
using DayOfWeek = Infragistics.Win.UltraWinSchedule.DayOfWeek;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A class that contains and deals with a Gantt Chart Document, consisting of a collection of Tasks and Projects added to the Gantt Chart, associates entities with said tasks and allows these entities to be selected, assigns dates to these entities
	/// </summary>
	public class GanttChartDocument
	{
		/// <summary>
		/// Constructor to create an empty AttributeChart
		/// </summary>
		internal GanttChartDocument ()
		{
			// mWeekDays is filled here because Deserialize looks days up by position in this list.
			UltraCalendarInfo ginfo = new UltraCalendarInfo ();
			foreach (DayOfWeek day in ginfo.DaysOfWeek)
			{
				mWeekDays.Add (day);
			}
		}

		/// <summary>
		/// Constructs a Gantt Chart by specifying attribute data, a dataset and a key that ties the entities to dataset
		/// </summary>
		/// <param name="attribute">Attribute selected for Gantt Chart</param>
		/// <param name="model">Model associated with Gantt Chart</param>
		/// <param name="createdBy">Creator String</param>
		/// <param name="description">Description String</param>
		/// <param name="notes">Notes String</param>
		/// <param name="dateCreated">Creation Date</param>
		public GanttChartDocument (AttributeDefinition attribute, StruWalkerModel model, string createdBy, string description, string notes, DateTime dateCreated) : this()
		{
			mBaseAttribute = attribute;
			mAssociatedModel = model;
			mCreatedBy = createdBy;
			mDescription = description;
			mNotes = notes;
			mDateCreated = dateCreated;
			//setup DataTable for attributechart
			CreateDataSource ();
		}

		/// <summary>
		/// Creates an AttributeChart where the data is already present in teh AttributeData dictionary and the entityIDMap can be created specifically
		/// </summary>
		/// <param name="attribute">Attribute selected for Gantt Chart</param>
		/// <param name="model">Model associated with Gantt Chart</param>
		/// <param name="ganttData">The GanttData Dataset to be selected</param>
		/// <param name="entityIDMap">Dictionary that maps the project key to the list of unique entities associated with the key</param>
		public GanttChartDocument (AttributeDefinition attribute, StruWalkerModel model, DataSet ganttData, Dictionary<object, List<Entity>> entityIDMap) : this()
		{
			mBaseAttribute = attribute;
			mAssociatedModel = model;
			mGanttSource = ganttData;
			mEntityIDMap = entityIDMap;
			mDateCreated = DateTime.Today;
		}

		/// <summary>
		/// Creates an AttributeChart where the data is already present in teh AttributeData dictionary and the entityIDMap can be created specifically
		/// </summary>
		/// <param name="attribute">Attribute selected for Gantt Chart</param>
		/// <param name="model">Model associated with Gantt Chart</param>
		/// <param name="ganttData">The GanttData Dataset to be selected</param>
		/// <param name="entityIDMap">Dictionary that maps the project key to the list of unique entities associated with the key</param>
		/// <param name="workingDays">Dictionary that maps a day of the week in string to a pair that contains whether the day is a working day in a boolean and a list of start and end DateTime for said day</param>
		public GanttChartDocument (AttributeDefinition attribute, StruWalkerModel model, DataSet ganttData, Dictionary<object, List<Entity>> entityIDMap, Dictionary<string, Pair<bool, List<DateTime>>> workingDays)
		{
			// This constructor does not chain to this(), which would add a second set of days; it
			// fills mWeekDays itself below.
			mBaseAttribute = attribute;
			mAssociatedModel = model;
			mGanttSource = ganttData;
			mEntityIDMap = entityIDMap;
			mDateCreated = DateTime.Today;
			UltraCalendarInfo ginfo = new UltraCalendarInfo ();
			// An empty dictionary leaves every day at the calendar's own settings.
			if (workingDays.Count > 0)
			{

				foreach (DayOfWeek day in ginfo.DaysOfWeek)
				{
					// Keys are DayOfTheWeek enum names such as "Monday". Days missing from the
					// dictionary keep the calendar's settings.
					if (workingDays.ContainsKey (day.DayOfTheWeek.ToString ()))
					{
						Pair<bool, List<DateTime>> dayValues = workingDays[day.DayOfTheWeek.ToString ()];
						day.IsWorkDay = dayValues.First;
						if (day.IsWorkDay)
						{
							// The first time in the list is the start and the last is the end, so
							// a single entry gives equal start and end. An empty list makes
							// First() throw. Non-working days skip this, so their times are not
							// taken from the list.
							day.WorkDayStartTime = dayValues.Second.First ();
							day.WorkDayEndTime = dayValues.Second.Last ();
						}
					}
					mWeekDays.Add (day);
				}
			}
			else
			{
				foreach (DayOfWeek day in ginfo.DaysOfWeek)
				{
					mWeekDays.Add (day);
				}

			}
		}

		#region INTERNAL VARIABLES

		//variable holding the associated attributes of this Gantt Chart
		private AttributeDefinition					mBaseAttribute;
		//variable holding the associated model
		private StruWalkerModel						mAssociatedModel;
		//variable holding creator string
		private string								mCreatedBy = string.Empty;
		//variable holding description string
		private string								mDescription = string.Empty;
		//variable holding notes string
		private string								mNotes = string.Empty;
		//variable holding creation date
		private DateTime							mDateCreated;
		//variable holding the mapping between the guid that is associated with a project and the list of entities
		private Dictionary<object, List<Entity>>	mEntityIDMap = new Dictionary<object, List<Entity>> ();
		//variable holding the list of week days, whether they are working days and the hours of the working days
		private List<DayOfWeek>						mWeekDays = new List<DayOfWeek> ();
		//variable holding the gantt chart dataset
		private DataSet								mGanttSource = new DataSet ();
		#endregion

		#region INTERNAL PROPERTIES

		/// <summary>
		/// Gets the base attribute of the document.
		/// </summary>
		/// <value>The base attribute.</value>
		public AttributeDefinition BaseAttribute
		{
			get { return mBaseAttribute; }
			internal set { mBaseAttribute = value; }
		}


		/// <summary>
		/// Gets the associated model of the document.
		/// </summary>
		/// <value>The associated model.</value>
		public StruWalkerModel AssociatedModel
		{
			get { return mAssociatedModel; }
			internal set { mAssociatedModel = value; }
		}

		/// <summary>
		/// Gets the creator string of the document.
		/// </summary>
		/// <value>The creator string.</value>
		public string CreatedBy
		{
			get { return mCreatedBy; }
		}

		/// <summary>
		/// Gets the description string of the document.
		/// </summary>
		/// <value>The description string.</value>
		public string Description
		{
			get { return mDescription; }
		}

		/// <summary>
		/// Gets the dates/times notes of the document.
		/// </summary>
		/// <value>The notes string.</value>
		public string Notes
		{
			get { return mNotes; }
		}

		/// <summary>
		/// Gets the date created.
		/// </summary>
		/// <value>The date created.</value>
		public DateTime DateCreated
		{
			get { return mDateCreated; }
		}

		/// <summary>
		/// Gets the week days.
		/// </summary>
		/// <value>The week days.</value>
		public List<DayOfWeek> WeekDays
		{
			get { return mWeekDays; }
			set { mWeekDays = value; }
		}

		/// <summary>
		/// Gets the gantt source.
		/// </summary>
		/// <value>The gantt source.</value>
		public DataSet GanttSource
		{
			get { return mGanttSource; }
			set { mGanttSource = value; }
		}

		/// <summary>
		/// Creates the data source.
		/// </summary>
		private void CreateDataSource ()
		{
			// Columns added without a type hold strings, so Guids written to ProjectID or TaskID
			// are stored as their string form. Column order must match the value arrays in
			// CreateBasicChart and stay identical to CreateBlankDataSource.
			var proj = mGanttSource.Tables.Add ("Projects");

			proj.Columns.Add ("ProjectID");
			proj.Columns.Add ("ProjectKey");
			proj.Columns.Add ("ProjectName");
			proj.Columns.Add ("ProjectStartTime", typeof (DateTime));

			var task = mGanttSource.Tables.Add ("Tasks");

			task.Columns.Add ("TaskID");
			task.Columns.Add ("ProjectKey");
			task.Columns.Add ("TaskName");
			task.Columns.Add ("TaskNotes");
			task.Columns.Add ("TaskStartTime", typeof (DateTime));
			task.Columns.Add ("TaskDuration", typeof (TimeSpan));
			task.Columns.Add ("ParentTaskID");
			task.Columns.Add ("TaskPercentComplete");
			task.Columns.Add ("TaskConstraint");
			task.Columns.Add ("TaskConstraintDateTime", typeof (DateTime));
			task.Columns.Add ("TaskDeadline", typeof (DateTime));
			task.Columns.Add ("TaskMilestone");
			task.Columns.Add ("TaskTag");
			task.Columns.Add ("AllProperties", typeof (byte[]));
		}

		/// <summary>
		/// Creates a data source in which there are the main project and task data tables.
		/// </summary>
		/// <returns>The blank data source.</returns>
		public static DataSet CreateBlankDataSource ()
		{
			// Keep this schema identical to CreateDataSource.
			DataSet newDataSource = new DataSet ();
			var proj = newDataSource.Tables.Add ("Projects");

			proj.Columns.Add ("ProjectID");
			proj.Columns.Add ("ProjectKey");
			proj.Columns.Add ("ProjectName");
			proj.Columns.Add ("ProjectStartTime", typeof (DateTime));

			var task = newDataSource.Tables.Add ("Tasks");

			task.Columns.Add ("TaskID");
			task.Columns.Add ("ProjectKey");
			task.Columns.Add ("TaskName");
			task.Columns.Add ("TaskNotes");
			task.Columns.Add ("TaskStartTime", typeof (DateTime));
			task.Columns.Add ("TaskDuration", typeof (TimeSpan));
			task.Columns.Add ("ParentTaskID");
			task.Columns.Add ("TaskPercentComplete");
			task.Columns.Add ("TaskConstraint");
			task.Columns.Add ("TaskConstraintDateTime", typeof (DateTime));
			task.Columns.Add ("TaskDeadline", typeof (DateTime));
			task.Columns.Add ("TaskMilestone");
			task.Columns.Add ("TaskTag");
			task.Columns.Add ("AllProperties", typeof (byte[]));

			return newDataSource;
		}

		/// <summary>
		/// Crates the gantt chart by first finding all the unique values of the specified attribute and add the task and data to the dataset
		/// </summary>
		public void CreateBasicChart ()
		{
			// Gathers entities based on attribute key value.  Adds tasks to the Gantt Chart for these project keys
			object attributeValue = null;

			// Entities with no value for the attribute go under "Unassigned". An entity whose
			// value is the string "Unassigned" joins that same group.
			Dictionary<object, List<Entity>> keyValues = new Dictionary<object, List<Entity>> ();
			foreach (Entity entity in mAssociatedModel.Entities)
			{
				if (entity.GetAttributeRecursive<object> (mBaseAttribute, out attributeValue))
				{
					if (keyValues.ContainsKey (attributeValue))
					{
						keyValues[attributeValue].Add (entity);
					}
					else
					{
						keyValues.Add (attributeValue, new List<Entity> ());
						keyValues[attributeValue].Add (entity);
					}
				}
				else
				{
					attributeValue = "Unassigned";
					if (keyValues.ContainsKey (attributeValue))
					{
						keyValues[attributeValue].Add (entity);
					}
					else
					{
						keyValues.Add (attributeValue, new List<Entity> ());
						keyValues[attributeValue].Add (entity);
					}
				}
			}

			// Adds project row
			this.mGanttSource.Tables["Projects"].Rows.Add (new object[] { Guid.NewGuid (), mBaseAttribute.Name, mBaseAttribute.Name, DateTime.Today });

			DateTime currentTime = DateTime.Today;

			// Adds task rows
			foreach (object key in keyValues.Keys)
			{
				// The "Unassigned" group gets no task row; its entities are mapped under
				// Guid.Empty instead.
				if (key.ToString () != "Unassigned")
				{
					Guid taskID = Guid.NewGuid ();
					// Values follow the Tasks column order, and the fourteenth column,
					// AllProperties, is left unset. Each task lasts 7 days and starts when the
					// previous one ends: today, then today plus 7, then plus 14, in the
					// dictionary's key order.
					this.mGanttSource.Tables["Tasks"].Rows.Add (new object[] { taskID, mBaseAttribute.Name, key.ToString (), string.Empty, currentTime, TimeSpan.FromDays (7.0), null, 0.0F, null, null, null, false, key });
					mEntityIDMap.Add (taskID, keyValues[key]);
					currentTime = currentTime.AddDays (7.0);
				}
				else
				{
					mEntityIDMap.Add (Guid.Empty, keyValues["Unassigned"]);
				}
			}

		}

		/// <summary>
		/// Selects all entities associated with the specified task id.
		/// </summary>
		/// <param name="value">The task id.</param>
		public void SelectTaskEntities (object value)
		{
			// Keys may be Guids or strings, so the value is tried as given and then as its string
			// form. This only ever selects entities; it never clears a selection.
			if (mEntityIDMap.ContainsKey (value))
			{
				foreach (Entity entity in mEntityIDMap[value])
				{
					entity.Selected = true;
				}
			}
			else if (mEntityIDMap.ContainsKey (value.ToString ()))
			{
				foreach (Entity entity in mEntityIDMap[value.ToString ()])
				{
					entity.Selected = true;
				}
			}
		}

		/// <summary>
		/// Serializes the GanttChartDocument.
		/// </summary>
		/// <param name="writer">The writer.</param>
		internal void Serialize (System.IO.BinaryWriter writer)
		{

			// The write order must match Deserialize field by field.
			writer.Write (mCreatedBy);
			writer.Write (mDescription);
			writer.Write (mNotes);
			// The creation date is written as a tick count in string form and read back with
			// Convert.ToInt64.
			writer.Write (mDateCreated.Ticks.ToString ());
			//write number of avaialbe attributes
			writer.Write (mEntityIDMap.Count);
			//write the associated attribute data
			foreach (KeyValuePair<object, List<Entity>> kvp in mEntityIDMap)
			{
				// Keys are stored as strings. On reading, any that parse as a Guid become that
				// Guid again, Guid.Empty included.
				writer.Write (kvp.Key.ToString ());
				writer.Write (kvp.Value.Count (e => mAssociatedModel.Entities.IndexOf (e) > -1 && mAssociatedModel.Entities.IndexOf (e) < mAssociatedModel.Entities.Count));
				foreach (Entity ent in kvp.Value)
				{
					// Entities are stored as their position in the model's entity list. The model
					// must therefore hold the same entities in the same order when the document is
					// read back.
					var entityIndex = mAssociatedModel.Entities.IndexOf (ent);
					if (entityIndex > -1 && entityIndex < mAssociatedModel.Entities.Count)
					{
						writer.Write (entityIndex);
					}
				}
			}

			writer.Write (mWeekDays.Count);

			foreach (DayOfWeek day in mWeekDays)
			{
				// The day number comes first because Deserialize uses it as the index into
				// mWeekDays.
				writer.Write ((int)day.DayOfTheWeek);
				writer.Write (day.Enabled);
				writer.Write (day.IsWorkDay);
				writer.Write (day.LongDescription);
				writer.Write (day.ShortDescription);
				writer.Write (day.Visible);
				writer.Write (day.WorkDayEndTime.Ticks);
				writer.Write (day.WorkDayStartTime.Ticks);
			}
			//create memory stream with serialized data of the gantt data set
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bF = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
			System.IO.MemoryStream mStream = new System.IO.MemoryStream ();
			bF.Serialize (mStream, mGanttSource);
			byte[] byteArray = mStream.ToArray ();
			//Close memory stream
			mStream.Close ();
			//write the byte array attribute
			writer.Write (byteArray.Length);
			writer.Write (byteArray);

		}

		/// <summary>
		/// Deserializes the GanttChartDocument.
		/// </summary>
		/// <param name="reader">The reader.</param>
		internal void Deserialize (System.IO.BinaryReader reader)
		{
			mCreatedBy = reader.ReadString ();
			mDescription = reader.ReadString ();
			mNotes = reader.ReadString ();
			long dateCreated = Convert.ToInt64 (reader.ReadString ());
			mDateCreated = new DateTime (dateCreated);

			int numEntityKeys = reader.ReadInt32 ();

			for (int i = 0; i < numEntityKeys; i++)
			{
				object tempKey = reader.ReadString ();

				List<Entity> tempEntitites = new List<Entity> ();

				int numEntities = reader.ReadInt32 ();

				for (int j = 0; j < numEntities; j++)
				{
					int entityIndex = reader.ReadInt32 ();
					// Indices refer to the current model's entity list, and an index past its end
					// throws.
					tempEntitites.Add (mAssociatedModel.Entities[entityIndex]);
				}
				Guid newGuid;
				// A key that does not parse gets a fresh Guid, so it no longer matches any TaskID
				// in the data set.
				if (Guid.TryParse (tempKey.ToString(), out newGuid))
				{
					mEntityIDMap.Add (newGuid, tempEntitites);
				}
				else
				{
					mEntityIDMap.Add (Guid.NewGuid (), tempEntitites);
				}
			}

			int numWeekDays = reader.ReadInt32 ();
			for (int i = 0; i < numWeekDays; i++)
			{
				// The stored day number picks the list position, so the day at each position must
				// be the one with that number before this runs.
				var day = mWeekDays[reader.ReadInt32 ()];
				day.Enabled = reader.ReadBoolean ();
				day.IsWorkDay = reader.ReadBoolean ();
				day.LongDescription = reader.ReadString ();
				day.ShortDescription = reader.ReadString ();
				day.Visible = reader.ReadBoolean ();
				day.WorkDayEndTime = new DateTime(reader.ReadInt64());
				day.WorkDayStartTime = new DateTime(reader.ReadInt64());
			}

			int dataLength = reader.ReadInt32 ();
			byte[] fileBytes = reader.ReadBytes (dataLength);
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bF = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
			// The binder limits which types the formatter may create. A type it rejects throws and
			// ends the read.
			bF.Binder = new GanttSourceBinder ();
			System.IO.MemoryStream mStream = new System.IO.MemoryStream (fileBytes);
			mGanttSource = (DataSet)bF.Deserialize (mStream);
			mStream.Close ();
		}

		/// <summary>
		/// Retrieves the entities associated with a specified project guid
		/// </summary>
		/// <param name="value">The task guid value</param>
		/// <returns>A list of associated entities</returns>
		internal List<Entity> RetrieveEntities (object value)
		{
			// Returns null, not an empty list, when the id is unknown.
			if (mEntityIDMap.ContainsKey (value))
			{
				return mEntityIDMap[value];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Removes an entity from the project mappings and also removes the associated project if needed
		/// </summary>
		/// <param name="entity">The entity to remove.</param>
		internal void RemoveEntity (Entity entity)
		{
			object removeKey = null;
			// The key to drop is noted here and removed after the loop, because removing from a
			// dictionary while enumerating its Keys throws.
			foreach(object key in mEntityIDMap.Keys)
            {
				List<Entity> entityList = mEntityIDMap[key];

				if(entityList.Contains(entity))
                {
					entityList.Remove(entity);
					if (entityList.Count == 0)//denotes no more entities mapped, remove task
					{
						removeKey = key;
                    }
                }
            }
			if(removeKey != null)
			{
				//remove key
				mEntityIDMap.Remove(removeKey);
				// Only Guid keys have a task row. TaskID holds the Guid's string form, so it is
				// compared as a string.
				if (removeKey is Guid)
				{
					var taskGuid = (Guid)removeKey;
					var taskGuidString = taskGuid.ToString ();
					foreach (DataRow attRow in this.mGanttSource.Tables["Tasks"].Rows)
					{
						if (attRow.Field<string> ("TaskID") == taskGuidString)
						{
							this.mGanttSource.Tables["Tasks"].Rows.Remove (attRow);
							// Returning right after the removal stops the foreach from continuing
							// over the changed Rows collection.
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the entity to task.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="entity">The entity.</param>
		/// <returns><c>true</c> if the entity is added to the task, <c>false</c> otherwise</returns>
		public bool AddEntityToTask (Task task, Entity entity)
		{
			// An unknown task id first gets an empty list, so entities can be added to a task not
			// yet mapped.
			if (!mEntityIDMap.ContainsKey (task.Id))
			{
				mEntityIDMap.Add (task.Id, new List<Entity> ());
			}
			if (!mEntityIDMap[task.Id].Contains (entity))
			{
				mEntityIDMap[task.Id].Add (entity);
				return true;
			}
			// False means the entity was already on this task.
			return false;
		}
		#endregion

		/// <summary>
		/// Limits the types that may be created when reading back the gantt data set.
		/// </summary>
		private sealed class GanttSourceBinder : System.Runtime.Serialization.SerializationBinder
		{
			public override Type BindToType (string assemblyName, string typeName)
			{
				// With false, Type.GetType returns null for an unknown type, which is then
				// rejected like a disallowed one.
				Type type = Type.GetType (typeName + ", " + assemblyName, false);
				if (type != null && IsAllowed (type))
					return type;
				throw new System.Runtime.Serialization.SerializationException ("Type not allowed in gantt data: " + typeName);
			}

			private static bool IsAllowed (Type type)
			{
				// Arrays are judged by element type, so the byte[] AllProperties column passes as
				// an array of a primitive.
				if (type.IsArray)
					return IsAllowed (type.GetElementType ());
				// The stream names SerializationFormat only for a data set in binary form, whose
				// tables the data set reads with a formatter of its own that this binder does not
				// reach; Serialize writes the default XML form, which does not name it.
				if (type == typeof (SerializationFormat))
					return false;
				// Anything outside the System.Data namespace and these value types makes
				// BindToType throw SerializationException.
				return type.Namespace == "System.Data"
					|| type.IsPrimitive
					|| type.IsEnum
					|| type == typeof (string)
					|| type == typeof (decimal)
					|| type == typeof (DateTime)
					|| type == typeof (TimeSpan)
					|| type == typeof (Guid)
					|| type == typeof (Version);
			}
		}

	}
}
