// Stand-in for the remote cooperation service DevXAdapter.BkmService (not available here): an in-memory service on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace DevXAdapter.BkmService
{
    /// <summary>
    /// One instance serves every caller. LogOn* opens a session and hands its token back as the cookie "BkmSession"
    /// (so the client's BasicHttpBinding needs AllowCookies = true); every other call finds its session by that cookie
    /// and fails with the fault "not logged on" without one. What is written is kept in memory per logged-on user
    /// (LogOn*'s mandant/user; passwords are not checked), keyed by ExternalKey; a read with a filter returns the record
    /// with the filter's ExternalKey, without a key (or filter) all records of that kind.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CoorRemoteService : ICoorRemote
    {
        public const string CookieName = "BkmSession";

        private class Session
        {
            public string User;
            public bool Trace;
            public string ExternalSystem;
            public List<string> Log = new List<string>();
            public Dictionary<string, Dictionary<string, IRecord>> Backup;
        }

        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        // user -> kind of record (ContactData ...) -> ExternalKey -> record
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, IRecord>>> stores = new Dictionary<string, Dictionary<string, Dictionary<string, IRecord>>>();

        public bool LogOn(string sMandant) => Open(sMandant);
        public bool LogOnDefault() => Open("(default)");
        public bool LogOnMandant(string sServer, string sDatabase, string sMandant, string sUser, string sPwd) => Open($"{sServer}/{sDatabase}/{sMandant}/{sUser}");
        public bool LogOnUser(string sServer, string sDatabase, string sUser, string sPwd) => Open($"{sServer}/{sDatabase}//{sUser}");
        public bool LogOnTrusted(string sServer, string sDatabase) => Open($"{sServer}/{sDatabase}//(trusted)");

        public bool LogOff()
        {
            lock (sessions)
                return sessions.Remove(Token() ?? "");
        }

        public bool BeginTransaction()
        {
            lock (sessions)
            {
                var vSession = Current();
                if (vSession.Backup != null)
                    return false;
                vSession.Backup = Store(vSession).ToDictionary(k => k.Key, k => new Dictionary<string, IRecord>(k.Value));
                return true;
            }
        }

        public bool Commit()
        {
            lock (sessions)
            {
                var vSession = Current();
                bool vOpen = vSession.Backup != null;
                vSession.Backup = null;
                return vOpen;
            }
        }

        public bool Rollback()
        {
            lock (sessions)
            {
                var vSession = Current();
                if (vSession.Backup == null)
                    return false;
                stores[vSession.User] = vSession.Backup;
                vSession.Backup = null;
                return true;
            }
        }

        public void SetExternalSystem(string sName) { lock (sessions) Current().ExternalSystem = sName; }
        public string[] GetErrorList() { lock (sessions) { Current(); return new string[0]; } }
        public string[] GetLogList() { lock (sessions) return Current().Log.ToArray(); }
        public void SetTraceMode(bool bTrace) { lock (sessions) Current().Trace = bTrace; }
        public void ClearTrace() { lock (sessions) Current().Log.Clear(); }

        public bool WriteContact(ContactData[] oData) => Write(oData);
        public ContactData[] ReadContact(ContactData oFilter) => Read(oFilter);
        public bool WriteProject(ProjectData[] oData) => Write(oData);
        public ProjectData[] ReadProject(ProjectData oFilter) => Read(oFilter);
        public bool WriteOrder(OrderData[] oData) => Write(oData);
        public OrderData[] ReadOrder(OrderData oFilter) => Read(oFilter);
        public bool WriteInvoice(InvoiceData[] oData) => Write(oData);
        public InvoiceData[] ReadInvoice(InvoiceData oFilter) => Read(oFilter);
        public bool WriteParish(ParishData[] oData) => Write(oData);
        public ParishData[] ReadParish(ParishData oFilter) => Read(oFilter);

        public OrderData[] ReadOrderByNumber(string sOrderNumber, string sCostObjectNumber)
        {
            lock (sessions)
                Current();
            throw new FaultException("ReadOrderByNumber: not supported by the stand-in (the order's number members are unknown)");
        }

        private bool Open(string aUser)
        {
            string vToken = Guid.NewGuid().ToString("N");
            lock (sessions)
                sessions[vToken] = new Session { User = aUser };
            var vResponse = new HttpResponseMessageProperty();
            vResponse.Headers[HttpResponseHeader.SetCookie] = CookieName + "=" + vToken + "; path=/";
            OperationContext.Current.OutgoingMessageProperties[HttpResponseMessageProperty.Name] = vResponse;
            return true;
        }

        private static string Token()
        {
            OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out object vProperty);
            string vCookies = (vProperty as HttpRequestMessageProperty)?.Headers[HttpRequestHeader.Cookie] ?? "";
            return vCookies.Split(';').Select(c => c.Trim()).Where(c => c.StartsWith(CookieName + "=")).Select(c => c.Substring(CookieName.Length + 1)).FirstOrDefault();
        }

        private Session Current()
        {
            if (sessions.TryGetValue(Token() ?? "", out Session vSession))
                return vSession;
            throw new FaultException("not logged on");
        }

        private Dictionary<string, Dictionary<string, IRecord>> Store(Session aSession)
        {
            if (!stores.TryGetValue(aSession.User, out var vStore))
                stores[aSession.User] = vStore = new Dictionary<string, Dictionary<string, IRecord>>();
            return vStore;
        }

        private Dictionary<string, IRecord> Records<T>(Session aSession)
        {
            var vStore = Store(aSession);
            if (!vStore.TryGetValue(typeof(T).Name, out var vRecords))
                vStore[typeof(T).Name] = vRecords = new Dictionary<string, IRecord>();
            return vRecords;
        }

        private bool Write<T>(T[] aData) where T : IRecord
        {
            lock (sessions)
            {
                var vSession = Current();
                if (aData == null || aData.Any(d => d == null || string.IsNullOrEmpty(d.ExternalKey)))
                    throw new FaultException(typeof(T).Name + ": ExternalKey missing");
                var vRecords = Records<T>(vSession);
                foreach (T vRecord in aData)
                    vRecords[vRecord.ExternalKey] = vRecord;
                if (vSession.Trace)
                    vSession.Log.Add($"{vSession.ExternalSystem}: {typeof(T).Name} {aData.Length} written");
                return true;
            }
        }

        private T[] Read<T>(T aFilter) where T : IRecord
        {
            lock (sessions)
            {
                var vRecords = Records<T>(Current()).Values.Cast<T>();
                if (!string.IsNullOrEmpty(aFilter?.ExternalKey))
                    vRecords = vRecords.Where(r => r.ExternalKey == aFilter.ExternalKey);
                return vRecords.ToArray();
            }
        }
    }

    /// <summary>Hosts CoorRemoteService on a BasicHttpBinding at http://127.0.0.1:(free port)/BkmService.</summary>
    public sealed class CoorRemoteHost : IDisposable
    {
        private readonly ServiceHost host;

        public Uri Address { get; }

        public CoorRemoteHost()
        {
            var vListener = new TcpListener(IPAddress.Loopback, 0);
            vListener.Start();
            int vPort = ((IPEndPoint)vListener.LocalEndpoint).Port;
            vListener.Stop();
            Address = new Uri($"http://127.0.0.1:{vPort}/BkmService");
            host = new ServiceHost(new CoorRemoteService(), Address);
            host.AddServiceEndpoint(typeof(ICoorRemote), new BasicHttpBinding(), "");
            host.Description.Behaviors.Add(new FaultPassing());
            host.Open();
        }

        public void Dispose() => host.Close();

        /// <summary>
        /// mono's dispatcher answers every exception of an operation, a FaultException too, with "internal error";
        /// this handler sends a FaultException's own fault as .NET does.
        /// </summary>
        private class FaultPassing : IServiceBehavior, IErrorHandler
        {
            public void ApplyDispatchBehavior(ServiceDescription aDescription, ServiceHostBase aHost)
            {
                foreach (ChannelDispatcher vDispatcher in aHost.ChannelDispatchers)
                    vDispatcher.ErrorHandlers.Add(this);
            }

            public void ProvideFault(Exception aError, MessageVersion aVersion, ref Message aFault)
            {
                // mono gives new FaultException(reason) an empty fault code; .NET uses "Sender" then
                if (aError is FaultException vFault)
                    aFault = Message.CreateMessage(aVersion, MessageFault.CreateFault(string.IsNullOrEmpty(vFault.Code?.Name) ? new FaultCode("Sender") : vFault.Code, vFault.Reason), vFault.Action);
            }

            public bool HandleError(Exception aError) => false;
            public void AddBindingParameters(ServiceDescription aDescription, ServiceHostBase aHost, System.Collections.ObjectModel.Collection<ServiceEndpoint> aEndpoints, BindingParameterCollection aParameters) { }
            public void Validate(ServiceDescription aDescription, ServiceHostBase aHost) { }
        }
    }
}
