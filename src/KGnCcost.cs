/*
 * Gives COM clients, under a fixed ProgId and GUID, an object that implements IKGnCcost and
 * Midas.IAppServer by forwarding each call to a WCF channel of IKGnCcostWCF. Set_Appserver must
 * run first because it creates that channel. ProgramLogin saves its input so that InicializaServer
 * can later rebuild the channel and log in again with the same data. After a
 * CommunicationException, and in some members after a TimeoutException, a member calls
 * InicializaServer and repeats the call once; other failures are rethrown as COMException. COM
 * variants arrive as object, so members cast them to object[] or wrap DBNull, because the contract
 * takes arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace KGnCcostBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F42AACEB-47DC-4FDD-B61D-F00B47BB740E")]
    [ProgId("KGnCcostBD.KGnCcost")]
    public class KGnCcost : IKGnCcost, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Shown after the exception's full type name, in place of its own message, when a member
        /// reports a timeout or, in Generic and the members after it that do not retry, a
        /// communication error. It tells the user the idle time ran out and asks them to log in
        /// again.
        /// </summary>
        String IdleTimeoutMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
        /// <summary>
        /// A public parameterless constructor lets COM create the object through its ProgId. No
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public KGnCcost() { }

        /// <summary>
        /// Rebuilds the channel from the host and port saved by the last Set_Appserver call and
        /// repeats the login with the input saved by the last ProgramLogin call, so both must have
        /// run before a retry can work. A login result of 1 is thrown with the server's error text.
        /// A transport failure during this login returns 0 and does not stop it.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			    throw new COMException(g_Txterror);
        }
        
        /// <summary>
        /// The values are kept so InicializaServer can build an equal channel after a failure. Each
        /// call replaces the channel and aborts the previous one.
        /// </summary>
        public void Set_Appserver(String host, String port) 
        {
            g_host = host;
            g_port = port;
            // On the first call com is still null and the cast yields null, so nothing is aborted.
            // The new channel is built before the old one is dropped.
            IClientChannel previous = (IClientChannel)com;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnCcostWCF>(host, port).Channel;
            if (previous != null)
            {
                previous.Abort();
            }
        }
        
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region IAppServer Members
#pragma warning disable 0108

        /// <summary>
        /// The channel every forwarding call uses. It is null until Set_Appserver runs and is
        /// replaced by each later call to it, including the calls made by InicializaServer.
        /// </summary>
        private ServiceReference.IKGnCcostWCF com;
        
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)      
        {
            try
            {      
                object output = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (output == null)
                {
                    return DBNull.Value;
                }else{
                    return output;
                }
            }catch (FaultException ex)
            {
                // Service faults carry their own text, so only the message is passed on, without
                // the type name that the other handlers add.
                throw new COMException(ex.Message); 
            }catch (CommunicationException)
            {
                // Reconnects and logs in again, then repeats the call once. The repeat runs inside
                // this catch block, so an exception it throws is not caught by the handlers below
                // and leaves the method as thrown.
                InicializaServer();
                object output = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                if (output == null)
                {
                    return DBNull.Value;
                }else{
                    return output;
                }
            }catch (TimeoutException ex)
            {
                // The service may already have applied the delta, so it is not sent again.
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
        
        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)  
        {
            // CommandText and Params are normalised because the contract needs a string and an
            // object array. Null text becomes an empty string, and a DBNull Params becomes an
            // empty string that the next step wraps.
            if(CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] t_params;
            // An array is passed as is, and any other value is wrapped in a one-element array. For
            // example, DBNull gives { "" }, 5 gives { 5 }, and { 1, 2 } stays { 1, 2 }.
            if ((Params is object[])&&(!(Params is System.DBNull)))
            {
                t_params = (System.Object[])Params;
            }
            else
            {
                t_params = new object[]{Params};
            }
            
            try
            {                
                object output = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref t_params, ref OwnerData);
                // On success the caller gets an empty string back in Params. Whatever the service
                // writes into t_params is not copied back.
                Params = "";
                return output;
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException)
            {
                InicializaServer();
                object output = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref t_params, ref OwnerData);
                Params = "";
                return output;
            }catch (TimeoutException)
            {
                // Unlike most members, a timeout here also triggers a reconnection and one repeat
                // of the call.
                InicializaServer();
                object output = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref t_params, ref OwnerData);
                Params = "";
                return output;
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
         }
        
        public object AS_DataRequest(String ProviderName, object Data)     
        {
            object[] t_params;
            // A value other than DBNull is cast to object[] before the try block, so a non-array
            // raises an InvalidCastException that no handler below turns into a COMException.
            // DBNull becomes { "" }.
            if (!(Data is DBNull)) 
            { 
                t_params = (object[])Data; 
            } 
            else 
            { 
                t_params = new object[]{""}; 
            }

            try
            {
                return com.AS_DataRequest(ProviderName, t_params);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, t_params);
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
        
        public object AS_GetProviderNames()      
        {
            try
            {                
                return com.AS_GetProviderNames();
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
        
        public object AS_GetParams(String ProviderName, ref object OwnerData)    
        {
            try
            {
                // OwnerData goes to the service by reference, so the value it sends back replaces
                // the caller's, also on the repeated call.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
        
        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData) 
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
         }
        
        /// <summary>
        /// No reconnection here: a communication error is reported at once with its own message.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData) 
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                throw new COMException(ex.Message); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
#pragma warning restore 0108
        #endregion

        
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer repeats. The error
        /// text becomes the COMException message when that login returns 1.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        
        /// <summary>
        /// Endpoint saved by Set_Appserver and reused by InicializaServer.
        /// </summary>
        String g_host,g_port;
        
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so even a login that fails replaces the
                // input that InicializaServer will replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last handler reports by
                // its message alone.
                object[] t_data_in = (object[])p_data_in;
                object[] t_data_out;
                int retorno = com.ProgramLogin( t_data_in, out t_data_out, out p_txtError);
                p_data_out = t_data_out;
                return retorno;
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                // Transport failures are not thrown. The method returns 0, with the message in
                // p_txtError and a boxed 0 in p_data_out, so InicializaServer, which only treats 1
                // as failure, carries on after a login that never reached the service.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0; 
            }catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }catch (Exception ex)
            {
                throw new COMException(ex.Message); 
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] t_data_in;
            // DBNull becomes { "" }. Any other value is cast to object[] outside the try block, so
            // a non-array escapes as an InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                t_data_in = new object[] { "" };

            }
            else
            {
                t_data_in = (object[])pDataIN;
            }

            try
            {
                object[] t_data_out;
                int retorno = com.Generic(t_data_in, out t_data_out);
                pDataOUT = t_data_out;
                return retorno;
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                // No reconnection: communication errors and timeouts are both reported with the
                // idle-timeout message.
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message); 
            }
        }
		 /// <summary>
		 /// This member and the ones after it, up to AsignaEmpresa, never reconnect, and they
		 /// separate the type name from the message with two spaces.
		 /// </summary>
		 public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }
		
		 public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
			  com.ActualizarSalidas(pStCodProg);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }
		 public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block here, so a non-array input is reported as a
                // COMException naming InvalidCastException.
                object[] t_data_in = (object[])(pArrPrograma);
                object[] t_data_out;
			    com.BuscarPathProgramaArreglo( t_data_in,  pStParams,  pStTipUsua,  pStCodUsua, out t_data_out);
                pDataOUT = t_data_out;
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }
		  public int GenerarRMT(object pDataIN)
        {
            try
            {
			  object[] t_data_in = (object[])pDataIN;
              return com.GenerarRMT(t_data_in);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }
  public void AsignaEmpresa(object pDataIN)
        {
            try
            {
			  object[] t_data_in = (object[])pDataIN;
              com.AsignaEmpresa(t_data_in);
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + IdleTimeoutMessage); 
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }
  
        /// <summary>
        /// Reconnects and repeats once after both communication errors and timeouts. Each repeat
        /// casts pDataIN again because the try block's locals are out of scope in the handlers.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError)
        {
            try
            {
              object[] t_data_in = (object[])pDataIN;
              object[] t_data_out;
              int ir_retorno = com.EjecutarSQL(t_data_in,out t_data_out,out pStError);
              
              pDataOUT = t_data_out;

              return ir_retorno;
            }catch (FaultException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (CommunicationException)
            {
              InicializaServer();
              object[] t_data_in = (object[])pDataIN;
              object[] t_data_out;
              // As in the other retries, a failure of this repeat is not caught by the later
              // handlers.
              int ir_retorno = com.EjecutarSQL(t_data_in,out t_data_out,out pStError);
              
              pDataOUT = t_data_out;

              return ir_retorno;
            }
            catch (TimeoutException)
            {
              InicializaServer();
              object[] t_data_in = (object[])pDataIN;
              object[] t_data_out;
              int ir_retorno = com.EjecutarSQL(t_data_in,out t_data_out,out pStError);
              
              pDataOUT = t_data_out;

              return ir_retorno;
            }catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

        public void Dispose()
        {   
            if (com != null) 
            {
                IClientChannel channel = (IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted and a channel
                // in any other state is closed.
                if(channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }else
                {
                   channel.Close();
                }
            }
        }        
    }
}
