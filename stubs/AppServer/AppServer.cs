// Stand-in for the Kactus application server, the product's own WCF service behind IKNmIcrccWCF,
// which can't be had here. It keeps its state in memory and answers from what arrives: users are
// USER:PASSWORD pairs given after the port, MIDAS providers are rows kept per name while it runs.
// Usage: mono AppServer.exe PORT USER:PASSWORD...
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmIcrccBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmIcrccWCF
    {
        static string[] users = new string[0];
        static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
        static int sessions;

        string user;
        object company;
        readonly List<string> exits = new List<string>();

        public static ServiceHost Start(int port, params string[] users)
        {
            AppService.users = users;
            ServiceHost host = new ServiceHost(typeof(AppService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmIcrccWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + port + "/" + typeof(IKNmIcrccWCF).Name);
            KnownTypesBehavior.Apply(endpoint);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Kactus stand-in listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        void LoggedIn()
        {
            if (user == null)
                throw new FaultException("Sesion no iniciada");
        }

        static List<object> Rows(string ProviderName)
        {
            List<object> rows;
            if (!providers.TryGetValue(ProviderName, out rows))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (users.Contains(pDataIN[0] + ":" + pDataIN[1]))
            {
                user = (string)pDataIN[0];
                pDataOUT = new object[] { user, Interlocked.Increment(ref sessions) };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos: " + pDataIN[0];
            return 1;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            exits.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(code => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + code + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                    providers[ProviderName] = new List<object>();
                providers[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn();
            object[] rows;
            lock (providers)
                rows = Rows(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray();
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (providers)
                return providers.Keys.ToArray<object>();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedIn();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn();
            OwnerData = ProviderName + ": " + CommandText;
        }
    }
}
