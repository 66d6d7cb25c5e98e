/*
 * Calls the home registration service, records each failure as a ConnectionError, and applies a
 * valid reply to AppUser.Current. The parameterless constructor runs the whole check at once:
 * CallService, then CheckResponse, then ProcessResponse, and finally it publishes the first error
 * to HomeCaller.Himself. Data and the array constructor turn a result into a flat string array and
 * back.
 */
using Zendavan.Rets.Connector.Audit.HomeCallService;
using Zendavan.Rets.UserAuth;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;

namespace Zendavan.Rets.Connector.Audit
{
    public class ConnectionChecker
    {
        List<ConnectionError> errors = new List<ConnectionError>();
        string machineId = AppUser.Current.MachineId;
        string appUserGuid = "";
        public string SiteUrl { get; private set; } = "";

        public ConnectionChecker() 
        {
            CheckConnection ();
        }

        /// <summary>
        /// Layout of data from start: user guid, site URL, then groups of ConnectionError.DataSize
        /// strings. Trailing strings too few to form a whole group are ignored.
        /// </summary>
        public ConnectionChecker(string[] data, int start)
        {
            appUserGuid = data[start++];
            SiteUrl = data[start++];
            for (; start <= data.Length - ConnectionError.DataSize; start += ConnectionError.DataSize)
            {
                errors.Add(new ConnectionError(data, start));
            }
        }

        /// <summary>
        /// The first slot is filled from AppUser.Current.CheckingGuid, not from the stored
        /// appUserGuid.
        /// </summary>
        public string[] Data()
        {
            var ret = new List<string>() { AppUser.Current.CheckingGuid, SiteUrl };
            foreach (ConnectionError er in errors)
            {
                ret.AddRange(er.Data());
            }
            return ret.ToArray();
        }

        ConnectionError Err(int index)
        {
            if (errors.Count <= index)
            {
                return null;
            }
            return errors[index];
        }

        /// <summary>
        /// A missing error counts as ok, so when no errors were recorded every check passes.
        /// </summary>
        bool ErrIsOk(int index)
        {
            return Err(index) == null || Err(index).Status == ConnectionError.Result.NoError;
        }

        /// <summary>
        /// These are the first and second errors in the order they were recorded.
        /// </summary>
        public ConnectionError ServiceError { get { return Err(0); } }
        public ConnectionError SiteError { get { return Err(1); } }

        public bool ServiceOk { get { return ErrIsOk(0); } }
        public bool SiteOk { get { return ErrIsOk(1); } }

        public string AppUserGuid
        {
            get
            {
                return appUserGuid;
            }
        }
        public bool AppUserOk
        {
            get
            {
                return AppUser.Current.CheckGuid(appUserGuid);
            }
        }

        List<ConnectionError> CheckConnection()
        {
            RcRegResponse response = CallService();
            // if null, there must have been an error
            response = CheckResponse(response);

            ProcessResponse(response);

            // With no errors a NoError entry is published, which replaces any earlier failure.
            HomeCaller.Himself.LastConnectionError = errors.Count == 0 ? new ConnectionError(ConnectionError.Result.NoError, "") : errors[0];

            return errors;
        }

        RcRegResponse CallService()
        {
            try
            {
                using (HomeCallService.RcRegClient client = new HomeCallService.RcRegClient())
                {
                    // SiteUrl is taken from the configured endpoint before the call, so it is
                    // known even when the call fails.
                    SiteUrl = client.Endpoint.Address.Uri.ToString();

                    try
                    {
                        CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "Calling home to " + SiteUrl);
                        RcRegResponse response = client.GetReg(machineId, ProductVersion.Version, DateTime.Now);
                        if (response == null)
                        {
                            // After a service failure the site URL is requested directly, which
                            // adds a second error only if that request also fails.
                            AddError(ConnectionError.Result.NoResponse, "Webservice failed to return a response.");
                            CallSite(SiteUrl);
                        }
                        return response;
                    }
                    catch (Exception ex)
                    {
                        AddError(ConnectionError.Result.Failed, ex);
                        CallSite(SiteUrl);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the call itself, such as creating the client, leave no URL to
                // probe, so both recorded errors use NoClient.
                SiteUrl = "";
                AddError(ConnectionError.Result.NoClient, ex);
                AddError(ConnectionError.Result.NoClient, "Unable to discover the web site URL");
                return null;
            }
        }

        void CallSite(string site)
        {
            try
            {
                using (WebResponse siteResponse = WebRequest.Create(site).GetResponse())
                {
                    if (siteResponse == null)
                    {
                        AddError(ConnectionError.Result.NoResponse, string.Format("{0} failed to return a response.", site));
                    }
                }
            }
            catch (Exception ex)
            {
                AddError(ConnectionError.Result.Failed, ex);
            }
        }

        RcRegResponse CheckResponse(RcRegResponse resp)
        {
            try
            {
                if (resp == null)
                {
                    return null;
                }

                // A reply for a different machine id is recorded as Misdirected and is not
                // applied.
                if (resp.MachineID != machineId)
                {
                    AddError(ConnectionError.Result.Misdirected, "Response does not belong to this machine (" + resp.MachineID + "!=" + machineId + ")");
                    return null;
                }

                CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "HomeCall service response: {0}, {1}, {2}, {3}", resp.FeatureKey, resp.AvailableVersion, resp.NextCall, resp.CallPeriod);
                return resp;
            }
            catch (Exception ex)
            {
                AddError(ConnectionError.Result.Failed, ex);
                return null;
            }
        }

        void ProcessResponse(RcRegResponse response)
        {
            if (response == null)
            {
                return;
            }

            // Only a reply that passed CheckResponse gets here; its feature key and available
            // version are passed on to AppUser.Current.
            AppUser.Current.Set(response.FeatureKey, response.AvailableVersion);
            CYLATRA.Utils.Diagnostics.Trace(this.GetType(), "FeatureKey renewed.");
        }

        /// <summary>
        /// Both overloads trace the failure and append it, so errors stay in the order in which
        /// problems were found.
        /// </summary>
        private void AddError(ConnectionError.Result result, Exception ex)
        {
            CYLATRA.Utils.Diagnostics.Trace(this.GetType(), ex);
            errors.Add(new ConnectionError(result, ex.Message));
        }

        private void AddError(ConnectionError.Result result, string message)
        {
            CYLATRA.Utils.Diagnostics.Trace(this.GetType(), message);
            errors.Add(new ConnectionError(result, message));
        }
    }
}
