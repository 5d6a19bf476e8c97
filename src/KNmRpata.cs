/*
 * Exposes a COM object that forwards both the IAppServer provider calls and the IKNmRpata
 * operations to a sessionful WCF channel held in com. On the way it converts COM values such as
 * DBNull and untyped arrays into the object[] shapes the contract expects. Set_Appserver must run
 * first to build the channel, and ProgramLogin stores its input so that InicializaServer can later
 * rebuild the channel and log in again with the same values. On a communication or timeout
 * failure, some methods reconnect this way and repeat the call once, while others turn the failure
 * into a COMException. Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KNmRpataBD.ServiceReference;

namespace KNmRpataBD
{
    /// <summary>
    /// Registered for COM with an AutoDual class interface under the ProgId below, so COM clients
    /// can create it by name and bind early or late.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0B1B3316-6F1E-463D-A57C-91BF45CAB917")]
    [ProgId("KNmRpataBD.KNmRpata")]
    public class KNmRpata : IKNmRpata, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy channel created by Set_Appserver and null until then. A call made before that
        /// dereferences null inside a try and surfaces as a COMException from the general catch.
        /// </summary>
        private IKNmRpataWCF com = null;
        /// <summary>
        /// Login input kept from the latest ProgramLogin call. InicializaServer replays it through
        /// the same object[] cast, so it must remain an array the service accepts.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Outputs of a replayed login; g_txtError becomes the exception message when the replayed
        /// login returns 1.
        /// </summary>
        private object g_data_out = null;
        private string g_txtError = null;
        /// <summary>
        /// Endpoint arguments from the latest Set_Appserver call, reused each time the channel is
        /// rebuilt.
        /// </summary>
        private string g_valueA = null;
        private string g_valueB = null;

        ///<summary>
        ///Constructor
        ///</summary>
        public KNmRpata()
        {
        }

        /// <summary>
        /// Rebuilds the channel and repeats the last login from stored state. Only a return code of
        /// 1 throws. A communication or timeout failure inside ProgramLogin returns 0 instead, so
        /// nothing is thrown here and the caller goes on to its retry on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_txtError)==1)
                throw new COMException(g_txtError);
        }

        /// <summary>
        /// The arguments are stored before the wrapper is built, so a later reconnect reuses them
        /// even if construction here fails.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // A new wrapper is made on every call. The previous channel, often a lost one that
            // cannot be closed normally, is aborted first so its connection and session are released.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Set_Appserver and Dispose cast the channel taken from this wrapper to
            // IClientChannel, so it must be a WCF client channel.
            KactusDiscovery.ServiceWrapper<IKNmRpataWCF> wrapper = new KactusDiscovery.ServiceWrapper<IKNmRpataWCF>(valueA, valueB);
            com = wrapper.Channel;
        }
        #region "Métodos de la interfaz IAppServer"
        /// <summary>
        /// Text appended after the exception type name when a communication or timeout failure is
        /// reported without reconnecting.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public Object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount,
            ref Object OwnerData)
        {
            // Catch order matters. FaultException derives from CommunicationException, so it comes
            // first and reports the service's own fault text instead of triggering a reconnect.
            // TimeoutException is not a CommunicationException and gets its own branch.
            try
            {
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM marshals as a null variant rather
                // than an empty one.
                return res == null ? DBNull.Value : res;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The reconnect and the second call run inside the catch block. If they fail, the
                // exception leaves the method without passing through the later catch clauses and
                // is not rewrapped here.
                InicializaServer();
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// The result is returned as the service gives it, with no DBNull mapping as in
        /// AS_ApplyUpdates.
        /// </summary>
        public Object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText,
            ref Object Params, ref Object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes "", which the next step wraps as a one-element array. For
            // example, DBNull gives {""}, a scalar 5 gives {5}, and an existing object[] passes
            // through unchanged.
            if (Params is DBNull)
                Params = "";

            object[] datParams;
            if (Params is object[])
                datParams = (object[])Params;
            else
            {
                datParams = new object[] { Params };
            }
            try
            {
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref datParams, ref OwnerData);
                // Params is always cleared to an empty string for the caller. Any values the
                // service returns in datParams are not copied back.
                Params = "";
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry sends the same datParams array that was built before the first
                // attempt.
                InicializaServer();
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref datParams, ref OwnerData);
                Params = "";
                return res;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref datParams, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(String ProviderName, Object Data)
        {

            object[] datData;
            // Any Data that is not DBNull is cast straight to object[]. This cast sits outside the
            // try, so a value of another type raises InvalidCastException that the handlers below
            // do not catch.
            if (!(Data is DBNull))
                datData = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                datData = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, datData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datData);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here, unlike communication failures; the caller gets
                // the type name followed by the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: reconnect and retry once on communication failure,
        /// report the inactivity text on timeout.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through without conversion, unlike Data in AS_DataRequest.
        /// </summary>
        public Object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                // This provider call never reconnects; even a communication failure is reported
                // with its own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Función para implementar la interfaz IKNmRpata
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so it replaces the replay data
                // even when this login fails.
                g_data_in = p_data_in;
                object[] datIN = (object[])p_data_in;
                object[] pDataOut;
                var res = com.ProgramLogin(datIN, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return res;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures return 0, with the boxed integer 0 as output
                // and the exception text as the error, instead of throwing. InicializaServer
                // treats only a 1 result as failure.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {

                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datIN;
            // DBNull input is sent as {""}; any other value is cast to object[] outside the try,
            // so a wrong type escapes the handlers.
            if (pDataIN is DBNull)
                datIN = new object[] { "" };
            else
            {
                datIN = (object[])pDataIN;
            }
            try
            {
                object[] datOUT;
                var res = com.Generic(datIN, out datOUT);
                pDataOUT = datOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: both communication and timeout failures report the type name
                // followed by the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From this method on, messages put two spaces between the exception type name and
                // the text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua,
            string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a wrong input type is reported as a
                // COMException through the general catch.
                object[] datPrograma = (object[])pArrPrograma;
                object[] datOUT;
                com.BuscarPathProgramaArreglo(datPrograma, pStParams, pStTipUsua, pStCodUsua, out datOUT);
                pDataOUT = datOUT;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // A non-array input fails this cast and reaches the general catch, not the
                // communication branches.
                object[] datIN = (object[])pDataIN;
                return com.GenerarRMT(datIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // As in GenerarRMT, a wrong input type surfaces through the general catch with its
                // type name.
                object[] datIN = (object[])pDataIN;
                com.AsignaEmpresa(datIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Among the IKNmRpata operations, this is the only one that reconnects and retries once on
        /// both communication and timeout failures.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            object[] datIN;
            object[] datOUT;
            int res;
            try
            {
                // An InvalidCastException raised here goes to the general catch, not to the retry
                // branches.
                datIN = (object[])pDataIN;
                res = com.EjecutarSQL(datIN, out datOUT, out pStError);
                pDataOUT = datOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The input is cast again because, under C# definite-assignment rules, datIN
                // assigned in the try is not definitely assigned in a catch block.
                InicializaServer();
                datIN = (object[])pDataIN;
                res = com.EjecutarSQL(datIN, out datOUT, out pStError);
                pDataOUT = datOUT;
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                datIN = (object[])pDataIN;
                res = com.EjecutarSQL(datIN, out datOUT, out pStError);
                pDataOUT = datOUT;
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Método para liberar recursos
        /// </summary>
        public void Dispose()
        {
            // Close is attempted only on a channel that is not Faulted, since closing a faulted
            // WCF channel throws. A faulted channel is aborted instead, which drops the session
            // without the close handshake.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }

        }
    }
}
