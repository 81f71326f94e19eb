/*
 * Exposes a COM-visible object that lets COM clients call a remote WCF service. Each public method
 * converts COM variants such as DBNull and boxed arrays into the object[] shapes the contract
 * expects, forwards the call over the channel held in com, and turns WCF failures into
 * COMException. Set_Appserver must run first to create the channel and record host and port, and
 * ProgramLogin records its input so the session can be rebuilt. On a communication or timeout
 * error, AS_ApplyUpdates, AS_GetRecords and EjecutarSQL call InicializaServer, which opens a new
 * channel and replays the stored login, then repeat the call once. AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest do this only for communication errors, and
 * the rest report both errors without retrying.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmIcrccBD
{
    /// <summary>
    /// COM-visible contract for the class below; the fixed Guid keeps the interface identity stable
    /// for registered COM clients, and changing it or the member order breaks callers already bound
    /// to it.
    /// </summary>
    [Guid("3536CF6B-E972-4068-8A9C-B0EADB97877C")]
    [ComVisible(true) ]
    public interface IKNmIcrcc
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel every other call
        /// uses.
        /// </summary>
        void Set_Appserver(string host, string port);

        int ProgramLogin(
            object p_data_in,
            out object p_data_out,
            out string p_txtError
        );

        int Generic(
            object pDataIN,
            out object pDataOUT
        );

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(
            string pStCodProg);

        void BuscarPathProgramaArreglo(
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(
            object pDataIN);

        int EjecutarSQL(
            object pDataIN,
            out object pDataOUT,
            out string pStError);
    }


    /// <summary>
    /// ClassInterfaceType.AutoDual builds a class interface from the public members, so late-bound
    /// callers creating the object through the ProgId reach both the IKNmIcrcc methods and the
    /// IAppServer members on one object.
    /// </summary>
    [Guid("5A65BF15-6371-4F53-9277-B399084DADDE")]
    [ComVisible(true) ]
    [ ClassInterface (ClassInterfaceType.AutoDual ) ]
    [ ProgId ("KNmIcrccBD.KNmIcrcc" ) ]
    public class KNmIcrcc : IKNmIcrcc, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the WCF service; null until Set_Appserver runs, and replaced by
        /// InicializaServer after a communication or timeout failure.
        /// </summary>
        ServiceReference.IKNmIcrccWCF com; 
        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can repeat the login on a new
        /// channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; together with g_Txterror it is only written
        /// by InicializaServer, and only g_Txterror is read, to build the exception when the replay
        /// returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_host;
        string g_port;
        /// <summary>
        /// Text appended to the exception type name when a timeout or communication error is
        /// reported instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmIcrcc()
        {
        }

        /// <summary>
        /// Rebuilds the connection from the stored host, port and login input so the caller can
        /// repeat its failed call on the new channel. It needs Set_Appserver and ProgramLogin to
        /// have run earlier, otherwise the stored values are still null.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A return of 1 is treated as a failed login; ProgramLogin turns communication and
            // timeout errors into a return of 0, so those do not raise here and the caller's retry
            // goes ahead on the new channel.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
            return;
        }

        public void Set_Appserver(string host, string port)
        {
            // Stored before the channel is built so InicializaServer can reconnect to the same
            // endpoint.
            g_host = host;
            g_port = port;
            com = new ServiceWrapper<ServiceReference.IKNmIcrccWCF>(host,port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result;
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a Null variant rather than an empty reference.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first; placed below, service faults would trigger a reconnect and retry instead
                // of being reported.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                // The retry runs outside any try block, so a second failure reaches the COM caller
                // as the raw WCF exception, not as a COMException.
                object result;
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single reconnect-and-retry as communication errors.
                InicializaServer();
                object result;
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (Exception ex) //cualquier otra exception
            {
                // Other exceptions are reported with the full type name directly before the
                // message, with no separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass no command text; an empty string is sent instead of null.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] AParams;
            // Params is normalised to an object[] for the contract: an array passes through, and
            // any single value is wrapped, so DBNull (already turned into "") yields {""} and a
            // boxed 5 yields {5}.
            if (Params is object[] && !(Params is DBNull))
                AParams = (object[])Params;
            else
            {
                AParams = new object[1];
                AParams[0] = Params;
            }
            try
            {
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AParams, ref OwnerData);
                // Params is reset to an empty string after the call; values the service returns
                // through AParams stay in the local array and are not passed back to the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] AData;
            // Data must be an object[] or DBNull, and DBNull becomes {""}; null passes the cast
            // and is sent as null, while any other type fails this cast before the try block, so
            // its InvalidCastException is not converted to a COMException.
            if (!(Data is DBNull))
                AData = (object[])Data;
            else
            {
                AData = new object[1];
                AData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, AData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                return com.AS_DataRequest(ProviderName, AData);
            }
            catch (TimeoutException ex)
            {
                // Here a timeout is reported, not retried: the message is the exception type name
                // followed directly by the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                // Only communication errors are retried here, and the retry call is unguarded like
                // the other retries.
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference so a value changed by the service comes back to
                // the COM caller.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other IAppServer members, neither error is retried; a communication
                // error is reported with its own message only.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //WCF no soporta Timeout
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Funcion controlada en WCF
        /// </summary>
        public int ProgramLogin(
            object p_data_in,
            out object p_data_out,
            out string p_txtError
        )
        {
            try
            {
                // The input is stored before the cast and the call, so even a failed attempt
                // becomes the input InicializaServer replays.
                g_data_in = p_data_in;
                // The input must be an object[]; any other type raises InvalidCastException,
                // reported through the last catch as a COMException carrying only its message.
                object[] v_data_in = (object[])p_data_in;
                object[] v_data_out;
                int retorno = com.ProgramLogin(v_data_in,out v_data_out,out p_txtError);
                p_data_out = v_data_out;
                return retorno;           
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures are not thrown: the method returns 0, sets
                // the output to the boxed integer 0, and puts the exception message in p_txtError.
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
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(
            object pDataIN,
            out object pDataOUT
        )
        {
            object[] v_data_in;
            // DBNull becomes the one-element array {""}; any other value is cast outside the try
            // block, so a non-array fails with an InvalidCastException that is not converted to a
            // COMException.
            if (pDataIN is DBNull)
            {
                v_data_in = new object[1];
                v_data_in[0] = "";
            }
            else
                v_data_in = (object[])pDataIN;

            try
            {
                object[] v_data_out;
                // The service's return code is passed through unchanged; no value is interpreted
                // here.
                int retorno = com.Generic(v_data_in,out v_data_out);
                pDataOUT = v_data_out;
                return retorno;           
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //WCF no soporta Timeout
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Communication, timeout and other errors are reported as the exception type name,
                // two spaces, then the text; nothing is retried.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //WCF no soporta Timeout
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(
            string pStCodProg)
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
                //WCF no soporta Timeout
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(
           object pArrPrograma,
           string pStParams,
           string pStTipUsua,
           string pStCodUsua,
           out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]; the cast is inside the try, so a wrong type is
                // reported as a COMException naming InvalidCastException.
                object[] v_data_in = (object[])pArrPrograma;
                object[] v_data_out;
                com.BuscarPathProgramaArreglo(v_data_in, pStParams, pStTipUsua, pStCodUsua, out v_data_out);
                pDataOUT = v_data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //WCF no soporta Timeout
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(
           object pDataIN)
        {
            try
            {
                object[] v_data_in = (object[])pDataIN;
                // The integer result from the service is returned as is, with the same error
                // reporting as the other non-retrying methods.
                return com.GenerarRMT(v_data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //WCF no soporta Timeout
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(
            object pDataIN)
        {
            try
            {
                // Same input rule as GenerarRMT: a non-array input is reported as a COMException
                // naming InvalidCastException.
                object[] v_data_in = (object[])pDataIN;
                com.AsignaEmpresa(v_data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                //WCF no soporta Timeout
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(
            object pDataIN,
            out object pDataOUT,
            out string pStError)
        {
            try
            {
                object[] v_data_in = (object[])pDataIN;
                object[] v_data_out;
                // pStError is filled by the service; on the retry paths it comes from the second
                // call.
                int retorno = com.EjecutarSQL(v_data_in, out v_data_out, out pStError);

                pDataOUT = v_data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //WCF no soporta Timeout
                InicializaServer();
                // The cast is repeated in each retry branch because locals declared in the try
                // block are not visible in the catch blocks.
                object[] v_data_in = (object[])pDataIN;
                object[] v_data_out;
                int retorno = com.EjecutarSQL(v_data_in, out v_data_out, out pStError);
                pDataOUT = v_data_out;
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] v_data_in = (object[])pDataIN;
                object[] v_data_out;
                int retorno = com.EjecutarSQL(v_data_in, out v_data_out, out pStError);
                pDataOUT = v_data_out;
                return retorno;
            }
            catch (Exception ex) //cualquier otra exception
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Nothing to release if Set_Appserver never ran.
            if (com != null)
            {
                // The cast relies on the channel proxy implementing IClientChannel, as WCF
                // channel-factory proxies do, to reach State, Close and Abort.
                IClientChannel channel = (IClientChannel)com;
                // A faulted channel is aborted because Close on a faulted WCF channel throws;
                // otherwise Close ends the session normally.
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
        #endregion
    }
}
