/*
 * Checks criteria, task-step metadata and schedule times against the RETS server the class fixture
 * runs. A criterion tree on class RES must produce one exact DMQL string, and the listings the
 * server returns for it must equal those picked from the server's own CSV file by the same rule
 * written in C#. The schedule tests work out the expected next run from the current clock, so they
 * hold at any time of day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CALVOLIX.Rets.Client;
using Zendavan.Rets.Connector;
using Zendavan.Rets.Metadata;
using Xunit;
using Task = Zendavan.Rets.Connector.Task;

namespace RetsConnector.Tests
{
    public class CriteriaScheduleTests : IClassFixture<RetsServerFixture>
    {
        readonly RetsServerFixture server;

        public CriteriaScheduleTests(RetsServerFixture server) { this.server = server; }

        [Fact]
        public void CriteriaBuildTheDmqlTheStandInEvaluates()
        {
            Class res = RETSMetadata.From(new StringReader(MetadataTests.StandInMetadata()), new List<string>())
                .System.Resource("Property").Class("RES");
            var step = new TaskStep("RES", res, new Task("criteria", server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password));
            // Top-level OR of three branches: price above 707000, an AND of a city prefix and a
            // status, and a NOT_OR over one bedroom limit.
            var criterion = new Criterion(Operations.Code.OR, step,
                new Criterion(res, "ListPrice", Operations.Code.GT, new[] { "707000" }, step),
                new Criterion(Operations.Code.AND, step,
                    new Criterion(res, "City", Operations.Code.START, new[] { "Lake" }, step),
                    new Criterion(res, "Status", Operations.Code.ANY, new[] { "A", "P" }, step)),
                new Criterion(Operations.Code.NOT_OR, step,
                    new Criterion(res, "Bedrooms", Operations.Code.LE, new[] { "4" }, step)));
            string dmql = criterion.DMQL2(FieldNameOption.System);
            // GT becomes at-least with the equal value excluded, since value+ means at least the
            // value. START appends *, ANY lists the values after |, LE appends -, a NOT_OR of one
            // child puts ~ before its group, and the branches join with |.
            Assert.Equal("(((ListPrice=707000+),~(ListPrice=707000))|((City=Lake*),(Status=|A,P))|~((Bedrooms=4-)))", dmql);

            var client = new RetsSimpleClient();
            Assert.True(client.Login(server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password));
            // The compact result is split into lines with empty ones dropped, and the first line
            // is skipped, leaving one ListingID per found row.
            string[] found = client.CompactSearch("Property", "RES", dmql, "ListingID", 100)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();

            string[] lines = File.ReadAllLines(Path.Combine(server.RepoRoot, "stubs", "RetsServer", "data", "listings.csv"));
            string[] names = lines[0].Split(',');
            // The regex splits only at commas followed by an even number of quote characters, that
            // is, commas outside quoted values, and each row becomes a map from column name to
            // value.
            var expected = lines.Skip(1)
                .Select(l => names.Zip(Regex.Split(l, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)"), (n, v) => new { n, v }).ToDictionary(p => p.n, p => p.v))
                .Where(r => r["Class"] == "RES" && (int.Parse(r["ListPrice"]) > 707000
                    || r["City"].StartsWith("Lake") && (r["Status"] == "A" || r["Status"] == "P")
                    || !(int.Parse(r["Bedrooms"]) <= 4)))
                .Select(r => r["ListingID"]);
            // Assert.Equal on sequences compares order too, so the server must return rows in file
            // order.
            Assert.Equal(expected, found);
        }

        [Fact]
        public void ModificationFieldFollowsAClassChangeAndCanBeCleared()
        {
            Resource property = RETSMetadata.From(new StringReader(MetadataTests.StandInMetadata()), new List<string>())
                .System.Resource("Property");
            var step = new TaskStep("RES", property.Class("RES"), new Task("criteria", server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password));
            // A new step already points its modification field at the ModificationTimestamp field
            // of its class, the same instance the metadata holds.
            Assert.Same(property.Class("RES").Field("ModificationTimestamp"), step.ModificationField.Field);

            // The field of the same system name in the new class, whichever way the class changes.
            step.Metadata = property.Class("LND");
            Assert.Same(property.Class("LND").Field("ModificationTimestamp"), step.ModificationField.Field);
            step.SetMetadataClass(property.Class("RES"));
            Assert.Same(property.Class("RES").Field("ModificationTimestamp"), step.ModificationField.Field);

            step.ModificationField = null;
            Assert.Null(step.ModificationField);
            // Clearing a field that is already cleared must not throw.
            step.ModificationField = null;
        }

        [Fact]
        public void ScheduleTimeGivesTheNextRunTime()
        {
            // Every hour at :17, five minutes of slate: the first :17 at or after five minutes ago,
            // and one hour later once the task ran then.
            DateTime start = DateTime.Today.AddMinutes(17);
            var hourly = new ScheduleTime(Frequency.hourly, start, 5);
            // At 14:21 the five minutes move now back to 14:16, which is 13.98 hours after 00:17;
            // that rounds up to 14 and gives 14:17. At 14:23 it is 14.02 hours, so 15:17. Before
            // 00:22 the ceiling of a small negative value is 0, so the answer is today's 00:17.
            DateTime expected = start.AddHours(Math.Ceiling((DateTime.Now.AddMinutes(-5) - start).TotalHours));
            // DateTime.MinValue stands for a task that never ran.
            Assert.Equal(expected, hourly.NextRun(DateTime.MinValue));
            Assert.Equal(expected.AddHours(1), hourly.NextRun(expected));

            // Monthly on the 31st at 10:00: a shorter month runs on its last day.
            var monthly = new ScheduleTime(Frequency.monthly, new DateTime(2020, 1, 31, 10, 0, 0), 5);
            DateTime now = DateTime.Now, month = new DateTime(now.Year, now.Month, 1);
            // The last day of month m at 10:00: the 31st where the month has one, else 30, 29 or
            // 28.
            Func<DateTime, DateTime> run = m => m.AddDays(DateTime.DaysInMonth(m.Year, m.Month) - 1).AddHours(10);
            Assert.Equal(run(month) > now ? run(month) : run(month.AddMonths(1)), monthly.NextRun(DateTime.MinValue));
        }

        [Fact]
        public void YearlyScheduleOn29FebruaryRunsInEveryYear()
        {
            var yearly = new ScheduleTime(Frequency.yearly, new DateTime(2024, 2, 29, 10, 0, 0), 5);
            DateTime now = DateTime.Now;
            // 28 February in common years, 29 in leap years.
            Func<int, DateTime> run = y => new DateTime(y, 2, DateTime.DaysInMonth(y, 2), 10, 0, 0);
            Assert.Equal(run(now.Year) > now ? run(now.Year) : run(now.Year + 1), yearly.NextRun(DateTime.MinValue));
        }
    }
}
