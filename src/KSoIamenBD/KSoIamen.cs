/*
 * Exposes a COM class that forwards each call to a WCF channel typed as IKSoIamenWCF, converting
 * COM-style arguments (DBNull or single values) into object arrays and turning failures into
 * COMException. Set_Appserver must run first: it saves host and port and builds the channel.
 * ProgramLogin saves its input so that InicializaServer can rebuild the channel and log in again.
 * AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest do this once after a CommunicationException and retry the call. The remaining
 * methods only throw. Dispose closes or aborts the channel depending on its state.
 */
#pragma warning disable 1591

namespace KSoIamenBD
{
    using Midas;
    using System;
    using KactusDiscovery;
    using KSoIamenBD.ServiceReference;
    using System.ServiceModel;
    using System.Runtime.InteropServices;

    [Guid("6732905F-6233-4AB2-9A4B-9FBF7DDCAAF4")]
    [ProgId("KSoIamenBD.KSoIamen")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KSoIamen : IKSoIamen, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel created by Set_Appserver and replaced on each reconnect. It is null until then,
        /// so calls made inside a try block fail with a NullReferenceException, which the general
        /// handler turns into a COMException.
        /// </summary>
        private IKSoIamenWCF com;
        /// <summary>
        /// g_data_in holds the last login payload so InicializaServer can repeat the login.
        /// g_data_out receives the result of that repeated login.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// Receives the server's error text from the repeated login and becomes the message of the
        /// COMException that InicializaServer throws.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so a lost connection can be reopened with the same endpoint.
        /// </summary>
        private string g_host, g_port;
        /// <summary>
        /// Fixed user-facing text saying the inactivity time was exceeded and asking the user to
        /// log in again. Timeout handlers report it in place of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, so the COM caller receives a database
                // null instead of nothing.
                return ((result == null) ? (System.DBNull.Value) : result);
            }
            catch (FaultException e)
            {
                // Faults raised by the service carry their message on unchanged, without the
                // exception type name.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The channel is rebuilt and the last login repeated, then the call is made a
                // second time. An exception from InicializaServer or from the second attempt is
                // not caught by the sibling handlers and reaches the caller as thrown.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ((result == null) ? (System.DBNull.Value) : result);
            }
            catch (System.TimeoutException e)
            {
                // Reports the exception type plus the fixed inactivity message rather than the
                // timeout's own text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] o_params;
            object v_data;
            if (CommandText == null)
            {
                // The service always receives a string, never null.
                CommandText = ""; //igual al Multitier.pas de Kactus
            }
            if (Params is System.DBNull)
            {
                // DBNull is turned into an empty string, so the branch below wraps it as a
                // one-element array {""}.
                Params = "";
            }
            // An existing array is passed through as it is. Any other value is wrapped: for
            // example, Params = 5 becomes {5}.
            if (Params is object[] && !(Params is System.DBNull))
            {
                o_params = (object[])Params;
            }
            else
            {
                o_params = new object[1];
                o_params[0] = Params;
            }
            try
            {
                v_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o_params, ref OwnerData);
                // Params is reset to "" after the call, so the caller's ref variable does not
                // receive the array that the service returned in o_params.
                Params = "";
                return v_data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                v_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o_params, ref OwnerData);
                Params = "";
                return v_data;
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] o_params;
            // Anything other than DBNull is cast to object[]. This cast runs before the try block,
            // so a failed cast is not converted by the handlers below.
            if (!(Data is System.DBNull))
            {
                o_params = (object[])Data;
            }
            else
            {
                o_params = new object[1];
                // DBNull becomes the one-element array {""}.
                o_params[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, o_params);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o_params);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other AS_ methods, a lost connection here is not retried: the
                // communication error's message is passed on directly.
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        #region Funciones Usadas
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The raw input is stored before the cast, so InicializaServer can later replay
                // exactly this login.
                g_data_in = p_data_in;
                object[] sp_param1 = (object[])p_data_in;
                object[] s_rp;
                int ret = com.ProgramLogin(sp_param1, out s_rp, out p_txtError);
                p_data_out = s_rp;
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Both branches throw a COMException with the same message. The channel state only
                // selects the branch.
                if (((IClientChannel)com).State != CommunicationState.Opened) //Canal erroneo o Timeout de inactividad
                {
                    throw new COMException(e.Message);
                }
                else
                {
                    throw new COMException(e.Message); //excepcion distinta a Canal error o Timeout de inactividad
                }
            }
            catch (System.TimeoutException e)
            {
                // A timeout is not thrown. The method returns 1 with p_data_out set to 0 and the
                // message in p_txtError, so InicializaServer sees a non-zero result and raises it
                // as a COMException.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        #endregion
        #region Invocables     
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] sp_param1;
            object[] s_rp;
            // DBNull becomes {""}. Any other value must already be an object[], and that cast runs
            // outside the try block.
            if (pDataIN is System.DBNull)
            {
                sp_param1 = new object[1] {""};
            }
            else
            {
                sp_param1 = (object[])pDataIN;
            }
            try
            {
                int ret = com.Generic(sp_param1, out s_rp);
                pDataOUT = s_rp;
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection is not retried here. It is reported with the inactivity
                // message, as a timeout is.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // Neither a communication error nor a timeout triggers a reconnect here. Both
                // throw with the inactivity message.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Fire-and-return call with no result. Errors follow the same four-way mapping as
                // the other invocable methods.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try block, so a non-array argument ends up as a
                // COMException from the general handler.
                object[] sp_param1 = (object[])pArrPrograma;
                object[] s_rp;
                com.BuscarPathProgramaArreglo(sp_param1, pStParams, pStTipUsua, pStCodUsua, out s_rp);
                // Copied only after the service call returns. If it throws, the out value never
                // reaches the caller.
                pDataOUT = s_rp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {          
            try
            {
                // The integer result comes straight from the service. Failures always surface as
                // COMException, never as a return code.
                object[] sp_param1 = (object[])pDataIN;
                return com.GenerarRMT(sp_param1);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // As in GenerarRMT, the cast runs inside the try block, so a bad argument is
                // reported through the general handler.
                object[] sp_param1 = (object[])pDataIN;
                com.AsignaEmpresa(sp_param1);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] sp_param1 = (object[])pDataIN;
                object[] s_rp;
                // The server's error text comes back through pStError alongside the return code.
                // Exceptions bypass both out values.
                int ret = com.EjecutarSQL(sp_param1, out s_rp, out pStError);
                pDataOUT = s_rp;
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        #region Set Config
        public void Set_Appserver(string host, string port)
        {
            //guardamos los valores en caso de que se pierda la comunicacion lograr reabrirla
            g_host = host;
            g_port = port;
            // Builds a new channel on every call. InicializaServer calls this again with the saved
            // values to reconnect.
            com = new ServiceWrapper<IKSoIamenWCF>(host, port).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Order matters: the channel is rebuilt first, then the login saved by ProgramLogin is
        /// replayed on it. A non-zero login result, including the 1 that ProgramLogin returns on
        /// timeout, throws with the server's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        #endregion
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // A faulted channel is aborted, because Close on a faulted WCF channel throws.
                // Other states are closed normally. A null channel, when Set_Appserver never ran,
                // is skipped.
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
#pragma warning restore 1591
