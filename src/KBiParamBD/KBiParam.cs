/*
 * Exposes to COM a client that passes every IAppServer and IKBiParam call to a WCF channel typed
 * as IKBiParamWCF. On the way in it turns loosely typed COM values into object arrays, and on the
 * way out it turns service errors into COMException. Set_Appserver must run first, since it builds
 * the channel held in com and records the server and service names; ProgramLogin then records its
 * input in g_data_in. InicializaServer reuses those saved values to rebuild the channel and log in
 * again, and several methods call it after a CommunicationException or TimeoutException and then
 * repeat their request once. Dispose closes the channel, or aborts it when it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using KBiParamBD.ServiceReference;
using Midas;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Lifetime;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KBiParamBD
{
    [ComVisible(true)]
    [Guid("7EA8011E-C678-4376-A53F-F18F1FFED91E")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBiParamBD.KBiParam")]
    public class KBiParam : IKBiParam, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service; it stays null until Set_Appserver runs. A forwarding call made
        /// before then raises NullReferenceException, which that method's general catch turns into
        /// a COMException.
        /// </summary>
        IKBiParamWCF com = null;
        #region "Variables globales"
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can replay the same login
        /// after rebuilding the channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the output and error text of the login replayed by InicializaServer;
        /// g_Txterror becomes the COMException message when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and service names from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        string g_servidor;
        string g_servicio;
        /// <summary>
        /// Spanish message telling the user the inactivity time was exceeded and asking them to log
        /// in again. Several methods use it instead of the exception text for communication and
        /// timeout failures.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion
        #region "Metodos de IAPPServer "
        /// <summary>
        /// Sends a delta of changes to the service. A null result becomes DBNull.Value, so COM
        /// callers get a database null rather than a null reference. Communication and timeout
        /// errors trigger one reconnection and resend; an exception thrown by that second attempt
        /// is not wrapped by the later catch clauses.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retObj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retObj;
                }

            }
            catch (FaultException ex)
            {
                // Service faults keep only their message. The other exceptions below get the full
                // type name prefixed with no separator, e.g. "System.InvalidOperationException"
                // followed directly by the text.
                throw new COMException( ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Rebuilds the channel and logs in again with the saved data, then resends the
                // same arguments.
                InicializaServer();
                object retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retObj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retObj;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retObj == null)
                {
                    return DBNull.Value;
                }
                else
	            {
                    return retObj;
	            }
            }

            catch (Exception ex)
            {
                throw new COMException( ex.GetType().FullName + ex.Message);
            }

            }

        /// <summary>
        /// Normalizes the COM arguments before fetching records: a null CommandText becomes an
        /// empty string, and Params always reaches the service as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
           
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes an empty string and is then wrapped below, so the service receives
            // {""}.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] oParams;
            // An existing array passes through unchanged, while any single value is wrapped; for
            // example, Params = 5 is sent as {5}.
            if (Params is object[] && !(Params is DBNull))
            {
                oParams = (object[])Params;
            }
            else
            {
                oParams = new object[1];
                oParams[0] = Params;
            }


            try
            {

                object retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                // Params is reset to an empty string after the call, so whatever the service
                // returned through oParams is not given back to the caller.
                Params = "";
                return retObj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects once and resends with the arguments already normalized above.
                InicializaServer();
                object retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                Params = "";
                return retObj;

            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                Params = "";
                return retObj;
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

           
        }

        /// <summary>
        /// Data that is not DBNull is cast to object[] before the try block. A value of another
        /// type therefore raises InvalidCastException without the COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] oData;
            if (!(Data is DBNull))
            {
                oData = (object[])Data;
            }
            else
            {
                // DBNull is replaced by a one-element array holding an empty string.
                oData = new object[1];
                oData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                
                // Only communication errors lead to reconnection here; timeouts are reported with
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, oData);
            }

            catch (TimeoutException ex)
            {
                // The message is the exception type name followed directly by the inactivity text,
                // with no space between them.
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        /// <summary>
        /// Asks the service for provider names, reconnecting once on a communication error.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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

        /// <summary>
        /// Fetches provider parameters, passing OwnerData by reference in both directions; a
        /// communication error causes one reconnection and retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
           
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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
        /// Forwards a row request; a communication error causes one reconnection and resend.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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

        /// <summary>
        /// Executes a command on the service with no reconnection. Communication errors surface as
        /// COMException carrying their own message, not the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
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
        #region "Metodos de IKBiParam "
        /// <summary>
        /// Logs the program in and keeps its input in g_data_in for InicializaServer. The input is
        /// stored before the cast and the call, so it is kept even when the login fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // COM delivers the array as object; a non-array value fails this cast and ends in
                // the general catch.
                object[] oDatain = (object[])p_data_in;
                object[] oDataout;
                
                int intRetorno = com.ProgramLogin(oDatain, out oDataout, out p_txtError);
                p_data_out = oDataout;

                return intRetorno;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures do not throw. The caller gets a return of 0,
                // a boxed 0 as output, and the exception text as the error.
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

        /// <summary>
        /// Passes a generic request, sending a DBNull input as a one-element array holding an empty
        /// string. The cast of any other value runs before the try block, and no reconnection is
        /// attempted.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oDatain;
            if (pDataIN is DBNull)
            {
                oDatain = new object[1];
                oDatain[0] = "";
            }
            else
            {
                oDatain = (object[])pDataIN;
            }
           

            try
            {
                object[] oDataout;
                int retorno = com.Generic(oDatain, out oDataout);
                pDataOUT = oDataout;
                return retorno;


            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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
        /// <summary>
        /// Returns the server's date and time. From here on, failures carry two spaces between the
        /// type name and the message.
        /// </summary>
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
        /// Tells the service to update outputs for the given program code; any error is only turned
        /// into a COMException.
        /// </summary>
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
        /// <summary>
        /// Sends the program array together with the parameter, user type and user code strings,
        /// and returns the resulting array as a plain object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrDataOut;
                com.BuscarPathProgramaArreglo(arrPrograma,pStParams, pStTipUsua, pStCodUsua, out arrDataOut);
                pDataOUT = arrDataOut;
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
        /// Sends the input array and returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrDatain = (object[])pDataIN;

                return com.GenerarRMT(arrDatain);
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
        /// Sends the company assignment data as an object array; nothing is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrDatain = (object[])pDataIN;
                com.AsignaEmpresa(arrDatain);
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
        /// Runs SQL through the service and returns its status code along with the output array and
        /// error text. After a communication or timeout error it reconnects and repeats the whole
        /// cast and call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDatain = (object[])pDataIN;
                object[] arrDataOut;
                int intRetorno = com.EjecutarSQL(arrDatain, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return intRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object[] arrDatain = (object[])pDataIN;
                object[] arrDataOut;
                int intRetorno = com.EjecutarSQL(arrDatain, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return intRetorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] arrDatain = (object[])pDataIN;
                object[] arrDataOut;
                int intRetorno = com.EjecutarSQL(arrDatain, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return intRetorno;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the channel from the saved names and replays the saved login. ProgramLogin
        /// returns 0 instead of throwing on communication or timeout failures, so this throws only
        /// when the service itself returns 1, using the service's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }


        }
        #endregion
        #region "Funciones de apertura del Canal de Comunicación" 
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            // Each call replaces com with a fresh channel from ServiceWrapper, so later calls go
            // to the newly named server and service.
            com = new ServiceWrapper<IKBiParamWCF>(pStServidor, pStServicio).Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Closes the channel normally, or aborts it when it is faulted, because WCF's Close throws
        /// on a faulted channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
