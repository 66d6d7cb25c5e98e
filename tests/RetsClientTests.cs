/*
 * Tests the RETS client against the Python RETS server that RetsServerFixture starts, one process
 * per test class through IClassFixture. The tests cover login, the metadata cache, searches,
 * object downloads and the server's reply codes. Compact line parsing, compact tables and
 * multipart parsing are tested offline. CannedReply takes the place of HTTP, so CompactTable can
 * give RetsClient.Run a fixed reply body. xUnit creates a new instance for each test and calls
 * Dispose after it, so every test gets its own temporary folder, removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using CALVOLIX.Rets.Client;
using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;
using Xunit;

namespace RetsConnector.Tests
{
    public class RetsClientTests : IClassFixture<RetsServerFixture>, IDisposable
    {
        readonly RetsServerFixture server;
        /// <summary>
        /// A Guid-named folder under the system temp path. Nothing here creates it, so Dispose
        /// deletes it only if it exists.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "retsclient-" + Guid.NewGuid().ToString("N"));

        public RetsClientTests(RetsServerFixture server) { this.server = server; }

        public void Dispose() { if (Directory.Exists(temp)) Directory.Delete(temp, true); }

        /// <summary>
        /// The client settings for these tests. The login defaults to the fixture's credentials,
        /// and ShowDialog always answers false.
        /// </summary>
        class Settings : IRetsClientSettings
        {
            public string UserName { get; set; } = RetsServerFixture.User;
            public string Password { get; set; } = RetsServerFixture.Password;
            public AuthenticationTypes AuthType { get; set; }
            public string OAuthUrl { get; set; }
            public string OAuthScope { get; set; }
            public bool CanShowDialog { get; set; }
            public bool ShowDialog(IHttpRequest request, WebException ex) { return false; }
            public bool PreferPost { get; set; }
            public string UserAgent { get; set; } = "RetsConnectorTests/1.0";
            public string UserAgentPassword { get; set; } = "";
        }

        /// <summary>
        /// The result of LogIn is not checked here. Callers assert LoggedIn themselves, which lets
        /// the wrong-password test reuse this method.
        /// </summary>
        RetsClient LoggedInClient(string password = RetsServerFixture.Password)
        {
            var client = new RetsClient { Settings = new Settings { Password = password } };
            client.LogIn(server.LoginUrl);
            return client;
        }

        [Fact]
        public void LoginGivesTheCapabilityUrls()
        {
            RetsClient client = LoggedInClient();
            Assert.True(client.LoggedIn, client.LoginText);
            // The capability URLs come from the login reply and are full URLs on the test server.
            Assert.Equal(server.BaseUrl + "/rets/search", client.Transaction("Search").Url);
            Assert.Equal(server.BaseUrl + "/rets/getmetadata", client.Transaction("GETMETADATA").Url);
            Assert.Equal(server.BaseUrl + "/rets/getobject", client.Transaction("GetObject").Url);
            Assert.Equal("1.00.00001", client.LoginInfo("MetadataVersion"));
            client.LogOut();
            Assert.False(client.LoggedIn);
        }

        [Fact]
        public void WrongPasswordFailsWithTheServersRefusal()
        {
            RetsClient client = LoggedInClient("wrong");
            Assert.False(client.LoggedIn);
            Assert.StartsWith("Unable to log in", client.LoginText);
            // The server's HTTP refusal status is kept on the client after a failed login.
            Assert.Equal(401, client.HttpStatusCode);
            // Transaction gives null for a name the login did not supply, as happens after a
            // refused login.
            Assert.Null(client.Transaction("Search"));
        }

        [Fact]
        public void MetadataCacheKeepsMetadataByVersion()
        {
            var cache = new MetadataCache(temp);
            RetsClient first = LoggedInClient();
            METADATA md = cache.GetMetadata(first);
            Assert.Equal("1.00.00001", md.Version);
            // LastUrl without its query string shows that the metadata was fetched from the
            // server.
            Assert.Equal(server.BaseUrl + "/rets/getmetadata", first.LastUrl.Split('?')[0]);

            // A new cache over the same folder serves the same version without asking the server.
            RetsClient second = LoggedInClient();
            Assert.Equal("1.00.00001", new MetadataCache(temp).GetMetadata(second).Version);
            // LastUrl is still the login URL, so the second cache served the version from the
            // folder without a metadata request.
            Assert.Equal(server.LoginUrl, second.LastUrl);

            // An entry kept for another version is not used: the metadata is loaded again.
            string index = Path.Combine(temp, "Metadata.cache");
            // The index file keeps the version between vertical bars. Rewriting it makes the
            // stored entry belong to another version, so the third cache must load the metadata
            // again.
            File.WriteAllText(index, File.ReadAllText(index).Replace("|1.00.00001|", "|0.99.00000|"));
            RetsClient third = LoggedInClient();
            Assert.Equal("1.00.00001", new MetadataCache(temp).GetMetadata(third).Version);
            Assert.Equal(server.BaseUrl + "/rets/getmetadata", third.LastUrl.Split('?')[0]);
        }

        [Fact]
        public void SimpleClientSearchesAndGetsObjects()
        {
            var client = new RetsSimpleClient();
            Assert.True(client.Login(server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password));
            // Asks for listings priced 400000 or more, returning two columns and at most 100 rows.
            // The reply is a tab-separated header line followed by one line per row.
            string result = client.CompactSearch("Property", "RES", "(ListPrice=400000+)", "ListingID,ListPrice", 100);
            string[] lines = result.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("ListingID\tListPrice", lines[0]);
            Assert.NotEmpty(lines.Skip(1));
            // Every data row's second column, the price, must parse to 400000 or more.
            Assert.All(lines.Skip(1), l => Assert.True(int.Parse(l.Split('\t')[1]) >= 400000, l));

            // Several ids come as one multipart reply; each part is saved byte for byte.
            Assert.Equal(2, client.GetObjects(Path.Combine(temp, "{id}-{index}.jpg"), "Property", "Photo", "L1004:*", null));
            // Each saved file must equal, byte for byte, one of the photos the server ships with.
            string[] shipped = Directory.GetFiles(Path.Combine(server.RepoRoot, "stubs", "RetsServer", "photos"), "*.jpg");
            foreach (string saved in new[] { "L1004-1.jpg", "L1004-2.jpg" }) {
                byte[] photo = File.ReadAllBytes(Path.Combine(temp, saved));
                Assert.Contains(shipped, p => File.ReadAllBytes(p).SequenceEqual(photo));
            }
        }

        [Fact]
        public void SimpleClientGetsObjectLocations()
        {
            var client = new RetsSimpleClient();
            Assert.True(client.Login(server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password));
            List<MediaLocationInfo> found = client.GetObjectLocations("Property", "Photo", "L1004:*,L1003:1");
            // Locations come back in request order: both objects of L1004, then object 1 of L1003.
            Assert.Equal(new[] { "L1004:1", "L1004:2", "L1003:1" }, found.Select(f => f.RecordID + ":" + f.Index));
            // The second location is the URL of L1004's second photo on the test server.
            Assert.Equal(server.BaseUrl + "/rets/photos/L1004/2.jpg", found[1].Location);
        }

        [Fact]
        public void SimpleClientReportsTheServersReplyCode()
        {
            var client = new RetsSimpleClient();
            Assert.True(client.Login(server.LoginUrl, RetsServerFixture.User, RetsServerFixture.Password));
            string classes = client.CompactMetadata("CLASS", "Property");
            string[] rows = classes.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("ClassName\t", rows[0]);
            Assert.Equal(new[] { "RES", "LND" }, rows.Skip(1).Select(r => r.Split('\t')[0]));
            // An unknown resource makes the server answer with an error code, which the client
            // raises as a RetsClientException whose message starts with that code.
            var error = Assert.Throws<RetsClientException>(() => client.CompactMetadata("CLASS", "Nowhere"));
            Assert.StartsWith("RETS error 20502:", error.Message);
            // A price range of 0 to 1 matches no listing, so only the header line comes back.
            // RetsStatusCode keeps the reply code the server sent for it.
            Assert.Equal("ListingID", client.CompactSearch("Property", "RES", "(ListPrice=0-1)", "ListingID", 10).Trim());
            Assert.Equal(20201, client.RetsStatusCode);
        }

        [Fact]
        public void CompactLinesAreTypedAsTheTaskRunnerReadsThem()
        {
            var client = new RetsSimpleClient();
            // A line with both tags is "DATA". Stripping removes the tags and one delimiter at
            // each end, then decodes entities: "\tL1&amp;2\t\t" becomes "L1&2\t", which keeps the
            // empty last field.
            Assert.Equal("DATA", client.CompactLineType("<DATA>\tL1&amp;2\t\t</DATA>", "\t"));
            Assert.Equal("L1&2\t", client.StripCompactLine("<DATA>\tL1&amp;2\t\t</DATA>", "\t", 0));
            // a value holding a line end: the line goes on in the next one
            Assert.Equal("Data", client.CompactLineType("<DATA>\tL1\tline one", "\t"));
            // With the closing tag present, a value spanning a line end still counts as one
            // complete "DATA" line.
            Assert.Equal("DATA", client.CompactLineType("<DATA>\tL1\tline one\r\nline two\t</DATA>", "\t"));
            // Without a delimiter after the tag, the line is typed "data".
            Assert.Equal("data", client.CompactLineType("<DATA>L1</DATA>", "\t"));
            Assert.Equal("MAXROWS", client.CompactLineType("<MAXROWS />", "\t"));
            // The RETS opening line carries no fields and strips to an empty string.
            Assert.Equal("", client.StripCompactLine("<RETS ReplyCode=\"0\" ReplyText=\"OK\">", "\t", 0));
        }

        /// <summary>Hands the client a canned reply instead of sending the request.</summary>
        class CannedReply : IHttpRequestFactory, IHttpRequest, IHttpResponse
        {
            readonly string body;
            public CannedReply(string body) { this.body = body; }
            public IHttpRequest GetRequest(string url) { RequestUri = Address = new Uri(url); return this; }
            /// <summary>
            /// This overload returns null, so an error response is never available from it.
            /// </summary>
            public IHttpResponse GetResponse(WebException ex) { return null; }
            public string Accept { get; set; }
            public Uri Address { get; private set; }
            public long ContentLength { get; set; }
            public CookieContainer CookieContainer { get; set; }
            public string ContentType { get; set; } = "text/xml";
            public ICredentials Credentials { get; set; }
            public string Expect { get; set; }
            public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
            public DateTime IfModifiedSince { get; set; }
            public bool KeepAlive { get; set; }
            public string Method { get; set; }
            public bool PreAuthenticate { get; set; }
            public string Referer { get; set; }
            public Uri RequestUri { get; private set; }
            public bool SendChunked { get; set; }
            public int Timeout { get; set; }
            public string TransferEncoding { get; set; }
            public string UserAgent { get; set; }
            public Stream GetRequestStream() { return new MemoryStream(); }
            public IHttpResponse GetResponse() { return this; }
            public string ContentEncoding { get { return null; } }
            public HttpStatusCode StatusCode { get { return HttpStatusCode.OK; } }
            public string StatusDescription { get { return "OK"; } }
            public void Close() { }
            /// <summary>
            /// Each call opens a new stream over the ASCII bytes of the body, so the reply can be
            /// read more than once.
            /// </summary>
            public Stream GetResponseStream() { return new MemoryStream(Encoding.ASCII.GetBytes(body)); }
        }

        /// <summary>
        /// Wraps the given column and data text in a compact Search reply and runs it through a
        /// client whose requests all get that reply. The .invalid host is never contacted.
        /// </summary>
        static DataTable CompactTable(string columns, string data)
        {
            string reply = "<RETS ReplyCode=\"0\" ReplyText=\"Success\">\r\n<DELIMITER value=\"09\"/>\r\n"
                + "<COLUMNS>" + columns + "</COLUMNS>\r\n<DATA>" + data + "</DATA>\r\n</RETS>\r\n";
            var client = new RetsClient { Settings = new Settings(), RequestFactory = new CannedReply(reply) };
            Assert.True(client.Run(new Transaction("Search", "http://rets.invalid/search"), "Format=COMPACT"));
            return client.ResponseDataTable;
        }

        [Fact]
        public void CompactReplyWithMismatchedColumnsIsRejected()
        {
            // Equal field counts give a row whose ListPrice is "432000".
            DataTable table = CompactTable("\tListingID\tListPrice\t", "\tL1001\t432000\t");
            Assert.Equal("432000", table.Rows[0]["ListPrice"]);
            // One data field too many, and below one too few, must both be rejected rather than
            // silently misaligned.
            Assert.Throws<RetsClientException>(() => CompactTable("\tListingID\tListPrice\t", "\tL1001\t432000\tX\t"));
            Assert.Throws<RetsClientException>(() => CompactTable("\tListingID\tListPrice\tCity\t", "\tL1001\t432000\t"));
        }

        [Fact]
        public void MultipartBodyOpeningWithTheBoundaryKeepsEveryPart()
        {
            // The body opens directly with the boundary, with no preamble, and ends with the
            // closing "--abc--" line.
            byte[] body = Encoding.ASCII.GetBytes("--abc\r\nContent-ID: L1\r\nObject-ID: 1\r\n\r\nAAA\r\n"
                + "--abc\r\nContent-ID: L1\r\nObject-ID: 2\r\n\r\nBBB\r\n--abc--\r\n");
            // The boundary is read from the quoted parameter of the content type.
            MultipartPart[] parts = MultipartPart.GetParts(body, "multipart/parallel; boundary=\"abc\"");
            Assert.Equal(new[] { "1", "2" }, parts.Select(p => p.Headers["Object-ID"]));
            Assert.Equal(new[] { "AAA", "BBB" }, parts.Select(p => Encoding.ASCII.GetString(p.Body)));
        }
    }
}
