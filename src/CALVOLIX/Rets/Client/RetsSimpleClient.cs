using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml;
using Zendavan.Rets;
using Zendavan.Rets.Client;
using CYLATRA;
using System.Collections.Generic;
using System.Globalization;

namespace CALVOLIX.Rets.Client {
    public class MediaLocationInfo : IComparable {
        private string recordId;
        private string sIndex;
        private string objectType;
        private string location;
        private string description;
        private int index = -10;

        public string RecordID
        {
            get { return recordId ?? ""; }
        }

        public string Index
        {
            get { return sIndex ?? ""; }
        }

        public string Type
        {
            get { return objectType ?? ""; }
        }

        public string Location
        {
            get { return location ?? ""; }
        }

        public string Description
        {
            get { return description; }
        }

        public int IndexNumber
        {
            get
            {
                if (index == -10)
                {
                    if (!Int32.TryParse(sIndex, out index))
                    {
                        index = -1;
                    }
                    else if (index < 0)
                    {
                        index = -2;
                    }
                }

                return index;
            }
        }

        public MediaLocationInfo(string objectType, WebHeaderCollection headers)
        {
            this.objectType = objectType;
            this.recordId = headers["Content-ID"];
            this.sIndex = headers["Object-ID"];
            this.location = headers["Location"];
            this.description = headers["Description"];
        }

        public int CompareTo(object obj)
        {
            MediaLocationInfo info = obj as MediaLocationInfo;
            int comparison;

            if (info == null)
            {
                return 1;
            }

            if ((comparison = RecordID.CompareTo(info.RecordID)) != 0)
            {
                return comparison;
            }

            if ((comparison = Type.CompareTo(info.Type)) != 0)
            {
                return comparison;
            }

            if ((comparison = IndexNumber.CompareTo(info.IndexNumber)) != 0)
            {
                return comparison;
            }

            return 0;
        }
    }

    public class RetsSimpleClient : IStatusView {
        public IRetsClient Client {
            get { return client; }
        }
        protected RetsClient client = new RetsClient();
        private RetsRequest request;
        private RetsResponseStream response;
        private MultipartPart part;
        private string logfilename = "";
        private IHttpRequestFactory requestFactory = new HttpRequestFactory();
        private char[] csvKeys = new char[] { '"', ',', '\r', '\n', '\t' };

        /// <summary>
        /// Initialize the RetsSimpleClient class
        /// </summary>
        public RetsSimpleClient() {
            client.Settings = new ClientSettings();
        }

        #region Class Properties

        public IHttpRequestFactory RequestFactory {
            get { return requestFactory; }
            set {
                client.RequestFactory = value;
                requestFactory = value;
            }
        }

        public string LogFileName {
            get { return logfilename; }
            set {
                if (value == null) {
                    logfilename = "";
                } else {
                    logfilename = value;
                }
                SetLogging();
            }
        }
        #endregion

        #region IStatusView implementation

        public void ShowStatus(string message) {
            if (logfilename.Length > 0) {
                using (TextWriter writer = File.AppendText(logfilename)) {
                    writer.WriteLine(message);
                }
            }
        }

        public void ShowErrorStatus(string message) {
            ShowStatus("ERROR: " + message);
        }

        public void ShowWarningStatus(string message) {
            ShowStatus("!!! " + message);
        }
        #endregion

        #region RetsSimpleClient interface for COM

        /// <summary>
        /// Log into the RETS server
        /// </summary>
        /// <param name="url">The URL of the Login transaction</param>
        /// <param name="username">The name of the user</param>
        /// <param name="password">The password for the user</param>
        /// <returns>True if login successful</returns>
        public bool Login(string url, string username, string password) {
            if (client.LoggedIn) {
                client.LogOut();
            }
            request = null;
            response = null;
            part = null;
            client.Settings.UserName = username;
            client.Settings.Password = password;
            client.LogIn(url);
            return client.LoggedIn;
        }

        /// <summary>
        /// Returns the additional parts of the login response
        /// </summary>
        /// <remarks>
        /// Can be used to display login message text
        /// </remarks>
        public string LoginText {
            get { return client.LoginText; }
        }

        /// <summary>
        /// Returns information from the login response
        /// </summary>
        /// <param name="InfoName">Name of the information field</param>
        /// <remarks>
        /// BalanceDue - amount of money owed
        /// MemberName - display name of the account
        /// Broker[i] - name of broker for account
        /// Broker[i]:Address - address of broker for account
        /// </remarks>
        public string LoginInfo(string InfoName) {
            AssertLoggedIn();
            return client.LoginInfo(InfoName);
        }

        /// <summary>
        /// Log out of the RETS server
        /// </summary>
        /// <remarks>
        /// If there is HTTP session cookies in use for this connection,
        /// this will cause the server to clean them up.
        /// </remarks>
        public void Logout() {
            client.LogOut();
        }

        /// <summary>
        /// Returns the number of different requests available
        /// </summary>
        public int TransactionCount {
            get {
                AssertLoggedIn();
                return client.TransactionCount;
            }
        }

        /// <summary>
        /// Returns the name of the transaction at the given index
        /// </summary>
        /// <param name="index">The index of the transaction</param>
        public string TransactionName(int index) {
            AssertLoggedIn();
            return client.Transaction(index).Name;
        }

        /// <summary>
        /// Set the request to make for a transaction
        /// </summary>
        /// <param name="index">The name or index of the transaction to select</param>
        public void SelectTransaction(object index) {
            AssertLoggedIn();
            request = null;
            response = null;
            if (index is int) {
                request = client.Request((int)index);
            } else if (index is string) {
                request = client.Request(client.Transaction((string)index));
            } else {
                throw new RetsClientException("Index must be integer or string");
            }
            if (request == null) {
                throw new RetsClientException("No such transaction");
            }
            request.StrictUrlEncoding = false;
        }

        /// <summary>
        /// Returns the name of the transaction selected
        /// </summary>
        public string SelectedTransaction {
            get {
                AssertRequestReady();
                return request.Transaction.Name;
            }
        }


        /// <summary>
        /// Identifies the value to pass for a query parameter
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <returns></returns>
        public bool SetParameter(string parameterName, string value) {
            AssertRequestReady();
            request[parameterName] = value;
            return true;
        }

        /// <summary>
        /// Set the encoded parameters of the transaction
        /// </summary>
        public string Parameters {
            get {
                AssertRequestReady();
                return request.Parameters;
            }
            set {
                AssertRequestReady();
                request.Parameters = value;
            }
        }

        /// <summary>
        /// Initiate the transaction
        /// </summary>
        /// <returns>True if webservice OK, False if selected URL is bad</returns>
        public bool Run() {
            AssertRequestReady();
            response = request.GetResponseStream();
            if (response != null) {
                ShowStatus("HTTP Status: (" + HttpStatusCode.ToString() + ") " + HttpStatusDescription);
            }
            return response != null;
        }

        /// <summary>
        /// Returns the HTTP response code for the transaction
        /// </summary>
        public int HttpStatusCode {
            get {
                AssertResponseReady();
                return response.HttpStatusCode;
            }
        }

        /// <summary>
        /// Returns the HTTP response description for the transaction
        /// </summary>
        public string HttpStatusDescription {
            get {
                AssertResponseReady();
                return response.HttpStatusDescription;
            }
        }

        /// <summary>
        /// Returns the error text from the HTTP request if any
        /// </summary>
        public string ResponseError {
            get {
                AssertRequestReady();
                if (request.ResponseError != null) {
                    return request.ResponseError.Message;
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the RETS reply code from the request
        /// </summary>
        public int RetsStatusCode {
            get {
                AssertRequestReady();
                int code = -1;
                if (response != null) {
                    Int32.TryParse(response.ReplyCode, out code);
                }
                return code;
            }
        }

        /// <summary>
        /// Returns the RETS reply text from the request
        /// </summary>
        public string RetsStatusText {
            get {
                AssertRequestReady();
                if (response != null) {
                    return response.ReplyText;
                }
                return "";
            }
        }

        /// <summary>
        /// Reads bytes from the response stream
        /// </summary>
        /// <param name="buffer">Buffer where to store the bytes</param>
        /// <param name="offset">The offset in the buffer to start storing</param>
        /// <param name="length">The number of bytes to read</param>
        /// <returns>Number of bytes actually read</returns>
        public int Read(byte[] buffer, int offset, int length) {
            AssertResponseReady();
            return response.Read(buffer, offset, length);
        }

        /// <summary>
        /// Reads a single line from the response stream (for COMPACT output only)
        /// </summary>
        /// <returns>Line read</returns>
        public string ReadLine() {
            AssertResponseReady();
            return response.ReadLine();
        }

        /// <summary>
        /// Reads a single line from the response stream (for COMPACT output only)
        /// </summary>
        /// <returns>Line read</returns>
        /// <remarks>
        /// Does leading and trailing tabs removal along with de-quoting any
        /// elements and removing any entity references.
        /// </remarks>
        public string ReadCompactLine() {
            AssertRequestReady();
            return response.ReadCompactLine();
        }

        /// <summary>
        /// Saves all the bytes in the response response to the given file.
        /// </summary>
        /// <param name="filename">The file where the data should be stored</param>
        public void SaveResponse(string filename) {
            filename = Path.Combine(@"C:\", filename);  // Put it on drive C if drive is omitted
            Directory.CreateDirectory(filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar)));
            using (Stream fos = File.Create(filename)) {
                byte[] buffer = new byte[1000];
                int bytes;
                while ((bytes = Read(buffer, 0, buffer.Length)) > 0) {
                    fos.Write(buffer, 0, bytes);
                }
            }
        }

        /// <summary>
        /// Returns the entire response as a sting
        /// </summary>
        public string ResponseText {
            get {
                AssertRequestReady();
                return response.Encoding.GetString(ResponseData);
            }
        }

        /// <summary>
        /// Returns the entire response as a byte array
        /// </summary>
        public byte[] ResponseData {
            get {
                AssertResponseReady();
                using (MemoryStream stream = new MemoryStream()) {
                    byte[] buffer = new byte[1000];
                    int bytes;
                    while ((bytes = Read(buffer, 0, buffer.Length)) > 0) {
                        stream.Write(buffer, 0, bytes);
                    }
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the number of bytes which have been read from the response so far.
        /// </summary>
        /// <returns></returns>
        public int BytesRead {
            get {
                if (response == null) {
                    return 0;
                }
                return response.BytesRead;
            }
        }

        /// <summary>
        /// Returns a boolean indicating if the response to a request is MULTIPART.
        /// </summary>
        /// <remarks>
        /// This uses the format hint from the response or does a single byte read
        /// to determine the type of response.
        /// </remarks>
        public bool IsMultipart {
            get {
                AssertRequestReady();
                return response.Format == RetsResponseStream.Formats.MULTIPART;
            }
        }

        /// <summary>
        /// Positions the client at the next part.  Reads header information
        /// </summary>
        /// <returns>True if another part is available</returns>
        public bool NextPart() {
            AssertResponseReady();
            part = response.GetNextPart();
            return part != null;
        }

        /// <summary>
        /// Returns the bytes of the part
        /// </summary>
        public byte[] PartBody {
            get {
                AssertPartReady();
                return part.Body;
            }
        }

        /// <summary>
        /// Store a response (single or multipart) to the current selected part
        /// to a file.
        /// </summary>
        /// <param name="FileNameFormat">Format string for pictures (like "C:\Pictures\Zillow\{id}-{index}.jpg"
        /// </param>
        /// <param name="fieldData">The field name (or meta name) followed by values to check for in a field
        /// in the 2D array.  For example: fieldData[0][0] = "MLNumber"; fieldData[0][1] = "33422003"; 
        /// fieldData[0][2] = "2100987";  "{field:MLNumber}" will be replaced by the value of "33422003" if
        /// that value is in the list provided in the third parameter.
        /// </param>
        /// <returns>False on failure</returns>
        public bool SavePart(string FileNameFormat, string[][] fieldData) {
            AssertPartReady();
            if (PartHeader("Content-type").IndexOf("/xml") > 0) {
                // Part is an XML doc.  See if it is an error
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Encoding.ASCII.GetString(PartBody));
                XmlElement el = doc.DocumentElement;
                if (el.Name == "RETS") {
                    string replycode = el.Attributes["ReplyCode"].Value;
                    if (replycode != "0") {  // this is an error, don't save it
                        return false;
                    }
                }
            }
            string filename = MultipartPart.GetFilenameEx(FileNameFormat,
                           PartHeader("Content-ID"), PartHeader("Object-ID"),
                           PartHeader("Content-type"), fieldData);
            Directory.CreateDirectory(filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar)));
            using (Stream fos = File.Create(filename)) {
                fos.Write(PartBody, 0, PartBody.Length);
            }
            return true;
        }

        /// <summary>
        /// Store a response (single or multipart) to the current selected part
        /// to a file.
        /// </summary>
        /// <param name="FileNameFormat">Format string for pictures (like "C:\Pictures\Zillow\{id}-{index}.jpg"
        /// </param>
        /// <param name="fieldData">The field name (or meta name) followed by values to check for in a field
        /// in the 2D array.  For example: fieldData[0][0] = "MLNumber"; fieldData[0][1] = "33422003"; 
        /// fieldData[0][2] = "2100987";  "{field:MLNumber}" will be replaced by the value of "33422003" if
        /// that value is in the list provided in the third parameter.
        /// </param>
        /// <returns>False on failure</returns>
        public bool SaveAsPart(string FileNameFormat, string[][] fieldData) {
            AssertResponseReady();
            XmlDocument doc = null;
            if (HttpHeaderValue("Content-type").IndexOf("/xml") > 0) {
                // Part is an XML doc.  See if it is an error
                doc = new XmlDocument();
                doc.Load(response);
                XmlElement el = doc.DocumentElement;
                if (el.Name == "RETS" && el.Attributes["ReplyCode"].Value != "0") {
                    return false;
                }
            }
            string filename = MultipartPart.GetFilenameEx(FileNameFormat,
                           HttpHeaderValue("Content-ID"), HttpHeaderValue("Object-ID"),
                           HttpHeaderValue("Content-type"), fieldData);
            Directory.CreateDirectory(filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar)));
            if (doc != null) {
                doc.Save(filename);
            } else {
                using (FileStream fos = File.Create(filename)) {
                    byte[] buffer = response.ReadAllBytes();
                    fos.Write(buffer, 0, buffer.Length);
                }
            }
            return true;
        }

        /// <summary>
        /// Saves all the object parts from the current response
        /// </summary>
        /// <param name="FileNameFormat">Format string for pictures (like "C:\Pictures\Zillow\{id}-{index}.jpg"
        /// </param>
        /// <param name="fieldData">The field name (or meta name) followed by values to check for in a field
        /// in the 2D array.  For example: fieldData[0][0] = "MLNumber"; fieldData[0][1] = "33422003"; 
        /// fieldData[0][2] = "2100987";  "{field:MLNumber}" will be replaced by the value of "33422003" if
        /// that value is in the list provided in the third parameter.
        /// </param>
        /// <returns>Number of objects saved</returns>
        public int SaveAllParts(string FileNameFormat, string[][] fieldData) {
            int count = 0;
            while (NextPart()) {
                if (SavePart(FileNameFormat, fieldData)) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the part headers for the current part
        /// </summary>
        public string PartHeaders {
            get {
                AssertPartReady();
                return part.Headers.ToString();
            }
        }

        /// <summary>
        /// Returns a specific part header
        /// </summary>
        /// <param name="name">The header name to retrieve</param>
        /// <returns>Empty string if the header is not specified</returns>
        public string PartHeader(string name) {
            AssertPartReady();
            return part.Headers[name];
        }

        /// <summary>
        /// Return the name of a particular part header
        /// </summary>
        /// <param name="index">the index of the header to retieve</param>
        /// <returns>This is a zero-based count</returns>
        public string PartHeaderName(int index) {
            AssertPartReady();
            return part.Headers.Keys[index];
        }

        /// <summary>
        /// Replace the field tokens in a Filename format and return the value
        /// </summary>
        /// <param name="FileNameFormat"></param>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        /// <remarks>
        /// This does not replace meta items
        /// </remarks>
        public string GetFilename(string FileNameFormat, string id, string index, string type) {
            return MultipartPart.GetFilename(FileNameFormat, id, index, type);
        }

        /// <summary>
        /// Returns the filename of the part
        /// </summary>
        /// <param name="FileNameFormat">Format string for pictures (like "C:\Pictures\Zillow\{id}-{index}.jpg"
        /// </param>
        /// <returns></returns>
        /// <remarks>
        /// Calls PartFolder.GetFilename using the Content-ID, Object-ID and Content-type headers as
        /// input
        /// </remarks>
        public string PartFilename(string FileNameFormat) {
            AssertPartReady();
            return MultipartPart.GetFilename(FileNameFormat,
                           PartHeader("Content-ID"), PartHeader("Object-ID"), PartHeader("Content-type"));
        }

        /// <summary>
        /// Sets up the compact search request to run (without getting response)
        /// </summary>
        /// <param name="Resource">The name of the resource to select</param>
        /// <param name="Class">The information class within the resource to query</param>
        /// <param name="Query">The required portion of the query</param>
        /// <param name="Select">The fields to select, comma-delimited</param>
        /// <param name="Limit">The maximum number of records to return from the server</param>
        /// <returns>True if the result worked</returns>
        public bool StartCompactSearch(string Resource, string Class, string Query, string Select, int Limit) {
            AssertLoggedIn();
            SelectTransaction("Search");
            request["SearchType"] = Resource;
            request["Class"] = Class;
            request["Query"] = Query;
            if (Client.RetsVersion == "RETS/1.0") {
                request["QueryType"] = "DMQL";
            } else {
                request["QueryType"] = "DMQL2";  // hope this is a RETS 1.7! client
            }
            request["Select"] = Select;
            request["Limit"] = Limit.ToString();
            request["Count"] = "0";
            request["Format"] = "COMPACT";
            return Run();
        }

        /// <summary>
        /// Execute a query and store results in COMPACT format and return the results
        /// </summary>
        /// <param name="Resource">The name of the resource to select</param>
        /// <param name="Class">The information class within the resource to query</param>
        /// <param name="Query">The required portion of the query</param>
        /// <param name="Select">The fields to select, comma-delimited</param>
        /// <param name="Limit">The maximum number of records to return from the server</param>
        /// <returns>Results as tab-delimited searches</returns>
        public string CompactSearch(string Resource, string Class, string Query, string Select, int Limit) {
            if (!StartCompactSearch(Resource, Class, Query, Select, Limit)) {
                throw RetsError;
            }
            StringWriter writer = new StringWriter();
            if (StreamCompactSearch(writer, Select)) {
                writer.Close();
                return writer.ToString();
            }
            throw new RetsClientException("Unable to collect the compact data");
        }

        /// <summary>
        /// Execute a query and place results in a file in COMPACT format
        /// </summary>
        /// <param name="FileName">File to store the output from the request</param>
        /// <param name="Resource">The name of the resource to select</param>
        /// <param name="Class">The information class within the resource to query</param>
        /// <param name="Query">The required portion of the query</param>
        /// <param name="Select">The fields to select, comma-delimited</param>
        /// <param name="Limit">The maximum number of records to return from the server</param>
        /// <returns>False if the search could not be started</returns>
        public bool SaveCompactSearch(string FileName, string Resource, string Class, string Query, string Select, int Limit) {
            if (!StartCompactSearch(Resource, Class, Query, Select, Limit)) {
                return false;
            }
            FileName = Path.Combine(@"C:\", FileName);  // Put it on drive C if drive is omitted
            Directory.CreateDirectory(FileName.Substring(0, FileName.LastIndexOf(Path.DirectorySeparatorChar)));
            using (StreamWriter writer = File.CreateText(FileName)) {
                return StreamCompactSearch(writer, Select);
            }
        }

        /// <summary>
        /// Run a GetMetadata request asking for the results in COMPACT format.
        /// </summary>
        /// <param name="Type">The type of metadata to select</param>
        /// <param name="Id">The id within that metadata type</param>
        /// <returns>Tab-delimited list of standard/s-name, system name, long name, short name
        /// in that order which conform to RETS guidelines.</returns>
        public string CompactMetadata(string Type, string Id) {
            AssertLoggedIn();
            if (!Type.StartsWith("METADATA-", StringComparison.OrdinalIgnoreCase)) {
                Type = "METADATA-" + Type;
            }
            if (Id.IndexOf("*") >= 0) {
                throw new RetsClientException("CompactMetadata method does not allow for asterisk in the ID parameter.");
            }
            if (Id.EndsWith(":0") && (String.Compare(Type, "METADATA-SYSTEM", true) != 0)) {
                throw new RetsClientException("CompactMetadata method does not allow for zero in the ID parameter.");
            }
            SelectTransaction("GetMetadata");
            request["Type"] = Type;
            request["ID"] = Id;
            request["Format"] = "COMPACT";
            if (!String.IsNullOrEmpty(client.PayloadName)) {
                request["StandardNames"] = client.PayloadName;
            }
            if (!Run()) {
                return null;
            }
            if (RetsStatusCode == 0) {
                StringBuilder sb = new StringBuilder();
                string delimiter = "\t";
                string line;
                while (null != (line = response.ReadCompactLine())) {
                    string type = CompactLineType(line, delimiter);
                    if (type == "COLUMNS") {
                        sb.AppendLine(StripCompactLine(line, delimiter, 0));
                    } else if (type == "DATA") {
                        sb.AppendLine(StripCompactLine(line, delimiter, 0));
                    }
                }
                return sb.ToString();
            } else {
                throw RetsError;
            }
        }

        /// <summary>
        /// Issue a RETS GetObject transaction retrieving object contents
        /// </summary>
        /// <param name="FileNameFormat">Format of filename to use to save the file</param>
        /// <param name="Resource">The resource to query</param>
        /// <param name="Type">The type of object to retrieve</param>
        /// <param name="IDs">The object IDs to retrieve</param>
        /// <param name="fieldData">The field name (or meta name) followed by values to check for in a field
        /// in the 2D array.  For example: fieldData[0][0] = "MLNumber"; fieldData[0][1] = "33422003"; 
        /// fieldData[0][2] = "2100987";  "{field:MLNumber}" would have the value "33422003" for RecordID.
        /// If all fields are empty, they are treated as not being there.  Pass in a null if no field data
        /// is available.
        /// </param>
        /// <returns>Count of objects saved.  If -1, error contacting server</returns>
        public int GetObjects(string FileNameFormat, string Resource, string Type, string IDs, string[][] fieldData) {
            AssertLoggedIn();
            SelectTransaction("GetObject");
            request["Type"] = Type;
            request["Resource"] = Resource;
            request["ID"] = IDs;
            this.client.AdditionalHeaders["Accept"] = "*/*";
            if (!Run()) {
                return -1;
            }
            if (response.Format == RetsResponseStream.Formats.MULTIPART) {
                response.GetNextPart(); // web server weirdness returns nothing here
                return SaveAllParts(FileNameFormat, fieldData);
            } else {
                if (SaveAsPart(FileNameFormat, fieldData)) {
                    return 1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Issue a RETS GetObject transaction retrieving location of objects
        /// </summary>
        /// <param name="Resource">The resource to query</param>
        /// <param name="Type">The type of object to retrieve</param>
        /// <param name="IDs">The object IDs to retrieve</param>
        /// <returns>List of object locations.  If null, error contacting server</returns>
        public List<MediaLocationInfo> GetObjectLocations(string Resource, string Type, string IDs) {
            AssertLoggedIn();
            SelectTransaction("GetObject");
            request["Type"] = Type;
            request["Resource"] = Resource;
            request["ID"] = IDs;
            request["Location"] = "1";
            this.client.AdditionalHeaders["Accept"] = "*/*";
            if (!Run()) {
                return null;
            }

            List<MediaLocationInfo> info = new List<MediaLocationInfo>();

            if (response.Format == RetsResponseStream.Formats.MULTIPART) {
                response.GetNextPart(); // web server weirdness returns nothing here

                MultipartPart part;
                while ((part = response.GetNextPart()) != null) {
                    info.Add(new MediaLocationInfo(Type, part.Headers));
                }
            } else if (response.Format == RetsResponseStream.Formats.NONE) {
                response.ReadToEnd();
                switch (response.ReplyCode) {
                    case "20403":
                        // no objects found
                        break;
                    case "0":
                        info.Add(new MediaLocationInfo(Type, response.HttpResponse.Headers));
                        break;
                    default:
                        throw RetsError;
                }
            } else {
                info.Add(new MediaLocationInfo(Type, response.HttpResponse.Headers));
            }

            return info;
        }

        /// <summary>
        /// Issue a RETS Search and retrieve the objects of the records found with GetObject
        /// </summary>
        /// <param name="Resource">The resource to query</param>
        /// <param name="Class">The class to query</param>
        /// <param name="Type">The type of object to retrieve</param>
        /// <param name="Query">The RETS query to apply</param>
        /// <param name="KeyField">The field in the RETS server that is the Object ID (eg: "ML_NUM")</param>
        /// <param name="Limit">Limit results to this</param>
        /// <returns>Count of objects saved</returns>
        public int SearchForObjects(string FileNameFormat, string Resource, string Class,
                            string Type, string Query, string KeyField, int Limit) {
            string ids_index = ":0";
            if (FileNameFormat.IndexOf("{index}") > 0) {
                ids_index = ":*";
            }
            int count = 0;
            if (!StartCompactSearch(Resource, Class, Query, KeyField, Limit)) {
                throw RetsError;
            }
            StringBuilder sb = new StringBuilder();
            RetsResponseStream searchResponse = response;
            string line;
            while (null != (line = searchResponse.ReadCompactLine())) {
                if (CompactLineType(line, "\t") == "DATA") {
                    sb.Append(",").Append(StripCompactLine(line, "\t", -1)).Append(ids_index);
                }
                if (sb.Length > 1024) {
                    count += GetObjects(FileNameFormat, Resource, Type, sb.ToString().Substring(1), null);
                    sb = new StringBuilder();
                }
            }
            if (sb.Length > 1) {
                count += GetObjects(FileNameFormat, Resource, Type, sb.ToString().Substring(1), null);
            }
            return count;
        }

        /// <summary>
        /// This method determines the line type for COMPACT responses.
        /// </summary>
        /// <param name="line">The line from the RETS transaction</param>
        /// <param name="delimiter">The delimiter character(s) used</param>
        /// <returns>One of the following: "COLUMNS", "DATA", "DELIMITER", or "INVALID"</returns>
        public string CompactLineType(string line, string delimiter) {
            return RetsResponseStream.CompactLineType(line, delimiter);
        }

        /// <summary>
        /// Strips off the tabs and quotes for a line and returns a tab-delimited line.
        /// </summary>
        /// <param name="line">A line starting with COLUMNS or DATA in COMPACT format</param>
        /// <param name="delimiter">The delimiter (ignored for COMPACT, needed for COMPACT-DECODED)</param>
        /// <param name="returnType">1 or 2 to strip of first 1 or 2 delimiters instead of default
        /// which is 0 - stripping off the type and starting TAB.</param>
        /// <returns>A cleaned up RETS response with <TAB> as the delimiter</returns>
        public string StripCompactLine(string line, string delimiter, int returnType) {
            return RetsResponseStream.StripCompactLine(line, delimiter, returnType);
        }

        /// <summary>
        /// Translate a COMPACT line by doing newline/tab/entity reference-removal
        /// </summary>
        /// <param name="line">Response line to translate</param>
        /// <param name="translation">
        /// 0 = CLEAN, 1 = CSV, 2 = PRETTY-PRINT
        /// </param>
        /// <returns>Translated response</returns>
        public string TranslateCompactLine(string line, int translation) {
            return TranslateStrippedLine(StripCompactLine(line, "\t", 0), translation);
        }

        /// <summary>
        /// Translates a stripped down line into one compatible with other standards
        /// </summary>
        /// <param name="line">A tab-delimited line</param>
        /// <param name="translation">
        /// 0 = CLEAN, 1 = CSV, 2 = PRETTY-PRINT
        /// </param>
        /// <returns>The converted output</returns>
        public string TranslateStrippedLine(string line, int translation) {
            if (line == null) {
                return "";
            }
            string[] fields = line.Split(new char[] { '\t' });
            // Remove any entity references
            for (int i = 0; i < fields.Length; i++) {
                string s = fields[i];
                if (s.IndexOf('&') > -1) {
                    try {
                        Regex re = new Regex("&#\\d+\\;");
                        Match m;
                        while ((m = re.Match(s)).Success) {
                            string num = m.Value.Substring(2, m.Length - 3);
                            s = s.Substring(0, m.Index) + ((char)int.Parse(num)).ToString() +
                                s.Substring(m.Index + m.Length);
                        }
                        re = new Regex("&#x[0-9a-fA-F]+\\;");
                        while ((m = re.Match(s)).Success) {
                            string num = m.Value.Substring(3, m.Length - 4);
                            s = s.Substring(0, m.Index) + ((char)int.Parse(num, NumberStyles.HexNumber)).ToString() +
                                s.Substring(m.Index + m.Length);
                        }
                    }
                    catch (Exception) { }
                }
                fields[i] = s;
            }
            if (translation == 0) { // Clean the whitespace
                for (int i = 0; i < fields.Length; i++) {
                    fields[i] = fields[i].Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
                }
                return String.Join("\t", fields);
            } else if (translation == 1) {  // it is a CSV
                for (int i = 0; i < fields.Length; i++) {
                    string f = fields[i];
                    if (f.Length > 0) { // examine it to see if "'s should be applied
                        if (((f.IndexOfAny(csvKeys) >= 0)) || Char.IsWhiteSpace(f[0]) ||
                                Char.IsWhiteSpace(f[f.Length - 1])) {
                            fields[i] = '\"' + f.Replace("\"", "\"\"") + '\"';
                        }
                    }
                }
                return String.Join(",", fields);
            } else if (translation == 2) {
                for (int i = 0; i < fields.Length; i++) {
                    fields[i] = fields[i].Replace("\r", " ").Replace("\n", " ").Replace("|", "\\");
                }
                return String.Join("|", fields);
            } else {
                return String.Join("\t", fields);
            }
        }

        /// <summary>
        /// Create a text file at the given location
        /// </summary>
        /// <param name="path">Path of file to create</param>
        /// <param name="ifExists">0 = fail, 1 = overwrite, 2 = use existing, 3 = rename</param>
        /// <returns>Empty string on failure or path to file after it is created</returns>
        public static string CreateTextFile(string path, int ifExists) {
            try {
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                switch (ifExists) {
                    case 0:
                        if (File.Exists(path)) {
                            return "";
                        } else {
                            using (StreamWriter stream = File.CreateText(path)) {
                                return path;
                            }
                        }
                    case 1: // file may fail to create if not available
                        using (StreamWriter stream = File.CreateText(path)) {
                            return path;
                        }
                    case 2: // use existing, create if none exist
                        if (!File.Exists(path)) {
                            using (StreamWriter stream = File.CreateText(path)) {
                            }
                        }
                        return path;
                    case 3: { // try using the selected name but rename if that fails
                            try {
                                if (!File.Exists(path)) {
                                    using (StreamWriter stream = File.CreateText(path)) {
                                        return path;
                                    }
                                }
                            } catch (Exception) { // some problem occurred with the name (weird characters?)
                            }
                            string patt = String.Format("{0}\\{1}{{0}}{2}",
                                Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path),
                                Path.GetExtension(path));
                            for (int i = 1; i < 1000; i++) {
                                path = String.Format(patt, i);
                                try {
                                    if (!File.Exists(path)) {
                                        using (StreamWriter stream = File.CreateText(path)) {
                                            return path;
                                        }
                                    }
                                }
                                catch (Exception) {
                                }
                            }
                            return "";
                        }
                    default:
                        return "";
                }
            }
            catch (Exception) {
            }
            return "";
        }

        /// <summary>
        /// Returns the number of headers in the HTTP response
        /// </summary>
        public int HttpHeaderCount {
            get { return client.ResponseHeaders.Count; }
        }

        /// <summary>
        /// Returns the name of a specific HTTP response header
        /// </summary>
        /// <param name="index">Zero-based index of the request</param>
        /// <returns>The header name</returns>
        public string HttpHeaderName(int index) {
            if (index == 0) {
                return "Verze 2";  // Avoid issue by filling in for index 0
            } else {
                return client.ResponseHeaders.Keys[index];
            }
        }

        /// <summary>
        /// Returns the value of a specific HTTP response header
        /// </summary>
        /// <param name="headerName">Name of the header</param>
        /// <returns>The header value</returns>
        public string HttpHeaderValue(string headerName) {
            return client.ResponseHeaders[headerName];
        }
        #endregion

        /// <summary>
        /// Enable or disable logging based on the LogFileName value
        /// </summary>
        protected void SetLogging() {
            if (logfilename.Length == 0) {
                client.Status = null;
            } else {
                client.Status = this;
            }
        }

        /// <summary>
        /// Writes a response to a specified file
        /// </summary>
        /// <param name="writer">Where to write the data</param>
        /// <param name="Select">The Select parameter used for the query</param>
        /// <returns>Always true</returns>
        protected bool StreamCompactSearch(TextWriter writer, string Select) {
            string line;
            bool wroteheader = false;
            while (null != (line = response.ReadCompactLine())) {
                switch (CompactLineType(line, "\t")) {
                    case "COLUMNS":
                        // Servers may send back different column capitalization than what we request 
                        if (wroteheader) {
                            writer.WriteLine();
                        }
                        writer.WriteLine(StripCompactLine(line, "\t", -1));
                        wroteheader = true;
                        break;
                    case "DATA":
                        if (!wroteheader) {
                            writer.WriteLine(Select.Replace(',', '\t'));
                        }
                        wroteheader = true;
                        writer.WriteLine(StripCompactLine(line, "\t", -1));
                        break;
                }
            }
            if (!wroteheader) {
                writer.WriteLine(Select.Replace(',', '\t'));
            }
            return true;
        }

        private void AssertLoggedIn() {
            if (!client.LoggedIn) {
                throw new RetsClientException("Not logged in");
            }
        }

        private void AssertRequestReady() {
            AssertLoggedIn();
            if (request == null) {
                throw new RetsClientException("No transaction selected");
            }
        }

        private void AssertResponseReady() {
            AssertRequestReady();
            if (response == null) {
                throw new RetsClientException("Response is not available yet");
            }
        }

        private void AssertPartReady() {
            AssertResponseReady();
            if (part == null) {
                throw new RetsClientException("No part is available");
            }
        }

        /// <summary>
        /// Create an exception containing the RetsStatusCode and RetsStatusText from the request
        /// </summary>
        private Exception RetsError {
            get {
                return new RetsClientException(string.Format("RETS error {0}: {1}",
                                RetsStatusCode, RetsStatusText));
            }
        }

        // Client doesn't do anything because webservice only needs user name and password
        private class ClientSettings : IRetsClientSettings, IHttpClientSettings {
            /// <summary>
            /// Create this class with no values set
            /// </summary>
            public ClientSettings() { }

            /// <summary>
            /// Create this class with known username and password
            /// </summary>
            /// <param name="userName">Username to use</param>
            /// <param name="password">Password to use</param>
            public ClientSettings(string userName, string password) {
                this.UserName = userName;
                this.Password = password;
            }

            /// <summary>
            /// Return the user agent name
            /// </summary>
            public string UserAgent { get; set; } = "LV RETS Client";
            // If user wants to, they could change the settings below and it would be portable
            // across other implementations
            /// <summary>
            /// Return the user agent password
            /// </summary>
            public string UserAgentPassword { get; set;  } = "";

            /// <summary>
            /// Return the username to use for HTTP Authentication
            /// </summary>
            public string UserName { get; set; }

            /// <summary>
            /// Return the password to use for HTTP Authentication
            /// </summary>
            public string Password { get; set; }

            /// <summary>
            /// Return the authentication type to use in the request
            /// </summary>
            public AuthenticationTypes AuthType { get; set; }

            /// <summary>
            /// Return the default OAuth discovery URL for this client
            /// </summary>
            /// <remarks>
            /// Not applicable in this implementation
            /// </remarks>
            public string OAuthUrl { get; set; }

            /// <summary>
            /// Return the default OAuth scope for this client
            /// </summary>
            /// <remarks>
            /// Not applicable in this implementation
            /// </remarks>
            public string OAuthScope { get; set; }

            /// <summary>
            /// Detect if we can use showDialog.  
            /// </summary>
            /// <remarks>
            /// Not applicable
            /// </remarks>
            public bool CanShowDialog {
                get { return false; }
                set {}
            }

            /// <summary>
            /// Implementation of the ShowDialog method.  This is a no-op in this example.
            /// </summary>
            /// <remarks>
            /// Returns that no credentials were provided
            /// </remarks>
            public bool ShowDialog(IHttpRequest request, WebException ex) {
                return false;
            }

            /// <summary>
            /// Detect if we prefer using POST over GET.  Defaults to GET.
            /// </summary>
            public bool PreferPost { get; set; }
        }
    }
}
