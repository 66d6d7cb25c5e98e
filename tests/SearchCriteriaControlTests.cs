/*
 * Tests that drive each search criteria control on a real, shown form and assert the exact DMQL it
 * produces. Dmql hosts a control and gives it a fresh criterion from On. It picks an operation by
 * its code, runs the fact's input, and then reads the criterion's DMQL with system field names.
 * Each fact pairs one control type with one field of class RES. Type mimics typing: it sets a
 * box's text and then runs the leave handling that makes the control take the value up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Connector.SearchControls;
using Zendavan.Rets.Metadata;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    /// <summary>
    /// Each form of the search criteria page turns what the user enters into the criterion whose
    /// DMQL the task sends (fields of the stand-in's class RES).
    /// </summary>
    [Collection(MainWindowForms.Name)]
    public class SearchCriteriaControlTests
    {
        /// <summary>
        /// Parsed once and shared by every fact: the metadata text from MetadataTests, an empty
        /// list as second argument, resource Property, class RES.
        /// </summary>
        static readonly Class Res = RETSMetadata.From(new StringReader(MetadataTests.StandInMetadata()), new List<string>())
            .System.Resource("Property").Class("RES");

        /// <summary>Puts the control on a shown form, gives it a new criterion on the field and
        /// returns the DMQL after the user's input and the control's check.</summary>
        static string Dmql(SearchCriteriaControl control, Criterion criterion, string operation, Action input)
        {
            using (var form = new Form())
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                // Step is set before Criteria. DiscardChange then clears any change that loading
                // the criterion marked, so the PendingChange assertion below reflects only the
                // fact's own input.
                control.Step = criterion.Step;
                control.Criteria = criterion;
                control.DiscardChange();
                // The combo box holds display names, so the code text is parsed into
                // Operations.Code and mapped back to its name; for example, "BTW" becomes
                // Operations.Code.BTW and then that code's name.
                MainWindowForms.Find<ComboBox>(control, "cmbOperation").SelectedItem = Operations.Name((Operations.Code)Enum.Parse(typeof(Operations.Code), operation));
                input();
                Assert.True(control.PendingChange);
                // CriteriaCheck must accept the input before the criterion is read; a false result
                // fails the fact here rather than at the DMQL comparison.
                Assert.True(control.CriteriaCheck());
                return control.Criteria.DMQL2(FieldNameOption.System);
            }
        }

        /// <summary>
        /// Every call builds its own task and step over RES, so no criterion or step state carries
        /// from one fact to the next.
        /// </summary>
        static Criterion On(string field)
        {
            var task = new Task("criteria", "http://127.0.0.1/rets/login", "demo", "demo");
            return new Criterion(Res.Field(field), new TaskStep("RES", Res, task));
        }

        static void Type(Control control, string name, string text)
        {
            Control box = MainWindowForms.Find<Control>(control, name);
            box.Text = text;
            // Setting Text alone is not what the facts rely on; the leave handling is run as when
            // focus moves away.
            MainWindowForms.Leave(box);
        }

        [Fact]
        public void TextListBecomesQuotedAlternatives()
        {
            var c = new SearchCriteriaTextControl();
            // The input has a blank line and surrounding spaces. The expected DMQL drops the empty
            // line, trims the values, quotes only the value containing a space, and joins the
            // alternatives with a comma.
            Assert.Equal("(City=\"Cedar Falls\",Lakeside)",
                Dmql(c, On("City"), "ISANY", () => Type(c, "txtValue", "Cedar Falls\r\n\r\n Lakeside ")));
        }

        [Fact]
        public void NumberBetween()
        {
            var c = new SearchCriteriaNumberControl();
            Assert.Equal("(ListPrice=300000-500000)", Dmql(c, On("ListPrice"), "BTW", () => {
                // Only txtValue1 goes through Type; the second bound is set plainly beforehand,
                // and one leave is enough for both to show as 300000-500000.
                MainWindowForms.Find<TextBox>(c, "txtValue2").Text = "500000";
                Type(c, "txtValue1", "300000");
            }));
        }

        [Fact]
        public void LookupAnyOfTheSelectedCodes()
        {
            var c = new SearchCriteriaLookupControl();
            // With ANY, the selected codes A and S are expected as a list prefixed by a vertical
            // bar.
            Assert.Equal("(Status=|A,S)", Dmql(c, On("Status"), "ANY", () => {
                foreach (ListViewItem item in MainWindowForms.Find<ListView>(c, "lstValues").Items)
                    item.Selected = item.Text == "A" || item.Text == "S";
            }));
        }

        [Fact]
        public void LookupMultiContainsAll()
        {
            var c = new SearchCriteriaLookupMultiControl();
            Assert.Equal("(Features=*GAR,POOL)", Dmql(c, On("Features"), "ALL", () => {
                // The selection test is order-free, so the order in the output (GAR before POOL)
                // comes from the list's items, and ALL is expected with an asterisk prefix.
                foreach (ListViewItem item in MainWindowForms.Find<ListView>(c, "lstValues").Items)
                    item.Selected = item.Text == "POOL" || item.Text == "GAR";
            }));
        }

        [Fact]
        public void BooleanYesIsOne()
        {
            var c = new SearchCriteriaBooleanControl();
            // The Yes radio button is expected to give the value 1 with EQ.
            Assert.Equal("(Waterfront=1)", Dmql(c, On("Waterfront"), "EQ", () => MainWindowForms.Find<RadioButton>(c, "rdYes").Checked = true));
        }

        [Fact]
        public void DateFromAPickedDay()
        {
            var c = new SearchCriteriaDateControl();
            Assert.Equal("(ListDate=2024-01-01+)", Dmql(c, On("ListDate"), "GE", () => {
                // Selection index 2 is the entry under which the picked date is used; GE is
                // expected to render as the date followed by a plus sign.
                MainWindowForms.Find<ComboBox>(c, "cmbSelection1").SelectedIndex = 2;
                var pick = MainWindowForms.Find<DateTimePicker>(c, "pickDate1");
                pick.Value = new DateTime(2024, 1, 1);
                MainWindowForms.Leave(pick);
            }));
        }

        [Fact]
        public void DateTimeUpToNow()
        {
            var c = new SearchCriteriaDateTimeControl();
            // Selection index 1 yields NOW with no picked value, and LE renders as a trailing
            // minus sign.
            Assert.Equal("(ModificationTimestamp=NOW-)", Dmql(c, On("ModificationTimestamp"), "LE",
                () => MainWindowForms.Find<ComboBox>(c, "cmbSelection1").SelectedIndex = 1));
        }

        [Fact]
        public void SetOfAlternatives()
        {
            var c = new SearchCriteriaAndOrControl();
            Criterion price = On("ListPrice");
            price.Operation = Operations.Code.GE;
            price.Value = new[] { "400000" };
            // An AND set of two child criteria that share price's step. Choosing OR in the control
            // with no other input must still count as a pending change, and the output joins the
            // parenthesized children with a vertical bar.
            var set = new Criterion(Operations.Code.AND, price.Step, price, new Criterion(Res, "Waterfront", Operations.Code.EQ, new[] { "1" }, price.Step));
            Assert.Equal("((ListPrice=400000+)|(Waterfront=1))", Dmql(c, set, "OR", () => { }));
        }
    }
}
