/*
 * Lets the user build and edit the search criteria of a task step as a tree, using a field list on
 * the left, one editor control per criterion type on the right and a summary tree below. Assigning
 * Step loads the step's metadata class into the field list and rebuilds the tree. Choosing a field
 * or a tree node goes through ShowCriterion or TryCriterion, which bind the `criterion` field to
 * the single matching editor and decide which buttons show. The add, alternate, update and remove
 * buttons change both the step's Criterion objects and the CriteriaView nodes, so the two stay in
 * step. A pending edit in the active editor is validated or settled before any selection moves,
 * and BeforeNext checks the finished set before the wizard advances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Zendavan.Rets.Metadata;
using System.Security.Permissions;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.Controls
{
    public partial class ctrlSearchCriteria : ctrlWizardControlBase
    {
        /// <summary>
        /// Metadata class of the current step; when null the criteria group is disabled and only
        /// the unknown-type editor is used.
        /// </summary>
        Class cls = null;
        /// <summary>
        /// The criterion bound to the visible editor. The add buttons store this very object, so
        /// after each add it is replaced with a new one.
        /// </summary>
        Criterion criterion = null;
        bool correctionMode = false;
        /// <summary>
        /// Set by add, alternate, update and remove, and reset whenever Step is assigned;
        /// BeforeNext runs its required-field check only when it is true.
        /// </summary>
        bool criteriaChanged = false;
        public ctrlSearchCriteria()
        {
            // Every child of the editor panel, the note label included, is stretched over the
            // whole panel and hidden; ShowNote, ShowCriterion and TryCriterion later decide which
            // one shows.
            InitializeComponent();
            foreach (Control c in panSearchControls.Controls)
            {
                c.Dock = DockStyle.Fill;
                c.Hide();
            }
        }
        public bool CorrectionMode
        {
            get { return correctionMode; }
            // Turning correction mode on attaches the status images that CriteriaView and the
            // update and remove handlers set; turning it off leaves the image list in place. Nodes
            // read the mode when they are built, so it has to be set before Step for them to be
            // marked.
            set
            {
                correctionMode = value;
                if (value)
                {
                    lstCriteria.ImageList = imlStatuses;
                }
            }
        }

        public override TaskStep Step
        {
            get
            {
                return base.Step;
            }
            set
            {
                // Cleared first so that loading a step never counts as an edit in BeforeNext.
                criteriaChanged = false;
                base.Step = value;
                if (step != null)
                {
                    try
                    {
                        cls = step.Metadata;
                        grpCriteria.Enabled = cls != null;
                        // With a metadata class, every criteria editor gets the step and the field
                        // list is loaded with the step's required field groups; without one, only
                        // critNone gets the step.
                        if (cls != null)
                        {
                            foreach (Control c in panSearchControls.Controls)
                            {
                                if (c is SearchControls.SearchCriteriaControl)
                                {
                                    ((SearchControls.SearchCriteriaControl)c).Step = step;
                                }
                            }
                            lstFields.SetClass(cls, task.FieldNameToUse, step.RequiredFieldGroups);
                        }
                        else
                        {
                            critNone.Step = step;
                        }
                        // The tree is rebuilt from step.Criteria; each CriteriaView builds its own
                        // child nodes recursively.
                        lstCriteria.Nodes.Clear();
                        foreach (Criterion cr in step.Criteria)
                        {
                            lstCriteria.Nodes.Add(new CriteriaView(cr, task.FieldNameToUse, correctionMode));
                        }
                        if (lstCriteria.Nodes.Count > 0)
                        {
                            // Setting SelectedNode raises the tree's select events, so
                            // lstCriteria_SelectedIndexChanged loads the first criterion into its
                            // editor.
                            lstCriteria.SelectedNode = lstCriteria.Nodes[0];
                        }
                        else
                        {
                            // With no criteria, the note is shown and the field list selection is
                            // cleared.
                            ShowNocriteriaNote();
                            lstFields.SelectField(null);
                        }
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show(x.ToString());
                    }
                }
            }
        }
        public override bool BeforeNext()
        {
            if (step != null && cls != null)
            {
                // A change left in the editor is settled first, so it either joins the step or is
                // dropped before the checks below.
                SettleChange();
                if (correctionMode)
                {
                    // someLeft stays true only when every node, nested ones included, carries
                    // image 1: images 1,1 block the wizard, images 1,2 let it continue. An empty
                    // tree also leaves it true.
                    bool someLeft = true;
                    foreach (CriteriaView cv in AllNodes())
                    {
                        if (cv.ImageIndex != 1) someLeft = false;
                    }
                    if (someLeft)
                    {
                        MessageBox.Show("You cannot remove all criteria. Try to update at least one.");
                        return false;
                    }
                    // Criteria marked 1 are removed from the step, and a parent left with one sub
                    // is replaced by that sub, as in btnRemoveCriteria_Click. Only the step
                    // changes here; the tree nodes are not rebuilt.
                    foreach (CriteriaView cv in AllNodes())
                    {
                        CriteriaView pcv = cv.Parent as CriteriaView;
                        if (cv.ImageIndex == 1)
                        {
                            Step.Criteria.Remove(cv.Criterion);
                        }
                        if (pcv != null && pcv.Criterion.SubsCount == 1)
                        {
                            foreach (Criterion c in pcv.Criterion.Subs)
                            {
                                // set the parent "Or" into this only sub, Alternate to parent "And" container. 
                                Step.ReplaceCriterion(pcv.Criterion, c);
                            }
                        }
                    }
                }
                if (step.Criteria.Count == 0)
                {
                    MessageBox.Show("You have to specify search Criteria. Start with selecting a Field from the list");
                    return false;
                }
                // The required-group check runs only after edits in this visit. If the groups are
                // not all used, having the metadata parent's key field, compared by standard name,
                // among the top-level criteria is accepted instead.
                if (criteriaChanged)
                {
                    bool found = step.RequiredFieldGroups.AllUsed;
                    if (!found)
                    {
                        // check for keyField, if not in the Criteria so far
                        string keyField = step.Metadata.Parent.KeyField;
                        foreach (Criterion c in step.Criteria)
                        {
                            if (c.FieldName(FieldNameOption.StandardName) == keyField)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        // Correction mode only warns and lets the wizard continue; otherwise Yes
                        // keeps the user on this page and No continues.
                        if (correctionMode)
                        {
                            MessageBox.Show("Your search Criteria do not contain a Field from each required group. The search is likely to fail when run against the server. \r\nPlease remember to revisit the criteria before running the task."
                                , "Required Field missing", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else if (MessageBox.Show("Your search Criteria do not contain a Field from each required group. The search is likely to fail when run against the server. \r\n\r\nDo you want to modify the Criteria?"
                            , "Required Field missing", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            return false;
                        }
                    }
                }
            }
            return base.BeforeNext();
        }

        /// <summary>
        /// Returns the first visible child of the editor panel as a SearchCriteriaControl. When the
        /// note label is the visible one the cast gives null, so callers treat a shown note as
        /// having no active editor.
        /// </summary>
        public SearchControls.SearchCriteriaControl ActiveSearchControl
        {
            get
            {
                foreach (Control c in panSearchControls.Controls)
                {
                    if (c.Visible) return c as SearchControls.SearchCriteriaControl;
                }
                return null;
            }
        }
        /// <summary>
        /// Tree node that shows one Criterion and mirrors its Subs as child nodes, so the shape of
        /// the tree follows the criterion tree.
        /// </summary>
        private class CriteriaView : TreeNode
        {
            Criterion criterion;
            public Criterion Criterion { get { return criterion; } }
            public CriteriaView(Criterion criterion, FieldNameOption fno, bool corr)
            {
                SetCriterion(criterion, fno, corr);
            }
            /// <summary>
            /// Rebinds the node and rebuilds its children from scratch. In correction mode a
            /// criterion with a TaskField but no resolved Field gets image 1, and any child with
            /// image 1 marks this node too, so the mark climbs level by level to the root. An image
            /// set earlier is not reset when the new criterion is unmarked.
            /// </summary>
            public void SetCriterion(Criterion criterion, FieldNameOption fno, bool corr)
            {
                this.criterion = criterion;
                this.Text = criterion.ToString(fno);
                Nodes.Clear();
                if (corr)
                {
                    if (criterion.TaskField != null && criterion.Field == null)
                    {
                        ImageIndex = SelectedImageIndex = 1;
                    }

                }
                if (criterion.SubsCount > 0)
                {
                    foreach (Criterion cr in criterion.Subs)
                    {
                        CriteriaView cv = new CriteriaView(cr, fno, corr);
                        Nodes.Add(cv);
                        if (cv.ImageIndex == 1)
                        {
                            ImageIndex = SelectedImageIndex = 1;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Column headers matching the three values that DataRows yields per row.
        /// </summary>
        public string[] DataColumns
        {
            get
            {
                return new string[] { "Field", "Oper", "Value" };
            }
        }
        /// <summary>
        /// One row per entry of step.Criteria: the field name under the task's name option, the
        /// operation name and the value text.
        /// </summary>
        public IEnumerable<string[]> DataRows(TaskStep step)
        {
            foreach (Criterion cr in step.Criteria)
            {
                yield return new string[] {cr.FieldName(step.Task.FieldNameToUse),  cr.Operation.ToString(), cr.ValueString()};
            }
        }


        /// <summary>
        /// Depth-first with each parent before its children: for a node A with children B (which
        /// holds C) and D, it yields B, C, D.
        /// </summary>
        private IEnumerable<CriteriaView> AllNodes(CriteriaView parent)
        {
            foreach (CriteriaView node in parent.Nodes)
            {
                yield return node;
                foreach (CriteriaView n in AllNodes(node))
                {
                    yield return n;
                }
            }
        }

        /// <summary>
        /// Adds the root nodes themselves to the walk, so the same tree gives A, B, C, D.
        /// </summary>
        private IEnumerable<CriteriaView> AllNodes()
        {
            foreach (CriteriaView node in lstCriteria.Nodes)
            {
                yield return node;
                foreach (CriteriaView n in AllNodes(node))
                {
                    yield return n;
                }
            }
        }

        /// <summary>
        /// Resolves a pending edit in the active editor by asking the user. The question says add
        /// or update depending on whether the add button is showing, and names a combo "criteria
        /// set" and any other criterion by its field. Yes runs btnAddToCriteria_Click; No drops the
        /// edit through DiscardChange.
        /// </summary>
        private void SettleChange()
        {
            SearchControls.SearchCriteriaControl ce = ActiveSearchControl;
            if (ce != null && ce.PendingChange)
            {
                string text;
                if (ce.Criteria.Type == CriteriaType.Combo) text = "criteria set";
                else
                {
                    text = string.Format("\"{0}\" criterion", ce.Criteria.FieldName(task.FieldNameToUse));
                }
                if (MessageBox.Show(
                    btnAddToCriteria.Visible ? string.Format("Do you want to add the {0} to the task?", text)
                    : string.Format("Do you want to update the {0}?", text), "Criterion changed", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    btnAddToCriteria_Click(this, new EventArgs());
                }
                else
                {
                    ce.DiscardChange();
                }
            }
        }
        /// <summary>
        /// Clicking a group in the field list settles any pending edit, then shows the group's text
        /// in place of an editor.
        /// </summary>
        private void lstFields_GroupSelected(object sender, GroupSelectedEventArgs e)
        {
            try
            {
                SettleChange();
                ShowNote(e.Text);
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        private void lstFields_FieldSelected(object sender, FieldSelectedEventArgs e)
        {
            try
            {
                SettleChange();
                // In correction mode the selected node keeps its place and TryCriterion re-targets
                // it to the chosen field, with errors shown through ExceptionHandler. Otherwise a
                // new criterion for the field is shown, ready to be added.
                if (correctionMode)
                {
                    if (lstCriteria.SelectedNode != null)
                    {
                        try
                        {
                           TryCriterion(lstCriteria.SelectedNode as CriteriaView, e.Field);
                        }
                        catch (Exception x)
                        {
                            MessageBox.Show(ExceptionHandler.ExceptionInfo(x), "Error");
                        }
                    }
                }
                else
                {
                    ShowCriterion(new Criterion(e.Field, step), true);
                    // The pending flag is cleared so that a field the user only looked at does not
                    // trigger the SettleChange prompt.
                    SearchControls.SearchCriteriaControl ce = ActiveSearchControl;
                    if (ce != null)
                    {
                        ce.DiscardChange();
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        /// <summary>
        /// Walks up from crit to the first node whose criterion is a Combo type or uses one of the
        /// Combo operations, and returns that node's children. With a null crit, or no such
        /// ancestor, it returns the root collection.
        /// </summary>
        private TreeNodeCollection ComboNodes(CriteriaView crit)
        {
            for (; crit != null; crit = crit.Parent as CriteriaView)
            {
                if (crit.Criterion.Type == CriteriaType.Combo) return crit.Nodes;
                foreach (Operations.Code o in Criterion.AvailableOperations(CriteriaType.Combo))
                {
                    if (o == crit.Criterion.Operation) return crit.Nodes;
                }
            }
            return lstCriteria.Nodes;
        }

        private void btnAddToCriteria_Click(object sender, EventArgs e)
        {
            try
            {
                // CriteriaCheck(true) validates the editor and clears its pending flag; when it
                // fails, nothing changes.
                if (CriteriaCheck(true))
                {
                    criteriaChanged = true;
                    CriteriaView cv = null;
                    // The new criterion becomes a sibling of the selected node: it joins the
                    // selected node's parent, or the step's top level when nothing or a root node
                    // is selected.
                    if (lstCriteria.SelectedNode != null)
                    {
                        cv = lstCriteria.SelectedNode.Parent as CriteriaView;
                    }
                    if (cv == null)
                    {
                        step.AddCriterion(criterion);
                    }
                    else
                    {
                        cv.Criterion.Add(criterion);
                    }
                    CriteriaView ncv = new CriteriaView(criterion, task.FieldNameToUse, correctionMode);
                    ComboNodes(cv).Add(ncv);
                    lstCriteria.SelectedNode = ncv;
                    // The parent's text is refreshed because its summary string includes its subs.
                    if (cv != null) cv.Text = cv.Criterion.ToString(task.FieldNameToUse);
                    // The editor is rebound to a new Criterion built from the added one, so
                    // further edits do not reach the stored object. It is shown as existing, so
                    // Update and Remove appear.
                    ShowCriterion(new Criterion(criterion), false);
                    lstFields.SelectField(null);
                    lstFields.SetRequirements();
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        private void btnAddSubToCriteria_Click(object sender, EventArgs e)
        {
            try
            {
                if (CriteriaCheck(true))
                {
                    criteriaChanged = true;
                    CriteriaView nn;
                    // Needs a selected node; ShowCriterion hides this button when nothing is
                    // selected.
                    CriteriaView sc = lstCriteria.SelectedNode as CriteriaView;
                    Criterion cr = sc.Criterion;
                    // A selected combo simply takes the new criterion as another sub.
                    if (cr.Type == CriteriaType.Combo)
                    {
                        cr.Add(criterion);
                        nn = new CriteriaView(criterion, task.FieldNameToUse, correctionMode);
                        sc.Nodes.Add(nn);
                        nn.Parent.Text = (nn.Parent as CriteriaView).Criterion.ToString(task.FieldNameToUse);
                    }
                    else
                    {
                        // Otherwise the selected criterion is wrapped, being replaced by a new
                        // combo that holds it and the new one. A root criterion X becomes
                        // Alternate(X, new); under an Alternate parent the wrapper is Restrict
                        // instead.
                        Operations.Code oper = Operations.Code.Alternate;
                        if (cr.Parent != null && cr.Parent.Operation == Operations.Code.Alternate) oper = Operations.Code.Restrict;
                        Criterion nc = new Criterion(oper, step);
                        step.ReplaceCriterion(cr, nc);
                        nc.Add(cr).Add(criterion);
                        sc.SetCriterion(nc, task.FieldNameToUse, correctionMode);
                        // After SetCriterion rebuilds the children, index 0 holds the original and
                        // index 1 the new criterion.
                        nn = sc.Nodes[1] as CriteriaView;
                    }
                    lstCriteria.SelectedNode = nn;
                    ShowCriterion(new Criterion(nn.Criterion), false);
                    lstFields.SelectField(null);
                    lstFields.SetRequirements();
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        private void btnUpdateCriteria_Click(object sender, EventArgs e)
        {
            try
            {
                if (CriteriaCheck(true))
                {
                    criteriaChanged = true;
                    CriteriaView sc = lstCriteria.SelectedNode as CriteriaView;
                    // When the editor's criterion has another Field, the whole criterion is
                    // swapped in both the step and the node.
                    if (sc.Criterion.Field != criterion.Field)
                    {
                        step.ReplaceCriterion(sc.Criterion, criterion);
                        sc.SetCriterion(criterion, task.FieldNameToShow, correctionMode);
                        lstCriteria.SelectedNode = sc;
                        // The node gets image 2, then the loop walks up to the root. Each node on
                        // the way gets 2 unless one of its direct children still has 1, so an
                        // Alternate whose other sub is still marked 1 stays 1.
                        sc.ImageIndex = sc.SelectedImageIndex = 2;
                        for (TreeNode t = sc; t != null; t = t.Parent)
                        {
                            t.ImageIndex = t.SelectedImageIndex = 2;
                            foreach (TreeNode to in t.Nodes)
                            {
                                if (to.ImageIndex == 1)
                                {
                                    t.ImageIndex = t.SelectedImageIndex = 1;
                                    break;
                                }
                            }
                        }
                        lstFields.SetRequirements();
                    }
                    else
                    {
                        // With the same field, only the operation and value are copied onto the
                        // stored criterion, which keeps its place and its subs.
                        sc.Criterion.Operation = criterion.Operation;
                        sc.Criterion.Value = criterion.Value;
                        sc.Text = sc.Criterion.ToString(task.FieldNameToUse);
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        /// <summary>
        /// returns true if check passed 
        /// </summary>
        private bool CriteriaCheck(bool settleIfTrue)
        {
            // With no active editor, for example while the note is showing, the check passes.
            // Passing false, as the BeforeSelect and BeforeChange handlers do, validates without
            // clearing the pending flag.
            SearchControls.SearchCriteriaControl ce = ActiveSearchControl;
            if (ce != null)
            {
                if (!ce.CriteriaCheck()) return false;
                if (settleIfTrue) ce.DiscardChange();
            }
            return true;
        }

        private void btnRemoveCriteria_Click(object sender, EventArgs e)
        {
            try
            {
                CriteriaView sc = lstCriteria.SelectedNode as CriteriaView;
                CriteriaView pca = sc.Parent as CriteriaView;
                // The collection is taken before the step changes, so the node can be removed from
                // where it sits.
                TreeNodeCollection col = ComboNodes(pca);
                criteriaChanged = true;
                // The step is changed first and the tree follows.
                step.RemoveCriterion(sc.Criterion);
                ActiveSearchControl.DiscardChange();
                if (pca != null)
                {
                    // SubsCount is read after the removal: removing A from Alternate(A, B) leaves
                    // one sub, so the Alternate is replaced by B in the step. Its node is rebuilt
                    // as B, which also drops the removed node together with the old children.
                    if (pca.Criterion.SubsCount == 1)
                    {
                        foreach (Criterion c in pca.Criterion.Subs)
                        {
                            // set the parent "Or" into this only sub, Alternate to parent "And" container. 
                            step.ReplaceCriterion(pca.Criterion, c);
                            pca.SetCriterion(c, task.FieldNameToUse, correctionMode);
                        }
                    }
                    else
                    {
                        pca.Text = pca.Criterion.ToString(task.FieldNameToUse);
                        col.Remove(sc);
                    }
                }
                else
                {
                    col.Remove(sc);
                }
                // In correction mode, statuses are recomputed from the parent up with the same
                // rule as in the update handler. Otherwise the removed criterion is shown as new,
                // so it can be edited and added back.
                if (correctionMode)
                {
                    for (TreeNode t = pca; t != null; t = t.Parent)
                    {
                        t.ImageIndex = t.SelectedImageIndex = 2;
                        foreach (TreeNode to in t.Nodes)
                        {
                            if (to.ImageIndex == 1)
                            {
                                t.ImageIndex = t.SelectedImageIndex = 1;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    criterion = sc.Criterion;
                    ShowCriterion(criterion, true);
                }
                lstFields.SetRequirements();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        /// <summary>
        /// Hides all four buttons and every editor, and leaves only the note label with the given
        /// text.
        /// </summary>
        private void ShowNote(string text)
        {
            btnAddToCriteria.Hide();
            btnAddSubcriteria.Hide();
            btnRemoveCriteria.Hide();
            btnUpdateCriteria.Hide();
            foreach (Control c in panSearchControls.Controls)
            {
                c.Hide();
            }
            lblNote.Text = text;
            lblNote.Show();
        }
        private void ShowNocriteriaNote()
        {
            ShowNote("There is no Criteria in your search. Please select a Field from the list in the left to start building a new criterion. ");
        }

        /// <summary>
        /// Binds crit and shows the editor whose CriterionType equals its Type, or the unknown
        /// editor when there is no metadata class. isNew true offers the add buttons; false offers
        /// Update and Remove.
        /// </summary>
        private void ShowCriterion(Criterion crit, bool isNew)
        {
            criterion = crit;
            bool exists = false;
            foreach (Control c in panSearchControls.Controls)
            {
                c.Hide();
                SearchControls.SearchCriteriaControl cc = c as SearchControls.SearchCriteriaControl;
                if ((cc != null && cls != null && cc.CriterionType == criterion.Type)
                    || (cls == null && c is SearchControls.SearchCriteriaUnknownControl))
                {
                    exists = true;
                    btnAddToCriteria.Visible = isNew;
                    btnAddSubcriteria.Visible = isNew;
                    btnRemoveCriteria.Visible = !isNew;
                    btnUpdateCriteria.Visible = !isNew;
                    if (isNew)
                    {
                        // The add-button labels follow the selection. With nothing selected, only
                        // a top-level add is offered. A nested combo offers its parent set or
                        // itself. A nested plain criterion offers its set plus "Add as Alternate",
                        // or "Restrict" when that set is an Alternate. A root node offers a
                        // top-level add plus joining or wrapping that root.
                        CriteriaView selCrit = lstCriteria.SelectedNode as CriteriaView;
                        if (selCrit == null)
                        {
                            btnAddToCriteria.Text = "Add Criteria";
                            btnAddSubcriteria.Visible = false;
                        }
                        else if (selCrit.Parent != null)
                        {
                            if (selCrit.Criterion.Type == CriteriaType.Combo)
                            {
                                btnAddToCriteria.Text = "Add to parent set";
                                btnAddSubcriteria.Text = "Add to this set";
                            }
                            else
                            {
                                CriteriaView pcv = selCrit.Parent as CriteriaView;
                                btnAddToCriteria.Text = "Add to the set";
                                if (pcv.Criterion.Operation != Operations.Code.Alternate)
                                {
                                    btnAddSubcriteria.Text = "Add as Alternate";
                                }
                                else
                                {
                                    btnAddSubcriteria.Text = "Restrict";
                                }
                            }
                        }
                        else
                        {
                            btnAddToCriteria.Text = "Add Criteria";
                            if (selCrit.Criterion.Type == CriteriaType.Combo)
                            {
                                btnAddSubcriteria.Text = "Add to the set";
                            }
                            else
                            {
                                btnAddSubcriteria.Text = "Add as Alternate";
                            }
                        }
                    }
                    cc.Criteria = criterion;
                    cc.Show();
                    // The pending flag is cleared after loading, so the values just shown do not
                    // count as a user edit.
                    cc.DiscardChange();
                }
            }
            // When no editor matches the criterion type, the vendor note is shown instead.
            if (!exists)
            {
                ShowNote("Form for creating Criteria for this type of Field has not been implemented yet. Please contact program vendor.");
            }
        }
        /// <summary>
        /// Correction-mode counterpart of ShowCriterion. It builds a criterion on the chosen field
        /// and keeps the old node's operation when the matching editor supports it, otherwise it
        /// uses the editor's DefaultOperation. The old value is kept. Only Update and Remove are
        /// offered, so the result replaces the node through btnUpdateCriteria_Click.
        /// </summary>
        private void TryCriterion(CriteriaView crit, Field field)
        {
            criterion = new Criterion(field, step);
            bool exists = false;
            foreach (Control c in panSearchControls.Controls)
            {
                c.Hide();
                SearchControls.SearchCriteriaControl cc = c as SearchControls.SearchCriteriaControl;
                if (cc != null && cc.CriterionType == criterion.Type)
                {
                    exists = true;
                    if (cc.IsOperationAvailable(crit.Criterion.Operation))
                    {
                        criterion.Operation = crit.Criterion.Operation;
                    }
                    else
                    {
                        criterion.Operation = cc.DefaultOperation;
                    }
                    criterion.Value = crit.Criterion.Value;
                    btnAddToCriteria.Visible = false;
                    btnAddSubcriteria.Visible = false;
                    btnRemoveCriteria.Visible = true;
                    btnUpdateCriteria.Visible = true;
                    cc.Criteria = criterion;
                    cc.DiscardChange();
                    cc.Show();
                    cc.DiscardChange();
                }
            }
            if (!exists)
            {
                ShowNote("Form for creating Criteria for this type of Field has not been implemented yet. Please contact program vendor.");
            }
        }
        private void lstCriteria_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void lstCriteria_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void lstCriteria_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Raised after a tree selection is loaded, with the selected criterion, or with null when
        /// nothing is selected.
        /// </summary>
        public event SelectedCriteriaChangedEventHandler SelectedCriteriaChanged;

        /// <summary>
        /// Cancels the move when the active editor holds a pending edit that fails its check, so
        /// the user stays on the invalid entry. A valid pending edit is left for SettleChange in
        /// the AfterSelect handler.
        /// </summary>
        private void lstCriteria_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            SearchControls.SearchCriteriaControl ce = ActiveSearchControl;
            if (ce != null && ce.PendingChange && !CriteriaCheck(false))
            {
                e.Cancel = true;
            }
        }

        private void lstCriteria_SelectedIndexChanged(object sender, TreeViewEventArgs e)
        {
            try
            {
                SettleChange();
                if (lstCriteria.SelectedNode != null)
                {
                    Criterion c = (lstCriteria.SelectedNode as CriteriaView).Criterion;
                    // The editor gets a new Criterion built from the node's, so edits reach the
                    // stored criterion only through Update.
                    criterion = new Criterion(c);
                    ShowCriterion(criterion, false);
                    lstFields.SelectField(null);
                    if (CorrectionMode)
                    {
                        lstFields.Enabled = true;
                        // The field matching the TaskField is looked up in the metadata and
                        // selected in the list by name. When the name search yields 0, the search
                        // is retried with empty text and that field. A plain criterion without a
                        // TaskField gets an empty search, and a combo disables the field list.
                        if (c.TaskField != null)
                        {
                            Field f = c.TaskField.FindField(Step.Metadata, Step.Task.FieldNameToUse);
                            if (lstFields.SearchForText(criterion.FieldName(task.FieldNameToUse), f) == 0)
                            {
                                lstFields.SearchForText("", f);
                            }
                        }
                        else if (c.Type != CriteriaType.Combo)
                        {
                            lstFields.SearchForText("");
                        }
                        else
                        {
                            lstFields.Enabled = false;
                        }
                    }
                    else
                    {
                        lstFields.SelectField(null);
                    }
                    if (SelectedCriteriaChanged != null)
                    {
                        SelectedCriteriaChanged(this, new SelectedCriteriaChangedEventArgs(c));
                    }
                }
                else
                {
                    // no criteria
                    btnRemoveCriteria.Visible = btnUpdateCriteria.Visible = false;
                    // With nothing selected, Update and Remove are hidden and the add buttons
                    // shown, then listeners are told there is no selection.
                    btnAddSubcriteria.Visible = btnAddToCriteria.Visible = true;
                    if (SelectedCriteriaChanged != null)
                    {
                        SelectedCriteriaChanged(this, new SelectedCriteriaChangedEventArgs(null));
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        private void lstCriteria_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The same guard for the field list: a pending edit that fails its check blocks switching
        /// fields.
        /// </summary>
        private void lstFields_BeforeChange(object sender, CancelEventArgs e)
        {
            SearchControls.SearchCriteriaControl ce = ActiveSearchControl;
            if (ce != null && ce.PendingChange && !CriteriaCheck(false))
            {
                e.Cancel = true;
            }
        }
    }
}
