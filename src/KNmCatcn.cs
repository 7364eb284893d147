/*
 * Exposes a WCF service to COM clients: every public method forwards its arguments to the channel
 * held in com and turns service errors into COMException. Set_Appserver must run first, because it
 * creates the channel and records the two endpoint strings; until then com is null. ProgramLogin
 * records its input in g_data_in, so InicializaServer can later build a fresh channel from the
 * stored endpoint and send that login again. When the channel reports a CommunicationException,
 * some methods call InicializaServer and retry once, and AS_GetRecords also does this on a
 * timeout; the other methods only convert the error.
 */
namespace KNmCatcnBD
{
    using System;
    using Midas;
    using KactusDiscovery;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using KNmCatcnBD.ServiceReference;

    /// <summary>
    /// COM-facing contract of the bridge. Array arguments are typed Object because COM clients pass
    /// variants; the implementation casts them to Object[] before calling the service.
    /// </summary>
    [GuidAttribute("85AF870A-8416-4441-81A1-1F31524256DB")]
    [ComVisible(true)]
    public interface IServiceBridge
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual exposes the class members to both early- and late-bound COM clients, and the ProgId
    /// lets them create the object by name. The AS_ methods implement Midas.IAppServer.
    /// </summary>
    [ComVisible(true), GuidAttribute("E85EF3EA-DFF0-4D06-BE1B-B360B9B65147"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmCatcnBD.KNmCatcn")]
    public class KNmCatcn : IServiceBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name when a timeout or lost connection is reported to the
        /// COM caller.
        /// </summary>
        string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Created by Set_Appserver and replaced each time it is called; it stays null until the
        /// first call.
        /// </summary>
        ServiceReference.IKNmCatcnWCF com = null;

        /// <summary>
        /// Login input saved by ProgramLogin so InicializaServer can send it again on a new
        /// channel; it is null if ProgramLogin was never called.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint values saved by Set_Appserver and reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        string g_servidor;
        string g_servicio;

        /// <summary>
        /// Rebuilds the channel and sends the saved login on it. Only a return value of 1 is
        /// treated as failure. ProgramLogin returns 0 for a communication error or timeout, so
        /// those cases pass here without an exception.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Forwards a delta to the service. On a lost connection it reconnects and sends the delta
        /// once more; exceptions from that second call leave the method unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
           Object Resultado; 
			try
			{
				Resultado=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				// A null result is replaced by DBNull.Value, so the COM caller gets an empty
				// variant rather than a null object.
				if (Resultado==null)
					return System.DBNull.Value;
				else
					return Resultado;	
			}
			catch (System.ServiceModel.FaultException f)
			{
				// Fault messages are passed through without the exception type prefix that the
				// other branches add.
				throw new COMException(f.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				Resultado=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (Resultado==null)
					return System.DBNull.Value;
				else
					return Resultado;		
			}
			catch (System.TimeoutException t)
			{
				// The server may already have applied the delta, so it is not sent again.
				throw new COMException(t.GetType().FullName + MensajeInactividad);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
        }

        /// <summary>
        /// Normalizes the COM arguments into the shapes the service contract needs, then fetches
        /// records. It retries once after a lost connection and also after a timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string, so a null command becomes an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes an empty string; the step below then wraps it, giving { ""
            // }.
            if (Params is System.DBNull)
                Params = "";

            // The service takes object[], so any non-array value is wrapped in a one-element
            // array. For example, Params = 5 becomes { 5 }, and an existing object[] is passed
            // through as it stands.
            Object[] paramaux;
            if (Params is Object[] && !(Params is System.DBNull))
                paramaux = (object[])Params;
            else
            {
                paramaux = new Object[1];
                paramaux[0] = Params;
            }

            Object temp;

            try
            {
                temp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramaux, ref OwnerData);
                // Params is reset to an empty string on return; whatever the service writes back
                // into paramaux is not copied to the caller.
                Params = "";
                return temp;
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                temp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramaux, ref OwnerData);
                Params = "";
                return temp;
            }
            catch (System.TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here also leads to a reconnect and one
                // retry.
                InicializaServer();
                temp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramaux, ref OwnerData);
                Params = "";
                return temp;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards a data request. DBNull becomes { "" }; any other value must already be an
        /// object[]. The cast runs before the try block, so an InvalidCastException reaches the
        /// caller without conversion.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] paramaux;
            if (!(Data is System.DBNull))
                paramaux = (object[])Data;
            else
            {
                paramaux = new Object[1];
                paramaux[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, paramaux);

            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects once after a lost connection; an exception from the retried call is
                // not converted.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, paramaux);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider names from the service, with the same reconnect-once handling on a
        /// lost connection.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the parameter request; OwnerData travels both ways by ref. A lost connection
        /// leads to one reconnect and retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request as it stands, with one reconnect and retry on a lost connection.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a command on the service. A lost connection is not retried here; its message goes
        /// straight to the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
               com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException m)
            {
                throw new COMException(m.Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Stores the endpoint values so InicializaServer can rebuild the channel after a failure.
        /// Calling this again aborts the current channel and replaces it.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            if (com != null)
                ((IClientChannel)com).Abort();
            com =
                new ServiceWrapper<ServiceReference.IKNmCatcnWCF>(pStServidor, pStServicio).Channel;
        }

        /// <summary>
        /// Sends the login on the current channel and returns the service result code along with
        /// its output data and error text.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast, so InicializaServer replays it even if this
                // call fails.
                g_data_in = p_data_in;
                Object[] Params = (Object[])p_data_in;
                Object[] pDataOUT;
                int lnRetorno = com.ProgramLogin(Params, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return lnRetorno;
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException c)
            {
                // A communication error is reported through the out parameters with return code 0
                // instead of an exception; p_data_out holds a boxed 0 rather than an array.
                p_data_out = 0;
                p_txtError = c.Message;
                return 0;
            }
            catch (System.TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the service's generic operation. DBNull input becomes { "" }; any other input must
        /// be an object[]. Communication errors and timeouts are both reported with the inactivity
        /// message and are not retried.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] Params;
            if (pDataIN is System.DBNull)
            {
                Params = new Object[1];
                Params[0] = "";
            }
            else
            {
                Params = (Object[])pDataIN;
            }
            try
            {
                Object[] pData;
                int lnRetorno = com.Generic(Params, out pData);
                pDataOUT = pData;
                return lnRetorno;
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // From here on the type name and the message are separated by two spaces, unlike
                // the AS_ methods.
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the code to the service with no retry; errors are converted as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program array must be an object[]; the cast is inside the try block, so a wrong type
        /// becomes a COMException whose text starts with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] Params = (Object[])pArrPrograma;
                Object[] pData;
                com.BuscarPathProgramaArreglo(Params, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Casts the input to object[] and returns the service's integer result, with no retry on a
        /// lost connection.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                return com.GenerarRMT(Params);
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        } 
        /// <summary>
        /// Sends the input array to the service with no retry on a lost connection.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                com.AsignaEmpresa(Params);
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IServiceBridge Members


        /// <summary>
        /// Runs a statement on the service and returns its code, output rows and error text. After
        /// a lost connection it reconnects and runs the statement once more.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                Object[] pData;
                int lnRetorno = com.EjecutarSQL(Params, out pData, out pStError);
                pDataOUT = pData;
                return lnRetorno;
            }
            catch (System.ServiceModel.FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Params and pData are declared again because the variables from the try block are
                // not in scope inside the catch.
                Object[] Params = (Object[])pDataIN;
                Object[] pData;
                int lnRetorno = com.EjecutarSQL(Params, out pData, out pStError);
                pDataOUT = pData;
                return lnRetorno;
            }
            catch (System.TimeoutException t)
            {
                // The server may already have run the statement, so it is not run again.
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws; a channel
        /// in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
        }

        #endregion
    }
}
