/*
 * Exposes a set of remote operations to COM clients by forwarding each call to a WCF channel of
 * the IKNmTaralWCF contract. Set_Appserver has to run first, because it builds the channel that
 * every other method uses. ProgramLogin stores its input so that InicializaServer can later
 * rebuild the channel with the saved host and port and log in again. Every method turns WCF errors
 * into COMException, and several of them reconnect and retry once after a CommunicationException.
 * COM-style arguments such as DBNull are reshaped into object arrays before sending, and Dispose
 * closes or aborts the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmTaralBD.ServiceReference;


namespace KNmTaralBD
{
    /// <summary>
    /// COM interface for the non-Midas operations; COM clients bind to the fixed Guid, so changing
    /// it breaks already registered callers.
    /// </summary>
    [ComVisible(true), Guid("08125110-9973-4091-83B5-D06CF3D2A88F")]
    public interface IKNmTaral
    { 
         
         /// <summary>
         /// Must be called before any other member, since it creates the channel they all use.
         /// </summary>
         void Set_Appserver(string pStHost, string pStPuerto);


         /// <summary>
         /// Returns 1 with the error text in p_txtError when the service cannot be reached, instead
         /// of throwing.
         /// </summary>
         int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

         int Generic(object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma,
                                                string pStParams,
                                                string pStTipUsua,
                                                string pStCodUsua,
                                                out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

    }
    /// <summary>
    /// AutoDual makes every public method of the class, including the Midas.IAppServer members,
    /// callable early-bound and late-bound; COM clients create the object through the ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true),
    Guid("A4348F5A-3022-40EE-B3B5-A36B35A771D3"),
    ProgId("KNmTaralBD.KNmTaral")]
    public class KNmTaral : KNmTaralBD.IKNmTaral, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to an exception's full type name when a call fails by timeout or communication
        /// error, so the caller sees the type followed by this text.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs; it is replaced on every reconnect, so no caller should
        /// hold on to an earlier instance.
        /// </summary>
        private KNmTaralBD.ServiceReference.IKNmTaralWCF com;
        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer when it logs in again.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receives the output of the automatic re-login; nothing else reads it.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Error text of the automatic re-login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port saved by Set_Appserver so that a reconnect can build the same channel
        /// again.
        /// </summary>
        private String g_StHost;
        private String g_StPuerto; 
        public KNmTaral()
        {
       
        }
        /// <summary>
        /// Rebuilds the channel and replays the last login. Only a result of exactly 1 counts as
        /// failure; any other return value is accepted.
        /// </summary>
        private void InicializaServer()
        {          
            Set_Appserver(g_StHost, g_StPuerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Data;
            try
			{
                // A null result is mapped to DBNull.Value so that the COM caller receives a null
                // variant.
                Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);

                if (Data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Data;
                }
                

			}
			catch (FaultException ex)
			{
				// FaultException derives from CommunicationException, so this clause must stay
				// ahead of the CommunicationException one. It carries the service's own error,
				// which is passed on as is without reconnecting.
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// Reconnects and retries once. The retry sits outside the try, so if it fails, its
				// exception leaves the method without being turned into a COMException.
				InicializaServer();

                Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);

                if (Data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Data;
                }
			}
            catch (TimeoutException e)
            {
                // Reconnects so the next call can use a fresh channel, but still reports this call
                // as failed; the caller must repeat it.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
			catch (Exception ex)
			{
				// Joins the type name and the message with no separator, for example
				// "System.InvalidCastException" followed directly by the text.
				throw new COMException(ex.GetType().FullName+ex.Message);
			}
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string before it reaches the contract.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes "", which the next step wraps into a one-element array. For example,
            // DBNull turns into {""}, an object[] passes through unchanged, and any other value v
            // becomes {v}.
            if (Params is DBNull)
            {
                Params = "";
            }
            Object[] obj;
            if( Params is Object[] )
            {
                obj = (Object[])Params;
                     
            }else {
                obj = new Object[1];
                obj[0] = Params;
            }
            
            object Data;
            try
			{
                Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref  OwnerData);
                // The array the service may have changed through ref obj is discarded, and the
                // caller's Params comes back as "".
                Params = "";
                return Data;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException )
            {
                InicializaServer();
                Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref  OwnerData);
                Params = "";
                return Data;
            }
            catch (TimeoutException)
            {
                // Unlike the other methods, a timeout here also triggers a reconnect and a retry.
                InicializaServer();
                Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref  OwnerData);
                Params = "";
                return Data;
            }
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName+ex.Message);
			}
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
             Object[] obj;

            // The cast runs before the try, so a value that is neither DBNull nor an object[]
            // raises an InvalidCastException that is not turned into a COMException.
            if (!(Data is DBNull))
            {
                obj = (Object[])Data;
            }
            else
            {
                obj = new Object[1];
                obj[0] = "";
            }
            
            try
			{
                return com.AS_DataRequest(ProviderName, obj);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException )
			{
				InicializaServer();
				return com.AS_DataRequest(ProviderName, obj);
            }
            catch (TimeoutException e)
            {
                // A timeout here neither reconnects nor retries; it is only reported.
                throw new COMException(e.GetType().FullName + Message);
            }
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName+ex.Message);
			}
        }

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
			catch (CommunicationException )
			{
				// Reconnects and retries once; an error from the retry escapes unwrapped, as in
				// the other retrying methods.
				InicializaServer();
				return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName+ex.Message);
			}
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            
            try
			{
                return com.AS_GetParams(ProviderName, ref  OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException )
			{
				// Same single reconnect and retry. OwnerData is passed by ref again, so the retry
				// sees whatever the failed attempt left in it.
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName+ex.Message);
			}
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
           
            try
			{
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException )
			{
				// Same single reconnect and retry as AS_GetParams, with OwnerData carried over
				// from the failed attempt.
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName+ex.Message);
			}
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params is sent as given, with no DBNull handling or array wrapping, unlike
                // AS_GetRecords.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref  OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: a communication error only becomes a COMException carrying
                // its message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void  Set_Appserver(string pStHost, string pStPuerto)
        {
            // Host and port are stored before the channel is built, so that InicializaServer can
            // repeat the same connection later.
            g_StHost = pStHost;
            g_StPuerto = pStPuerto;
            com = new ServiceWrapper<KNmTaralBD.ServiceReference.IKNmTaralWCF>(pStHost, pStPuerto).Channel;
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so a later reconnect replays this input even if this
                // login fails.
                g_data_in = p_data_in;

                Object[] objOUT;
                // A p_data_in that is not an object[] fails the cast and ends in the general catch
                // as a COMException.
                int intRespuesta = com.ProgramLogin((object[])p_data_in, out objOUT, out p_txtError);
                p_data_out = objOUT;
                return intRespuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A boxed 0 is returned as the output, and the result 1 signals failure;
                // InicializaServer turns that result into a COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {         

            Object[] obj;
            // DBNull becomes {""}. Any other value is cast outside the try, so a non-array input
            // raises an InvalidCastException that is not converted.
            if (pDataIN is DBNull)
            {
                obj =new Object[1];
                obj[0] = "";
            }
            else
            {
                  obj = (Object[])pDataIN;
            }
            try
            {
                Object[] objOUT;
                int intRespuesta = com.Generic(obj, out objOUT);
                pDataOUT = objOUT;
                return intRespuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            { 
                // Neither communication errors nor timeouts reconnect here; both are reported with
                // the inactivity text.
                throw new COMException(ex.GetType().FullName+Message);
            }
            catch (TimeoutException ex)
            { 
                throw new COMException(ex.GetType().FullName+Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ex.Message);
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
                // This method and the ones after it put two spaces between the type name and the
                // text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] objOUT;

                // The cast sits inside the try, so a pArrPrograma that is not an object[] surfaces
                // as a COMException through the general catch.
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objOUT);
                pDataOUT = objOUT;               

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer is returned unchanged; no value is given any special
                // meaning here.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A pDataIN that is not an object[] fails the cast inside the try and is reported
                // through the general catch.
                com.AsignaEmpresa( (Object[])pDataIN );
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError )
        {
            Object[] objOUT;
            int intRespuesta;
            try
            {
                intRespuesta = com.EjecutarSQL((Object[])pDataIN , out objOUT , out pStError );
                pDataOUT = objOUT;
                return intRespuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the statement once, with the same input.
                InicializaServer();
                intRespuesta = com.EjecutarSQL((Object[])pDataIN, out objOUT, out pStError);
                pDataOUT = objOUT;
                return intRespuesta;
               
            }
            catch (TimeoutException e)
            {
                // Reconnects for later calls but reports this one as failed, so the statement is
                // not repeated automatically.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Closing a faulted WCF channel throws, so a faulted one is aborted instead; any
                // other state gets a normal Close.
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
