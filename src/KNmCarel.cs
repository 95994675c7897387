/*
 * Puts a WCF channel to the KNmCarel service behind a COM-visible class, so COM callers reach each
 * service operation through a method of the same name. Set_Appserver must run first: it stores
 * host and port and builds the channel in com, which every other call uses. ProgramLogin saves its
 * input, and InicializaServer later replays Set_Appserver and ProgramLogin with the saved host,
 * port and login data to rebuild the session. Each method turns WCF faults, communication
 * failures, timeouts and other exceptions into COMException. AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest also reconnect and retry once after a
 * CommunicationException. Dispose closes the channel, or aborts it when it is faulted or closing
 * fails.
 */
using System;
using System.ServiceModel; 
using System.Runtime.InteropServices;
using KNmCarelBD.ServiceReference;
using KactusDiscovery;

namespace KNmCarelBD
{
    /// <summary>
    /// The ProgId lets COM clients create the object by the name KNmCarelBD.KNmCarel. AutoDual
    /// gives the class its own dual interface carrying all public members, so the AS_ methods and
    /// Dispose are reachable through it as well as through the implemented interfaces.
    /// </summary>
    [GuidAttribute("2B652538-79B0-4153-A43B-4154AE53D5FE"),ProgId("KNmCarelBD.KNmCarel"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmCarel : IKNmCarel, Midas.IAppServer, IDisposable
    {
        #region Variables de conexión
        /// <summary>
        /// Stays null until Set_Appserver runs. Every other public method except Dispose
        /// dereferences it, so calling them earlier ends in a NullReferenceException that the catch
        /// blocks turn into a COMException.
        /// </summary>
        private IKNmCarelWCF com;
        /// <summary>
        /// Appended after the exception type name in the timeout messages of every method except
        /// ProgramLogin, and in the communication-failure messages of Generic and the methods after
        /// it. It tells the user the idle time was exceeded and to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin, so that InicializaServer can repeat the same login
        /// after a reconnect.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the outputs of the replayed login. When that
        /// login returns nonzero, g_Txterror becomes the COMException message.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The last host and port passed to Set_Appserver, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        #endregion

        #region Constructor
        /// <summary>
        /// COM creates the object through this parameterless constructor, which leaves com null
        /// until the caller invokes Set_Appserver.
        /// </summary>
        public KNmCarel()
        {
        }

        /// <summary>
        /// Callers run this inside a catch block, so any exception it throws, from building the
        /// channel or from the login, replaces the original failure and reaches COM without further
        /// wrapping.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host,g_port);
            // Zero is treated as success; any other result aborts the reconnect with the server's
            // error text.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Abort drops the old channel at once, even a faulted one, without a close handshake.
        /// Under the contract's required session mode, the new channel means a new session.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_host = valueA;
            g_port = valueB;
            // Null only on the first call.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // Only the Channel of the ServiceWrapper is kept; the wrapper is built from the raw
            // host and port strings.
            com = new ServiceWrapper<KNmCarelBD.ServiceReference.IKNmCarelWCF>(valueA, valueB).Channel;           
        }
        #endregion

        #region Metodos Genericos para el Uso de DataSet
        /// <summary>
        /// Applies a delta through the named provider. On a CommunicationException it reconnects and
        /// logs in again, but does not resend the delta, which the server may already have applied;
        /// the failure becomes a COMException. A failure while reconnecting reaches COM as it stands.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            Object result;

            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result goes back as DBNull.Value, which COM interop marshals as a Null
                // variant rather than Empty; the other AS_ methods return null as it is.
                if (result == null)
                {
                    return (System.DBNull.Value);
                }
                return (result);
            }

            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before the next one. Otherwise server-side faults would trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ce1.Message);
            }
            catch (System.TimeoutException ti)
            {
                // Here two spaces separate the type name and Message; the other AS_ timeout
                // messages run them together, e.g. "System.TimeoutException" directly followed by
                // the text.
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                // Anything else, such as a NullReferenceException when com is unset, becomes a
                // COMException whose text is the exception type's full name followed directly by
                // its message.
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // The service always receives a string, never null, as command text.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params becomes an empty string, which the next test wraps: DBNull ends up
            // sent as {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            Object[] tempParams;

            // The contract needs object[]. An array passes through unchanged and any single value
            // is wrapped, e.g. the int 5 is sent as {5} and null as {null}.
            if (Params is Object[] && !(Params is System.DBNull))
            {
                tempParams = (Object[])Params;
            }

            else
            {
                tempParams = new Object[1];
                tempParams[0] = Params;
            }
            try
            {
                // tempParams goes by ref, so any array the service sends back lands in tempParams,
                // not in the caller's Params.
                Object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParams, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string rather
                // than receiving the service's parameters.
                Params = "";
                return (result);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After rebuilding the session, the same request is sent once more. A failure of
                // this retry or of the reconnect escapes uncaught, so it reaches COM without the
                // COMException wrapping of the other catches.
                InicializaServer();
                Object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParams, ref OwnerData);
                Params = "";
                return (result);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] tempData;

            // Any value other than DBNull is cast straight to object[], and null passes as a null
            // array. The cast sits outside the try, so a non-array value throws
            // InvalidCastException unwrapped.
            if (!(Data is System.DBNull))
            {
                tempData = (Object[])Data;
            }

            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                tempData = new Object[1];
                tempData[0] = "";
            }

            try
            {
                return (com.AS_DataRequest(ProviderName, tempData));
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // One retry on the rebuilt session. A second failure, or a failed reconnect,
                // propagates unwrapped as in AS_GetRecords.
                return (com.AS_DataRequest(ProviderName, tempData));
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return (com.AS_GetProviderNames());
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same reconnect-and-retry-once path; the operation takes no arguments, so nothing
                // needs preparing.
                InicializaServer();
                return (com.AS_GetProviderNames());
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // OwnerData goes by ref in both attempts, so the caller sees whatever the
                // successful attempt returned.
                InicializaServer();
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as a plain object, unlike Data in AS_DataRequest, which must be an
        /// array.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                // No reconnect or retry here; the channel is left as it is. If it faulted, the
                // next call to a retrying method gets a CommunicationObjectFaultedException, which
                // is a CommunicationException, and reconnects there.
                throw new System.Runtime.InteropServices.COMException(ce1.Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
            }
        }
        #endregion

        #region "Métodos Locales"

        /// <summary>
        /// A communication failure here only becomes a COMException; reconnecting would re-enter
        /// this method through InicializaServer.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so even input that fails either step is what
                // a later reconnect replays.
                g_data_in = p_data_in;
                // Any non-null value other than object[] throws InvalidCastException, reported
                // below with its message only.
                Object[] tempData = (object[])p_data_in;
                object[] outData;
                int res = com.ProgramLogin(tempData, out outData, out p_txtError);
                p_data_out = outData;
                return res;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                if (((IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened)
                {
                    throw new System.Runtime.InteropServices.COMException(ce1.Message);
                }
                else
                {
                    throw new System.Runtime.InteropServices.COMException(ce1.Message);
                }
            }
            catch (System.TimeoutException ti)
            {
                // Timeouts and other errors carry only the exception's message here, without the
                // type name the other methods prepend.
                throw new System.Runtime.InteropServices.COMException(ti.Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.Message);
            }

        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] tempData;
            // DBNull input is sent as {""}. Any other value must be object[], and because this
            // cast sits outside the try, an InvalidCastException reaches COM unwrapped.
            if (pDataIN is System.DBNull)
            {
                tempData = new Object[1];
                tempData[0] = "";
            }
            else
            {
                tempData = (Object[])pDataIN;
            }

            try
            {
                object[] outData;
                int res = com.Generic(tempData, out outData);
                pDataOUT = outData;
                return res;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                // The message is the exception type name followed directly by the idle-timeout
                // text; there is no reconnect.
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + ue.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                // From here on, the wrappers join the type name and text with two spaces and never
                // reconnect, e.g. "System.TimeoutException  " followed by the idle-timeout text.
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + "  " + ue.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The program code string is forwarded unchanged, null included.
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + "  " + ue.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Unlike Generic, this cast is inside the try, so a non-array argument becomes a
                // COMException starting with "System.InvalidCastException  ".
                Object[] tempData = (Object[])pArrPrograma;
                Object[] tempDataOut;
                com.BuscarPathProgramaArreglo(tempData, pStParams, pStTipUsua, pStCodUsua, out tempDataOut);
                // The service's array is returned boxed as object for the COM out parameter.
                pDataOUT = tempDataOut;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + "  " + ue.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same rule as BuscarPathProgramaArreglo: the argument must be object[] or null,
                // and a failed cast is wrapped.
                Object[] tempData = (Object[])pDataIN;
                return com.GenerarRMT(tempData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + "  " + ue.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] tempData = (Object[])pDataIN;
                // Nothing comes back; only exceptions tell the caller the call did not succeed.
                com.AsignaEmpresa(tempData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + "  " + ue.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] tempData = (object[])pDataIN;
                object[] tempDataOut;
                // Both the result code and pStError come straight from the service, without any
                // check here, so interpreting a nonzero result is left to the caller.
                int res = com.EjecutarSQL(tempData, out tempDataOut, out pStError);
                pDataOUT = tempDataOut;
                return res;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce1)
            {
                throw new System.Runtime.InteropServices.COMException(ce1.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ti)
            {
                throw new System.Runtime.InteropServices.COMException(ti.GetType().FullName + "  " + Message);
            }
            catch (Exception ue)
            {
                throw new System.Runtime.InteropServices.COMException(ue.GetType().FullName + "  " + ue.Message);
            }
        }
        #endregion
        /// <summary>
        /// No handler is attached to the channel's Faulted event, so this has no effect.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members
        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. com is not
        /// reset to null afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    // A Close that fails with a communication error or times out falls back to
                    // Abort. Other exceptions from Close propagate to the caller.
                    try
                    {
                        ((ICommunicationObject)com).Close();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                    catch (System.TimeoutException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }
        #endregion

    }
}
