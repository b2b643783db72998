/*
 * Exposes a COM class that forwards each application-server and facade call over a sessionful WCF
 * channel, turning variant arguments into object arrays and reporting server errors as
 * COMException. Set_Appserver stores the host and port and builds the channel, and ProgramLogin
 * records its input in g_data_in. InicializaServer replays both to open a fresh session and log in
 * again. Some methods then retry their call once after a lost connection, and some also after a
 * timeout, while the rest only report the error. Until Set_Appserver has run, com is null and
 * calls fail.
 */
using System;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace QualeNia
{
    /// <summary>
    /// AutoDual generates a class interface that exposes every public member to COM for both early
    /// and late binding, and the ProgId lets COM clients and scripts create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("QualeNia.JalviNor")]
    [Guid("6E2D4241-1F68-4033-9D77-9E25F2B3B7C2")]
    public class JalviNor : Midas.IAppServer, IAppServerFacade, IDisposable
    {
        #region "CONSTANTES"
        /// <summary>
        /// Every forwarded call goes through this channel, and Set_Appserver replaces it, so a
        /// reconnect always opens a new session.
        /// </summary>
        private ServiceReference.IJalviNorWCF com;
        /// <summary>
        /// Fixed session-expired text that follows the exception type name for timeouts and, in
        /// several methods, lost connections, in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion
        #region "VARIABLES GLOBALE"
        /// <summary>
        /// Input of the last login, kept so InicializaServer can log in again with the same data
        /// after reconnecting.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login; g_Txterror becomes the
        /// COMException message when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_host;
        string g_port;
        #endregion
        #region "METODOS"
        /// <summary>
        /// Rebuilds the channel and then logs in again, because the contract requires a session and
        /// the new channel opens a new one. A login result of 1, including a lost connection or
        /// timeout during that login, throws a COMException here, so the calling method never makes
        /// its retry call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out  g_data_out, out  g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #endregion

        #region "METODOS PUBLICOS"

        /// <summary>
        /// Host and port are stored before the channel is built so that InicializaServer can
        /// rebuild the channel later with the same values.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The channel being replaced is aborted, so reconnects leave no session open behind;
            // Dispose releases the current channel.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<ServiceReference.IJalviNorWCF>(host, port).Channel;
        }

        #endregion
        #region "WEB SERVICES APPSERVER"

        /// <summary>
        /// On a lost connection or timeout, this reconnects and logs in again, but sends the Delta
        /// again only when the channel had already faulted, so it cannot have been sent; else the
        /// failure reaches the caller as a COMException. A second failure escapes the catch and is
        /// no longer wrapped as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is caught before CommunicationException because it derives from it,
            // so server faults are reported directly and never trigger a reconnect.
            try
            {
                object objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref OwnerData);
                if (objReturn == null)
                {
                    // COM interop marshals DBNull.Value as a Null variant, whereas null would
                    // reach the caller as Empty.
                    return System.DBNull.Value;
                }
                return objReturn;
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                // The session is rebuilt even when the Delta is not resent, so the caller's next
                // call goes to a channel that has logged in again.
                this.InicializaServer();
                // Only a channel that had already faulted cannot have sent the Delta; after any
                // other loss the server may have applied it, so it is not sent a second time.
                if (!(Exception is CommunicationObjectFaultedException))
                {
                    throw new COMException(Exception.Message);
                }
                // ErrorCount and OwnerData come from this second call.
                object objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref OwnerData);
                if (objReturn == null)
                {
                    return System.DBNull.Value;
                }
                return objReturn;
            }
            catch (TimeoutException TimeOutexc)
            {
                // The Delta may have been applied before the time ran out, so it is not sent again.
                this.InicializaServer();
                // The type name and Message are joined with no space, e.g.
                // "System.TimeoutException" followed directly by the session text.
                throw new COMException(TimeOutexc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other exception, including a NullReferenceException when Set_Appserver has
                // not run, is wrapped with its type name in front.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM variants before the call: a null CommandText becomes empty and Params
        /// becomes an object[]. For example, DBNull turns into [""], a single value 5 into [5], and
        /// an existing array is passed as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref  object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = String.Empty;
            }
            if (Params is DBNull)
            {
                Params = String.Empty;
            }
            object[] pArrayParams;
            if (Params is object[])
            {
                pArrayParams = (object[])Params;
            }
            else
            {
                pArrayParams = new object[1];
                pArrayParams[0] = Params;
            }
            try
            {
                object objReturn = com.AS_GetRecords(ProviderName, Count, out  RecsOut, Options, CommandText, ref  pArrayParams, ref  OwnerData);
                // The caller's Params is always reset to an empty string; any values the server
                // returns in pArrayParams are not copied back.
                Params = String.Empty;
                return objReturn;
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException)
            {
                // Retries once with the same normalised pArrayParams after logging in again.
                this.InicializaServer();
                object objReturn = com.AS_GetRecords(ProviderName, Count, out  RecsOut, Options, CommandText, ref  pArrayParams, ref  OwnerData);
                Params = String.Empty;
                return objReturn;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                // Unlike AS_ApplyUpdates and the other AS_ read methods, a timeout here also leads
                // to a new login and a second call.
                object objReturn = com.AS_GetRecords(ProviderName, Count, out  RecsOut, Options, CommandText, ref  pArrayParams, ref  OwnerData);
                Params = String.Empty;
                return objReturn;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Only DBNull is replaced, by [""]. The cast runs before the try, so a Data that is not an
        /// array raises InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pArrayData;
            if (!(Data is DBNull))
            {
                pArrayData = (object[])Data;
            }
            else
            {
                pArrayData = new object[1];
                pArrayData[0] = String.Empty;
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pArrayData);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException)
            {
                // One retry after logging in again; a timeout is not retried and only reports the
                // session text.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, pArrayData);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A lost connection is retried once after a new login; a timeout is reported without
        /// reconnecting.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same retry pattern as AS_GetProviderNames; OwnerData passes by ref through
        /// both attempts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed through unchanged, unlike the argument normalisation in AS_GetRecords and
        /// AS_DataRequest; a lost connection is retried once.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a lost connection is reported as a COMException carrying the WCF
        /// message, and the channel is not rebuilt here.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region "WEB SERVICES"

        /// <summary>
        /// Returns the server's login code. If the connection is lost or times out, it returns 1
        /// (a failed login) with the exception text instead of throwing, and p_data_out is set to
        /// the number 0, not an array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays exactly what the caller
                // passed, even if this login then fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException inside the try, and the last catch
                // wraps it as a COMException.
                object[] pArrayDataIN = (object[])p_data_in;
                object[] pArrayDataOUT;
                int returnValue = com.ProgramLogin(pArrayDataIN, out pArrayDataOUT, out p_txtError);
                p_data_out = pArrayDataOUT;
                return returnValue;
            }
            catch (FaultException Exception)
            {
                // A server fault still throws, unlike connection problems, which return 1.
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                // This also happens while logging in again inside InicializaServer, so a dropped
                // connection during reconnect counts as a failed login (result 1) there too.
                p_data_out = 0;
                p_txtError = Exception.Message;
                return 1;
            }
            catch (TimeoutException Exception)
            {
                p_data_out = 0;
                p_txtError = Exception.Message;
                return 1;
            }
            catch (Exception Exception)
            {
                throw new COMException(Exception.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes [""], and any other input is cast to object[] before the try, so a
        /// wrong type escapes as InvalidCastException. Lost connections and timeouts are both
        /// reported with the session text and never retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrayDataIN;
            object[] pArrayDataOUT;
            if (pDataIN is DBNull)
            {
                pArrayDataIN = new object[1];
                pArrayDataIN[0] = "";
            }
            else
            {
                pArrayDataIN = (object[])pDataIN;
            }
            try
            {
                int returnValue = com.Generic(pArrayDataIN, out pArrayDataOUT);
                pDataOUT = pArrayDataOUT;
                return returnValue;
            }
            catch (FaultException Exception){throw new COMException(Exception.Message);}
            catch (CommunicationException Exception){throw new COMException(Exception.GetType().FullName + Message);}
            catch (TimeoutException TimeOutexc){throw new COMException(TimeOutexc.GetType().FullName + Message);}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Errors carry the type name, two spaces and the session text, e.g.
        /// "System.ServiceModel.CommunicationException" then two spaces then Message; nothing is
        /// retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + Exception.Message);
            }
        }

        /// <summary>
        /// Reports errors the same way as BuscarFechaServidor, with the two-space separator, and
        /// never reconnects.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  "  + Message);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + "  "  + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  "  + e.Message);
            }
        }

        /// <summary>
        /// pDataOUT is assigned only on success; each catch throws, so the caller never receives a
        /// partial result.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrayDataIN = (object[])pArrPrograma;
                object[] pArrayDataOUT;
                com.BuscarPathProgramaArreglo(pArrayDataIN, pStParams, pStTipUsua, pStCodUsua, out pArrayDataOUT);
                pDataOUT = pArrayDataOUT;
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + Exception.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a wrong argument type becomes a COMException that begins
        /// with the InvalidCastException type name and two spaces.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pArrayDataIN = (object[])pDataIN;
                return com.GenerarRMT(pArrayDataIN);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + "  " + this.Message);
            }
            catch (Exception Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + Exception.Message);
            }
        }

        /// <summary>
        /// Reports errors the same way as GenerarRMT but returns no value to the caller.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pArrayDataIN = (object[])pDataIN;
                com.AsignaEmpresa(pArrayDataIN);
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TimeOutexc)
            {
                throw new COMException(TimeOutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like AS_GetRecords, both a lost connection and a timeout lead to a new login and one
        /// more call with the same input; pDataOUT and pStError then come from that second call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pArrayDataIN;
            object[] pArrayDataOUT;
            int returnValue;
            try
            {
                pArrayDataIN = (object[])pDataIN;
                returnValue = com.EjecutarSQL(pArrayDataIN, out pArrayDataOUT, out pStError);
                pDataOUT = pArrayDataOUT;
                return returnValue;
            }
            catch (FaultException Exception)
            {
                throw new COMException(Exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The cast is repeated because pArrayDataIN is not definitely assigned inside a
                // catch block after being set in the try.
                pArrayDataIN = (object[])pDataIN;
                returnValue = com.EjecutarSQL(pArrayDataIN, out pArrayDataOUT, out pStError);
                pDataOUT = pArrayDataOUT;
                return returnValue;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                pArrayDataIN = (object[])pDataIN;
                returnValue = com.EjecutarSQL(pArrayDataIN, out pArrayDataOUT, out pStError);
                pDataOUT = pArrayDataOUT;
                return returnValue;
            }
            catch (Exception Exception)
            {
                throw new COMException(Exception.GetType().FullName + "  " + Exception.Message);
            }
        }
        #endregion

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {   
                // Close on a faulted channel throws, so a faulted channel is aborted instead;
                // otherwise Close ends the session in an orderly way.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }
}
