/*
 * Holds one connector task: a serializable list of TaskStep objects plus the server, login,
 * schedule, notification, logging, incremental and resume settings that apply to all of them.
 * Every property setter goes through SetDirty(bool), so a real change sets the dirty flag and
 * raises DirtyFlagChanged only on the first change, and IsDirty also reports changes inside any
 * step. Tasks are stored with BinaryFormatter as name plus ".fir" under WorkingFolder. Save first
 * merges the run results already in the file, and SaveRunResults rewrites only the run-result
 * fields of the stored copy, so an editor saving settings and a run recording its outcome do not
 * erase each other's data. File settings are kept relative to BaseFolder and expanded on read, and
 * the static constructor prepares the folders and loads the shared email settings from XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using CYLATRA.Utils;

using Zendavan.Rets.Client;
using Zendavan.Rets.Metadata;
using Zendavan.Rets.UserAuth;


namespace Zendavan.Rets.Connector {
    //----------------------------------------

    [Serializable]
    public class Task : List<TaskStep>, IRetsClientSettings, IHttpClientSettings {

        /// <summary>
        /// Folder that holds the ".fir" task files; set once in the static constructor and used by
        /// FilePath.
        /// </summary>
        public static readonly string WorkingFolder;
        /// <summary>
        /// Folder that holds the email settings XML and its schema; ProcessSettings reads and
        /// writes here.
        /// </summary>
        public static readonly string SettingsFolder;

        /// <summary>
        /// Email settings shared by every task; ProcessSettings replaces this default instance when
        /// the settings XML can be read.
        /// </summary>
        public static EmailSettings EmailData = new EmailSettings();

        /// <summary>
        /// Stamped into each new task and into each dirty task when it is saved; RunAllowed lets a
        /// task whose stored stamp is below 5 run without the server check.
        /// </summary>
        public static int TaskVersionSignature = 5;

        /// <summary>
        /// Encrypts the login password and the user agent password so the serialized fields only
        /// ever hold the encrypted text; the getters decrypt on every read.
        /// </summary>
        private static readonly DEScoder SavedPasswordCoder =
            new DEScoder("PLACEHOLDER_KEY", "PLACEHOLDER_IV");

        private const string ProgressReportMessageStart = "";

        //----

        [NonSerialized]
        private bool isDirty = false;
        /// <summary>
        /// Set by LoadFrom and Save; when it is null, SaveRunResults falls back to Path.
        /// </summary>
        [NonSerialized]
        private string fileName;    // the file the task was read from or saved to; run results go back there
        /// <summary>
        /// Per-instance copy of the version stamp, serialized with the task and read by RunAllowed.
        /// </summary>
        private int taskVersionSignature;

        private string name;
        private string description;

        private string serverName = "";
        private decimal serverQueryTimeOffset;
        private string loginUrl;

        private AuthenticationTypes authType = AuthenticationTypes.Basic;
        private string oauthUrl;
        private string oauthScope;

        private string userName;
        /// <summary>
        /// Encrypted text, never the plain password; the Password setter compares encrypted forms
        /// to decide whether anything changed.
        /// </summary>
        private string password;

        private string userAgent;
        private string uaPwd;

        /// <summary>
        /// The RetsVersion getter returns "RETS/1.5" whenever this field is null.
        /// </summary>
        private string retsVersion = "RETS/1.5";
        private string payloadName = "";

        private bool serverSupportsOffset;
        private string baseFolder;
        private bool saveMetadata;
        /// <summary>
        /// This field, logFileName and perfMonFilename hold paths relative to baseFolder when they
        /// lie under it, otherwise the path as given.
        /// </summary>
        private string mdFileName = "";
        private bool useLogFile;
        private string logFileName = "";
        private FileWriteOptions logFileOptions;
        private bool logFileAppendDate;
        private bool logFileAppendTime;

        //---

        private string emailSuccess = "";
        private string emailFailure = "";
        private string emailMetadata = "";
        private string emailMetadataSuccess = "";

        private bool useEmailSuccess;
        private bool useEmailFailure;
        private bool useEmailMetadata;
        private bool useEmailMetadataSuccess;

        private string launchOnSuccess = "";
        private string launchOnFailure = "";
        private string launchOnMetadata = "";
        private string launchMetadataSuccess = "";

        private bool useLaunchOnSuccess;
        private bool useLaunchOnFailure;
        private bool useLaunchOnMetadata;
        private bool useLaunchMetadataSuccess;

        //---

        private FieldNameOption fieldNameToUse;
        private FieldNameOption fieldNameToShow;
        

        private bool enabled;
        /// <summary>
        /// The list object never changes; entries are added or edited in place by AddScheduledTime
        /// and SetScheduledTime, and Schedule hands out this same list.
        /// </summary>
        private readonly List<ScheduleTime> schedule = new List<ScheduleTime>();

        private bool incremental;
        /// <summary>
        /// Used as the fixed start of incremental searches only when incrementalUseSince is set;
        /// see IncrementalSinceTime.
        /// </summary>
        private DateTime incrementalSince = DateTime.MinValue;
        private int incrementalOffset;
        private bool incrementalUseSince;

        /// <summary>
        /// This field through lastStatus, with lastFinish and resumeFileName, are run results:
        /// SaveRunResults writes them into the stored file and GetRunResults copies them between
        /// instances.
        /// </summary>
        private DateTime lastRun = DateTime.MinValue;
        private DateTime lastFoundModification = DateTime.MinValue;  // latest server time among all successfully run steps 
        private DateTime lastSuccess = DateTime.MinValue;
        private DateTime lastFinish = DateTime.MinValue;    // latest LocalTime of success or failure
        private string lastServerSuccessTime = "";
        private string lastLogName = "";
        private TaskStatus lastStatus = TaskStatus.New;

        /// <summary>
        /// Resume settings read by IsReadyForResume and NextScheduledTime; the resume file name
        /// itself comes from SaveRunResults.
        /// </summary>
        private bool allowResume;
        private bool resumeInScheduler;
        private bool rescheduleForResume;
        private int rescheduleForResumeTime;
        private string resumeFileName;

        private bool perfMonToLog;
        private bool perfMonToFile;
        private string perfMonFilename;
        /// <summary>
        /// One-line performance output is on unless turned off.
        /// </summary>
        private bool perfMonOneLine = true;

        //----

        [field: NonSerialized]
        public event EventHandler<DirtyFlagEventArgs> DirtyFlagChanged = (e, f) => { };

        [field: NonSerialized]
        public event ProgressReportDelegate ProgressReport = (e, f) => { };

        /// <summary>
        /// Marks the new task dirty first, so its first Save stamps the current version; login URL,
        /// user name and password go through their setters, which encrypts the password.
        /// </summary>
        public Task(string name, string loginUrl, string userName, string password)
        {
            SetDirty();
            this.taskVersionSignature = TaskVersionSignature;
            this.name = name;
            this.LoginUrl = loginUrl;
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// Appends the step and marks the task dirty.
        /// </summary>
        public void AddStep(TaskStep step) {
            this.Add(step);
            SetDirty();
        }

        /// <summary>
        /// Returns false and leaves the dirty flag alone when the step is not in the list.
        /// </summary>
        public bool RemoveStep(TaskStep step) {
            if (!this.Remove(step)) {
                return false;
            }
            SetDirty();
            return true;
        }

        /// <summary>
        /// Adds a new schedule entry and marks the task dirty.
        /// </summary>
        public void AddScheduledTime(Frequency frequency, DateTime time, int maxSlate) {
            schedule.Add(new ScheduleTime(frequency, time, maxSlate));
            SetDirty();
        }

        /// <summary>
        /// An out-of-range index appends a new entry and returns its position: with 2 entries,
        /// index -1 or 5 adds entry 2 and returns 2. Otherwise the existing entry is edited in
        /// place, and only the fields that differ are written, each change marking the task dirty.
        /// </summary>
        public int SetScheduledTime(int index, Frequency frequency, DateTime time, int maxSlate) {
            if (index < 0 || index >= schedule.Count) {
                index = schedule.Count;
                AddScheduledTime(frequency, time, maxSlate);
            } else {
                var t = schedule[index];
                if (SetDirty(t.Frequency != frequency)) {
                    t.Frequency = frequency;
                }
                if (SetDirty(t.Time != time)) {
                    t.Time = time;
                }
                if (SetDirty(t.Slate != maxSlate)) {
                    t.Slate = maxSlate;
                }
            }
            return index;
        }
        

        /// <summary>
        /// Returns the condition unchanged so setters can write "if (SetDirty(changed)) assign";
        /// the flag is set and the event raised before the caller assigns, so a handler still sees
        /// the old value.
        /// </summary>
        public bool SetDirty(bool cond) {
            if (cond) {
                SetDirty();
            }
            return cond;
        }

        /// <summary>
        /// True when the task's own flag is set or any step reports itself dirty.
        /// </summary>
        public bool IsDirty {
            get {
                if (isDirty) {
                    return true;
                }
                foreach (var step in this) {
                    if (step.IsDirty) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only the clean-to-dirty transition raises DirtyFlagChanged; later calls return at once.
        /// </summary>
        public void SetDirty() {
            if (isDirty) {
                return;
            }
            isDirty = true;
            RaiseDirtyFlagEvent();
        }

        /// <summary>
        /// Clears the task's flag and every step's flag, then raises the event even if nothing was
        /// dirty.
        /// </summary>
        protected void ResetDirty() {
            isDirty = false;
            foreach (var step in this) {
                step.ResetDirty();
            }
            RaiseDirtyFlagEvent();
        }

        public string Name {
            get { return name; }
            set {
                if (SetDirty(value != name)) {
                    this.name = value;
                }
            }
        }

        /// <summary>
        /// Derived from Name on every read, so after a rename Save() writes a file under the new
        /// name.
        /// </summary>
        public string Path {
            get { return FilePath(name); }
        }

        public string Description {
            get { return description; }
            set {
                if (SetDirty(value != description)) {
                    this.description = value;
                }
            }
        }

        public string ServerName { 
            get { return serverName;  }
            set { if (SetDirty(value != serverName))  { this.serverName = value; } }
        }

        public decimal ServerQueryTimeOffset {
            get { return serverQueryTimeOffset; }
            set {
                if (SetDirty(value != serverQueryTimeOffset)) {
                    this.serverQueryTimeOffset = value;
                }
            }
        }

        
        public string LoginUrl {
            get { return loginUrl; }
            set {
                if (SetDirty(value != loginUrl)) {
                    this.loginUrl = value;
                }
            }
        }

        public AuthenticationTypes AuthType {
            get { return authType; }
            set { if (SetDirty(value != authType)) { this.authType = value; } }
        }

        public string OAuthUrl {
            get { return oauthUrl; }
            set { if (SetDirty(value != oauthUrl)) { this.oauthUrl = value; } }
        }

        public string OAuthScope {
            get { return oauthScope; }
            set { if (SetDirty(value != oauthScope)) { this.oauthScope = value; } }
        }

        public string UserName {
            get { return userName; }
            set {
                if (SetDirty(value != userName)) {
                    this.userName = value;
                }
            }
        }

        /// <summary>
        /// The getter decrypts the stored text; the setter encrypts the new value first and marks
        /// the task dirty only when the encrypted text differs.
        /// </summary>
        public string Password {
            get { return SavedPasswordCoder.Decrypt(password); }
            set {
                var enc = SavedPasswordCoder.Encrypt(value);
                if (SetDirty(enc != password)) {
                    this.password = enc;
                }
            }
        }


        /// <summary>
        /// When no user agent has been set, the getter fills in a default ClientUserAgent, which
        /// can mark the task dirty from a read. The setter keeps the current user agent password.
        /// </summary>
        public string UserAgent {
            get {
                if (userAgent == null) {
                    SetUserAgent();
                }
                return userAgent;
            }
            set {
                SetUserAgent(value, UserAgentPassword);
            }
        }


        /// <summary>
        /// Stores the value in encrypted form, as Password does.
        /// </summary>
        public string UserAgentPassword {
            get { return SavedPasswordCoder.Decrypt(uaPwd); }
            set { uaPwd = SavedPasswordCoder.Encrypt(value); }
        }

        public void SetUserAgent(string newName, string newPassword) {
            SetUserAgent(new ClientUserAgent(newName, newPassword));
        }

        public void SetUserAgent() {
            SetUserAgent(new ClientUserAgent());
        }

        /// <summary>
        /// Name and password are compared separately, with the password compared in encrypted form;
        /// each one that differs marks the task dirty.
        /// </summary>
        public void SetUserAgent(ClientUserAgent ua) {
            var pwd = SavedPasswordCoder.Encrypt(ua.Password);
            if (SetDirty(userAgent != ua.Name)) {
                this.userAgent = ua.Name;
            }
            if (SetDirty(uaPwd != pwd)) {
                this.uaPwd = pwd;
            }
        }

        public string RetsVersion {
            get { return retsVersion ?? "RETS/1.5"; }
            set { if (SetDirty(value != retsVersion)) { this.retsVersion = value; } }
        }
        
        public string PayloadName {
            get { return payloadName; }
            set {
                if (SetDirty(value != payloadName)) {
                    this.payloadName = value;
                }
            }
        }

        public bool ServerSupportsOffset {
            get { return serverSupportsOffset; }
            set { if (SetDirty(value != serverSupportsOffset)) { this.serverSupportsOffset = value; } }
        }

        public string BaseFolder {
            get { return baseFolder; }
            set { if (SetDirty(value != baseFolder)) { this.baseFolder = value; } }
        }

        public bool SaveMetadata {
            get { return saveMetadata; }
            set { if (SetDirty(value != saveMetadata)) { this.saveMetadata = value; } }
        }

        /// <summary>
        /// Returned as an absolute path and stored relative to BaseFolder: with BaseFolder C:\Data,
        /// setting C:\Data\md\m.xml stores md\m.xml and reads back C:\Data\md\m.xml.
        /// </summary>
        public string MdFileName {
            get { return AbsolutePath(mdFileName); }
            set {
                var rel = RelativePath(value);
                if (SetDirty(rel != mdFileName)) {
                    this.mdFileName = rel;
                }
            }
        }
        /// <summary>
        /// The stored form, relative when the file lies under BaseFolder.
        /// </summary>
        public string MdFileNameRelative {
            get { return mdFileName;  }
        }

        public bool UseLogFile {
            get { return useLogFile; }
            set { if (SetDirty(value != useLogFile)) { this.useLogFile = value; } }
        }

        /// <summary>
        /// Stored and returned the same way as MdFileName.
        /// </summary>
        public string LogFileName {
            get { return AbsolutePath(logFileName); }
            set {
                var rel = RelativePath(value);
                if (SetDirty(rel != logFileName)) {
                    this.logFileName = rel;
                }
            }
        }

        public string LogFileNameRelative {
            get { return logFileName; }
        }

        public FileWriteOptions LogFileOptions {
            get { return logFileOptions; }
            set { if (SetDirty(value != logFileOptions)) { this.logFileOptions = value; } }
        }

        public bool LogFileAppendDate {
            get { return logFileAppendDate; }
            set { if (SetDirty(value != logFileAppendDate)) { this.logFileAppendDate = value; } }
        }

        public bool LogFileAppendTime {
            get { return logFileAppendTime; }
            set { if (SetDirty(value != logFileAppendTime)) { this.logFileAppendTime = value; } }
        }


        public string EmailSuccess {
            get { return emailSuccess; }
            set {
                if (SetDirty(value != emailSuccess)) {
                    emailSuccess = value;
                }
            }
        }

        public string EmailFailure {
            get { return emailFailure; }
            set {
                if (SetDirty(value != emailFailure)) {
                    emailFailure = value;
                }
            }
        }

        public string EmailMetadata {
            get { return emailMetadata; }
            set {
                if (SetDirty(value != emailMetadata)) {
                    emailMetadata = value;
                }
            }
        }

        public string EmailMetadataSuccess {
            get { return emailMetadataSuccess; }
            set {
                if (SetDirty(value != emailMetadataSuccess)) {
                    emailMetadataSuccess = value;
                }
            }
        }

        public bool UseEmailSuccess {
            get { return useEmailSuccess; }
            set { if (SetDirty(value != useEmailSuccess)) { this.useEmailSuccess = value; } }
        }

        public bool UseEmailFailure {
            get { return useEmailFailure; }
            set { if (SetDirty(value != useEmailFailure)) { this.useEmailFailure = value; } }
        }

        public bool UseEmailMetadata {
            get { return useEmailMetadata; }
            set { if (SetDirty(value != useEmailMetadata)) { this.useEmailMetadata = value; } }
        }

        public bool UseEmailMetadataSuccess {
            get { return useEmailMetadataSuccess; }
            set { if (SetDirty(value != useEmailMetadataSuccess)) { this.useEmailMetadataSuccess = value; } }
        }

        public string LaunchOnSuccess {
            get { return launchOnSuccess; }
            set {
                if (SetDirty(value != launchOnSuccess)) {
                    launchOnSuccess = value;
                }
            }
        }

        public string LaunchOnFailure {
            get { return launchOnFailure; }
            set {
                if (SetDirty(value != launchOnFailure)) {
                    launchOnFailure = value;
                }
            }
        }

        public string LaunchOnMetadata {
            get { return launchOnMetadata; }
            set {
                if (SetDirty(value != launchOnMetadata)) {
                    launchOnMetadata = value;
                }
            }
        }

        public string LaunchMetadataSuccess {
            get { return launchMetadataSuccess; }
            set {
                if (SetDirty(value != launchMetadataSuccess)) {
                    launchMetadataSuccess = value;
                }
            }
        }

        public bool UseLaunchOnSuccess {
            get { return useLaunchOnSuccess; }
            set { if (SetDirty(value != useLaunchOnSuccess)) { this.useLaunchOnSuccess = value; } }
        }

        public bool UseLaunchOnFailure {
            get { return useLaunchOnFailure; }
            set { if (SetDirty(value != useLaunchOnFailure)) { this.useLaunchOnFailure = value; } }
        }

        public bool UseLaunchOnMetadata {
            get { return useLaunchOnMetadata; }
            set { if (SetDirty(value != useLaunchOnMetadata)) { this.useLaunchOnMetadata = value; } }
        }

        public bool UseLaunchMetadataSuccess {
            get { return useLaunchMetadataSuccess; }
            set { if (SetDirty(value != useLaunchMetadataSuccess)) { this.useLaunchMetadataSuccess = value; } }
        }


        public FieldNameOption FieldNameToShow {
            get { return fieldNameToShow; }
            set { if (SetDirty(value != fieldNameToShow)) { this.fieldNameToShow = value; } }
        }

        public FieldNameOption FieldNameToUse {
            get { return fieldNameToUse; }
            set { if (SetDirty(value != fieldNameToUse)) { this.fieldNameToUse = value; } }
        }

        public bool Enabled {
            get { return enabled; }
            set { if (SetDirty(value != enabled)) { this.enabled = value; } }
        }

        /// <summary>
        /// The live list; code that edits its entries directly does not go through SetDirty.
        /// </summary>
        public List<ScheduleTime> Schedule {
            get { return schedule;  }
        }



        public bool Incremental {
            get { return incremental; }
            set { if (SetDirty(value != incremental)) { incremental = value; } }
        }

        public DateTime IncrementalSince {
            get { return incrementalSince; }
            set { if (SetDirty(value != incrementalSince)) { incrementalSince = value; } }
        }

        public int IncrementalOffset {
            get { return incrementalOffset; }
            set {
                if (SetDirty(value != incrementalOffset)) {
                    incrementalOffset = value;
                }
            }
        }

        public bool IncrementalUseSince {
            get { return incrementalUseSince; }
            set {
                if (SetDirty(value != incrementalUseSince)) {
                    incrementalUseSince = value;
                }
            }
        }


        /// <summary>
        /// Not incremental gives null; IncrementalUseSince gives the fixed IncrementalSince.
        /// Otherwise the start is LastFoundModification, moved back IncrementalOffset minutes when
        /// useOffset is true: 10:30 with offset 15 gives 10:15.
        /// </summary>
        public DateTime? IncrementalSinceTime(bool useOffset) {
            if (!Incremental) {
                return null;
            }
            if (IncrementalUseSince) {
                return IncrementalSince;
            }
            var ret = new TimeSpan(0);
            if (useOffset) {
                ret = TimeSpan.FromMinutes(IncrementalOffset);
            }

            // A task with no recorded modification is still at MinValue, so it gets null instead
            // of a subtraction that would fall below DateTime.MinValue and throw.
            return (LastFoundModification <= DateTime.MinValue + ret) ? null : (DateTime?)(LastFoundModification - ret);
        }


        public DateTime LastRun {
            get { return lastRun; }
            set {
                if (SetDirty(value != lastRun)) {
                    lastRun = value;
                }
            }
        }

        public DateTime LastSuccess {
            get { return lastSuccess; }
            set {
                if (SetDirty(value != lastSuccess)) {
                    lastSuccess = value;
                }
            }
        }

        /// <summary>
        /// Server's time in GMT
        /// </summary>
        public string LastServerSuccessTime {
            get { return lastServerSuccessTime;  }
            set {
                if (SetDirty(value != lastServerSuccessTime)) {
                    lastServerSuccessTime = value;
                }
            }
        }
        
        /// <summary>
        /// Latest server's time among all nodes that run successfully.
        /// </summary>
        public DateTime LastFoundModification {
            get { return lastFoundModification; }
            set {
                if (SetDirty(value != lastFoundModification)) {
                    lastFoundModification = value;
                }
            }
        }

        

        public TaskStatus LastStatus {
            get { return lastStatus; }
            set {
                if (SetDirty(value != lastStatus)) {
                    lastStatus = value;
                }
            }
        }

        public string LastLogName{
            get { return lastLogName; }
            set {
                if (SetDirty(value != lastLogName)) {
                    this.lastLogName = value;
                }
            }
        }


        public bool AllowResume {
            get { return allowResume; }
            set {
                if (SetDirty(value != allowResume)) {
                    allowResume = value;
                }
            }
        }

        public bool ResumeInScheduler {
            get { return resumeInScheduler; }
            set {
                if (SetDirty(value != resumeInScheduler)) {
                    resumeInScheduler = value;
                }
            }
        }

        public bool RescheduleForResume {
            get { return rescheduleForResume; }
            set {
                if (SetDirty(value != rescheduleForResume)) {
                    rescheduleForResume = value;
                }
            }
        }

        public int RescheduleForResumeTime {
            get { return rescheduleForResumeTime; }
            set {
                if (SetDirty(value != rescheduleForResumeTime)) {
                    rescheduleForResumeTime = value;
                }
            }
        }


        /// <summary>
        /// Written by SaveRunResults and GetRunResults; Save clears it when the task itself has
        /// been edited.
        /// </summary>
        public string ResumeFileName {
            get { return resumeFileName; }
            set { resumeFileName = value; }
        }

        public bool PerfMonToLog {
            get { return perfMonToLog; }
            set {
                if (SetDirty(value != perfMonToLog)) {
                    perfMonToLog = value;
                }
            }
        }

        public bool PerfMonToFile {
            get { return perfMonToFile; }
            set {
                if (SetDirty(value != perfMonToFile)) {
                    perfMonToFile = value;
                }
            }
        }

        public bool PerfMonOneLine {
            get { return perfMonOneLine; }
            set {
                if (SetDirty(value != perfMonOneLine)) {
                    perfMonOneLine = value;
                }
            }
        }

        /// <summary>
        /// Stored and returned the same way as MdFileName.
        /// </summary>
        public string PerfMonFilename {
            get { return AbsolutePath(perfMonFilename); }
            set {
                var rel = RelativePath(value);
                if (SetDirty(rel != perfMonFilename)) {
                    this.perfMonFilename = rel;
                }
            }
        }

        /// <summary>
        /// Looked up in RetsServerInfo.List on every read, by server name, login URL, this task's
        /// settings and payload name; ServerAllowed treats a non-null result as a known server.
        /// </summary>
        public RetsServerInfo ServerInfo { 
            get { return RetsServerInfo.List.FindServer(serverName, LoginUrl, this, PayloadName, false); }
        }
        /// <summary>
        /// Returns true if current user is allowed to Run a task with this server, or is a new server allowed.
        /// </summary>
        public bool ServerAllowed { 
            get {
                return (AppUser.Current.IsAllowed(UserPrivilege.RunRetsServerList)
                       || ServerInfo != null);
            }
        }

        /// <summary>
        /// Tasks stored with a version stamp below 5 skip the server check; others need
        /// ServerAllowed.
        /// </summary>
        public bool RunAllowed {
            get {
                return ((taskVersionSignature < 5)
                        || ServerAllowed);
            }
        }


        #region IRetsClientSettings implementation

        /// <summary>
        /// Always reports false, and the setter ignores the value it is given.
        /// </summary>
        public bool CanShowDialog {
            get {
                return false;
            }
            set {
            }
        }

        /// <summary>
        /// Returns false whatever request or exception it receives.
        /// </summary>
        public bool ShowDialog(Client.IHttpRequest request, WebException ex) {
            return false;
        }

        public bool PreferPost { get; set; }

        #endregion


        /// <summary>
        /// Null metadata, or credentials that MetadataProblemsSolver does not accept, give false.
        /// Otherwise the work goes to the overload below, and any exception is reported to mps and
        /// gives false.
        /// </summary>
        public bool SetMetadata(RetsClient client, MetadataProblemsSolver mps) {
            try {
                var metadata = client.Metadata;
                if (metadata == null) {
                    mps.Error("Metadata is not available");
                    return false;
                }
                if (!mps.CheckChangedCredentials(this, client.Settings.UserName, client.Settings.Password)) {
                    return false;
                }
                return SetMetadata(metadata, mps);
            } catch (Exception exc) { mps.Exception(exc); return false; }
        }


        /// <returns>True if did not find critical problems</returns>
        public bool SetMetadata(METADATA metadata, MetadataProblemsSolver mps) {
            try {
                if (metadata == null) {
                    mps.Error("Metadata is not available");
                    return false;
                }

                var removedSteps = new List<TaskStep>();
                foreach (var step in this) {
                    mps.OpenGroup("Step {0}:", step.Name);
                    if (!step.SetMetadata(metadata, mps)) {
                        if (mps.Cancelled) {
                            return false;
                        }

                        removedSteps.Add(step);
                    }
                    mps.CloseGroup();
                }

                foreach (var step in removedSteps) {
                    this.Remove(step);
                    this.SetDirty();
                }
            }
            catch (Exception exc) { mps.Exception(exc); }

            return mps.Severity == ProblemStringBuilder.SeverityLevel.Unknown;
        }


        /// <summary>Makes sure that the things that will be run do make sense.</summary>
        public ProblemStringBuilder FinalCheck(ProblemStringBuilder ret) {
            foreach (var step in this) {
                ret.OpenGroup("Search {0}", step.Name);
                if (step.LoadData) {
                    if (string.IsNullOrEmpty(step.DataFileName)) {
                        ret.Warning(step.DoMedia
                                    ? "No data file name is specified. Data will not be retrieved."
                                    : "No data file name is specified, and no media requested. Search will not be run.");
                    }
                } else if (!step.DoMedia) {
                    ret.Warning("No data nor media requested. Search will not be run.");
                }
                ret.CloseGroup();
            }
            return ret;
        }


        public string RelativePath(string path) {
            return RelativePath(path, this.BaseFolder);
        }

        /// <summary>
        /// Null or empty input returns path unchanged. Components are compared case-insensitively
        /// in the current culture, and a path not under the base is returned as given. For path
        /// C:\Data\logs\run.log and base C:\Data, the first 2 parts match and the result is
        /// logs\run.log; a path equal to the base gives an empty string.
        /// </summary>
        public static string RelativePath(string path, string baseFolder) {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(baseFolder)) {
                return path;
            }

            var depSep = new char[] { System.IO.Path.DirectorySeparatorChar };
            var pathParts = path.Split(depSep, StringSplitOptions.RemoveEmptyEntries);
            var baseParts = baseFolder.Split(depSep, StringSplitOptions.RemoveEmptyEntries);
            int i;
            for (i = 0; i < baseParts.Length && i < pathParts.Length && string.Equals(baseParts[i], pathParts[i], StringComparison.CurrentCultureIgnoreCase); ++i) ;
            if (i < baseParts.Length) {
                return path;    // not under the base folder: kept as it is
            }
            var sb = new StringBuilder();
            for (var j = i; j < pathParts.Length; ++j) {
                sb.Append(depSep).Append(pathParts[j]);
            }
            // Drops the separator written before the first remaining part.
            if (sb.Length > 0) {
                sb.Remove(0, 1);
            }
            return sb.ToString();
        }


        public string AbsolutePath(string path) {
            return AbsolutePath(path, this.BaseFolder);
        }

        /// <summary>
        /// Path.Combine returns the second argument when it is rooted, so paths stored as absolute
        /// come back unchanged.
        /// </summary>
        public static string AbsolutePath(string path, string baseFolder) {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(baseFolder)) {
                return path;
            }
            return System.IO.Path.Combine(baseFolder, path);
        }

        /// <summary>
        /// Makes baseFolder absolute, then rewrites every path setting so its root matches
        /// baseFolder's root. Each path is read through its absolute getter, rewritten, and
        /// assigned back through its setter, which stores it relative again. Each media object is
        /// linked to its step before its paths are reassigned.
        /// </summary>
        public void PropagateBaseFolder() {
            baseFolder = System.IO.Path.GetFullPath(baseFolder);
            this.LogFileName = FixPath(LogFileName);
            this.MdFileName = FixPath(MdFileName);
            foreach (var step in this) {
                step.DataFileName = FixPath(step.DataFileName);
                foreach (var media in step.Media) {
                    media.SetStep(step);
                    media.LocationsFilename = FixPath(media.LocationsFilename);
                    media.MediaFileNames = FixPath(media.MediaFileNames);
                }
            }
        }

        /// <summary>
        /// Resolves the path against the current directory, then swaps its root for baseFolder's:
        /// with base D:\Data, C:\Data\x.txt becomes D:\Data\x.txt. Null or empty input is returned
        /// unchanged.
        /// </summary>
        private string FixPath(string path) {
            if (string.IsNullOrEmpty(path)) {
                return path;
            }
            path = System.IO.Path.GetFullPath(path);
            return System.IO.Path.GetPathRoot(baseFolder) + path.Substring(System.IO.Path.GetPathRoot(path).Length);
        }

        /// <returns>Common folder for all path settings.</returns>
        public string FindCommonFolder() {
            List<string> parts = null;
            parts = FindCommonFolder(parts, this.logFileName);
            parts = FindCommonFolder(parts, this.mdFileName);
            foreach (var step in this) {
                parts = FindCommonFolder(parts, step.DataFileName);
                foreach (var media in step.Media) {
                    parts = FindCommonFolder(parts, media.LocationsFilename);
                    parts = FindCommonFolder(parts, media.MediaFileNames);
                }
            }

            return (parts != null) ? string.Join(new string(System.IO.Path.DirectorySeparatorChar, 1), parts.ToArray()) : null;
        }

        private List<string> FindCommonFolder(List<string> parts, string path) {
            if (string.IsNullOrEmpty(path)) {
                return parts;
            }
            // The first non-empty path seeds the list; each later one cuts it back to the leading
            // components both have, compared case-insensitively.
            var more = System.IO.Path.GetDirectoryName(path).Split(new char[] { System.IO.Path.DirectorySeparatorChar });
            if (parts == null) {
                parts = more.ToList();
            } else {
                int i;
                for (i = 0; i < more.Length && i < parts.Count && String.Equals(more[i], parts[i], StringComparison.CurrentCultureIgnoreCase); ++i) ;
                parts.RemoveRange(i, parts.Count - i);
            }

            return parts;
        }

        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// Clears the dirty flags that the deserialized setters may have left, then reads each
        /// step's Task property once and discards the value; fileName is not set here.
        /// </summary>
        public static Task LoadTask(Stream st) {
            var ret = (Task)new BinaryFormatter().Deserialize(st);
            ret.ResetDirty();
            foreach (var step in ret) {
                var dummy = step.Task;
            }
            return ret;
        }

        public static Task LoadTask(string taskName) {
            return LoadFrom(FilePath(taskName));
        }

        /// <summary>
        /// Remembers the source file so that SaveRunResults writes back to it; a missing file
        /// throws from File.Open.
        /// </summary>
        public static Task LoadFrom(string filename) {
            using (var st = File.Open(filename, FileMode.Open)) {
                var task = LoadTask(st);
                task.fileName = filename;
                return task;
            }
        }

        public void Save() {
            Save(this.Path);
        }

        /// <summary>
        /// When the target file already has content, the stored run results are copied into this
        /// instance first, so a run recorded since this instance was loaded is kept, and the stream
        /// is rewound before writing. Only the task's own flag counts here: an edited task loses
        /// its resume file and gets the current version stamp, while a change only inside a step
        /// leaves both alone.
        /// </summary>
        public void Save(string path) {
            using (var st = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {
                if (st.Length > 0) {
                    var prev = LoadTask(st);
                    this.GetRunResults(prev);
                    st.Seek(0, SeekOrigin.Begin);
                }

                if (this.isDirty) {
                    this.resumeFileName = null;
                    this.taskVersionSignature = TaskVersionSignature;
                }

                new BinaryFormatter().Serialize(st, this);
            }
            fileName = path;
            ResetDirty();
        }

        /// <summary>
        /// Uses IsDirty, so changes inside a step also cause a save.
        /// </summary>
        public void SaveIfNeeded() {
            if (this.IsDirty) {
                Save();
            }
        }


        /// <summary>
        /// Works on a fresh copy loaded from the file, not on this instance, so unsaved edits here
        /// are not written and this instance's run fields stay as they were until LoadRunResults.
        /// On success, the server time is parsed into LastSuccess: an unparseable string gives
        /// MinValue, and a time with no zone is marked UTC. The found modification time is kept
        /// only when one is given.
        /// </summary>
        public void SaveRunResults(DateTime runTime, string serverTime, DateTime? foundModification, string logName, 
                TaskStatus status, string resumeFilename) {

            using (var st = new FileStream(fileName ?? this.Path, FileMode.Open, FileAccess.ReadWrite)) {
                var next = LoadTask(st);

                next.LastRun = runTime;
                next.lastStatus = status;
                next.LastLogName = logName;
                next.ResumeFileName = resumeFilename;
                next.lastFinish = DateTime.Now;
                
                if (status == TaskStatus.Success) {
                    next.LastServerSuccessTime = serverTime;
                    if (foundModification != null) {
                        next.LastFoundModification = foundModification.Value;
                    }
                    DateTime dt;
                    if (!DateTime.TryParse(serverTime, out dt)) {
                        dt = DateTime.MinValue;
                    }
                    if (dt.Kind == DateTimeKind.Unspecified) {
                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                    }
                    next.LastSuccess = dt;
                }
                // Rewinds after the load so the updated copy is written from the start of the
                // file.
                st.Seek(0, SeekOrigin.Begin);
                new BinaryFormatter().Serialize(st, next);
            }
        }

        /// <returns>Whether have LastRun td changed</returns>
        public bool LoadRunResults() {
            var task = LoadFrom(Path);
            bool ret = (lastRun != task.lastRun);

            GetRunResults(task);

            return ret;
        }

        /// <summary>
        /// Copies straight into the fields without SetDirty, so pulling run results never marks the
        /// task dirty.
        /// </summary>
        private void GetRunResults(Task updatedTask) {
            lastRun = updatedTask.lastRun;
            lastStatus = updatedTask.lastStatus;
            lastLogName = updatedTask.lastLogName;
            lastServerSuccessTime = updatedTask.lastServerSuccessTime;
            lastFoundModification = updatedTask.lastFoundModification;
            lastSuccess = updatedTask.lastSuccess;
            lastFinish = updatedTask.lastFinish;
            resumeFileName = updatedTask.resumeFileName;
        }

        /// <returns>DateTime.MaxValue if is disabled.</returns>
        public DateTime NextScheduledTime() {
            var ret = DateTime.MaxValue;
            if (!Enabled) {
                return ret;
            }
            if (IsReadyForResume(true) && this.rescheduleForResume) {
                ret = lastFinish.AddMinutes(this.rescheduleForResumeTime);
            }
            foreach (var t in this.Schedule) {
                var next = t.NextRun(LastRun);
                if (next < ret) {
                    ret = next;
                }
            }
            return ret;
        }

        /// <summary>
        /// Passing false skips the resumeInScheduler requirement. The last status must count as
        /// unsuccessful, and the resume file must be named and exist on disk; New counts as
        /// success, so a task that has never run is never ready to resume.
        /// </summary>
        public bool IsReadyForResume(bool scheduled) {
            return (allowResume
                    && (scheduled == false || this.resumeInScheduler)
                    && !Success(lastStatus)
                    && !string.IsNullOrEmpty(this.resumeFileName)
                    && System.IO.File.Exists(this.resumeFileName));
        }


        /// <summary>
        /// The name is used as given, with ".fir" appended.
        /// </summary>
        public static string FilePath(string name) {
            return System.IO.Path.Combine(WorkingFolder, name + ".fir");
        }

        /// <summary>
        /// New is grouped with the success states; Running, the failures and any other value count
        /// as unsuccessful.
        /// </summary>
        public bool Success(TaskStatus status) {
            switch (status) {
                case TaskStatus.Success:
                case TaskStatus.MDchange:
                case TaskStatus.SuccesWithMd:
                case TaskStatus.New:
                    return true;
                case TaskStatus.Failed:
                case TaskStatus.FailureWithMd:
                case TaskStatus.Running:
                    return false;
                default:
                    return false;
            }
        }


        /// <summary>
        /// The event field is not serialized, so it is null on a loaded task and needs this check;
        /// the argument carries IsDirty, including the steps.
        /// </summary>
        internal void RaiseDirtyFlagEvent() {
            if (DirtyFlagChanged != null) {
                DirtyFlagChanged(this, new DirtyFlagEventArgs(this.IsDirty));
            }
        }

        /// <summary>
        /// A null message is sent as empty, and the status is always Running.
        /// </summary>
        internal void ReportProgress(string message) {
            ProgressReport?.Invoke(this, new ProgressReportEventArgs(this.Name, message ?? "", TaskStatus.Running));
        }

        /// <summary>
        /// Runs once before Task is first used, after the static field initializers, so EmailData
        /// already holds a default when ProcessSettings runs. Both folders sit under the common
        /// application data folder, and CreateDirectory does nothing when they already exist.
        /// </summary>
        static Task() {
            WorkingFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                            + @"\Zendavan\ConnectorTasks";
            SettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                            + @"\Zendavan\ConnectorSettings";
            Directory.CreateDirectory(WorkingFolder);
            Directory.CreateDirectory(SettingsFolder);
            ProcessSettings();
        }

        /// <summary>
        /// Brings the email schema and default settings file over from the folder of the calling
        /// assembly, then loads EmailSettings.xml into EmailData or writes a default one. Each step
        /// logs its failures and continues, so a problem with the settings never stops the static
        /// constructor.
        /// </summary>
        public static void ProcessSettings() {
            var emailSchname = "EmailSettings.xsd";
            var settingsSchFile = System.IO.Path.Combine(SettingsFolder, emailSchname);
            var prevSchFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(
                                                        System.Reflection.Assembly.GetCallingAssembly().Location), emailSchname);
            try {
                if (File.Exists(prevSchFile)) {
                    if (File.Exists(settingsSchFile)) {
                        // Only file sizes are compared, so a schema of the same size is not
                        // replaced.
                        if (new FileInfo(prevSchFile).Length != new FileInfo(settingsSchFile).Length) {
                            File.Delete(settingsSchFile);
                            File.Copy(prevSchFile, settingsSchFile);
                        }
                    } else {
                        File.Copy(prevSchFile, settingsSchFile);
                    }
                }
            }
            catch (Exception exc) {
                Diagnostics.Trace("Task", "Unable to copy {0} to {1}", prevSchFile, settingsSchFile);
            }

            // The same name with ".xml" is the settings file itself, copied from the assembly
            // folder only when SettingsFolder has none.
            emailSchname = emailSchname.Replace(".xsd", ".xml");
            settingsSchFile = System.IO.Path.Combine(SettingsFolder, emailSchname);
            if (!File.Exists(settingsSchFile)) { // if we ave already created the schema at all the previous version does not matter
                prevSchFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(
                                                            System.Reflection.Assembly.GetCallingAssembly().Location), emailSchname);
                if (File.Exists(prevSchFile)) {
                    try {
                        File.Copy(prevSchFile, settingsSchFile);
                    }
                    catch (Exception exc) {
                        Diagnostics.Trace("Task", "Unable to copy " + prevSchFile + " to "+settingsSchFile);
                    }
                }
            }

            var filename = System.IO.Path.Combine(SettingsFolder, "EmailSettings.xml");
            if (System.IO.File.Exists(filename)) {
                try {
                    using (Stream stm = System.IO.File.OpenRead(filename)) {
                        // A read failure leaves EmailData as it was and is logged to the trace and
                        // the event log; failures in that logging are swallowed.
                        EmailData = new XmlSerializer(typeof(EmailSettings)).Deserialize(stm) as EmailSettings;
                    }
                } catch (Exception exc) {
                    try {
                        Diagnostics.Trace("Task", "Cannot read Email Settings from file "+filename+":\r\n" + ExceptionHandler.Info(exc));
                        System.Diagnostics.EventLog.WriteEntry("Rets Connector", string.Format("Cannot read Email Settings from file {0}:\r\n{1}", filename, exc));
                    } catch (Exception exc2) { }
                }
            } else {
                try {
                    // The default file is written from whatever EmailData holds, creating a new
                    // instance first only if it is null.
                    if (EmailData == null) {
                        EmailData = new EmailSettings();
                    }
                    using (System.IO.StreamWriter str = System.IO.File.CreateText(filename)) {
                        new XmlSerializer(typeof(EmailSettings)).Serialize(str, EmailData);
                    }
                    // The event log entry is written only after the default file has been created.
                    System.Diagnostics.EventLog.WriteEntry("Rets Connector", "Config file " + filename + " does not exist. Generating a default empty settings.");
                } catch (Exception exc) { 
                    try {
                        Diagnostics.Trace("Task", "Config file " + filename + " does not exist. Unable to generate default settings:\r\n" + ExceptionHandler.Info(exc));
                        System.Diagnostics.EventLog.WriteEntry("Rets Connector", string.Format("Config file {0} does not exist. Unable to generate default settings:\r\n{1}", filename, exc));
                    } catch (Exception exc2) { }               
                }
            }

        }


    }

    
}
