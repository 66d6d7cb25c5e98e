/*
 * Decides how a task reacts when the server's metadata no longer matches what its steps stored.
 * Each Solve method looks the stored field up again in the step's metadata. When found, it rebinds
 * the field and records a warning; when not, it records an error. With fixProblems off, solvers
 * report errors instead of repairing, and ReportError also cancels through the
 * ProblemStringBuilder base. The navigational helpers fetch class and object metadata, recording
 * an error and returning null when one is missing.
 */
using System;
using System.Collections.Generic;
using Zendavan.Rets.Metadata;

using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	public class MetadataProblemsSolver : ProblemStringBuilder
	{
		/// <summary>
		/// Message templates whose {0} and {1} slots take the arguments passed with them to
		/// ReportError, ReportWarning, Error or Warning.
		/// </summary>
		public const string MsgUserNameChanged = "Different user name used to log into the server. Cannot proceed with the task.";
		public const string MsgPasswordChanged = "Different password used to log into the server. Cannot proceed with the task.";
		public const string MsgSrchFieldMissing = "Field '{0}' has been removed from the metadata. It cannot be searched.";
		public const string MsgFieldNonSearchable = "Field '{0}' has changed in the metadata. It can no longer be searched. {1}";
		public const string MsgSrchFieldChanged = "Field '{0}' has changed in the metadata. {1} Please revisit the search criteria.";
		public const string MsgSelFieldMissing = "Field '{0}' has been removed from the metadata.";
		public const string MsgSelFieldChanged = "Field '{0}' has changed in the metadata. {1}";
		public const string MsgLookupsMissing = "Values {0} missing from lookup for {1}";
		public const string MsgKeyFieldMissing = "KeyField in resource {0} is missing. Unable to download media.";
		public const string MsgKeyFieldChanged = "KeyField in resource {0} has changed. Media filenames may not be consistent with previous downloads.";
		public const string MsgModFieldMissing = "ModificationTimestamp field '{0}' has been removed from the metadata. Task cannot run in incremental mode.";
		public const string MsgMissingModField = "ModificationTimestamp field is not specified. Task cannot run in incremental mode.";
		public const string MsgModFieldChanged = "ModificationTimestamp field '{0}' has changed in the metadata. {1}Continuity of the incremental download may be broken.";
		public const string MsgResourceMissing = "Resource {0} does not exist in the metadata.";
		public const string MsgClassMissing = "Class {0} does not exist in the {1} resource.";
		public const string MsgObjectMissing = "Object {0} is missing from metadata.";

		public MetadataProblemsSolver()
		{
		}

		/// <summary>
		/// True unless a subclass changes it; when false, every solver reports an error instead of
		/// repairing, and ReportError also cancels.
		/// </summary>
		protected bool fixProblems = true;

		public virtual bool CheckChangedCredentials(Task task, string name, string password)
		{
			// A matching user name returns true with no report; any other name reports
			// MsgUserNameChanged and yields false.
			return task.UserName == name || ReportError(MsgUserNameChanged);
		}
		public virtual bool SolveChangedSearchFields(TaskStep step, List<Criterion> criteria)
		{
			bool allFine = true;
			// Because && short-circuits, the remaining criteria are not solved after the first
			// failure, so only one problem is reported.
			foreach (Criterion crit in criteria)
				allFine = allFine && SolveChangedSearchField(step, crit);
			// The list is emptied only when every criterion was solved; on any failure it keeps
			// all entries.
			if (allFine)
				criteria.Clear(); // if it was success, the whole list is obsolete
			return allFine;
		}
		public virtual bool SolveChangedSearchField(TaskStep step, Criterion crit)
		{
			// With fixing off, even a field that still exists is reported as missing.
			if (!fixProblems)
				return ReportError(MsgSrchFieldMissing, crit.FieldName(step.Task.FieldNameToUse));
			Field field = crit.TaskField.FindField(step.Metadata, step.Task.FieldNameToUse);
			if (field == null)
				return ReportError(MsgSrchFieldMissing, crit.FieldName(step.Task.FieldNameToUse));
			// The change text is taken before the searchability check so the error can include it;
			// a null change becomes "".
			string change = crit.TaskField.MdChanges(field, step);
			if (!field.IsSearchable)
				return ReportError(MsgFieldNonSearchable, crit.FieldName(step.Task.FieldNameToUse), change ?? "");
			// Rebinding the criterion to the new metadata field is the repair; the warning then
			// makes the result true.
			crit.TaskField.Field = field;
			return ReportWarning(MsgSrchFieldChanged, crit.FieldName(step.Task.FieldNameToUse), change);
		}
		public virtual bool SolveChangedSelectFields(TaskStep step, List<TaskField> fields)
		{
			List<TaskField> toRemove = new List<TaskField>();
			// Fields the solver repaired are removed afterwards, leaving only unresolved ones;
			// removal waits because a List cannot change while foreach walks it.
			foreach (TaskField field in fields)
				if (SolveChangedSelectField(step, field))
					toRemove.Add(field);
			// ReportError cancels when fixing is off; the list is then returned untouched with
			// false.
			if (Cancelled)
				return false; // just to exit from the loop
			foreach (TaskField field in toRemove)
				fields.Remove(field);
			return true;
		}
		public virtual bool SolveChangedSelectField(TaskStep step, TaskField field)
		{
			if (!fixProblems)
				return ReportError(MsgSelFieldMissing, field.Name(step.Task.FieldNameToUse, false));
			Field md = field.FindField(step.Metadata, step.Task.FieldNameToUse);
			if (md == null)
			{
				// A missing select field only gets a warning, yet returns false so it stays in the
				// list.
				ReportWarning(MsgSelFieldMissing, field.Name(step.Task.FieldNameToUse, false));
				return false;
			}
			string change = field.MdChanges(md, step);
			field.Field = md;
			return ReportWarning(MsgSelFieldChanged, field.Name(step.Task.FieldNameToUse, false), change);
		}
		public virtual bool SolveMissingLookupValues(Criterion crit, string values)
		{
			if (!fixProblems)
				return ReportError(MsgLookupsMissing, values, crit.Field);
			return ReportWarning(MsgLookupsMissing, values, crit.Field);
		}
		public virtual bool SolveMediaProblems(List<MediaSelection> media, TaskStep step)
		{
			// An empty list passes even with fixing off; otherwise each selection gets its own
			// warning and the result is true.
			if (media.Count > 0 && !fixProblems)
				return ReportError("Some media not available");
			foreach (MediaSelection selection in media)
				Warning("Media {0} not available in metadata", selection.MetadataObjectName);
			return true;
		}
		public virtual bool SolveChangedKeyfield(TaskStep step)
		{
			if (!fixProblems)
				return ReportError(MsgKeyFieldChanged, step.Metadata.Parent.Name);
			string keyField = step.Metadata.Parent.KeyField;
			// If the resource's key field is still present, only a warning is given. If it is
			// empty or gone, all media selections are cleared and the step is marked dirty, since
			// media cannot be downloaded without it.
			if (!string.IsNullOrEmpty(keyField) && step.Metadata.Field(keyField) != null)
				return ReportWarning(MsgKeyFieldChanged, step.Metadata.Parent.Name);
			step.Media.Clear();
			step.SetDirty();
			return ReportWarning(MsgKeyFieldMissing, step.Metadata.Parent.Name);
		}
		public virtual bool SolveChangedModificationField(TaskStep step)
		{
			if (!fixProblems)
				return ReportError(MsgMissingModField, "");
			TaskField modField = step.ModificationField;
			if (modField != null)
			{
				Field newField = modField.FindField(step.Metadata, step.Task.FieldNameToUse);
				// Unlike a select field, a stored modification field that has vanished is an error
				// even when fixing is on.
				if (newField == null)
					return ReportError(MsgModFieldMissing, modField.Name(step.Task.FieldNameToUse, false));
				string change = modField.MdChanges(newField, step);
				modField.Field = newField;
				return ReportWarning(MsgModFieldChanged, modField.Name(step.Task.FieldNameToUse, false), change ?? "");
			}
			else
				foreach (Field field in step.Metadata.FieldList)
					if (string.Compare(field.StandardName, "ModificationTimestamp", true) == 0)
					{
						// With no stored field, the first metadata field whose StandardName is
						// ModificationTimestamp, ignoring case, is adopted without any report.
						step.ModificationField = new TaskField(field);
						return true;
					}
			return ReportError(MsgMissingModField, "");
		}

		#region Index availability
		public virtual bool SolveChangedIndexAvailability(TaskStep step)
		{
			// With fixing on, this returns true and reports nothing.
			return fixProblems || ReportError("Index availablity changed in search {0}", step.Name);
		}
		#endregion

		#region Helpers
		protected virtual bool ReportError(string text, params object[] data)
		{
			base.Error(text, data);
			if (!fixProblems)
				base.Cancel("Problems found");
			// Always false, so a caller can return this result directly; ReportWarning always
			// returns true.
			return false;
		}
		protected virtual bool ReportWarning(string text, params object[] data)
		{
			base.Warning(text, data);
			return true;
		}
		#endregion

		#region Navigational helpers
		public virtual Class GetClassMetadata(METADATA md, string resName, string clsName, TaskStep step)
		{
			Resource res = md.System.Resource(resName);
			if (res == null)
			{
				// Calls Error directly rather than ReportError, so a missing resource or class
				// never cancels, even with fixing off.
				Error(MsgResourceMissing, resName);
				return null;
			}
			Class cls = res.Class(clsName);
			if (cls == null)
			{
				Error(MsgClassMissing, clsName, resName);
				return null;
			}
			return cls;
		}
		public virtual MdObject GetObjectMetadata(Resource resource, string objName)
		{
			MdObject obj = resource.Object(objName);
			if (obj == null)
			{
				// The error is recorded but null is still returned; MediaSelection.SetMetadata
				// then clears its media type.
				Error(MsgObjectMissing, objName);
			}
			return obj;

		}
		#endregion
	}
}
