/*
 * Stores usage audit records on local disk and later reads them back as one AuditData. Each record
 * type (status, user, and task with nested searches) is a dictionary from a column enum to a
 * string. Its columns are filtered at construction through AppUser.Current.IsAuditing. Records are
 * written by AuditDataSerializer in a length-prefixed binary layout that brackets each block with
 * a count or marker, so a misaligned read throws. AuditDataSerializer holds a machine-wide named
 * mutex from construction until Dispose, which serializes every read-modify-write across
 * processes. Auditor keeps stat.dat, user.dat and task.dat in one folder, merges or appends new
 * records, and moves the files into an hour-stamped backup folder.
 */
using Zendavan.Rets.UserAuth;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;


namespace Zendavan.Rets.Connector.Audit
{
    /// <summary>
    /// Everything read from one storage or backup folder: the status record, then every user record
    /// and every task record in file order. GetFullData fills it.
    /// </summary>
    public class AuditData
    {
        internal StatusData Status;
        internal List<UserData> User = new List<UserData>();
        internal List<TaskData> Task = new List<TaskData>();
    }

    /// <summary>
    /// Base for each record type. Keys are a column enum and values are the formatted strings from
    /// Column&lt;T&gt;. Category is fixed from T so that IsAuditing can be asked per category and
    /// per column.
    /// </summary>
    public class AuditDataDictionary<T> : Dictionary<T, string>
        where T : IConvertible
    {

        /// <summary>
        /// A constructor for cast classes
        /// </summary>
        protected AuditDataDictionary()
        {
            // Category has to be set before any Set call, which is why the column constructor
            // chains to this one.
            SetCategory(typeof(T));
        }

        /// <summary>
        /// A constructor for cast base class
        /// </summary>
        /// <param name="columns">Columns, allowed for the generated class</param>
        protected AuditDataDictionary(params Column<T>[] columns)
            : this()
        {
            // Columns whose auditing is off are dropped here, so a record can hold fewer entries
            // than were passed in.
            foreach (Column<T> col in columns)
            {
                Set(col);
            }
        }

        /// <summary>
        /// Deserializes the contents of the structure
        /// </summary>
        /// <param name="s">Serializer, with the pointer at the beginning of the structure</param>
        protected void Deserialize(AuditDataSerializer s)
        {
            // Entries are added with Dictionary.Add, so the deserializing constructors start from
            // an empty dictionary. This path does not consult IsAuditing.
            s.DeserializeDict(this);
        }



        /// <summary>
        /// Serializes the entire structure
        /// </summary>
        /// <param name="s"></param>
        public virtual void Serialize(AuditDataSerializer s)
        {
            // Derived classes write their own header fields first and then call this, matching the
            // order in which their deserializing constructors read.
            s.SerializeDict(this);
        }

        /// <summary>
        /// Maps the column enum type to the category number passed to IsAuditing: StatusColumn 0,
        /// UserColumn 1, TaskColumn 2, SearchColumn 3, and -1 for null or any other type.
        /// </summary>
        private void SetCategory(Type type)
        {
            if (type == null)
            {
                Category = -1;
            }
            else
            {
                if (type == typeof(StatusColumn))
                {
                    Category = 0;
                }
                else if (type == typeof(UserColumn))
                {
                    Category = 1;
                }
                else if (type == typeof(TaskColumn))
                {
                    Category = 2;
                }
                else if (type == typeof(SearchColumn))
                {
                    Category = 3;
                }
                else
                {
                    Category = -1;
                }
            }
        }

        public void Set(Column<T> c)
        {
            // Both the category and the key are converted to int for the query. A column is stored
            // only when the query returns true, and setting the same key twice keeps the later
            // value.
            if (AppUser.Current.IsAuditing((int)Convert.ChangeType(Category, typeof(int)), (int)Convert.ChangeType(c.Key, typeof(int))))
            {
                this[c.Key] = c.Value;
            }
        }

        /// <summary>
        /// Stays -1 until SetCategory runs; the private setter keeps it tied to T.
        /// </summary>
        public int Category { get; private set; } = -1;
    }

    /// <summary>
    /// One column/value pair, with the value already converted to the string form that is stored
    /// and serialized.
    /// </summary>
    public class Column<T>
        where T : IConvertible
    {
        public T Key { get; }
        public string Value { get; }

        public Column(T key, object value)
        {
            this.Key = key;
            // A null value leaves Value null. SerializeString writes that as its null marker and
            // reads it back as null, and returning here also skips the length check below.
            if (value == null)
            {
                return;
            }

            if (value is DateTime)
            {
                // Dates are converted to UTC and formatted with the invariant culture, so the text
                // does not depend on the local time zone or culture.
                this.Value = ((DateTime)value).ToUniversalTime().ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (value is bool)
            {
                // Booleans are stored as "1" or "0".
                this.Value = (bool)value ? "1" : "0";
            }
            else
            {
                this.Value = value.ToString();
            }

            // Caps stored text at 8000 characters: a 9000-character value keeps its first 7997
            // characters plus "...", exactly 8000. At most 3 UTF-8 bytes per UTF-16 character
            // gives at most 24000 bytes, under the 0x7fff limit in SerializeString.
            if (this.Value.Length > 8000)
            {
                this.Value = this.Value.Substring(0, 8000 - 3) + "...";
            }
        }
    }

    /// <summary>
    /// Status record of one audit period: the machine id plus the period's begin and end, stored
    /// ahead of the columns.
    /// </summary>
    public class StatusData : AuditDataDictionary<StatusColumn>
    {
        internal string MachineId;
        internal DateTime BeginDate;
        internal DateTime EndDate;

        /// <summary>
        /// A new period begins now and stays open-ended, with EndDate at DateTime.MaxValue, until
        /// Auditor.Backup closes it.
        /// </summary>
        public StatusData(params Column<StatusColumn>[] columns)
            : base(columns)
        {
            MachineId = AppUser.Current.MachineId;
            BeginDate = DateTime.Now;
            EndDate = DateTime.MaxValue;
        }

        /// <summary>
        /// Reads the fields in exactly the order Serialize writes them: machine id string, begin
        /// date, end date, then the column dictionary.
        /// </summary>
        public StatusData(AuditDataSerializer s)
        {
            MachineId = s.DeserializeString();
            BeginDate = s.DeserializeDate();
            EndDate = s.DeserializeDate();
            Deserialize(s);
        }

        public override void Serialize(AuditDataSerializer s)
        {
            s.SerializeString(MachineId);
            s.SerializeDate(BeginDate);
            s.SerializeDate(EndDate);
            base.Serialize(s);
        }
    }

    /// <summary>
    /// Per-user record. Key is the hash code of the user name, and only the hash is written to
    /// disk.
    /// </summary>
    public class UserData : AuditDataDictionary<UserColumn>
    {
        public int Key { get; }

        public UserData(string name, params Column<UserColumn>[] columns)
            : base(columns)
        {
            // Auditor.Add(UserData) matches stored records on this hash, not on the name.
            Key = name.GetHashCode();
        }

        public UserData(AuditDataSerializer s)
        {
            // The key is stored as decimal text and read back through int.Parse; a negative hash
            // is written with its minus sign.
            Key = int.Parse(s.DeserializeString());
            Deserialize(s);
        }

        public override void Serialize(AuditDataSerializer s)
        {
            s.SerializeString(Key.ToString());
            base.Serialize(s);
        }
    }

    /// <summary>
    /// Task record together with the searches run in it. Unlike the other records it is only
    /// appended to task.dat, never merged.
    /// </summary>
    public class TaskData : AuditDataDictionary<TaskColumn>
    {
        internal List<SearchData> Search = new List<SearchData>();

        public TaskData(params Column<TaskColumn>[] columns)
            : base(columns)
        {
        }

        public TaskData(AuditDataSerializer s)
            : base()
        {
            // Each task block opens with a fixed marker value. A mismatch means the stream is not
            // at the start of a task record, so reading stops before bytes are misread.
            if (s.DeserializeShort() != 205)
            {
                throw new ApplicationException("Task serialization error");
            }

            Deserialize(s);
            // The search count is written both before and after the searches, and the trailing
            // copy has to match the leading one.
            int n = s.DeserializeShort();
            for (int i = 0; i < n; i++)
            {
                Search.Add(new SearchData(s));
            }
            if (s.DeserializeShort() != n)
            {
                throw new ApplicationException("Task serialization error.");
            }
        }

        /// <summary>
        /// Layout: marker, column dictionary, search count as a short, each search, then the count
        /// again.
        /// </summary>
        public override void Serialize(AuditDataSerializer s)
        {
            s.SerializeShort(205);
            base.Serialize(s);
            s.SerializeShort(Search.Count);
            foreach (SearchData search in Search)
            {
                search.Serialize(s);
            }
            s.SerializeShort(Search.Count);
        }

        public void AddSearch(SearchData search)
        {
            Search.Add(search);
        }
    }

    /// <summary>
    /// Search record nested inside a task. It has no header of its own, only the column dictionary.
    /// </summary>
    public class SearchData : AuditDataDictionary<SearchColumn>
    {
        public SearchData(params Column<SearchColumn>[] columns)
            : base(columns)
        {
        }

        public SearchData(AuditDataSerializer s)
        {
            Deserialize(s);
        }
    }

    /// <summary>
    /// Binary reader and writer over one file at a time. It owns the machine-wide audit mutex from
    /// construction until Dispose, and one instance can switch between files while keeping the
    /// lock.
    /// </summary>
    public class AuditDataSerializer : IDisposable
    {
        private Stream stream;
        private Mutex synchro;
        /// <summary>
        /// The "Global\" prefix places the mutex in the machine-wide namespace, so processes in
        /// other sessions share it.
        /// </summary>
        private const string mtxName = @"Global\RetsConnectorAuditSynchro";

        /// <summary>
        /// Initialize the serializer.
        /// </summary>
        public AuditDataSerializer()
        {
            bool exists = false;
            bool mySecurity = false;

            // WaitHandleCannotBeOpenedException means no such mutex exists yet.
            // UnauthorizedAccessException means it exists but this account cannot open it with
            // default rights, so its permissions are changed below while synchro is still null.
            try
            {
                synchro = Mutex.OpenExisting(mtxName);
                exists = true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                exists = false;
            }
            catch (UnauthorizedAccessException)
            {
                exists = true;
                mySecurity = true;
            }

            if (!exists)
            {
                bool createdNew = false;

                // createdNew false means another process created the mutex between the
                // OpenExisting attempt and here. The returned handle is still used; only the
                // permission change is skipped.
                synchro = new Mutex(false/*don't take ownership*/, mtxName, out createdNew);
                if (createdNew)
                {
                    mySecurity = true;
                }
                else
                {
                    EventLog.WriteEntry("Rets Connector", "Unable to create Mutex", EventLogEntryType.Error);
                }
            }

            // Granting full control to Everyone lets processes running as other accounts open the
            // global mutex. Mono has no mutex access rules (reading them throws there): the mutex
            // is used as it is.
            if (mySecurity && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                try
                {
                    if (synchro == null)
                    {
                        // Reached only after access was denied. It requests just the rights needed
                        // to read and edit the mutex's access list.
                        synchro = Mutex.OpenExisting(mtxName, System.Security.AccessControl.MutexRights.ReadPermissions | System.Security.AccessControl.MutexRights.ChangePermissions);
                    }

                    System.Security.AccessControl.MutexSecurity sec = synchro.GetAccessControl();
                    System.Security.AccessControl.MutexAccessRule acl = new System.Security.AccessControl.MutexAccessRule(
                        new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                        System.Security.AccessControl.MutexRights.FullControl,
                        System.Security.AccessControl.AccessControlType.Allow);

                    sec.AddAccessRule(acl);
                    synchro.SetAccessControl(sec);

                    // When the mutex was opened rather than created, the handle is reopened with
                    // default rights so that WaitOne and ReleaseMutex can be used on it.
                    if (exists)
                    {
                        synchro.Close();
                        synchro = Mutex.OpenExisting(mtxName);
                    }

                    EventLog.WriteEntry("Rets Connector", "Mutex Permissions Set", EventLogEntryType.Information);
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry("Rets Connector", "Unable to set permissions on Mutex", EventLogEntryType.Error);
                    // A permission failure is rethrown as an AuditDataSerializerException, so the
                    // constructor fails before it waits for the lock.
                    throw new AuditDataSerializerException(ex.Message);
                }
            }



            // Blocks for up to 10 seconds. After that the mutex is owned by the calling thread, so
            // Dispose, which releases it, has to run on that same thread.
            if (!synchro.WaitOne(10000)/*wait up to 10 secs*/)
            {
                throw new AuditDataSerializerException("Cannot get access to the local audit storage");
            }
        }

        /// <summary>
        /// Takes the lock first and then opens the file. A failed open leaves the lock held and
        /// stream null: HasMoreData is false, and reads or writes throw from AssertStream.
        /// </summary>
        public AuditDataSerializer(string path, FileMode mode)
            : this()
        {
            SwitchStream(path, mode);
        }

        /// <summary>
        /// Flushes everything to HDD and releases lock on the previously opened file.
        /// It does not release the machine-wide mutex. Dispose() does that.
        /// </summary>
        public void CloseStream()
        {
            // stream is set to null after closing, so a second call, or a later Dispose, finds
            // nothing to close.
            if (stream != null)
            {
                stream.Close();
            }
            stream = null;
        }

        /// <summary>
        /// Attempts to open a new file.
        /// It does not release the previously opened file but closes it internally.
        /// Calling this method with FileMode.OpenOrCreate then Rewind() is a way to read data and then completely replace it (for Overwrite / Merge tasks).
        /// </summary>
        public bool SwitchStream(string path, FileMode mode)
        {
            try
            {
                // Any current file is closed first, even if opening the new one then fails, which
                // leaves the serializer with no stream.
                CloseStream();
                FileAccess access;

                // Write-only modes get Write, OpenOrCreate gets ReadWrite for the
                // read-then-rewrite pattern, and Open gets Read. Any other mode throws, and the
                // catch below turns that into a false return.
                switch (mode)
                {
                    case FileMode.Create:
                    case FileMode.CreateNew:
                    case FileMode.Truncate:
                    case FileMode.Append:
                        access = FileAccess.Write;
                        break;
                    case FileMode.OpenOrCreate:
                        access = FileAccess.ReadWrite;
                        break;
                    case FileMode.Open:
                        access = FileAccess.Read;
                        break;
                    default:
                        throw new ArgumentException("Illegal FileMode argument: " + mode.ToString(), "mode");
                }

                // Only FileMode.Open on a missing file is refused without an exception. Every
                // other mode creates the directory tree first so that the file can be created.
                if (File.Exists(path) || mode != FileMode.Open)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // FileShare.None keeps other handles off the file while this one is open, in
                    // addition to the mutex.
                    stream = File.Open(path, mode, access, FileShare.None);
                    return true;
                }
                else
                {
                    stream = null;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Errors are traced and reported as false instead of propagating, so callers only
                // learn whether a stream is open.
                CYLATRA.Utils.Diagnostics.Trace(GetType(), "Unable to open a local audit file. {0}", ex);
                stream = null;
                return false;
            }
        }

        private void AssertStream()
        {
            if (stream == null)
            {
                throw new AuditDataSerializerException("No stream is available for AuditData serialization");
            }
        }

        /// <summary>
        /// Tells whether all data in the stream/file has been read.
        /// Trying to read when this function says false will throw an exception.
        /// </summary>
        public bool HasMoreData
        {
            get
            {
                // False when there is no stream, so loops such as while (s.HasMoreData) run zero
                // times.
                return stream != null && stream.Position < stream.Length;
            }
        }

        /// <summary>
        /// Moves the internal stream pointer to the beginning of the file.
        /// Doesn't do anything if the stream cannot seek.
        /// </summary>
        /// <param name="clear">Set to true to clear the file so new data can be written on top</param>
        public bool Rewind(bool clear)
        {
            if (stream == null)
            {
                return false;
            }

            if (!stream.CanSeek)
            {
                return false;
            }

            // With clear, the file is truncated after seeking to the start, so the following
            // writes replace its whole contents instead of only overwriting its first bytes.
            stream.Seek(0, SeekOrigin.Begin);
            if (clear)
            {
                stream.SetLength(0);
            }

            return true;
        }

        public void SerializeByte(byte i)
        {
            AssertStream();
            stream.WriteByte(i);
        }

        public void SerializeByte(int i)
        {
            AssertStream();
            // Only the low 8 bits are written: 300 is stored as 44.
            stream.WriteByte((byte)i);
        }

        public int DeserializeByte()
        {
            AssertStream();
            // Returns the byte as 0–255, or -1 at end of stream, as Stream.ReadByte does.
            return stream.ReadByte();
        }

        public void SerializeShort(int i)
        {
            AssertStream();
            // Written as two little-endian bytes: 300 becomes 0x2C and then 0x01. Values up to
            // 0xffff are accepted.
            if (i > 0xffff)
            {
                throw new AuditDataSerializerException(string.Format("Number {0} cannot be serialized as short).", i));
            }

            stream.WriteByte((byte)i);
            stream.WriteByte((byte)(i >> 8));
        }

        public int DeserializeShort()
        {
            AssertStream();
            // Rebuilds the value from the low byte and then the high byte: 0x2C + (0x01 << 8) =
            // 300.
            return stream.ReadByte() + (stream.ReadByte() << 8);
        }

        public void SerializeString(string value)
        {
            AssertStream();
            if (value == null)
            {
                // 0xfff0 marks null. It can never be a real length, because real lengths are
                // capped at 0x7fff below.
                SerializeShort(0xfff0);
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                if (bytes.Length > 0x7fff)
                {
                    throw new AuditDataSerializerException(string.Format("String is too long to be serialized ({0} bytes).", bytes.Length));
                }

                // The length counts UTF-8 bytes, not characters: "é" is written as length 2
                // followed by its two bytes.
                SerializeShort(bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public string DeserializeString()
        {
            AssertStream();
            // Reads the same two-byte little-endian length that SerializeShort writes.
            int length = stream.ReadByte() + (stream.ReadByte() << 8);
            if (length == 0xfff0)
            {
                return null;
            }
            else
            {
                var ret = new byte[length];
                stream.Read(ret, 0, length);
                return Encoding.UTF8.GetString(ret);
            }
        }

        public void SerializeDate(DateTime value)
        {
            AssertStream();
            // Ticks are stored as decimal text through SerializeString, followed by the
            // DateTimeKind as one byte, so both the value and its kind survive the round trip.
            SerializeString(value.Ticks.ToString());
            SerializeByte((int)value.Kind);
        }

        public DateTime DeserializeDate()
        {
            AssertStream();
            // Reads back exactly what SerializeDate wrote; a non-numeric string makes long.Parse
            // throw a FormatException.
            long ticks = long.Parse(DeserializeString());
            var dt = new DateTime(ticks);
            var kind = (DateTimeKind)DeserializeByte();
            return DateTime.SpecifyKind(dt, kind);
        }

        /// <summary>
        /// Layout: the entry count as one byte, then each entry as its value string followed by its
        /// key byte, then the count byte again as a trailer.
        /// </summary>
        public void SerializeDict<T>(Dictionary<T, string> item)
            where T : IConvertible
        {
            AssertStream();
            int count = 0;
            if (item != null)
            {
                count = item.Count;
            }

            // The count has to fit in one byte, so a record holds at most 255 columns.
            if (count > 0xff)
            {
                throw new AuditDataSerializerException("Too many columns in audit data");
            }

            SerializeByte(count);
            foreach (var kvp in item)
            {
                SerializeString(kvp.Value);
                // Each key is converted to a byte; an enum value outside 0–255 makes
                // Convert.ChangeType throw an OverflowException.
                SerializeByte((byte)Convert.ChangeType(kvp.Key, typeof(byte)));
            }
            SerializeByte(count);
        }

        public void DeserializeDict<T>(Dictionary<T, string> item)
            where T : IConvertible
        {
            AssertStream();
            // Keys are rebuilt with Enum.ToObject, so T has to be an enum type here.
            int count = DeserializeByte();
            for (int i = 0; i < count; i++)
            {
                string data = DeserializeString();
                int key = DeserializeByte();
                item.Add((T)Enum.ToObject(typeof(T), (byte)key), data);
            }
            // The trailer byte has to equal the leading count. A mismatch means the reader has
            // lost its place in the stream.
            if (DeserializeByte() != count)
            {
                throw new AuditDataSerializerException("Error in deserialization");
            }
        }

        /// <summary>
        /// Release machine-wide serialization mutex. Call CloseStream() first to make sure everything is saved to disk.
        /// </summary>
        public void Dispose()
        {
            // Closes any open file first, then releases the mutex taken in the constructor.
            if (stream != null)
            {
                stream.Close();
            }

            stream = null;
            synchro.ReleaseMutex();
        }

    }

    public class AuditDataSerializerException : ApplicationException
    {
        public AuditDataSerializerException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Works over the audit folder. Each public operation opens its own AuditDataSerializer, so it
    /// holds the machine-wide lock only for that one operation.
    /// </summary>
    public class Auditor
    {
        static private Auditor auditor = null;
        const char BackupPrefix = 'B';

        /// <summary>
        /// Creates one shared instance on the first call, rooted at the "audit" folder under
        /// AppUser.Current.AppDataFolder().
        /// </summary>
        public static Auditor Get()
        {
            if (auditor == null)
            {
                auditor = new Auditor(Path.Combine(AppUser.Current.AppDataFolder(), "audit"));
            }
            return auditor;
        }

        /// <summary>
        /// Backup folder names will be based on this
        /// </summary>
        readonly private DateTime backupEra = new DateTime(2000, 1, 1);

        /// <summary>
        /// Creates the storage folder. When stat.dat is missing, it writes a status record with
        /// BeginDate set to now, which starts the first period.
        /// </summary>
        public Auditor(string storagePath)
        {
            StoragePath = storagePath;
            Directory.CreateDirectory(storagePath);

            if (!File.Exists(statPath()))
            {
                using (var s = new AuditDataSerializer(statPath(), FileMode.OpenOrCreate))
                {
                    // Checked again under the lock, because another process may have written the
                    // file after the File.Exists test.
                    if (!s.HasMoreData)
                    {
                        new StatusData().Serialize(s);
                    }
                }
            }
        }

        public string StoragePath { get; }

        private string statPath()
        {
            return statPath(StoragePath);
        }

        static private string statPath(string folder)
        {
            return Path.Combine(folder, "stat.dat");
        }

        private string userPath()
        {
            return userPath(StoragePath);
        }

        static private string userPath(string folder)
        {
            return Path.Combine(folder, "user.dat");
        }

        private string taskPath()
        {
            return taskPath(StoragePath);
        }

        static private string taskPath(string folder)
        {
            return Path.Combine(folder, "task.dat");
        }


        public void Add(StatusData data)
        {

            // Holds the lock across the read, the merge and the rewrite, so no other process can
            // write stat.dat in between.
            using (var s = new AuditDataSerializer(statPath(), FileMode.OpenOrCreate))
            {
                StatusData store;
                if (s.HasMoreData)
                {
                    // Merges into the stored record, which keeps its own MachineId and dates. The
                    // listed scalar columns take the new value when it is present, and
                    // AndroidDevices is merged as a set.
                    store = new StatusData(s);
                    Set(store, data, StatusColumn.Version);
                    Set(store, data, StatusColumn.LocalIP);
                    Set(store, data, StatusColumn.ExtraFeatures);
                    Set(store, data, StatusColumn.TimeZone);
                    Set(store, data, StatusColumn.PrimaryServerUrl);
                    Set(store, data, StatusColumn.NumberOfTasks);
                    Set(store, data, StatusColumn.NumberOfScheduledTasks);
                    StringSetAdd(store, data, StatusColumn.AndroidDevices);
                    // Truncates the file before the merged record is written back, so stat.dat
                    // keeps a single record.
                    s.Rewind(true);
                }
                else
                {
                    // An empty, just-created file takes the new record as it is, including its
                    // BeginDate.
                    store = data;
                }
                store.Serialize(s);
            }
        }

        public void Add(UserData data)
        {
            bool user_updated = false;

            // user.dat is rewritten in full on each call: every stored record is read into lst,
            // merged if it matches, and all of them are written back.
            using (var s = new AuditDataSerializer(userPath(), FileMode.OpenOrCreate))
            {
                var lst = new List<UserData>();

                while (s.HasMoreData)
                {
                    var store = new UserData(s);
                    if (store.Key == data.Key)
                    {
                        // A stored record matches when the name hashes agree and either the
                        // machine ids agree or one side has no MachineId column. LocalName is then
                        // replaced and the counters are added, e.g. MinutesInDesktop "30" plus
                        // "15" stores "45".
                        if (!store.ContainsKey(UserColumn.MachineId) || !data.ContainsKey(UserColumn.MachineId) || store[UserColumn.MachineId] == data[UserColumn.MachineId])
                        {
                            Set(store, data, UserColumn.LocalName);
                            IntAdd(store, data, UserColumn.MetadataBrowsed);
                            IntAdd(store, data, UserColumn.MinutesInDesktop);
                            user_updated = true;
                        }
                    }
                    lst.Add(store);
                }

                // When no stored record matched, the new record is added at the end of the list.
                if (!user_updated)
                {
                    // The user is new
                    lst.Add(data);
                }

                s.Rewind(true);
                foreach (var u in lst)
                {
                    u.Serialize(s);
                }

            }
        }

        public void Add(TaskData data)
        {
            // Task records are never merged, only appended to the end of task.dat.
            using (var s = new AuditDataSerializer(taskPath(), FileMode.Append))
            {
                data.Serialize(s);
            }
        }

        /// <summary>
        /// Copies one column only when the source has it, so an absent column leaves the stored
        /// value as it was.
        /// </summary>
        static private void Set<T>(Dictionary<T, string> to, Dictionary<T, string> from, T key)
        {
            string value;
            if (from.TryGetValue(key, out value))
            {
                to[key] = value;
            }
        }

        /// <summary>
        /// Adds the two values as integers. When only the source has the column, its text is
        /// copied. A value that does not parse is swallowed and leaves the target unchanged.
        /// </summary>
        static private void IntAdd<T>(Dictionary<T, string> to, Dictionary<T, string> from, T key)
        {
            try
            {
                if (!from.ContainsKey(key)) return;
                if (to.ContainsKey(key))
                {
                    int x = int.Parse(to[key]) + int.Parse(from[key]);
                    to[key] = x.ToString();
                }
                else
                {
                    to[key] = from[key];
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like IntAdd but with float values, writing the sum with the invariant culture.
        /// </summary>
        private void FloatAdd<T>(Dictionary<T, string> to, Dictionary<T, string> from, T key)
        {
            try
            {
                if (!from.ContainsKey(key)) return;
                if (to.ContainsKey(key))
                {
                    float x = float.Parse(to[key]) + float.Parse(from[key]);
                    to[key] = x.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    to[key] = from[key];
                }
            }
            catch (Exception)
            {
            }
        }

        private void StringSetAdd<T>(Dictionary<T, string> to, Dictionary<T, string> from, T key)
        {
            StringSetAdd(to, from, key, ',');
        }
        /// <summary>
        /// Treats both values as delimited sets: "b,a" merged with "c,a" gives "a,b,c", sorted and
        /// without duplicates. Errors are swallowed and leave the target unchanged.
        /// </summary>
        private void StringSetAdd<T>(Dictionary<T, string> to, Dictionary<T, string> from, T key, char delimiter)
        {
            try
            {
                if (from.ContainsKey(key))
                {
                    if (to.ContainsKey(key))
                    {
                        to[key] = string.Join(new string(delimiter, 1), to[key].Split(delimiter).Union(from[key].Split(delimiter)).OrderBy(v => v).Distinct().ToArray());
                    }
                    else
                    {
                        to[key] = from[key];
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lists the backup folders under the shared instance's StoragePath. Names are the prefix
        /// plus a seven-digit zero-padded hour count, so sorting the names orders them oldest
        /// first.
        /// </summary>
        public string[] BackupFolders()
        {
            var folders = Directory.GetDirectories(Auditor.Get().StoragePath, "B*");
            Array.Sort(folders);
            return folders;
        }

        /// <summary>
        /// Closes the current audit period and moves its three files into a backup folder named
        /// after the current hour. The whole run holds the lock through the serializer opened on
        /// stat.dat.
        /// </summary>
        public void Backup()
        {
            using (var s = new AuditDataSerializer(statPath(), FileMode.OpenOrCreate))
            {
                DateTime now = DateTime.Now;
                string backupFolder = null;

                StatusData status;
                // An unreadable stat.dat is replaced by a fresh status record. If even that fails,
                // the file is closed and deleted, and a status kept only in memory is used.
                try
                {
                    status = new StatusData(s);
                }
                catch (Exception ex)
                {
                    CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Cannot deserialize status audit data: {0}", ex);
                    try
                    {
                        status = new StatusData();
                        s.Rewind(true);
                        status.Serialize(s);
                    }
                    catch (Exception)
                    {
                        s.CloseStream();
                        if (File.Exists(statPath()))
                        {
                            File.Delete(statPath());
                        }
                        status = new StatusData();
                    }
                }

                try
                {
                    // A period younger than one hour is not backed up. Returning here still
                    // disposes the serializer and so releases the lock.
                    if ((DateTime.Now - status.BeginDate).TotalHours < 1)
                    {
                        return;
                    }

                    // Counts whole hours since backupEra, zero-padded to seven digits after
                    // BackupPrefix: 200000 hours gives "B0200000". Two calls in the same hour map
                    // to the same folder.
                    backupFolder = Path.Combine(StoragePath, string.Format("{0}{1:D7}", BackupPrefix, (int)(now - backupEra).TotalHours));

                    // An existing folder means this hour has already been backed up, so nothing is
                    // moved.
                    if (Directory.Exists(backupFolder))
                    {
                        return;
                    }

                    Directory.CreateDirectory(backupFolder);

                    CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Backing up audit data into " + backupFolder);

                    // Stamps the period's end into stat.dat, then closes the stream so the file,
                    // opened with FileShare.None, can be moved.
                    status.EndDate = now;
                    s.Rewind(true);
                    status.Serialize(s);
                    s.CloseStream();

                    // Files are moved task first, then user, then status; any file that does not
                    // exist is skipped.
                    if (File.Exists(taskPath()))
                    {
                        File.Move(taskPath(), taskPath(backupFolder));
                    }

                    if (File.Exists(userPath()))
                    {
                        File.Move(userPath(), userPath(backupFolder));
                    }

                    if (File.Exists(statPath()))
                    {
                        File.Move(statPath(), statPath(backupFolder));
                    }

                }
                catch (Exception ex)
                {
                    // Rollback: each file found in the backup folder is moved back when the live
                    // copy is absent, or deleted when a live copy already exists. The folder is
                    // then removed.
                    CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Cannot move the audit files: {0}", ex);
                    CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector", ex);
                    if (backupFolder != null)
                    {
                        try
                        {
                            if (Directory.Exists(backupFolder))
                            {
                                if (File.Exists(statPath(backupFolder)))
                                {
                                    if (!File.Exists(statPath()))
                                    {
                                        File.Move(statPath(backupFolder), statPath());
                                    }
                                    else
                                    {
                                        File.Delete(statPath(backupFolder));
                                    }
                                }

                                if (File.Exists(userPath(backupFolder)))
                                {
                                    if (!File.Exists(userPath()))
                                    {
                                        File.Move(userPath(backupFolder), userPath());
                                    }
                                    else
                                    {
                                        File.Delete(userPath(backupFolder));
                                    }
                                }

                                if (File.Exists(taskPath(backupFolder)))
                                {
                                    if (!File.Exists(taskPath()))
                                    {
                                        File.Move(taskPath(backupFolder), taskPath());
                                    }
                                    else
                                    {
                                        File.Delete(taskPath(backupFolder));
                                    }
                                }

                                Directory.Delete(backupFolder);
                            }
                        }
                        catch (Exception e)
                        {
                            CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Unable to roll back audit backup: {0}", e);
                        }
                    }
                }

                try
                {
                    // After a successful move stat.dat is gone, so a new status record starts the
                    // next period while the lock is still held. If the file cannot be created,
                    // SwitchStream returns false and Serialize throws, which is traced here.
                    if (!File.Exists(statPath()))
                    {
                        s.SwitchStream(statPath(), FileMode.CreateNew);
                        new StatusData().Serialize(s);
                    }
                }
                catch (Exception ex)
                {
                    CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Cannot create a new status audit: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Deletes a backup folder's three files and then the folder, under the lock. The existence
        /// test is repeated once the lock is held, because another process may have removed the
        /// folder meanwhile.
        /// </summary>
        public void ClearBackup(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            try
            {
                using (var s = new AuditDataSerializer())
                {
                    if (!Directory.Exists(folder))
                    {
                        return;
                    }

                    // File.Delete does not throw for a missing file. Directory.Delete is not
                    // recursive, so any other content makes it throw, which is traced below.
                    File.Delete(statPath(folder));
                    File.Delete(userPath(folder));
                    File.Delete(taskPath(folder));
                    Directory.Delete(folder);
                }
            }
            catch (Exception ex)
            {
                CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Cannot clear backup folder {0}: {1}", folder, ex);
            }
        }

        /// <summary>
        /// A null or empty folder reads the live storage. A missing folder or any read error gives
        /// null.
        /// </summary>
        public AuditData GetFullData(string folder)
        {
            try
            {
                if (string.IsNullOrEmpty(folder))
                {
                    folder = StoragePath;
                }
                if (!Directory.Exists(folder))
                {
                    return null;
                }

                var data = new AuditData();

                // One serializer switches between the three files, so the lock is kept for the
                // whole read.
                using (var s = new AuditDataSerializer())
                {
                    if (s.SwitchStream(statPath(folder), FileMode.Open))
                    {
                        data.Status = new StatusData(s);
                    }
                    else
                    {
                        // Without a stat.dat a fresh status record stands in, with BeginDate set
                        // to now.
                        data.Status = new StatusData();
                    }

                    if (s.SwitchStream(userPath(folder), FileMode.Open))
                    {
                        // Records are read back to back until the end of the file, because the
                        // files have no separators between records; task.dat is read the same way.
                        while (s.HasMoreData)
                        {
                            data.User.Add(new UserData(s));
                        }
                    }

                    if (s.SwitchStream(taskPath(folder), FileMode.Open))
                    {
                        while (s.HasMoreData)
                        {
                            data.Task.Add(new TaskData(s));
                        }
                    }
                    return data;
                }
            }
            catch (Exception ex)
            {
                CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Unable to get full data: {0}", ex);
                CYLATRA.Utils.Diagnostics.LogWinEvent("Rets Connector", ex);
                return null;
            }
        }
    }
}
