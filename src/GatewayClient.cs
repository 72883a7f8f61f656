using System;
using System.Runtime.InteropServices;//agrego para hacer la tarea de exportacion a COM
using Midas; //agrego para apserver
using System.ServiceModel; // agrego para timeoutexception,Fault,Communication,faulted
using ProgramGateway.ServiceReference;

namespace ProgramGateway
{
    /// <summary>
    /// The Guid and ProgId are what COM clients register and bind against, so changing either
    /// breaks existing callers. AutoDual exposes every public member for both late-bound and
    /// early-bound use.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("30569B45-8932-4B58-9574-58F695138A3D")]
    [ProgId("KRlWregiBD.KRlWregi")]
    public class GatewayClient : IGatewayClient, IAppServer, IDisposable
    {
        /// <summary>
        /// This is the user-facing text that the timeout and connection branches append to the
        /// exception type name in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Stays null until Set_Appserver runs, so every call before that fails with a
        /// NullReferenceException, which surfaces as a COMException.
        /// </summary>
        private ServiceReference.IGatewayService com;
        /// <summary>
        /// Holds the last login input so InicializaServer can replay the same login on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;
        public GatewayClient()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored Set_Appserver arguments and logs in again with the
        /// stored login data. Only a login result of 1 is treated as failure, and it is raised with
        /// the service's error text. It is called from the connection and timeout handlers, mostly
        /// before a single retry of the original call. An exception thrown by that retry comes from
        /// inside a catch block, so the sibling catch clauses of the same try do not wrap it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA,g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new System.Runtime.InteropServices.COMException(g_Txterror));
            }
        }
        /// <summary>
        /// The arguments are kept so reconnects can rebuild the channel the same way.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Each call builds a new wrapper and replaces com, so later calls go over the new
            // channel.
            var factory = new KactusDiscovery.ServiceWrapper<ProgramGateway.ServiceReference.IGatewayService>(valueA, valueB);
            com = factory.Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull, so the COM caller gets a Null variant
                // rather than an empty one.
                if (aux == null) { return System.DBNull.Value; }
                return aux;
            }
            catch (FaultException en) //Imprime mensaje FaultException
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null) { return System.DBNull.Value; }
                return aux;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                // The delta may already have been applied, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// The service takes Params as an array, so a single COM value is wrapped. For example,
        /// DBNull becomes "" and is sent as { "" }, while an object[] is passed through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) { Params = ""; }
            object[] ArrParams;
            if (Params is object[])
            {
                ArrParams = (object[])Params;
            }
            else
            {
                ArrParams = new object[1];
                ArrParams[0] = Params;
            }
            
            try
            {
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                // Params is always reset to "" on success, so the caller does not get back what
                // the service put in ArrParams.
                Params = "";
                return aux;
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull is sent as { "" }. Unlike AS_GetRecords, the
        /// cast happens before the try, so a bad type escapes untranslated.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] aux;
            if (!(Data is System.DBNull))
            {
                aux = (object[])Data;
            }
            else
            {
                aux = new object[1];
                aux[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, aux);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aux);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// This call never reconnects or retries; every failure is reported to the caller as a
        /// COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// Returns the service result; InicializaServer treats 1 as a failed login. On a connection
        /// error or timeout it does not throw: it returns 1 with p_data_out set to 0 and the
        /// exception text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // This is stored before the cast, so the input is kept even when the cast to
                // object[] fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]; any other type lands in the generic catch.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                p_data_out = 0;
                p_txtError = es.Message;
                return 1;

            }
            catch (TimeoutException ex)
            {

                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }. Connection errors and timeouts are not retried here.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] aux;
            if (pDataIN is System.DBNull)
            {
                aux = new object[1];
                aux[0] = "";

            }
            else
            {
                aux = (object[])pDataIN;
            }
            try
            {
                object[] Dataout;
                int result =   com.Generic(aux, out Dataout);
                pDataOUT = Dataout;
                return result;
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + x.Message);
            }
        }		
		#region "FUNCIONES OBSOLETAS PARA COMPATIBILIDAD"
		/// <summary>
		/// The obsolete members never reconnect. Their messages put two spaces between the type
		/// name and the text.
		/// </summary>
		public DateTime BuscarFechaServidor()//OBSOLETO
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + "  " + x.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)//OBSOLETO
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + "  " + x.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)//OBSOLETO
        {
            try
            {
                object[] aux = (object[])pArrPrograma;
                object[] Dataout;
                com.BuscarPathProgramaArreglo(aux, pStParams, pStTipUsua, pStCodUsua, out Dataout);
                pDataOUT = Dataout;
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + "  " + x.Message);
            }
        }

        public int GenerarRMT(object pDataIN)//OBSOLETO
        {
            try
            {
                object[] aux = (object[])pDataIN;
                return com.GenerarRMT(aux);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + "  " + x.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)//OBSOLETO
        {
            try
            {
                object[] aux = (object[])pDataIN;
                com.AsignaEmpresa(aux);
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException es)
            {
                throw new System.Runtime.InteropServices.COMException(es.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        #endregion

        /// <summary>
        /// pDataIN must be an object[]. On a connection error the call is retried once after
        /// logging in again; on a timeout the SQL may already have run, so it is not sent again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] aux = (object[])pDataIN;
                object[] Dataout;
                int res = com.EjecutarSQL(aux, out Dataout, out pStError);
                pDataOUT = Dataout;
                return res;
            }
            catch (FaultException en)
            {
                throw new System.Runtime.InteropServices.COMException(en.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because aux from the try block is out of scope here.
                object[] aux = (object[])pDataIN;
                object[] Dataout;
                int res = com.EjecutarSQL(aux, out Dataout, out pStError);
                pDataOUT = Dataout;
                return res;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new System.Runtime.InteropServices.COMException(x.GetType().FullName + "  " + x.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            return;
        }

        //implementacion del dispose

        public void Dispose()
        {
            // A faulted WCF channel throws on Close, so it is aborted instead. The cast relies on
            // the proxy from the channel factory also implementing IClientChannel.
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
