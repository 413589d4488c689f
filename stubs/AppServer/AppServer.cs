// Plain stand-in for the application server, which can't be had here. It holds no business logic:
// each answer is computed from what the call brings and what earlier calls stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KGnCcostBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Server : IKGnCcostWCF
    {
        // Kept by the server, not the session, so a reconnected client still finds its rows.
        static readonly Dictionary<string, List<object>> Rows = new Dictionary<string, List<object>>();

        string user;
        object company;

        public static ServiceHost Start(string port)
        {
            ServiceHost host = new ServiceHost(typeof(Server));
            KactusDiscovery.KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKGnCcostWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKGnCcostWCF").Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Start(args[0]);
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/IKGnCcostWCF");
            while (Console.ReadLine() != null) { }
            host.Close();
        }

        // The session's user and company, then the values that reached the call.
        object[] Echo(params object[] values)
        {
            if (user == null)
                throw new FaultException("Sesión sin ingreso: llame ProgramLogin primero");
            return new object[] { user, company }.Concat(values).ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || String.IsNullOrEmpty(pDataIN[0] as string) || String.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Echo();
            lock (Rows)
            {
                if (!Rows.ContainsKey(ProviderName))
                    Rows[ProviderName] = new List<object>();
                Rows[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            OwnerData = Echo(CommandText, Params);
            List<object> rows;
            lock (Rows)
                rows = Rows.ContainsKey(ProviderName) ? Rows[ProviderName].ToList() : new List<object>();
            object[] records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_GetProviderNames()
        {
            Echo();
            lock (Rows)
                return String.Join(",", Rows.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Echo(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Echo(ProviderName, Row, RequestType, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Echo(ProviderName, Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Echo(ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Echo(pDataIN);
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Echo();
            Console.WriteLine("ActualizarSalidas: programa " + pStCodProg + ", usuario " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Echo(pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Echo();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Echo();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Echo(pDataIN);
            if (String.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pStError = "";
            return 0;
        }
    }
}
