// Stand-in for the application server that serves IKNmActenWCF: plain, in memory, each answer computed from the call and the session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmActenBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmActenWCF
    {
        private static readonly Dictionary<string, List<object>> tables = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, object> lastParams = new Dictionary<string, object>();
        private string user;
        private object company;

        public static ServiceHost Host(string port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceWrapper<IKNmActenWCF>.UseKnownTypes(host.AddServiceEndpoint(typeof(IKNmActenWCF), new NetTcpBinding(), "net.tcp://127.0.0.1:" + port + "/IKNmActenWCF").Contract);
            host.Open();
            return host;
        }

        private static void Main(string[] args)
        {
            ServiceHost host = Host(args[0]);
            Console.WriteLine("AppServer on port " + args[0] + "; Enter stops it");
            Console.ReadLine();
            host.Close();
        }

        private void Call(string name, params object[] args)
        {
            Console.WriteLine(name + "(" + string.Join(", ", args) + ") user " + user);
            if (user == null && name != "ProgramLogin")
                throw new FaultException(name + ": no login in this session");
        }

        private static List<object> Table(string ProviderName)
        {
            lock (tables)
            {
                if (!tables.ContainsKey(ProviderName))
                    throw new FaultException("Unknown provider " + ProviderName);
                return tables[ProviderName];
            }
        }

        private static object[] RowsWithKey(string ProviderName, object key)
        {
            return Table(ProviderName).Where(row => Equals(((object[])row)[0], key)).ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new object[0];
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta);
            lock (tables)
            {
                if (!tables.ContainsKey(ProviderName))
                    tables[ProviderName] = new List<object>();
                tables[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, CommandText);
            lastParams[ProviderName] = Params;
            List<object> rows = Table(ProviderName);
            object[] records = (Count >= 0 ? rows.Take(Count) : rows).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data[0]);
            return RowsWithKey(ProviderName, Data[0]);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (tables)
                return string.Join(",", tables.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            object Params;
            lastParams.TryGetValue(ProviderName, out Params);
            return Params;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row);
            return RowsWithKey(ProviderName, ((object[])Row)[0]).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText);
            lastParams[ProviderName] = Params;
            if (CommandText != "DELETE")
                throw new FaultException("Unknown command " + CommandText);
            Table(ProviderName).Clear();
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            Console.WriteLine("exit of " + pStCodProg + " by " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(program + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            string sql = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sql))
            {
                pDataOUT = new object[0];
                pStError = "Empty SQL";
                return 1;
            }
            pDataOUT = new object[] { sql, company };
            pStError = "";
            return 0;
        }
    }
}
