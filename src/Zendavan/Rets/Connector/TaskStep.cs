/*
 * Holds one search step of a task: the metadata class it queries, its criteria, the fields to
 * download, media selections and the output file and format settings. Every setter goes through
 * SetDirty(bool), which flags the step only on a real change and passes the flag up to the owning
 * task, while IsDirty also looks at criteria and media. The metadata class and required field
 * groups are not serialized, so after loading they stay null until SetMetadata finds the class
 * again by its saved names and lets the MetadataProblemsSolver settle anything that no longer
 * matches. At run time LimitString, QueriesString, SearchFormat, DownloadFieldsList and MakeString
 * build the parts of the search request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector
{
	[Serializable]
	public class TaskStep
	{
		/// <summary>
		/// Not serialized, so a loaded step starts clean.
		/// </summary>
		[NonSerialized]
		private bool isDirty;

		/// <summary>
		/// Owning task; used for dirty notification, path conversion and the Incremental and
		/// FieldNameToUse settings.
		/// </summary>
		private Task task;

		private string name;

		/// <summary>
		/// Null after deserialization until SetMetadata rebinds it from metadataResourceName and
		/// metadataClassName.
		/// </summary>
		[NonSerialized]
		private Class metadata;

		/// <summary>
		/// Kept alongside the class so SetMetadata can find it again after loading.
		/// </summary>
		private string metadataResourceName;

		private string metadataClassName;

		/// <summary>
		/// SetMetadata uses this name to rebuild modificationField when none is saved.
		/// </summary>
		private string metadataModifiedName;

		/// <summary>
		/// Replaced from the resource's KeyField each time a class is bound; media and batched
		/// downloads put it first in the field list.
		/// </summary>
		private TaskField keyField;

		/// <summary>
		/// Field used for the incremental condition in QueriesString.
		/// </summary>
		private TaskField modificationField;

		private List<TaskField> fields = new List<TaskField>();

		private bool loadAllFields;

		private bool loadData = true;

		private FileWriteOptions dataFileOptions;

		private bool dataFileAppendDate;

		private bool dataFileAppendTime;

		private SearchOutputFormat outFormat = SearchOutputFormat.Text;

		/// <summary>
		/// Not serialized; rebuilt from the bound class and fed the fields of the criteria.
		/// </summary>
		[NonSerialized]
		private ReqFieldGroups reqGroups;

		private bool textOutputDecoded;

		private bool textOutputWithHeaders;

		private bool outputWithCount;

		private bool loadInBatches;

		private int loadBatchSize;

		/// <summary>
		/// -1 sends an empty limit, -2 sends NONE, and anything below -2 makes LimitString throw.
		/// </summary>
		private int limit = -1;

		private int offset = -1;

		private FieldNameOption textOutputHeaderOption;

		private List<Criterion> criteria = new List<Criterion>();

		private string dataFileName = "";

		private int dataDelimiter;

		/// <summary>
		/// The getter reads any value of zero or below as 60.
		/// </summary>
		private int searchTimeout = 60;

		private bool keyIndexAvailable;

		private bool useKeyIndex = true;

		private bool useOffset;

		/// <summary>
		/// 0 means no batch cap; the setter raises values from 1 to 19 up to 20.
		/// </summary>
		private uint batchSize;

		private List<MediaSelection> media = new List<MediaSelection>();

		/// <summary>
		/// The task is notified only on the clean-to-dirty step, so repeated edits raise one event
		/// until ResetDirty.
		/// </summary>
		public void SetDirty()
		{
			if (!isDirty)
			{
				isDirty = true;
				RaiseDirtyFlagEvent();
			}
		}

		/// <summary>
		/// Returns cond so setters can write if (SetDirty(old != value)); the flag is raised before
		/// the field is assigned.
		/// </summary>
		public bool SetDirty(bool cond)
		{
			if (cond)
			{
				SetDirty();
			}
			return cond;
		}

		/// <summary>
		/// Changes inside criteria and media selections do not set isDirty, so they are checked
		/// here.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				if (isDirty)
				{
					return true;
				}
				foreach (Criterion crit in criteria)
				{
					if (crit.IsDirty)
					{
						return true;
					}
				}
				foreach (MediaSelection ms in media)
				{
					if (ms.IsDirty)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Clears the step and all its children, then notifies the task even when nothing was
		/// dirty.
		/// </summary>
		internal void ResetDirty()
		{
			isDirty = false;
			foreach (MediaSelection ms in media)
			{
				ms.ResetDirty();
			}
			foreach (Criterion crit in criteria)
			{
				crit.ResetDirty();
			}
			RaiseDirtyFlagEvent();
		}

		/// <summary>
		/// Does nothing for a step with no task.
		/// </summary>
		internal void RaiseDirtyFlagEvent()
		{
			if (task != null)
			{
				task.RaiseDirtyFlagEvent();
			}
		}

		public Task Task => task;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (SetDirty(name != value))
				{
					name = value;
				}
			}
		}

		public Class Metadata
		{
			get
			{
				return metadata;
			}
			set
			{
				// A new class discards criteria, required groups and selected fields; media is
				// cleared only when a class was already bound and the new one belongs to a
				// different resource.
				if (SetDirty(!object.ReferenceEquals(metadata, value)))
				{
					criteria.Clear();
					reqGroups = null;
					fields.Clear();
					if (metadata != null && !object.ReferenceEquals(metadata.Parent, value.Parent))
					{
						media.Clear();
					}
					// Unbinding first makes SetMetadataClassNC look the timestamp field up again
					// by system name in the new class.
					UnbindModificationField();
					SetMetadataClassNC(value);
				}
			}
		}

		public string MetadataResourceName
		{
			get
			{
				return metadataResourceName;
			}
			private set
			{
				if (SetDirty(metadataResourceName != value))
				{
					metadataResourceName = value;
				}
			}
		}

		public string MetadataClassName
		{
			get
			{
				return metadataClassName;
			}
			private set
			{
				if (SetDirty(metadataClassName != value))
				{
					metadataClassName = value;
				}
			}
		}

		public string MetadataModifiedName
		{
			get
			{
				return metadataModifiedName;
			}
			private set
			{
				if (SetDirty(metadataModifiedName != value))
				{
					metadataModifiedName = value;
				}
			}
		}

		/// <summary>
		/// Null on either side compares the TaskField references; otherwise the wrapped Field
		/// objects are compared.
		/// </summary>
		public TaskField ModificationField
		{
			get
			{
				return modificationField;
			}
			set
			{
				// A new TaskField wrapping the same Field counts as unchanged.
				if (modificationField == null || value == null ? SetDirty(modificationField != value) : SetDirty(!object.ReferenceEquals(modificationField.Field, value.Field)))
				{
					modificationField = value;
				}
			}
		}

		public SearchOutputFormat OutFormat
		{
			get
			{
				return outFormat;
			}
			set
			{
				if (SetDirty(value != outFormat))
				{
					outFormat = value;
				}
			}
		}

		public int Limit
		{
			get
			{
				return limit;
			}
			set
			{
				if (SetDirty(limit != value))
				{
					limit = value;
				}
			}
		}

		public int Offset
		{
			get
			{
				return offset;
			}
			set
			{
				if (SetDirty(offset != value))
				{
					offset = value;
				}
			}
		}

		public bool LoadInBatches
		{
			get
			{
				return loadInBatches;
			}
			set
			{
				if (SetDirty(loadInBatches != value))
				{
					loadInBatches = value;
				}
			}
		}

		public int LoadBatchSize
		{
			get
			{
				return loadBatchSize;
			}
			set
			{
				if (SetDirty(loadBatchSize != value))
				{
					loadBatchSize = value;
				}
			}
		}

		/// <summary>
		/// The list is returned as is; adding through it skips SetDirty and the required groups,
		/// which AddCriterion updates.
		/// </summary>
		public List<Criterion> Criteria => criteria;

		public List<TaskField> Fields => fields;

		/// <summary>
		/// Marks the step dirty even when the list was already empty.
		/// </summary>
		public void FieldsClear()
		{
			fields.Clear();
			SetDirty();
		}

		/// <summary>
		/// Each call wraps the field in a new TaskField without checking for duplicates.
		/// </summary>
		public void FieldsAdd(Field field)
		{
			fields.Add(new TaskField(field));
			SetDirty();
		}

		public void FieldsAdd(IEnumerable<Field> fields)
		{
			foreach (Field f in fields)
			{
				FieldsAdd(f);
			}
		}

		public bool LoadData
		{
			get
			{
				return loadData;
			}
			set
			{
				if (SetDirty(loadData != value))
				{
					loadData = value;
				}
			}
		}

		public bool LoadAllFields
		{
			get
			{
				return loadAllFields;
			}
			set
			{
				if (SetDirty(loadAllFields != value))
				{
					loadAllFields = value;
				}
			}
		}

		/// <summary>
		/// Unlike the Metadata setter, this keeps criteria, fields and media and only refreshes
		/// what depends on the class.
		/// </summary>
		public void SetMetadataClass(Class value)
		{
			if (SetDirty(!object.ReferenceEquals(metadata, value)))
			{
				UnbindModificationField();
				SetMetadataClassNC(value);
			}
		}

		/// <summary>
		/// The modification field keeps its names, so SetMetadataClassNC rebinds it in the new class
		/// by system name, or drops it.
		/// </summary>
		private void UnbindModificationField()
		{
			if (modificationField != null)
			{
				modificationField.Field = null;
			}
		}

		/// <summary>
		/// Binds without a dirty check and writes the name fields directly. The modification field
		/// is found one of three ways: if none exists, the first field whose StandardName equals
		/// ModificationTimestamp ignoring case is taken; if one exists but is unbound, it is looked
		/// up by its system name and dropped when the class lacks it; otherwise it is kept.
		/// </summary>
		private void SetMetadataClassNC(Class value)
		{
			metadata = value;
			if (metadata != null)
			{
				metadataResourceName = metadata.Parent.ResourceID;
				keyField = new TaskField(metadata.Field(metadata.Parent.KeyField));
				metadataClassName = metadata.ClassName;
				reqGroups = new ReqFieldGroups(metadata);
				if (modificationField == null)
				{
					foreach (Field f in metadata.FieldList)
					{
						if (string.Compare(f.StandardName, "ModificationTimestamp", ignoreCase: true) == 0)
						{
							modificationField = new TaskField(f);
							break;
						}
					}
				}
				else if (modificationField.Field == null)
				{
					modificationField.Field = metadata.Field(modificationField.SystemName);
					if (modificationField.Field == null)
					{
						modificationField = null;
					}
				}
			}
		}

		/// <summary>
		/// SetMetadata compares this with the resource's key field name to detect a changed key.
		/// </summary>
		public string MetadataKeyName => keyField.SystemName;

		public TaskField KeyField
		{
			get
			{
				return keyField;
			}
			set
			{
				// Compares references, so an equal but separate TaskField still counts as a
				// change.
				if (SetDirty(!object.ReferenceEquals(keyField, value)))
				{
					keyField = value;
				}
			}
		}

		public ReqFieldGroups RequiredFieldGroups => reqGroups;

		public bool TextOutputDecoded
		{
			get
			{
				return textOutputDecoded;
			}
			set
			{
				if (SetDirty(value != textOutputDecoded))
				{
					textOutputDecoded = value;
				}
			}
		}

		public bool TextOutputWithHeaders
		{
			get
			{
				return textOutputWithHeaders;
			}
			set
			{
				if (SetDirty(value != textOutputWithHeaders))
				{
					textOutputWithHeaders = value;
				}
			}
		}

		public bool OutputWithCount
		{
			get
			{
				return outputWithCount;
			}
			set
			{
				if (SetDirty(value != outputWithCount))
				{
					outputWithCount = value;
				}
			}
		}

		public FieldNameOption TextOutputHeaderOption
		{
			get
			{
				return textOutputHeaderOption;
			}
			set
			{
				if (SetDirty(value != textOutputHeaderOption))
				{
					textOutputHeaderOption = value;
				}
			}
		}

		/// <summary>
		/// Stored relative to the task; the getter resolves it, and the setter makes it relative
		/// before comparing, so assigning the same file by absolute path is not a change.
		/// </summary>
		public string DataFileName
		{
			get
			{
				return task.AbsolutePath(dataFileName);
			}
			set
			{
				string rel = task.RelativePath(value);
				if (SetDirty(rel != dataFileName))
				{
					dataFileName = rel;
				}
			}
		}

		public string DataFileNameRelative => dataFileName;

		public FileWriteOptions DataFileOptions
		{
			get
			{
				return dataFileOptions;
			}
			set
			{
				if (SetDirty(value != dataFileOptions))
				{
					dataFileOptions = value;
				}
			}
		}

		public bool DataFileAppendDate
		{
			get
			{
				return dataFileAppendDate;
			}
			set
			{
				if (SetDirty(value != dataFileAppendDate))
				{
					dataFileAppendDate = value;
				}
			}
		}

		public bool DataFileAppendTime
		{
			get
			{
				return dataFileAppendTime;
			}
			set
			{
				if (SetDirty(value != dataFileAppendTime))
				{
					dataFileAppendTime = value;
				}
			}
		}

		public int DataDelimiter
		{
			get
			{
				return dataDelimiter;
			}
			set
			{
				if (SetDirty(dataDelimiter != value))
				{
					dataDelimiter = value;
				}
			}
		}

		/// <summary>
		/// The getter reads 0 as 60, but the setter compares against the raw value, so setting 60
		/// over a stored 0 still marks the step dirty.
		/// </summary>
		public int SearchTimeout
		{
			get
			{
				if (searchTimeout <= 0)
				{
					return 60;
				}
				return searchTimeout;
			}
			set
			{
				if (SetDirty(searchTimeout != value))
				{
					searchTimeout = value;
				}
			}
		}

		public bool KeyIndexAvailable
		{
			get
			{
				return keyIndexAvailable;
			}
			set
			{
				if (SetDirty(keyIndexAvailable != value))
				{
					keyIndexAvailable = value;
				}
			}
		}

		public bool UseKeyIndex
		{
			get
			{
				return useKeyIndex;
			}
			set
			{
				if (SetDirty(useKeyIndex != value))
				{
					useKeyIndex = value;
				}
			}
		}

		public bool UseOffset
		{
			get
			{
				return useOffset;
			}
			set
			{
				if (SetDirty(useOffset != value))
				{
					useOffset = value;
				}
			}
		}

		public uint BatchSize
		{
			get
			{
				return batchSize;
			}
			set
			{
				// Example: 5 becomes 20, 0 stays 0 and 50 stays 50.
				if (0 < value && value < 20)
				{
					value = 20u;
				}
				if (SetDirty(batchSize != value))
				{
					batchSize = value;
				}
			}
		}

		public List<MediaSelection> Media => media;

		/// <summary>
		/// Top-level add; reqGroups must already exist, which needs a bound class.
		/// </summary>
		public void AddCriterion(Criterion crit)
		{
			SetDirty();
			criteria.Add(crit);
			if (crit.Field != null)
			{
				reqGroups.AddField(crit.Field);
			}
		}

		/// <summary>
		/// Nested criteria go to their parent, which handles them; this step sets no dirty flag and
		/// does not touch the required groups.
		/// </summary>
		public void AddCriterion(Criterion crit, Criterion parent)
		{
			if (parent == null)
			{
				AddCriterion(crit);
			}
			else
			{
				parent.Add(crit);
			}
		}

		/// <summary>
		/// For a top-level criterion, its field leaves the required groups only when no remaining
		/// top-level criterion uses the same Field object. Example: with two criteria on one field,
		/// removing one keeps the field. Anything not at top level goes to crit.Remove().
		/// </summary>
		public bool RemoveCriterion(Criterion crit)
		{
			if (SetDirty(Criteria.Remove(crit)))
			{
				int count = 0;
				Field f = crit.Field;
				foreach (Criterion c in Criteria)
				{
					if (object.ReferenceEquals(c.Field, f))
					{
						count++;
					}
				}
				if (count == 0)
				{
					reqGroups.RemoveField(crit.Field);
				}
				return true;
			}
			return crit.Remove();
		}

		/// <summary>
		/// A top-level criterion is replaced at its own index; otherwise the parent replaces it,
		/// and false means it was found in neither place.
		/// </summary>
		public bool ReplaceCriterion(Criterion oldCrit, Criterion newCrit)
		{
			int i = Criteria.IndexOf(oldCrit);
			if (i >= 0)
			{
				// Removing first lets the required groups drop the old field before the new one is
				// added.
				RemoveCriterion(oldCrit);
				Criteria.Insert(i, newCrit);
				if (newCrit.Field != null)
				{
					reqGroups.AddField(newCrit.Field);
				}
				return true;
			}
			if (oldCrit.Parent != null)
			{
				return oldCrit.Parent.Replace(oldCrit, newCrit);
			}
			return false;
		}

		/// <summary>
		/// The task is assigned before SetDirty so the first dirty flag reaches it. Because
		/// metadata starts null, the Metadata setter always binds the given class, so metadata must
		/// not be null here. The key index counts as available only when the class has HasKeyIndex
		/// "1" and its key field has InKeyIndex "1".
		/// </summary>
		public TaskStep(string name, Class metadata, Task task)
		{
			this.task = task;
			SetDirty();
			this.name = name;
			Metadata = metadata;
			reqGroups = new ReqFieldGroups(metadata);
			Field keyField = metadata.Field(metadata.Parent.KeyField);
			keyIndexAvailable = metadata.HasKeyIndex == "1" && keyField != null && keyField.InKeyIndex == "1";
			useKeyIndex = true;
		}

		/// <summary>
		/// .txt for Text and its aliases; .xml for every XML format.
		/// </summary>
		public string DefaultDataFileExtension()
		{
			if (OutFormat == SearchOutputFormat.Text)
			{
				return ".txt";
			}
			return ".xml";
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Rebinds the loaded step to a freshly read METADATA. In order, it fetches the class by
		/// its saved names, restores the modification field, checks the key index, rebinds
		/// criteria, rebinds selected fields and rebinds media. Each mismatch goes to the solver,
		/// and a refusal or cancellation returns false. Any exception goes to mps.Exception and
		/// also returns false.
		/// </summary>
		public bool SetMetadata(METADATA system, MetadataProblemsSolver mps)
		{
			try
			{
				if (mps.Cancelled)
				{
					return false;
				}
				Class c = mps.GetClassMetadata(system, metadataResourceName, metadataClassName, this);
				if (c == null || mps.Cancelled)
				{
					return false;
				}
				SetMetadataClassNC(c);
				if (modificationField == null && !string.IsNullOrEmpty(MetadataModifiedName))
				{
					modificationField = new TaskField(metadata.Field(MetadataModifiedName));
				}
				// Only incremental tasks need a modification field that binds; otherwise the
				// solver must settle it.
				if (task.Incremental)
				{
					if (modificationField == null || !modificationField.SetMetadata(metadata))
					{
						if (!mps.SolveChangedModificationField(this))
						{
							return false;
						}
					}
				}
				Field keyField = metadata.Field(metadata.Parent.KeyField);
				bool ki = metadata.HasKeyIndex == "1" && keyField != null && keyField.InKeyIndex == "1";
				// A changed availability is taken only when the solver agrees; otherwise the old
				// value stays unless the run was cancelled.
				if (ki != keyIndexAvailable)
				{
					if (mps.SolveChangedIndexAvailability(this))
					{
						KeyIndexAvailable = ki;
					}
					else if (mps.Cancelled)
					{
						return false;
					}
				}
				// Rebuilt from scratch so only criteria that bind add their fields.
				reqGroups = new ReqFieldGroups(metadata);
				List<Criterion> wrongCriteria = new List<Criterion>();
				if (criteria == null)
				{
					criteria = new List<Criterion>();
				}
				// Criteria that fail are collected for one solver call, but a cancellation stops
				// at once.
				foreach (Criterion crit in Criteria)
				{
					if (!crit.SetMetadata(metadata, mps))
					{
						if (mps.Cancelled)
						{
							return false;
						}
						wrongCriteria.Add(crit);
					}
					else
					{
						reqGroups.AddField(crit.Field);
					}
				}
				if (wrongCriteria.Count > 0 && !mps.SolveChangedSearchFields(this, wrongCriteria))
				{
					return false;
				}
				if (fields == null)
				{
					fields = new List<TaskField>();
				}
				else
				{
					List<TaskField> array = new List<TaskField>();
					foreach (TaskField field in fields)
					{
						// A field that binds but had no ShortName or DbName before marks the step
						// dirty.
						bool hasNames = field.ShortName != null && field.DbName != null;
						if (!field.SetMetadata(metadata))
						{
							array.Add(field);
						}
						else
						{
							SetDirty(!hasNames);
						}
					}
					// Unlike criteria, the solver is called even when every field bound.
					if (!mps.SolveChangedSelectFields(this, array))
					{
						return false;
					}
				}
				if (media == null)
				{
					media = new List<MediaSelection>();
				}
				// The key field matters only with media. If the resource's key changed, the solver
				// either accepts the new key or all media is dropped.
				if (media.Count > 0)
				{
					if (KeyField == null)
					{
						KeyField = new TaskField(metadata.Field(metadata.Parent.KeyField));
					}
					else if (metadata.Parent.KeyField != MetadataKeyName)
					{
						if (mps.SolveChangedKeyfield(this))
						{
							this.keyField = new TaskField(metadata.Field(metadata.Parent.KeyField));
							SetDirty();
						}
						else
						{
							if (mps.Cancelled)
							{
								return false;
							}
							media.Clear();
							SetDirty();
						}
					}
					List<MediaSelection> unsolvedMediaSels = new List<MediaSelection>();
					foreach (MediaSelection mediaSel in media)
					{
						// Each selection's media type is looked up by name in the resource;
						// unmatched ones go to the solver and are removed once it succeeds.
						MdObject o = metadata.Parent.Object(mediaSel.MetadataObjectName);
						if (o != null)
						{
							mediaSel.MediaType = o;
						}
						else
						{
							unsolvedMediaSels.Add(mediaSel);
						}
					}
					if (unsolvedMediaSels.Count > 0 && !mps.SolveMediaProblems(unsolvedMediaSels, this))
					{
						return false;
					}
					foreach (MediaSelection msel in unsolvedMediaSels)
					{
						media.Remove(msel);
						SetDirty();
					}
					unsolvedMediaSels = new List<MediaSelection>();
					// For selections with Storage 0, rebinds each filename field and stops at the
					// first one that fails.
					foreach (MediaSelection mediaSel2 in media)
					{
						if (mediaSel2.Storage != 0)
						{
							continue;
						}
						foreach (TaskField field2 in mediaSel2.FilenameFields)
						{
							if (!field2.SetMetadata(metadata))
							{
								unsolvedMediaSels.Add(mediaSel2);
								break;
							}
						}
					}
				}
				return true;
			}
			catch (Exception e)
			{
				mps.Exception(e);
				return false;
			}
		}

		/// <summary>
		/// Reports every problem through mps.Error and goes on checking. A data step needs a file
		/// name and at least one field; a step without data needs media; every step needs at least
		/// one criterion.
		/// </summary>
		public void FinalCheck(MetadataProblemsSolver mps)
		{
			if (loadData)
			{
				if (string.IsNullOrEmpty(dataFileName))
				{
					mps.Error("Data filename must be specified in task " + Name);
				}
				if (Fields.Count < 1)
				{
					mps.Error("No fields to download in task " + Name);
				}
			}
			else if (!DoMedia)
			{
				mps.Error("No data nor media requested in task " + Name);
			}
			if (Criteria.Count < 1)
			{
				mps.Error("No criteria specified in task " + Name);
			}
			foreach (MediaSelection m in media)
			{
				m.FinalCheck(mps);
			}
			foreach (Criterion c in Criteria)
			{
				c.FinalCheck(mps);
			}
		}

		/// <summary>
		/// True when any selection has at least one media index.
		/// </summary>
		public bool DoMedia
		{
			get
			{
				foreach (MediaSelection m in media)
				{
					if (m.MediaIndexes.Length > 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Batching by key index or by offset needs Text output.
		/// </summary>
		public bool DoIndex => KeyIndexAvailable && UseKeyIndex && OutFormat == SearchOutputFormat.Text;

		public bool DoOffset => UseOffset && OutFormat == SearchOutputFormat.Text;

		public bool DoBatches => DoIndex || DoOffset;

		/// <summary>
		/// True when the option is the task-wide field name choice or the header choice.
		/// </summary>
		public bool Uses(FieldNameOption name)
		{
			if (this.Task.FieldNameToUse != name)
			{
				return TextOutputHeaderOption == name;
			}
			return true;
		}

		/// <summary>
		/// Offset 0 leaves the limit unreduced.
		/// </summary>
		public string LimitString(bool TestMode)
		{
			return LimitString(0, TestMode);
		}

		public string LimitString(int offset, bool TestMode)
		{
			return LimitString(Limit, offset, TestMode);
		}

		/// <summary>
		/// Limits below -2 throw. Test mode sends 2 for any limit above 2 or below 0. Without
		/// batching, -2 gives NONE, -1 gives an empty string and other values are sent as they are.
		/// With batching, offset is 1-based and reduces the limit by offset - 1. Example: Limit
		/// 100, offset 31 gives 70, and a BatchSize of 50 caps that at 50. With BatchSize 0 there
		/// is no cap. With a nonzero BatchSize, a negative limit sends the batch size.
		/// </summary>
		public string LimitString(int Limit, int offset, bool TestMode)
		{
			if (Limit < -2)
			{
				throw new RetsClientException($"Task corrupted. Limit is set to {Limit}.");
			}
			if (TestMode && (Limit > 2 || Limit < 0))
			{
				return "2";
			}
			if (!DoBatches)
			{
				return Limit switch
				{
					-2 => "NONE",
					-1 => "",
					_ => Limit.ToString(), 
				};
			}
			if (BatchSize == 0)
			{
				return Limit switch
				{
					-2 => "NONE",
					-1 => "",
					_ => (Limit > offset && offset > 0) ? (Limit + 1 - offset).ToString() : Limit.ToString(), 
				};
			}
			if (Limit < 0)
			{
				return BatchSize.ToString();
			}
			if (Limit > offset && offset > 0)
			{
				Limit -= offset - 1;
			}
			if (Limit > BatchSize)
			{
				return BatchSize.ToString();
			}
			return Limit.ToString();
		}

		/// <summary>
		/// Joins each criterion's DMQL2 with commas. When a start time is given, the modification
		/// field condition goes first and the criteria follow, each with its leading comma;
		/// otherwise the first comma is cut off, and no criteria give an empty string.
		/// </summary>
		public string QueriesString(DateTime? incrementSince, FieldNameOption fieldNameOption)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Criterion crit in Criteria)
			{
				sb.Append(",").Append(crit.DMQL2(fieldNameOption));
			}
			// DateTime.MinValue counts as no increment.
			if (incrementSince.HasValue && incrementSince > DateTime.MinValue)
			{
				if (modificationField == null)
				{
					throw new RetsClientException($"Task can not be run in incremental mode, since the {metadataClassName} class does not have a ModificationTimestamp field");
				}
				// Falls back to the system name when the chosen name option is empty.
				string name = modificationField.Name(fieldNameOption, true);
				if (string.IsNullOrEmpty(name))
				{
					name = modificationField.SystemName;
				}
				// The "s" format gives a sortable date-time with a T separator and no fraction.
				return string.Format("({0}={1}+){2}", name, incrementSince.Value.ToString("s"), sb);
			}
			if (sb.Length > 0)
			{
				return sb.ToString().Substring(1);
			}
			return "";
		}

		public string SearchFormat()
		{
			switch (OutFormat)
			{
			case SearchOutputFormat.Xml_Standard:
				return "STANDARD-XML";
			case SearchOutputFormat.Xml_Compact:
				return "COMPACT";
			case SearchOutputFormat.Xml_Decoded:
				return "COMPACT-DECODED";
			default:
				// Text output is requested as COMPACT, or as COMPACT-DECODED when
				// TextOutputDecoded is set.
				if (TextOutputDecoded)
				{
					return "COMPACT-DECODED";
				}
				return "COMPACT";
			}
		}

		public List<TaskField> DownloadFieldsList()
		{
			List<TaskField> list = new List<TaskField>();
			// With LoadAllFields the list is empty, and MakeString turns that into an empty
			// string.
			if (LoadAllFields)
			{
				return list;
			}
			if (LoadData)
			{
				foreach (TaskField field in Fields)
				{
					list.Add(field);
				}
			}
			// Media puts the key field first and adds filename fields; without media, batching
			// alone puts the key field first.
			if (DoMedia)
			{
				AddMediaFields(list);
			}
			else if (DoBatches && !list.Contains(KeyField))
			{
				list.Insert(0, KeyField);
			}
			return list;
		}

		public List<TaskField> MediaFieldsList()
		{
			List<TaskField> list = new List<TaskField>();
			AddMediaFields(list);
			return list;
		}

		/// <summary>
		/// The key field goes first, followed by the filename fields of Storage 0 selections, each
		/// added once.
		/// </summary>
		private void AddMediaFields(List<TaskField> list)
		{
			if (!list.Contains(KeyField))
			{
				list.Insert(0, KeyField);
			}
			foreach (MediaSelection msel in media)
			{
				if (msel.Storage != 0)
				{
					continue;
				}
				foreach (TaskField field in msel.FilenameFields)
				{
					if (!list.Contains(field))
					{
						list.Add(field);
					}
				}
			}
		}

		/// <summary>
		/// Comma-joined names in the chosen option, each falling back to its SystemName; null or
		/// empty input gives an empty string.
		/// </summary>
		public static string MakeString(List<TaskField> fields, FieldNameOption fieldNameOption)
		{
			if (fields == null)
			{
				return "";
			}
			if (fields.Count == 0)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			foreach (TaskField field in fields)
			{
				string name = field.Name(fieldNameOption, true);
				if (string.IsNullOrEmpty(name))
				{
					name = field.SystemName;
				}
				sb.Append(",").Append(name);
			}
			// Drops the leading comma the loop adds.
			return sb.ToString().Substring(1);
		}
	}
}
