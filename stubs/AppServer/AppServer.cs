// Stand-in for the application server that KNmRpata calls. It hosts the IKNmRpataWCF contract
// over net.tcp and computes every answer from what it is sent and from its own store in memory:
// provider name to a list of rows, shared by all sessions and empty at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmRpataBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmRpataWCF
    {
        private static readonly Dictionary<string, List<string>> g_store = new Dictionary<string, List<string>>();
        private static string g_password;
        private bool ingreso = false;
        private string empresa = "";

        /// <summary>
        /// Opens the service at net.tcp://localhost:port/IKNmRpataWCF; a login takes the password given.
        /// </summary>
        public static ServiceHost Abrir(int port, string password)
        {
            g_password = password;
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmRpataWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmRpataWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args[1]);
            Console.WriteLine("Servidor de aplicaciones escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Ingreso()
        {
            if (!ingreso)
                throw new FaultException("Sesión sin ingreso");
        }

        /// <summary>
        /// Runs f on the rows of a provider, under the store's lock. Without a login, or with no such
        /// provider unless crear, it raises a fault.
        /// </summary>
        private T Filas<T>(string provider, bool crear, Func<List<string>, T> f)
        {
            Ingreso();
            lock (g_store)
            {
                List<string> filas;
                if (!g_store.TryGetValue(provider, out filas))
                {
                    if (!crear)
                        throw new FaultException("Proveedor " + provider + " no existe");
                    g_store[provider] = filas = new List<string>();
                }
                return f(filas);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ingreso = pDataIN.Length == 2 && !string.IsNullOrEmpty(pDataIN[0] as string)
                && (pDataIN[1] as string) == g_password;
            pDataOUT = ingreso ? new object[] { pDataIN[0] } : new object[0];
            pStError = ingreso ? "" : "Usuario o clave no válidos";
            return ingreso ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            return Filas(ProviderName, true, filas =>
            {
                filas.AddRange(((string)Delta).Split('\n').Where(l => l != ""));
                return (object)null;
            });
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var leidas = Filas(ProviderName, false, filas => filas.Take(Count < 0 ? filas.Count : Count).ToList());
            RecsOut = leidas.Count;
            return string.Join("\n", leidas);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Filas(ProviderName, false, filas => filas.Count(f => f.Contains(Data[0].ToString())));
        }

        public object AS_GetProviderNames()
        {
            Ingreso();
            lock (g_store)
                return string.Join(",", g_store.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Filas(ProviderName, false, filas => filas.Count);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Filas(ProviderName, false, filas => filas[Convert.ToInt32(Row)]);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Filas(ProviderName, false, filas => filas.RemoveAll(f => f == CommandText));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Ingreso();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Ingreso();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Filas("SALIDAS", true, filas => { filas.Add(pStCodProg); return 0; });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Ingreso();
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(empresa, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Filas("RMT", true, filas => { filas.AddRange(pDataIN.Select(i => i.ToString())); return pDataIN.Length; });
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Ingreso();
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Ingreso();
            bool vacia = string.IsNullOrWhiteSpace(pDataIN[0] as string);
            pDataOUT = vacia ? new object[0] : pDataIN;
            pStError = vacia ? "Sentencia SQL vacía" : "";
            return vacia ? 1 : 0;
        }
    }
}
