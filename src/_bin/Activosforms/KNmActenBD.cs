/*
 * Adapts COM calls to a session-based WCF service: each public method forwards its arguments to
 * the channel in com and turns any failure into a COMException that COM callers can catch. Before
 * forwarding, several methods reshape COM variant input, replacing DBNull with a one-element array
 * holding "" and casting or wrapping values into the object[] the service contract expects.
 * Set_Appserver has to run first to create the channel, and it records the host and port.
 * ProgramLogin records its login input. InicializaServer replays both after a communication or
 * timeout failure, so some methods can rebuild the session and retry once. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmActenBD.ServiceReference;
namespace KNmActenBD
{
    /// <summary>
    /// AutoDual exposes the class's own members to COM through a dual interface, and COM clients
    /// create it by the ProgId given here.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), ProgId("KNmActenBD.KNmActen"),Guid("379F8ADD-1CA7-433A-8710-279F374FDF9A")]
    public class KNmActen : IKNmActen,  Midas.IAppServer, IDisposable
    {

        #region Variables Globales
        /// <summary>
        /// User-facing inactivity text, appended after the exception type name when a communication
        /// or timeout failure is reported without a retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs; a call made before then raises a NullReferenceException
        /// inside the try, which is reported as a COMException.
        /// </summary>
        private ServiceReference.IKNmActenWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so that InicializaServer can log in again on a
        /// new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the outputs of the login that InicializaServer replays; only g_Txterror is read
        /// afterwards, as the message of the exception thrown on failure.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to open a
        /// fresh channel.
        /// </summary>
        private string g_host;
        private string g_port;
        #endregion


        #region Método
        /// <summary>
        /// On a communication or timeout failure this reconnects and repeats the call once; the
        /// repeat runs inside the catch block, so an exception from it reaches the caller as it is,
        /// not wrapped in a COMException.
        /// </summary>
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object g_results = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant rather than an empty reference.
                if (g_results == null)
                    return System.DBNull.Value;
                return g_results;
            }
            catch (FaultException ex)
            {
                // FaultException is an error the service returned; it derives from
                // CommunicationException, so it must be caught first or it would trigger a
                // reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Opens a new channel and logs in again with the saved login data before the
                // single retry; a failed login raises a COMException instead.
                InicializaServer();

                object g_results = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (g_results == null)
                    return System.DBNull.Value;
                return g_results;
            }
            catch (TimeoutException timeOutEx)
            {
                InicializaServer();

                object g_results = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (g_results == null)
                    return System.DBNull.Value;
                return g_results;
            }
            catch (Exception ex)
            {
                // Any other failure is reported with its full type name placed directly before its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// The contract needs Params as object[], so the input is normalised before the call.
        /// Example: Params = 5 gives g_params = {5}; Params = DBNull gives {""}; an object[] is
        /// passed as is.
        /// </summary>
        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] g_params;
            if ((Params is object[]) && !(Params is DBNull))
                g_params = (object[])Params;
            else
            {
                g_params = new object[1];
                g_params[0] = Params;
            }

            try
            {
                object g_results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_params, ref OwnerData);
                // Params is reset to "" after every successful call, so values the service writes
                // back into g_params are not returned to the caller.
                Params = "";
                return g_results;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object g_results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_params, ref OwnerData);
                Params = "";
                return g_results;
            }
            catch (TimeoutException timeOutEx)
            {
                InicializaServer();
                object g_results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_params, ref OwnerData);
                Params = "";
                return g_results;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// DBNull Data is sent as {""}; any other value is cast to object[] before the try, so a
        /// non-array value throws an InvalidCastException that is not turned into a COMException.
        /// </summary>
        public object AS_DataRequest(String ProviderName, object Data)
        {
            object[] g_data;
            if (!(Data is DBNull))
                g_data = (object[])Data;
            else
            {
                g_data = new object[1];
                g_data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, g_data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // A communication failure reconnects and retries once, but a timeout is reported
                // straight away with the inactivity text.
                return com.AS_DataRequest(ProviderName, g_data);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Same failure handling as AS_DataRequest: retry once after a communication failure, no
        /// retry after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Passes OwnerData by reference so the service's changes reach the COM caller, with the
        /// same retry rules as AS_DataRequest.
        /// </summary>
        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded unchanged; the failure handling matches AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retries: a communication failure is reported with only its own message, and a
        /// timeout with the inactivity text.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code and error text. A communication or timeout failure
        /// does not throw; the method returns 0, with p_data_out set to the boxed integer 0 and the
        /// failure text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so the input is kept for later re-logins even if this
                // call fails.
                g_data_in = p_data_in;
                object[] g_data_outArr;
                // A p_data_in that is not an object[] fails this cast and is reported through the
                // general catch as a COMException.
                int g_resul = com.ProgramLogin((object[])p_data_in, out g_data_outArr, out p_txtError);
                p_data_out = g_data_outArr;
                return g_resul;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException timeOutEx)
            {
                p_data_out = 0;
                p_txtError = timeOutEx.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, only the message is used, without the exception type
                // name.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as {""}. Any other input is cast to object[] before the try, so a
        /// value of the wrong type throws an InvalidCastException that is not converted.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] g_dataIN;
            if ((pDataIN is DBNull))
            {
                g_dataIN = new object[1];
                g_dataIN[0] = "";
            }
            else
            {
                g_dataIN = (object[])pDataIN;
            }
            try
            {
                object[] g_dataOUT;
                int g_intResul = com.Generic(g_dataIN, out g_dataOUT);
                pDataOUT = g_dataOUT;
                return g_intResul;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Never retries: communication and timeout failures are both reported as the
                // exception type name followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// From here on, errors are built as the type name, two spaces, then the message, and
        /// nothing is retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; a cast failure is caught and reported through the
        /// general handler.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] g_dataArrOut;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out g_dataArrOut);
                pDataOUT = g_dataArrOut;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The input must be an object[]; the integer result from the service is returned
        /// unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// The input is cast to object[] inside the try, so a wrong type becomes a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeOutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this reconnects and retries once on a communication or timeout
        /// failure, and the retry's exceptions are not wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] g_dataOutArr;
                int g_result = com.EjecutarSQL((object[])pDataIN, out g_dataOutArr, out pStError);
                pDataOUT = g_dataOutArr;
                return g_result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object[] g_dataOutArr;
                // The input is cast again for the retry; a cast failure here would already have
                // failed on the first attempt, so it cannot reach this line.
                int g_result = com.EjecutarSQL((object[])pDataIN, out g_dataOutArr, out pStError);
                pDataOUT = g_dataOutArr;
                return g_result;
            }
            catch (TimeoutException timeOutEx)
            {
                InicializaServer();
                object[] g_dataOutArr;
                int g_result = com.EjecutarSQL((object[])pDataIN, out g_dataOutArr, out pStError);
                pDataOUT = g_dataOutArr;
                return g_result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Does not create a channel; Set_Appserver has to be called before any service method.
        /// </summary>
        public KNmActen() { }

        /// <summary>
        /// Rebuilds the session after a lost channel. Because the contract requires a session, a
        /// new channel alone would not carry the earlier login, so the login is replayed.
        /// </summary>
        private void InicializaServer()
        {
            // Reuses the saved host and port and replaces com with a new channel.
            Set_Appserver(g_host, g_port);
            // Only a return value of 1 raises. Any other value lets the caller's retry go ahead,
            // including the 0 that ProgramLogin returns when the replayed login itself meets a
            // communication or timeout failure.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Each call stores the address for later reconnects and replaces the current channel with
        /// a newly created one.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            com = new ServiceWrapper<IKNmActenWCF>(host, port).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Does nothing if no channel was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel would throw, so a faulted channel is aborted instead.
                // The cast needs the channel object to implement IClientChannel, as WCF channel
                // proxies do.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
            }
        }

    }
}
