/*
 * Builds two versions of the metadata, one with a GarageSpaces field copied from Bedrooms and one
 * without. A task made against the first is saved, reloaded, and handed the second through
 * SetMetadata with an InteractiveMetadataProblemSolver. MainWindowForms.Answering plays the user
 * in the two dialogs that open. The test checks that they come criteria first, then fields, that
 * nothing else opens, and that the task's query and field list name Bedrooms where GarageSpaces
 * stood.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.Controls;
using Zendavan.Rets.Metadata;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// A task made when the server had a field GarageSpaces meets the stand-in's metadata, which
    /// lacks it: InteractiveMetadataProblemSolver puts the criterion and the selected field to the
    /// user in MDSFormCriteria and MDSFormField, and the task keeps what he chose instead.
    /// </summary>
    [Collection(MainWindowForms.Name)]
    public class MetadataProblemDialogTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "mds-" + Guid.NewGuid().ToString("N"));

        public MetadataProblemDialogTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        static METADATA Metadata(bool withGarage)
        {
            string bedrooms = "<SystemName>Bedrooms</SystemName>";
            string xml = MetadataTests.StandInMetadata();
            if (withGarage)
            {
                // LastIndexOf searches backward from Bedrooms' SystemName, so start is the opening
                // tag of the Field that holds it, and end lies just past that Field's closing tag.
                int start = xml.LastIndexOf("<Field>", xml.IndexOf(bedrooms)), end = xml.IndexOf("</Field>", start) + "</Field>".Length;
                // The copy takes the name GarageSpaces wherever it read Bedrooms or BedroomsTotal,
                // and is inserted right after the original Field.
                string garage = xml.Substring(start, end - start).Replace(">Bedrooms<", ">GarageSpaces<").Replace(">BedroomsTotal<", ">GarageSpaces<");
                xml = xml.Insert(end, garage);
            }
            return RETSMetadata.From(new StringReader(xml), new List<string>());
        }

        [Fact]
        public void RemovedFieldIsReplacedThroughTheDialogs()
        {
            Class old = Metadata(true).System.Resource("Property").Class("RES");
            // FieldNameOption.System makes the strings checked at the end use system names.
            var task = new Task("mds", "http://127.0.0.1/rets/login", "demo", "demo") { FieldNameToUse = FieldNameOption.System };
            var step = new TaskStep("RES", old, task);
            task.AddStep(step);
            step.FieldsAdd(new[] { old.Field("ListingID"), old.Field("GarageSpaces") });
            step.AddCriterion(new Criterion(old, "ListPrice", Operations.Code.GE, new[] { "400000" }, step));
            step.AddCriterion(new Criterion(old, "GarageSpaces", Operations.Code.GE, new[] { "2" }, step));
            string path = Path.Combine(dir, "mds.fir");
            task.Save(path);
            // Saving and loading again gives the task as it is read from a file; SetMetadata works
            // on this reloaded task.
            task = Task.LoadFrom(path);

            // The cast picks the constructor that takes an ITaskServerAssigner; the assigner
            // itself is null.
            var solver = new InteractiveMetadataProblemSolver((ITaskServerAssigner)null);
            bool applied = false;
            var shown = new List<string>();
            List<string> others = MainWindowForms.Answering(() => applied = task.SetMetadata(Metadata(false), solver),
                form => {
                    if (!(form is MDSFormCriteria)) return false;
                    shown.Add("criteria");
                    // The criterion on the removed field is given Bedrooms instead.
                    TreeView criteria = MainWindowForms.Find<TreeView>(form, "lstCriteria");
                    // Single fails the test when no criterion, or more than one, starts with
                    // GarageSpaces.
                    criteria.SelectedNode = criteria.Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("GarageSpaces"));
                    var fields = MainWindowForms.Find<ctrlFieldList>(form, "lstFields");
                    // Bedrooms is taken from the metadata of the step the dialog shows.
                    fields.SelectField(((MDSFormCriteria)form).Step.Metadata.Field("Bedrooms"));
                    MainWindowForms.Find<Button>(form, "btnUpdateCriteria").PerformClick();
                    MainWindowForms.Find<Button>(form, "btnOK").PerformClick();
                    return true;
                },
                form => {
                    if (!(form is MDSFormField)) return false;
                    shown.Add("fields");
                    // The removed field is unticked and Bedrooms ticked instead.
                    foreach (ListViewItem item in MainWindowForms.Find<ListView>(form, "lstFields").Items)
                    {
                        if (item.Tag is TaskField) item.Checked = false;
                        if (item.Text == "Bedrooms") item.Checked = true;
                    }
                    MainWindowForms.Find<Button>(form, "btnOK").PerformClick();
                    return true;
                });

            // An empty list means no message box or other dialog opened beyond the two answered.
            Assert.Empty(others);
            Assert.Equal(new[] { "criteria", "fields" }, shown);
            Assert.True(applied, solver.ToString());
            // GE with the single value 400000 reads as "ListPrice=400000+", and the replaced
            // criterion keeps its operator and its value 2.
            Assert.Equal("(ListPrice=400000+),(Bedrooms=2+)", task[0].QueriesString(null, FieldNameOption.System));
            Assert.Equal("ListingID,Bedrooms", TaskStep.MakeString(task[0].Fields, FieldNameOption.System));
        }
    }
}
