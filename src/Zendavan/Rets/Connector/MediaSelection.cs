using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using CYLATRA.Utils;

using Zendavan.Rets.Metadata;
using Zendavan.Rets.Client;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Describes media downloadings for the step.
	/// SetDirty() method shuold be called after each fieldwise modifications.
	/// Use SetDirty(<boolean-condition>) method for safe conditional modifications.
	/// Example of invalid code: <tt>if (Locations && LocationsFile != locationsFile) LocationsFile = locationsFile;</tt> - the dirty code will not be fired.
	/// 	Valid code: <tt>if (SetDirty(Locations && LocationsFile != locationsFile)) LocationsFile = locationsFile;</tt>
	/// </summary>
	[Serializable]
	public class MediaSelection
	{
		private TaskStep step;
		/// <summary>
		/// Not serialized, so a deserialized selection always starts clean; the flag is only set
		/// through SetDirty and cleared through ResetDirty.
		/// </summary>
		[NonSerialized] private bool			isDirty;

		/// <summary>
		/// Not serialized; after deserialization only MetadataObjectName survives, and SetMetadata
		/// must look the object up again to restore it.
		/// </summary>
		[NonSerialized] private MdObject		mediaType;

		public MediaSelection(TaskStep step)
		{
			this.step = step;
		}

		/// <summary>
		/// Explicitly fires SelectionChanged event. Useful if additional operations needed after modifications.
		/// </summary>
		public void SetDirty()
		{
			// The event is raised only on the clean-to-dirty transition, so repeated edits do not
			// fire it again until ResetDirty.
			if (!isDirty)
			{
				isDirty = true;
				RaiseDirtyFlagEvent();
			}
		}
		/// <summary>
		/// Fires SelectionChanged event if the condition is true.
		/// </summary>
		/// <returns>true if condition is true, false otherwise</returns>
		public bool SetDirty(bool cond)
		{
			// Returning the condition lets callers write "if (SetDirty(a != b)) a = b;" so the
			// flag and the assignment cannot drift apart.
			if (cond)
				SetDirty();
			return cond;
		}

		public bool IsDirty
		{
			get { return isDirty; }
		}
		internal void ResetDirty()
		{
			isDirty = false;
			// Raised even when the flag was already clear, so listeners always see the reset.
			RaiseDirtyFlagEvent();
		}
		internal void RaiseDirtyFlagEvent()
		{
			if (step != null)
				step.RaiseDirtyFlagEvent();
		}

		[Obsolete("This method is just for back-compatibility with tasks created in version before June 2009.")]
		public void SetStep(TaskStep step)
		{
			// Assigns only when no step is set yet; a selection already bound to a step keeps it.
			if (this.step != null)
				return;
			this.step = step;
		}

		/// <summary>
		/// Currently selected type from the metadata.
		/// </summary>
		public MdObject MediaType
		{
			set
			{
				// A null type is stored as the empty name, so clearing the type marks dirty only
				// if a name was set.
				string name = "";
				if (value != null)
					name = value.ObjectType;
				if (SetDirty(metadataObjectName != name))
					metadataObjectName = name;
				// The object is stored even when the name is unchanged, since a new metadata load
				// can return a different instance of the same type.
				mediaType = value;
			}
			get { return mediaType; }
		}
		/// <summary>
		/// Name of the MediaType in the metadata.  Used in serialization.  
		/// </summary>
		private string metadataObjectName;
		public string MetadataObjectName
		{
			set
			{
				if (SetDirty(metadataObjectName != value))
					metadataObjectName = value;
			}
			get { return metadataObjectName; }
		}

		private string mediaFileNames = "";
		/// <summary>
		/// Template for local filenames.
		/// </summary>
		public string MediaFileNames
		{
			set
			{
				// Stored relative to the task when a step is present and expanded again in the
				// getter, so the dirty check compares relative forms.
				string absPath = (step == null ? value : step.Task.RelativePath(value));
				if (SetDirty(mediaFileNames != absPath))
					mediaFileNames = absPath;
			}
			get
			{
				if (step != null)
					return step.Task.AbsolutePath(mediaFileNames);
				return mediaFileNames;
			}
		}
		public string MediaFileNamesRelative
		{
			get { return mediaFileNames ; }
		}
		private string locationsFileName = "";
		/// <summary>
		/// Filename of the file with media locations. 
		/// </summary>
		public string LocationsFilename
		{
			get
			{
				if (step != null)
					return step.Task.AbsolutePath(locationsFileName);
				return locationsFileName;
			}
			set
			{
				string absPath = (step == null ? value : step.Task.RelativePath(value));
				if (SetDirty(locationsFileName != absPath))
					locationsFileName = absPath;
			}
		}
		public enum StorageType
		{
			MediaFiles = 0, LocationsFile, LocationInData,
			// Names used by the media and data format controls.
			Object = MediaFiles, File = LocationsFile, Loc = LocationInData, Url = LocationInData
		};
		private StorageType storage;
		/// <summary>
		/// How to store downloaded media. As local media files or as locations (inside data or in separate file).
		/// </summary>
		public StorageType Storage
		{
			get { return storage; }
			set
			{
				if (SetDirty(storage != value))
					storage = value;
			}
		}

		/// <summary>
		/// An empty string makes MediaFilenameFormat return the template untouched, which differs
		/// from "0".
		/// </summary>
		private string mediaIndexes = "";
		/// <summary>
		/// Comma separated list of indexes of media entries to be downloaded.
		/// 0 means all, 1 means first, 2 - second, etc. 
		/// 0 is default. . Use MediaIndexes property to set to all
		/// </summary>
		public string MediaIndexes
		{
			get { return mediaIndexes; }
			set
			{
				if (SetDirty(value != mediaIndexes))
					mediaIndexes = value;
			}
		}

		private List<TaskField> filenameFields = new List<TaskField>();
		public List<TaskField> FilenameFields
		{
			get { return filenameFields == null ? new List<TaskField>() : filenameFields; }
			set
			{
				// Compares as sets of references: same count and every old field found in the new
				// list. Order changes alone do not mark dirty, and with duplicates the check can
				// miss a change.
				bool changed = false;
				if (value == null || filenameFields == null)
					changed = (value != filenameFields);
				else
				{
					changed = (value.Count != filenameFields.Count);
					if (!changed)
						foreach (TaskField tf in filenameFields)
						{
							bool found = false;
							foreach (TaskField f in value) if (tf == f) found = true;
							if (!found)
							{
								changed = true;
								break;
							}
						}
				}
				// The new list is kept only when a change was detected; otherwise the caller's
				// list is dropped and the old instance stays.
				if (SetDirty(changed))
					filenameFields = value;
			}
		}
		#region Methods for the word-like notation for MediaFilenames FilenameFields pair
		/// <summary>
		/// Completes the template so every file name is unique. Example: "C:\m\photo.jpg" with
		/// indexes "1,2" gives "C:\m\photo-{id}-{index}.jpg"; "pic" with "0" gives
		/// "pic-{id}.{type}".
		/// </summary>
		public string MediaFilenameFormat()
		{
			if (mediaIndexes.Length == 0)
				return MediaFileNames;
			string ext = Path.GetExtension(MediaFileNames);
			string name = MediaFileNames.Substring(0, MediaFileNames.Length - ext.Length);
			// Any brace at all counts as already having a placeholder, so "{id}" is appended only
			// to a template with no placeholder.
			if (name.IndexOf("{") < 0) name += "-{id}";
			if (mediaIndexes != "0" && name.IndexOf("{index}") < 0) name += "-{index}";
			if (ext.Length == 0 || ext == ".")
				name += ".{type}";
			else
				name += ext;
			return name;
		}
		private static Regex braced = new Regex(@"\{([^{}]*)\}", RegexOptions.Compiled);
		/// <summary>
		/// Static variant with no index handling: "img" becomes "img-{id}.{type}", and "a.png"
		/// becomes "a-{id}.png".
		/// </summary>
		public static string MediaFilenameFormat(string name)
		{
			string ext = Path.GetExtension(name);
			string trunc = name.Substring(0, name.Length - ext.Length);
			if (trunc.IndexOf("{") < 0) trunc += "-{id}";
			if (ext.Length == 0 || ext == ".")
				trunc += ".{type}";
			else
				trunc += ext;
			return trunc;
		}
		public string MediaFileNamesForGui(FieldNameOption fno)
		{
			string result = MediaFileNames;
			// The stored template holds system names; for other naming options each braced system
			// name that matches a filename field is replaced by that field's display name.
			// Unmatched braces are left as they are.
			if (fno != FieldNameOption.System)
				foreach (Match m in braced.Matches(MediaFileNames))
				{
					string name = m.Groups[1].Value;
					foreach (TaskField field in FilenameFields)
						if (field.SystemName == name)
						{
							result = result.Replace(m.Value, "{" + field.Name(fno) + "}");
							break;
						}
				}
			return result;
		}
		public void SetMediaFileNames(string name, ICollection<TaskField> fields, FieldNameOption fno)
		{
			List<TaskField> usedFields = new List<TaskField>();
			string systemFileName = name;
			MatchCollection mc = braced.Matches(name);
			// Counts the placeholders still to resolve, so the field scan can stop once every
			// placeholder has found a field.
			int count = mc.Count;
			foreach (TaskField tf in fields)
			{
				if (tf != null)
				{
					string tfname = tf.Name(fno);
					foreach (Match m in mc)
					{
						string mname = m.Groups[1].Value;
						if (tfname == mname)
						{
							usedFields.Add(tf);
							// Replace swaps every occurrence of the placeholder, so a placeholder
							// repeated in the name is converted in one pass.
							systemFileName = systemFileName.Replace(m.Value, "{" + tf.SystemName + "}");
							count--;
							break;
						}
					}
				}
				if (count <= 0)
					break;
			}
			// Fields are set before the template so the field list matches the placeholders when
			// the template's dirty event fires.
			FilenameFields = usedFields;
			MediaFileNames = systemFileName;
		}
		#endregion

		public bool SetMetadata(Resource resource, MetadataProblemsSolver mps)
		{
			try
			{
				// GetObjectMetadata reports a missing object and returns null rather than
				// throwing, so this can still return true with MediaType null.
				MdObject md = mps.GetObjectMetadata(resource, metadataObjectName);
				if (md != null) MediaType = md; else mediaType = null;
				foreach (TaskField field in FilenameFields)
				{
				}
				return true;
			}
			catch (Exception x)
			{
				mps.Exception(x);
				return false;
			}
		}
		public void FinalCheck(MetadataProblemsSolver mps)
		{
		}
	}
}
