/*
 * Resolves mismatches between a saved task and the server's current login or metadata, mostly by
 * asking the user. Each override of the base solver's hooks follows much the same pattern. It
 * first returns false or null if Cancelled is already set. When the inherited fixProblems flag is
 * off, it reports an error without prompting. Otherwise it shows a message box or an MDSForm
 * dialog, and turns the answer into a Warning, Error or Cancel call plus a boolean or metadata
 * result.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Connector
{
	public class InteractiveMetadataProblemSolver : MetadataProblemsSolver
	{
		/// <summary>
		/// Used only by the password prompt, as the owner window and as input to
		/// SpreadServerChangesForm.
		/// </summary>
		ITaskServerAssigner assigner = null;

		public InteractiveMetadataProblemSolver(ITaskServerAssigner theAssigner)
		{
			assigner = theAssigner;
		}

		/// <summary>
		/// Sets the inherited fixProblems flag, which decides whether hooks prompt (true) or only
		/// report (false); the other constructor leaves the flag unchanged.
		/// </summary>
		public InteractiveMetadataProblemSolver(bool fixProblems)
		{
			assigner = null;
			this.fixProblems = fixProblems;
		}

		public override bool CheckChangedCredentials(Task task, string name, string password)
		{
			if (Cancelled)
				return false;

			// The user name is checked before the password; accepting the new name also copies the
			// password and returns at once, so the password check below is skipped.
			if (task.UserName != name) {
				if (!fixProblems)
					return ReportError("User name changed");

				if (DialogResult.Yes == 
					  MessageBox.Show(String.Format("This Task is set up to log into the server as '{0}'. Do you want to change it so that it logs in as '{1}'?",
																					task.UserName, name),
													"User Name changed",
													MessageBoxButtons.YesNo)) {
					Warning("User name changed from {0} to {1}.", task.UserName, name);
					task.UserName = name;
					task.Password = password;
					return true;
				}
				else {
					Cancel("Different user name used to log into the server. Cannot proceed with the task.");
					return false;
				}
			}

			if (task.Password != password) {
				if (!fixProblems)
					return ReportError("Password changed");

				string promptMessage = "This Task must be changed to use the password that allowed login to the server.";
				RetsServerInfo si = task.ServerInfo;
				DialogResult updateServerPass;
				
				// The two-button prompt is used when there is no server entry or its stored
				// password already matches, so Yes can only come from the three-button prompt,
				// where si is non-null.
				if (si == null || si.Password == password)
					updateServerPass = MessageBox.Show(promptMessage,
																			"Password changed",
																			MessageBoxButtons.OKCancel);
				else
					updateServerPass = MessageBox.Show(promptMessage + 
																				String.Format("\r\nDo you want to update the password for server {0} in server list, too?", si.Name),
																					"Password changed",
																					MessageBoxButtons.YesNoCancel);
				switch (updateServerPass) {
					case DialogResult.Yes:
						Warning("Password changed.", task.UserName, name);
						task.Password = password;
						// The shared server list is saved, then SpreadServerChangesForm is shown
						// modally over the assigner window.
						si.Password = password;
						RetsServerInfo.List.Save();
						SpreadServerChangesForm spreadChanges = new SpreadServerChangesForm(si, assigner);
						spreadChanges.ShowDialog((IWin32Window)assigner);
						return true;
					// No updates only this task and leaves the server list alone; OK from the
					// two-button prompt does the same.
					case DialogResult.No:
					case DialogResult.OK:
						Warning("Password changed.", task.UserName, name);
						task.Password = password;
						return true;
					default:
						Cancel("Different password used to log into the server. Cannot proceed with the task.");
						return false;
				}
			}

			return true;
		}

		public override bool SolveChangedKeyfield(TaskStep step)
		{
			if (Cancelled)
				return false;

			if (!fixProblems)
				return ReportError("KeyField changed for search {0}", step.Name);

			// An empty KeyField on the class's parent means media cannot be downloaded, so every
			// answer returns false; the answer only decides whether it is logged as a warning, an
			// error or a cancellation.
			if (String.IsNullOrEmpty(step.Metadata.Parent.KeyField)) {
				switch (MessageBox.Show(String.Format("Metadata does not provide for downloading Media in search {0}. \r\n\r\nDo you want to remove the Media downloads? ", step.Name),
																"Metadata changed",
																MessageBoxButtons.YesNoCancel)) {
					case DialogResult.Yes:
						Warning("Media download removed due to missing KeyName.");
						return false;
					case DialogResult.No:
						Error("KeyName missing from metadata. Unable to download Media.");
						return false;
					default:
						Cancel("KeyName missing from metadata. Unable to download Media.");
						return false;
				}
			}

			switch (MessageBox.Show(String.Format(@"KeyName has changed in metadata for search {0}. 
Downloaded Media may be inconsistent with previous downloads. 

Do you want to continue downloading Media? ", step.Name),
															"Metadata changed",
															MessageBoxButtons.YesNoCancel)) {
				// Only Yes keeps the media downloads despite the changed key name.
				case DialogResult.Yes:
					Warning("KeyName changed in metadata.");
					return true;
				case DialogResult.No:
					Warning("Media download removed due to changed KeyName.");
					return false;
				default:
					Cancel("KeyName changed in metadata.");
					return false;
			}
		}

		public override MdObject GetObjectMetadata(Resource resource, string objName)
		{
			// The base lookup runs first; the prompt appears only when it finds nothing and the
			// run is not cancelled, and every branch of the prompt still returns null.
			MdObject objMd = base.GetObjectMetadata(resource, objName);

			if (objMd == null && !Cancelled) {
				if (!fixProblems) {
					ReportError("{0} Media does not exist in {1} metadata.", objName, resource.ResourceID);
					return null;
				}

				// With OKCancel buttons, OK logs the removal as a warning and any other answer
				// cancels the run.
				switch (MessageBox.Show(String.Format("{0} Media does not exist in {1} metadata. To continue working with this search, you have to remove this Media download from the Task?", objName, resource.ResourceID),
																"Media changed",
																MessageBoxButtons.OKCancel)) {
					case DialogResult.OK:
					case DialogResult.Yes:
						Warning("{0} Media download removed", objName);
						return null;
					case DialogResult.No:
						Error("{0} Media not available", objName);
						return null;
					default:
						Cancel("{0} Media not available", objName);
						return null;
				}
			}
			return objMd;
		}

		public override bool SolveMediaProblems(List<MediaSelection> media, TaskStep step)
		{
			if (Cancelled)
				return false;

			// An empty list means there are no media problems, so true is returned without
			// prompting.
			if (media.Count > 0) {
				if (!fixProblems)
					return ReportError("Media problems found in search {0}", step.Name);

				// The form receives this solver as Mps; OK maps to true, No to false, Cancel to a
				// cancellation, and any other result throws.
				MDSFormMedia mdsMedia = new MDSFormMedia { Step = step, Media = media, Mps = this };
				switch (mdsMedia.ShowDialog()) {
					case DialogResult.OK:
						return true;
					case DialogResult.No:
						return false;
					case DialogResult.Cancel:
						Cancel("");
						return false;
					default:
						throw new RetsMetadataException("MDSFormMedia returned unexpected result");
				}
			}

			return true;
		}


		public override bool SolveChangedSelectFields(TaskStep step, List<TaskField> fields)
		{
			if (Cancelled)
				return false;

			// No problem fields means nothing to fix, and this is checked before fixProblems, so
			// no error is reported.
			if (fields.Count == 0)
				return true;

			if (!fixProblems)
				return ReportError("Problems in selected fields in search {0}", step.Name);

			MDSFormField mdsField = new MDSFormField { Step = step, Fields = fields };
			switch (mdsField.ShowDialog()) {
				case DialogResult.OK:
					return true;
				case DialogResult.No:
					return false;
				default:
					Cancel("");
					return false;
			}
		}

		public override bool SolveChangedSearchFields(TaskStep step, List<Criterion> criteria)
		{
			if (Cancelled)
				return false;

			// There is no empty-list check here, and the form receives only the step, not the
			// criteria list.
			if (!fixProblems)
				return ReportError("Problem in Search fields in search {0}", step.Name);

			MDSFormCriteria mdsCrit = new MDSFormCriteria { Step = step };
			switch (mdsCrit.ShowDialog()) {
				case DialogResult.OK:
					return true;
				case DialogResult.No:
					return false;
				default:
					Cancel("");
					return false;
			}
		}

		public override bool SolveMissingLookupValues(Criterion crit, string values)
		{
			if (Cancelled)
				return false;

			if (!fixProblems)
				return ReportError("Lookup values missing");

			DialogResult dialogResult = MessageBox.Show(String.Format(@"Values {0} are no longer valid for {1}. Do you want to remove them from the following search criterion?

{2}", values, crit.Field, crit), "Metadata changed", MessageBoxButtons.YesNoCancel);

			switch (dialogResult) {
				case DialogResult.Yes:
					// The values string is the missing values joined with commas
					// (Criterion.SetMetadata), and each part must match a criterion value exactly.
					string[] removedValues = values.Split(new char[] { ',' });
					// The kept values are collected in a list, so its size follows the number of
					// values that remain.
					List<string> newValues = new List<string>();

					// For crit.Value {"A","B","C"} and values "B,C", only A passes the inner loop,
					// so the result is {"A"}, with the kept values in their original order.
					foreach (string value in crit.Value) {
						bool isGood = true;
						foreach (string removedValue in removedValues) {
							if (removedValue == value) {
								isGood = false;
								break;
							}
						}
						if (isGood)
							newValues.Add(value);
					}

					// The criterion's Value array is replaced with a new array.
					crit.Value = newValues.ToArray();
					Warning("{1} values {0} removed from search Criteria .", values, crit.Field);
					return true;
				case DialogResult.No:
					Error("Values {0} are no longer valid for {1}.", values, crit.Field);
					return false;
				default:
					Cancel("Values {0} are no longer valid for {1}.", values, crit.Field);
					return false;
			}
		}


		public override bool SolveChangedModificationField(TaskStep step)
		{
				// Defers entirely to the base solver, with no Cancelled or fixProblems check here.
				return base.SolveChangedModificationField(step);
		}

		public override bool SolveChangedIndexAvailability(TaskStep step)
		{
			if (!fixProblems)
				return ReportError("Index usage changed");

			// There is no Cancelled check here. KeyIndexAvailable true picks the text saying the
			// server no longer allows index use, and false picks the text saying it now does; true
			// is returned only when the user presses OK.
			return MessageBox.Show(
				step.KeyIndexAvailable 
				? @"
The server no longer allows for using index to override the server's limits. 
Your search may return incomplete set of data.
"
				: @"
The server now allows for index fields to be used to override the server's limits.
Check on the Data Format tab if you want to use this feature.
",
				"Metadata changed",
				MessageBoxButtons.OKCancel) == DialogResult.OK;
		}


		public override Zendavan.Rets.Metadata.Class
			GetClassMetadata(Zendavan.Rets.Metadata.METADATA md, string resName, string clsName, TaskStep step)
		{
			Resource resource = null;
			Class classMd = null;
			string errMsg = "";

			// errMsg records which level failed: the resource if it is missing, otherwise the
			// class inside it.
			resource = md.System.Resource(resName);
			if (resource == null)
				errMsg = String.Format("Resource {0} does not exist in the metadata.", resName);
			else {
				classMd = resource.Class(clsName);
				if (classMd == null)
					errMsg = string.Format("Class {0} does not exist in the {1} resource.", clsName, resName);
			}

			// If the run is already cancelled, a missing class returns null without any prompt.
			if (classMd == null && !Cancelled) {
				if (!fixProblems) {
					ReportError("Class {0} not found for search {1}", clsName, step.Name);
					return null;
				}
				MDSFormClass chooseClass = new MDSFormClass();
				chooseClass.SetStep(step, md, resName, clsName);
				// OK returns the step's Metadata rather than the failed lookup; any result not
				// listed falls through and returns the null classMd.
				switch (chooseClass.ShowDialog()) {
					case DialogResult.OK:
						Warning(errMsg);
						return step.Metadata;
					case DialogResult.No:
						Warning(errMsg);
						return null;
					case DialogResult.Cancel:
						Cancel(errMsg);
						return null;
				}
			}
			return classMd;
		}
	}
}
