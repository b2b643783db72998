// Stand-in for the application server: a per-session service whose answers are computed from what
// it receives, with no database, so that a caller sees each value cross the wire.
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using QualeNia.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class JalviNorService : IJalviNorWCF
    {
        /// <summary>Accepted logins since the process started.</summary>
        public static int Logins;

        /// <summary>Updates applied since the process started.</summary>
        public static int Updates;

        string user;

        /// <summary>
        /// Opens the service, or a subclass given as service, on this machine at the address
        /// ServiceWrapper builds for the port.
        /// </summary>
        public static ServiceHost Start(int port, Type service = null)
        {
            var host = new ServiceHost(service ?? typeof(JalviNorService));
            host.AddServiceEndpoint(typeof(IJalviNorWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + nameof(IJalviNorWCF));
            host.Open();
            return host;
        }

        void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("The session has not logged in");
            }
        }

        static string Describe(object[] items)
        {
            return items.Length + ":" + string.Join(",", items);
        }

        static byte[] Packet(params object[] parts)
        {
            return Encoding.UTF8.GetBytes(string.Join("|", parts));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            Interlocked.Increment(ref Logins);
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            Interlocked.Increment(ref Updates);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            RecsOut = Params.Length;
            return Packet(ProviderName, CommandText, Describe(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return ProviderName + "|" + Describe(Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return "Providers of " + user;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return Packet("Params", ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Packet(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            OwnerData = ProviderName + "|" + CommandText + "|" + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The SQL statement is empty";
                return 1;
            }
            pDataOUT = new object[] { Describe(pDataIN) };
            return 0;
        }
    }
}
