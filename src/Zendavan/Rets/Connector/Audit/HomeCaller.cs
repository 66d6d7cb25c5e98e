/*
 * Keeps a per-machine schedule of calls to a remote registration service and sends it locally
 * collected audit data. A timer drives TimerElapsed, which moves the call time forward and calls
 * SendAudit. SendAudit uploads each backed-up audit folder and then applies the last valid reply
 * through CheckResponse and ProcessResponse. ProcessResponse stores the feature key and available
 * version and, when asked, replaces the schedule with the one the server sends. The call time,
 * period, last-call time, grace period and last connection error are saved to a text file after
 * each timed call, so the schedule carries over between runs.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.ServiceModel;

using Zendavan.Rets.UserAuth;
using Zendavan.Rets.Connector.Audit.HomeCallService;
using Zendavan.Rets.Connector.Audit;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.Audit
{
 public class HomeCaller : IHomeCaller
  {
    /// <summary>
    /// Stored under the common application data folder, so every user of the machine shares one
    /// schedule file.
    /// </summary>
    public static readonly string ConfigFileName = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
      @"ZendaVan\RetsConnector\HomeCaller.cfg");
    /// <summary>
    /// Measured in days and added to lastCall by ExpirationDate.
    /// </summary>
    public static readonly double ExpirationTimeout = 7.0;
    /// <summary>
    /// Used both as the version tag on the first line of the config file and as the version string
    /// sent with SetContactInfo.
    /// </summary>
    private const string AuditVersion = "1.1";
    private static HomeCaller himself;
    private readonly Timer callTimer;
    /// <summary>
    /// Wall-clock time of the next planned call; TimerElapsed compares it with DateTime.Now before
    /// doing any work.
    /// </summary>
    private DateTime timeToCall;
    /// <summary>
    /// Call interval in minutes; it is passed to TimeSpan.FromMinutes and multiplied by 60*1000
    /// when used as timer milliseconds.
    /// </summary>
    private int callPeriod;

    public static HomeCaller Himself
    {
      get
      {
        // Built on first access and reused after that, so the constructor's timer setup and config
        // read happen once per process.
        return himself ?? (himself = new HomeCaller());
      }
    }

    public Auditor MyAuditor { get; } = Auditor.Get();

    public DateTime LastCall { get { return lastCall; } }
    /// <summary>
    /// With the 7-day timeout, a last call at noon on day 1 expires at noon on day 8. While
    /// lastCall is still DateTime.MinValue, the result lies in the past and IsAlive is false.
    /// </summary>
    public DateTime ExpirationDate { get { return lastCall.AddDays(ExpirationTimeout); } }
    public bool IsAlive { get { return (ExpirationDate > DateTime.Now); } }
    /// <summary>
    /// True while fewer than hrsGracePeriod hours (72 unless the config file says otherwise) have
    /// passed since the last accepted response.
    /// </summary>
    public bool IsFresh { get { return ((DateTime.Now - lastCall).TotalHours < hrsGracePeriod); } }
    public int NumberOfTasks { get; set; }
    public int NumberOfScheduledTasks { get; set; }
    public string MachineID { get; }
    public Uri HomeCallUrl { get; private set; }

    /// <summary>
    /// Updated only by ProcessResponse, so it records the last non-null response that was applied,
    /// not the last attempt.
    /// </summary>
    private DateTime lastCall = DateTime.MinValue;
    private double hrsGracePeriod = 72.0;
    private ConnectionError lastConnectionError = new ConnectionError(ConnectionError.Result.NoError, "");
    public ConnectionError LastConnectionError
    {
      get { return lastConnectionError; }
      set
      {
        // The file is rewritten only when the new value differs under !=. Code inside this class
        // assigns the field directly, which skips this save until the next SaveCfg.
        bool save = (lastConnectionError != value);
        lastConnectionError = value;
        if (save)
          SaveCfg();
      }
    }

    private HomeCaller()
    {
      Diagnostics.Trace(GetType(), "Creating HomeCaller");
      // Created without a due time, so the timer stays idle until one of the Change calls below.
      callTimer = new Timer(TimerElapsed);
      this.MachineID = AppUser.Current.MachineId;
      // These defaults hold only when ReadCfg finds no usable file; otherwise ReadCfg overwrites
      // them.
      timeToCall = DateTime.Now;
      callPeriod = 30;
      ReadCfg();
      if (AppUser.Current.IsConfigured)
      {
        // Fires once at once with no period; TimerElapsed then sets each later due time itself.
        callTimer.Change(0, -1);
        using (RcRegClient rc = new RcRegClient())
          HomeCallUrl = rc.Endpoint.Address.Uri;
      }
      else
      {
        Diagnostics.Trace(GetType(), "Not yet configured.");
        // Calls with updateCallTimes true, so a valid response replaces timeToCall and callPeriod
        // before the first timer delay is worked out.
        CallHome(true);
        SaveCfg();
        TimeSpan delay = timeToCall - DateTime.Now;
        // A stored or returned call time that has already passed gives a negative delay, which is
        // clamped to zero so the timer fires at once.
        if (delay.Ticks < 0)
          delay = new TimeSpan(0);
        callTimer.Change(delay, TimeSpan.FromMinutes(callPeriod));
      }
      Diagnostics.Trace(GetType(), "HomeCaller created");
    }

    private void ReadCfg()
    {
      try
      {
        Diagnostics.Trace(GetType(), "Reading configuration from {0}", ConfigFileName);
        using (TextReader rdr = File.OpenText(ConfigFileName))
        {
          // The first line picks the layout. Both known versions read the same four lines; version
          // 1.1 adds a fifth holding the serialized connection error.
          string versionString = rdr.ReadLine();
          switch (versionString)
          {
            case "1.0":
              // The en-US culture matches the culture SaveCfg writes with, so the dates round-trip
              // whatever the machine's locale is.
              timeToCall = DateTime.Parse(rdr.ReadLine(), new CultureInfo("en-US"));
              callPeriod = int.Parse(rdr.ReadLine());
              lastCall = DateTime.Parse(rdr.ReadLine(), new CultureInfo("en-US"));
              hrsGracePeriod = double.Parse(rdr.ReadLine());
              Diagnostics.Trace(GetType(), "Read the configuration");
              break;
            case AuditVersion: // v1.1
              timeToCall = DateTime.Parse(rdr.ReadLine(), new CultureInfo("en-US"));
              callPeriod = int.Parse(rdr.ReadLine());
              lastCall = DateTime.Parse(rdr.ReadLine(), new CultureInfo("en-US"));
              hrsGracePeriod = double.Parse(rdr.ReadLine());
              lastConnectionError = new ConnectionError(rdr.ReadLine());
              Diagnostics.Trace(GetType(), "Read the configuration");
              break;
            // An unknown version leaves all fields at their constructor defaults.
            default:
              Diagnostics.Trace(GetType(), "Unknown configuration version");
              break;
          }
        }
      }
      catch (Exception e) { Diagnostics.Trace(GetType(), e); }
    }

    private void SaveCfg()
    {
      try
      {
        Diagnostics.Trace(GetType(), "Saving configuration to {0}", ConfigFileName);
        // Creates the folder on first save; CreateDirectory does nothing if it already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFileName));
        using (TextWriter wtr = File.CreateText(ConfigFileName))
        {
          // Always writes the 1.1 layout, so a 1.0 file is upgraded the next time it is saved.
          wtr.WriteLine(AuditVersion);
          wtr.WriteLine(timeToCall.ToString(new CultureInfo("en-US")));
          wtr.WriteLine(callPeriod);
          wtr.WriteLine(lastCall.ToString(new CultureInfo("en-US")));
          wtr.WriteLine(hrsGracePeriod);
          wtr.WriteLine(lastConnectionError.ToString());
          Diagnostics.Trace(GetType(), "Saved the configuration");
        }
      }
      catch (Exception e) { Diagnostics.Trace(GetType(), e); }
    }

    public void CheckMachineStatus()
    {
      Auditor.Get().Add(new StatusData(new[] { new Column<StatusColumn>(StatusColumn.MacAddressList, AppUser.Current.MacAddress) }));
    }

    private void TimerElapsed(object state)
    {
      try
      {
        DateTime now = DateTime.Now;
        // The one-second margin stops the timer from rescheduling itself for a tiny remaining
        // delay when it fires slightly early.
        if (now.AddSeconds(1) < timeToCall)
        {
          Diagnostics.Trace(GetType(), "Not yet time to call home, waiting until {0}, which is in {1} seconds",
            timeToCall, (timeToCall - now).TotalMilliseconds/1000.0);
          // One-shot wait for the remaining time; this branch runs again when the wait ends.
          callTimer.Change((int)(timeToCall - now).TotalMilliseconds, System.Threading.Timeout.Infinite);
        }
        else
        {
          // Moves the call time past now in whole periods. With timeToCall 10:00, now 10:45 and a
          // period of 30, 45/30 truncates to 1, plus 1 gives 2, so the next call is 11:00.
          int numberOfPeriodsPlus1 = (int)((DateTime.Now - timeToCall).TotalMinutes / callPeriod) + 1;
          timeToCall += TimeSpan.FromMinutes(numberOfPeriodsPlus1 * callPeriod);

          Diagnostics.Trace(GetType(), "Preparing a home call at {0}", timeToCall);

          SendAudit();
          SaveCfg();
          // timeToCall may have been replaced by SendAudit's response, so the delay is taken from
          // its current value.
          callTimer.Change(timeToCall - DateTime.Now, TimeSpan.FromMinutes(callPeriod));
        }
      }
      catch (Exception e)
      {
        Diagnostics.Trace(GetType(), e);
        Diagnostics.Trace(GetType(), "Will try the call again in {0} minutes", callPeriod);
        // Retries after one period in milliseconds, for example 30 minutes gives 1,800,000.
        callTimer.Change(callPeriod*60*1000, callPeriod*60*1000);
      }
    }

    public bool SendUserInfo(UserInfo info)
    {
      try
      {
        RcRegResponse resp = null;
        using (RcRegClient rc = new RcRegClient())
        {
          // The code is encrypted with a coder obtained from the machine ID before it is sent.
          resp = rc.SetContactInfo(MachineID, AuditVersion, DateTime.Now, AppUser.Coder(MachineID).Encrypt(info.Code));
        }
        // The reply skips CheckResponse, and updateCallTimes is false, so the feature key is
        // applied but the call schedule stays as it is.
        ProcessResponse(resp, false);
      }
      catch (Exception e)
      {
        lastConnectionError = new ConnectionError(ConnectionError.Result.Failed, e.Message);
        HandleException(e);
        return false;
      }
      return true;
    }

    public void SendAudit()
    {
      RcRegResponse resp = null;
      try
      {
        Diagnostics.Trace(GetType(), "Sending Audit");
        // Backup runs first so that BackupFolders below lists the data being sent.
        MyAuditor.Backup();
        using (RcRegClient rc = new RcRegClient())
        {
          try
          {
            foreach (string folder in MyAuditor.BackupFolders())
            {
              RcRegResponse current = null;
              HomeCallService.AuditData auditData = Audit(folder);
              if (null == auditData)
              {
                Diagnostics.Trace(GetType(), "No audit data found in {0}", folder);
              }
              else
              {
                try
                {
                  Diagnostics.Trace(GetType(), "Auditing {0} to {1}", folder, rc.Endpoint.Address.Uri.ToString());
                  current = rc.Audit(MachineID, ProductVersion.Version, DateTime.Now, auditData);
                }
                catch (Exception e)
                {
                  HandleException(e);
                  current = null;
                }
              }

              if (null != current)
              {
                // A folder is cleared once the service has returned a reply, even if CheckResponse
                // then rejects that reply.
                MyAuditor.ClearBackup(folder);
                current = CheckResponse(current);
                if (null != current)
                  resp = current;
              }
              else
              {
                AuditData oldData = MyAuditor.GetFullData(folder);
                // A folder that failed to upload is kept for another try unless it can't be read
                // or its status ended more than 14 days ago.
                if (null == oldData || oldData.Status.EndDate < DateTime.Now - TimeSpan.FromDays(14))
                  MyAuditor.ClearBackup(folder);
              }
            }
          }
          catch (Exception e)
          {
            Diagnostics.Trace("HomeCaller", "Failed to send audit: {0}", e);
            HandleException(e);
            resp = null;
          }
          // Without any valid audit reply, a plain registration call on the same client still
          // refreshes the feature key and schedule.
          if (null != resp)
            ProcessResponse(resp, true);
          else
            CallHome(rc, true);
        }
      }
      catch (Exception e)
      {
        ApplicationException apex = new ApplicationException("Unable to contact home site", e);
        Diagnostics.LogWinEvent("Rets Connector Scheduler", apex);
        Diagnostics.Trace(GetType(), apex);
      }
    }

    public void CallHome()
    {
      CallHome(false);
    }

    public void CallHome(bool updateCallTimes)
    {
      try
      {
        using (RcRegClient rc = new RcRegClient())
          CallHome(rc, updateCallTimes);
      }
      catch (Exception e)
      {
        lastConnectionError = new ConnectionError(ConnectionError.Result.Failed, e.Message);
        HandleException(e);
      }
    }

    private RcRegResponse CallHome(RcRegClient rc, bool updateCallTimes)
    {
      RcRegResponse resp;
      try
      {
        HomeCallUrl = rc.Endpoint.Address.Uri;
        Diagnostics.Trace(GetType(), "Calling home to {0}", HomeCallUrl);
        // A null, misdirected or failed reply turns into null here; ProcessResponse ignores null,
        // so nothing is changed in that case.
        resp = CheckResponse(rc.GetReg(MachineID, ProductVersion.Version, DateTime.Now));
      }
      catch (Exception e)
      {
        lastConnectionError = new ConnectionError(ConnectionError.Result.Failed, e.Message);
        HandleException(e);
        return null;
      }
      ProcessResponse(resp, updateCallTimes);
      return resp;
    }

    private RcRegResponse CheckResponse(RcRegResponse resp)
    {
      try
      {
        if (null == resp)
        {
          HandleException(new ApplicationException("HomeCall service returned null"));
          lastConnectionError = new ConnectionError(ConnectionError.Result.NoResponse, "Webservice failed to return a response.");
          return null;
        }
        // Rejects a reply whose machine ID is not exactly this machine's, so another machine's
        // feature key is never applied.
        if (resp.MachineID != MachineID)
        {
          HandleException(new ApplicationException("Response does not belong to this machine (" + resp.MachineID + "!=" + MachineID + ")"));
          lastConnectionError = new ConnectionError(ConnectionError.Result.Misdirected, "Webservice returned an incorrect response.");
          return null;
        }
        Diagnostics.Trace(GetType(), "HomeCall service response: {0}, {1}, {2}, {3}", resp.FeatureKey, resp.AvailableVersion, resp.NextCall, resp.CallPeriod);
        // Any accepted reply resets the stored error to NoError.
        lastConnectionError = new ConnectionError(ConnectionError.Result.NoError, "");
        return resp;
      }
      catch (Exception e)
      {
        HandleException(e);
        lastConnectionError = new ConnectionError(ConnectionError.Result.Failed, e.Message);
        return null;
      }
    }

    private void ProcessResponse(RcRegResponse response, bool updateCallTimes)
    {
      if (null == response) return;
      if (updateCallTimes)
      {
        // Only timed and first-run calls take the server's schedule; user-info replies leave it as
        // it is.
        timeToCall = response.NextCall;
        callPeriod = response.CallPeriod;
      }
      AppUser.Current.Set(response.FeatureKey, response.AvailableVersion);
      Diagnostics.Trace(GetType(), "FeatureKey renewed.");
      Diagnostics.Trace(GetType(), "Next call planned for {0}, and every {1} minutes after.", timeToCall, callPeriod);
      // Set after the feature key is applied, so IsAlive and IsFresh reflect replies that actually
      // took effect.
      lastCall = DateTime.Now;
    }

    private void HandleException(Exception ex)
    {
      Diagnostics.LogWinEvent("Rets Connector Scheduler", new ApplicationException("Unable to contact home site", ex));
      Diagnostics.Trace(GetType(), ex);
    }

    /// <summary>
    /// The object is created before it is filled; an exception during filling is traced and null
    /// is returned.
    /// </summary>
    private HomeCallService.AuditData Audit(string folder)
    {
      HomeCallService.AuditData auditData = null;
      try
      {
        Diagnostics.Trace("HomeCaller.Audit", "Generating audit data for {0}", folder);

        auditData = new HomeCallService.AuditData();
        var dbAuditData = MyAuditor.GetFullData(folder);
        HomeCallService.StatusData status;
        // The status block carries this machine's ID and the stored begin and end dates.
        auditData.status = status = new HomeCallService.StatusData
        {
          MachineID = MachineID,
          BeginDate = dbAuditData.Status.BeginDate,
          EndDate   = dbAuditData.Status.EndDate,
          data = new System.Collections.Generic.Dictionary<int,string>(),
        };
        foreach (StatusColumn field in dbAuditData.Status.Keys)
          status.data[(byte)field] = dbAuditData.Status[field];
        var category = dbAuditData.Status.Category;
        // Each of these values is added only when auditing is enabled for its column in the stored
        // status category.
        SetStatusAuditData(category, status, StatusColumn.ExtraFeatures, (int)AppUser.Current.Privileges);

        var localAddresses = Dns.GetHostAddresses(Dns.GetHostName());
        var localIPs = new string[localAddresses.Length];
        for (int i = 0; i < localAddresses.Length; i++)
          localIPs[i] = localAddresses[i].ToString();
        SetStatusAuditData(category, status, StatusColumn.LocalIP, string.Join(",", localIPs));
        // Stores the current time zone name, using the daylight name while daylight saving time is
        // in effect.
        SetStatusAuditData(category, status, StatusColumn.OS, (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName));
        SetStatusAuditData(category, status, StatusColumn.Version, ProductVersion.Version);
        SetStatusAuditData(category, status, StatusColumn.NumberOfTasks, NumberOfTasks);
        SetStatusAuditData(category, status, StatusColumn.NumberOfScheduledTasks, NumberOfScheduledTasks);

        auditData.user = new HomeCallService.UserData[dbAuditData.User.Count];
        int i_usr = 0;
        foreach (var userAudit in dbAuditData.User)
        {
          auditData.user[i_usr++] = new HomeCallService.UserData
          {
            UserID = userAudit.Key.ToString(),
            data = userAudit.Count<=0 ? null : new System.Collections.Generic.Dictionary<int,string>(),
          };
          foreach (UserColumn field in userAudit.Keys)
            auditData.user[i_usr-1].data[(byte)field] = userAudit[field];
        }

        auditData.task = new HomeCallService.TaskData[dbAuditData.Task.Count];
        int i_tsk = 0;
        foreach (var taskAudit in dbAuditData.Task)
        {
          auditData.task[i_tsk++] = new HomeCallService.TaskData
          {
            data = taskAudit.Count<=0 ? null : new System.Collections.Generic.Dictionary<int,string>(),
          };
          foreach (TaskColumn field in taskAudit.Keys)
            auditData.task[i_tsk-1].data[(byte)field] = taskAudit[field];

          // Each task's searches are copied into an array sized from the stored search count, one
          // SearchData per stored search.
          auditData.task[i_tsk - 1].Search = new HomeCallService.SearchData[taskAudit.Search.Count];
          int i_srch = 0;
          foreach (var searchAudit in taskAudit.Search)
          {
            auditData.task[i_tsk - 1].Search [i_srch++] = new HomeCallService.SearchData
            {
              data = searchAudit.Count <= 0 ? null : new System.Collections.Generic.Dictionary<int, string>(),
            };
            foreach (SearchColumn field in searchAudit.Keys)
              auditData.task[i_tsk - 1].Search[i_srch - 1].data[(byte)field] = searchAudit[field];
          }
        }
      }
      catch (Exception e)
      {
        Diagnostics.Trace(GetType(), "Unable to generate HomeCall audit data: {0}", e);
        // Any failure discards the partly filled object, and SendAudit then treats the folder as
        // having no data.
        auditData = null;
      }
      return auditData;
    }

    static void SetStatusAuditData(int category, HomeCallService.StatusData to, StatusColumn col, object defaultValue)
    {
      // Overwrites any value already copied from the stored status for that column; a null value
      // would throw from ToString into the caller's catch.
      if (AppUser.Current.IsAuditing(category, (byte)col))
        to.data[(byte)col] = defaultValue.ToString();
    }
  }
}
