/*
 * Exposes a WCF application service to COM clients: a COM-registered class implements the Midas
 * IAppServer calls plus a set of program-specific calls, and forwards each one to a session
 * channel held in _com. Set_Appserver builds that channel from a host and port and must run before
 * any other call, because _com stays null until then. ProgramLogin stores its input so that
 * InicializaServer can later rebuild the channel and log in again. COM variants are turned into
 * the object[] arrays the contract expects, and several methods replace DBNull with a one-element
 * array holding an empty string. Service faults and other errors are rethrown as COMException, and
 * some methods retry once after reconnecting.
 */
using System; 
using Midas; 
using System.Runtime.InteropServices; 
using System.ServiceModel; 
namespace KNmPlinpBD { 
   /// <summary>
   /// The GUID fixes the COM identity of this interface, so existing COM clients depend on it and
   /// on the order of its members.
   /// </summary>
   [ComVisible(true)] 
   [Guid("B907742C-470C-4516-BBBC-577F7C4C21CE")] 
   public interface IKNmPlinp 
   { 
       /// <summary>
       /// Must be called before any other member: it stores the endpoint for later reconnects and
       /// creates the channel that every other call uses.
       /// </summary>
       void Set_Appserver(string valueA, string valueB); 
       
       int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError); 
       int Generic(object pDataIN, out object pDataOUT); 
       DateTime BuscarFechaServidor(); 
       void ActualizarSalidas(string pStCodProg); 
       void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT); 
       int GenerarRMT(object pDataIN); 
       void AsignaEmpresa(object pDataIN); 
       int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
       int Procesar(object pDataIn, out object pDataOut, out string pStError); 
       int Sucursales(object pDataIn, out object pDataOut, out string pStErrorr); 
       int Progreso(object pDataIn, out object pDataOut, out string pStError); 
   } 

  /// <summary>
  /// AutoDual exposes the class's public members directly to both early- and late-bound COM
  /// clients, and the ProgId lets clients create the object by name.
  /// </summary>
  [ComVisible(true)] 
  [ClassInterface(ClassInterfaceType.AutoDual)] 
  [ProgId("KNmPlinpBD.KNmPlinp")] 
  [Guid("F874DCC7-D498-44CB-91F5-B763ABB8B81C")] 
  public class KNmPlinp : IKNmPlinp, IAppServer, IDisposable 
  { 
    /// <summary>
    /// Service channel created by Set_Appserver. It is cast to IClientChannel and
    /// ICommunicationObject elsewhere, so it must be a WCF client channel.
    /// </summary>
    private ServiceReference.IKNmPlinpWCF _com; 
    /// <summary>
    /// Appended to the exception type name when a timeout, and in some methods a communication
    /// error, is reported, so the COM caller sees this text instead of the raw error.
    /// </summary>
    private String IdleSessionMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 
    /// <summary>
    /// Last payload passed to ProgramLogin, replayed by InicializaServer when it logs in again on a
    /// new channel.
    /// </summary>
    private object g_data_in; 
    /// <summary>
    /// These receive the outputs of the replayed login; only g_Txterror is read, as the message of
    /// the COMException raised on a failed login.
    /// </summary>
    private object g_data_out; 
    private string g_Txterror; 
    /// <summary>
    /// Kept from Set_Appserver so InicializaServer can open a new channel to the same endpoint.
    /// </summary>
    private string g_host; 
    private string g_port; 
    /// <summary>
    /// Replaces the channel with a new one to the stored endpoint and repeats the last login. Only
    /// a login result of 1 raises an error. ProgramLogin returns 0 when the login itself hits a
    /// communication error or timeout, so such a failure passes through here, and the caller's
    /// retry still runs on the new channel.
    /// </summary>
    private void InicializaServer() 
    { 
        Set_Appserver(g_host, g_port); 
      
        if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) 
        { 
            throw new COMException(g_Txterror); 
        } 
    }  
    
    #region IAppServer Members 
    /// <summary>
    /// Forwards a delta to the server. It retries once after a communication error, with a fresh
    /// login. A timeout is reported with the idle-session text and the delta is not sent again,
    /// because the server may already have applied it.
    /// </summary>
    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) 
    { 
        try 
        { 
            // A null result is returned as DBNull.Value, so the COM caller receives a null variant
            // rather than a null reference.
            var Result = _com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); 
            if (Result == null) 
            { 
                return System.DBNull.Value; 
            } 
            else 
            { 
                return Result; 
            } 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            // Service faults keep only their message; the exception type name is added only for
            // other errors.
            throw new COMException(e.Message); 
        } 
        catch(System.ServiceModel.CommunicationException e) 
        { 
            // An exception from the reconnect or the second call reaches the caller unwrapped,
            // because a throw inside a catch block is not handled by the sibling catch clauses.
            InicializaServer(); 
            var Result = _com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); 
            if (Result == null) 
            { 
                return System.DBNull.Value; 
            } 
            else 
            { 
                return Result; 
            } 
        } 
        catch (System.TimeoutException timeoutEx) 
        { 
            throw new COMException(timeoutEx.GetType().FullName + IdleSessionMessage); 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + ex.Message);             
        }
       
    } 

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) 
    { 
        // The contract takes CommandText as a string and Params as object[]. A null command
        // therefore becomes an empty string, and a DBNull Params becomes an empty string that is
        // wrapped below.
        if (CommandText == null) 
        {
            CommandText = ""; 
        } 

        if (Params is System.DBNull) 
        { 
            Params = ""; 
        } 

        object[] arrParams; 
        // An array is passed as it is, and any other value is wrapped in a one-element array. For
        // example, Params = 7 becomes {7}, and a DBNull already turned into "" becomes {""}.
        if (Params is object[] && !(Params is System.DBNull))
        { 
            arrParams = (object[])Params; 
        } 
        else 
        { 
            arrParams = new object[1]; 
            arrParams[0] = Params; 
        } 

        try 
        { 
            var Result = _com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData); 
            // After a successful call the caller's Params is always reset to an empty string. The
            // array the service may have changed through ref is not copied back.
            Params = ""; 
            return Result; 
        } 
       catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        }
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            InicializaServer(); 
            var Result = _com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
            Params = ""; 
            return Result; 
        } 
        catch (System.TimeoutException ex) 
        { 
            InicializaServer(); 
            var Result = _com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
            Params = ""; 
            return Result; 
        } 
        catch (Exception ex) 
        {
            throw new COMException(ex.GetType().FullName + ex.Message); 
        }
    } 

    public object AS_DataRequest(string ProviderName, object Data) 
    { 
        object[] arrData; 
        // Any Data that is not DBNull is cast to object[] before the try block. A value that is
        // not an array therefore raises InvalidCastException to the caller without being wrapped
        // in COMException. DBNull becomes {""}.
        if(!(Data is System.DBNull)){ 
            arrData = (object[])Data; 
        }else{ 
            arrData = new object[1]; 
            arrData[0] = ""; 
        } 

       try 
       {
           return _com.AS_DataRequest(ProviderName, arrData); 
          
       } 
       catch (System.ServiceModel.FaultException e) 
       { 
           throw new COMException(e.Message); 
       } 
       catch (System.ServiceModel.CommunicationException communicationEx) 
       { 
           InicializaServer(); 
           return _com.AS_DataRequest(ProviderName, arrData); 
       } 
       catch(System.TimeoutException ex){ 
           throw new COMException(ex.GetType().FullName + IdleSessionMessage); 
       } 
       catch(Exception ex){ 
           throw new COMException(ex.GetType().FullName + ex.Message); 
       }
    } 

    public object AS_GetProviderNames() 
    { 
        
       try 
       { 
           return _com.AS_GetProviderNames(); 
           
       } 
       catch (System.ServiceModel.FaultException e) 
       { 
           throw new COMException(e.Message); 
       }
       catch (System.ServiceModel.CommunicationException communicationEx) 
       { 
           // Reconnects with a fresh login and asks once more; a second failure escapes unwrapped.
           InicializaServer(); 
           return _com.AS_GetProviderNames(); 
       } 
       catch (System.TimeoutException ex) 
       { 
           throw new COMException(ex.GetType().FullName + IdleSessionMessage); 
       } 
       catch (Exception ex) 
       { 
           throw new COMException(ex.GetType().FullName + ex.Message); 
       } 
    } 

    public object AS_GetParams(string ProviderName, ref object OwnerData) 
    { 
        try
        { 
            return _com.AS_GetParams(ProviderName, ref OwnerData); 
            
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            InicializaServer(); 
            return _com.AS_GetParams(ProviderName, ref OwnerData);
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + IdleSessionMessage); 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + ex.Message); 
        } 
    } 
    
    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) 
    {
        try { 
            return _com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            InicializaServer(); 
            return _com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + IdleSessionMessage); 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + ex.Message); 
        }
    } 

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) 
    { 
        try 
        { 
            _com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // A communication error is not retried here; it is rethrown with only its message, and
            // the current channel is kept.
            throw new COMException(communicationEx.Message); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + IdleSessionMessage); 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + ex.Message); 
        }
    }

    #endregion

    
    #region IKNmPlinp Members 
    
    public void Set_Appserver(string valueA, string valueB) 
    { 
        g_host = valueA; 
        g_port = valueB; 
        
        // The channel being replaced is aborted, so its connection is released.
        if (_com != null) 
        { 
            ((IClientChannel)_com).Abort(); 
        } 
         // The contract requires a session, so each new channel opens a new server session;
         // InicializaServer follows this call with a fresh login.
         _com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmPlinpWCF>(valueA, valueB).Channel;
    } 
    
    public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) 
    { 
        try 
        { 
            // Stored before the cast and the call, so a later reconnect replays this payload even
            // if this login fails.
            g_data_in = p_data_in; 
            var arrData = (object[])p_data_in; 
            object[] DataOut; 
            var Result = _com.ProgramLogin(arrData, out DataOut, out p_txtError); 
            p_data_out = DataOut; 
            return Result; 
            
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // Communication errors and timeouts do not throw. They return 0, put the message in
            // p_txtError and set p_data_out to a boxed 0 instead of an array.
            p_data_out = 0; 
            p_txtError = communicationEx.Message; 
            return 0; 
        } 
        catch (System.TimeoutException timeoutEx) 
        { 
            p_data_out = 0; 
            p_txtError = timeoutEx.Message; 
                return 0; 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.Message); 
        } 
    } 

    public int Generic(object pDataIN, out object pDataOUT) 
    { 
        object[] Datain; 
        // DBNull becomes {""}. Any other value is cast outside the try block, so an input that is
        // not an array raises InvalidCastException unwrapped.
        if(pDataIN is System.DBNull){ 
            Datain = new object[1]; 
            Datain[0] = ""; 
        }else{ 
            Datain = (object[])pDataIN; 
        } 
        
        try 
        { 
            object[] DataOut; 
            var Result = _com.Generic(Datain, out DataOut);
            pDataOUT = DataOut; 
            
            return Result; 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // This method never reconnects, so a communication error is reported with the
            // idle-session text and not retried.
            throw new COMException(communicationEx.GetType().FullName + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        {
            throw new COMException(ex.GetType().FullName + IdleSessionMessage); 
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
            return _com.BuscarFechaServidor(); 
        } 
        catch (System.ServiceModel.FaultException e) 
        {
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // In this and the later methods, messages for errors other than faults join the
            // exception type name and the text with two spaces.
            throw new COMException(communicationEx.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + IdleSessionMessage);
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
            _com.ActualizarSalidas(pStCodProg); 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            throw new COMException(communicationEx.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + IdleSessionMessage);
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
            // The cast is inside the try block, so a pArrPrograma that is not an array ends as a
            // COMException through the last catch clause, unlike in Generic.
            object[] arrPrograma = (object[])pArrPrograma; 
            object[] arrPath; 
            _com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrPath); 
            pDataOUT = arrPath; 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        {
            throw new COMException(communicationEx.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + IdleSessionMessage); 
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
            var pDatain = (object[])pDataIN; 
            // The service's integer result is returned unchanged; only errors are translated.
            return _com.GenerarRMT(pDatain);
        } 
        catch (System.ServiceModel.FaultException e) 
        {
            throw new COMException(e.Message);
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            throw new COMException(communicationEx.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + IdleSessionMessage); 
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
            var pDatain = (object[])pDataIN; 
            _com.AsignaEmpresa(pDatain); 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            throw new COMException(communicationEx.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        } 
    } 

    public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) 
    {
        try 
        {
            var pDatain = (object[])pDataIN; 
            object[] arrData; 
            var Result = _com.EjecutarSQL(pDatain, out arrData, out pStError);
            pDataOUT = arrData; 
            return Result; 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // Reconnects and retries once after a communication error or a timeout. The input is
            // cast again because the variable from the try block is out of scope here.
            InicializaServer(); 
            var pDatain = (object[])pDataIN; 
            object[] arrData; 
            var Result = _com.EjecutarSQL(pDatain, out arrData, out pStError); 
            pDataOUT = arrData; 
            return Result; 
        } 
        catch (System.TimeoutException ex) 
        { 
            InicializaServer(); 
            var pDatain = (object[])pDataIN; 
            object[] arrData; 
            var Result = _com.EjecutarSQL(pDatain, out arrData, out pStError); 
            pDataOUT = arrData; 
            return Result; 
        } 
        catch (Exception ex)
        { 
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
        } 
    } 

    public int Procesar(object pDataIn, out object pDataOut, out string pStError) 
    { 
        try 
        { 
            var Data = (object[])pDataIn; 
            object[] DataOut; 
            var Result = _com.Procesar(Data, out DataOut, out pStError); 
            pDataOut = DataOut; 
            return Result; 
        }
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        {
            // As in ProgramLogin, communication errors and timeouts are returned as 0 with the
            // message in pStError instead of being thrown, and pDataOut becomes a boxed 0.
            pDataOut = 0; 
            pStError = communicationEx.Message; 
            return 0; 
            
        } 
        catch (System.TimeoutException ex) 
        { 
            pDataOut = 0; 
            pStError = ex.Message; 
            return 0; 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
        } 
    } 

    public int Sucursales(object pDataIn, out object pDataOut, out string pStErrorr) 
    { 
        try 
        { 
            var DataIn = (object[])pDataIn; 
            object[] DataOut; 
            var Result = _com.Sucursales(DataIn, out DataOut, out pStErrorr); 
            pDataOut = DataOut; 
            return Result; 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // There is no reconnect here: both communication errors and timeouts reach the caller
            // as a COMException with the idle-session text.
            throw new COMException(communicationEx.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (System.TimeoutException ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + IdleSessionMessage); 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
        } 
    } 

    public int Progreso(object pDataIn, out object pDataOut, out string pStError) 
    { 
        try 
        { 
            var Data = (object[])pDataIn; 
            object[] DataOut; 
            var Result = _com.Progreso(Data, out DataOut, out pStError); 
            pDataOut = DataOut; 
            return Result; 
        } 
        catch (System.ServiceModel.FaultException e) 
        { 
            throw new COMException(e.Message); 
        } 
        catch (System.ServiceModel.CommunicationException communicationEx) 
        { 
            // Progreso, EjecutarSQL and AS_GetRecords are the only calls that also reconnect after
            // a timeout.
            InicializaServer(); 
            // This is the same single retry as in EjecutarSQL; a failure here escapes unwrapped.
            var Data = (object[])pDataIn; 
            object[] DataOut; 
            var Result = _com.Progreso(Data, out DataOut, out pStError); 
            pDataOut = DataOut;
            return Result; 
        } 
        catch (System.TimeoutException ex) 
        { 
            InicializaServer(); 
            var Data = (object[])pDataIn; 
            object[] DataOut; 
            var Result = _com.Progreso(Data, out DataOut, out pStError); 
            pDataOut = DataOut; 
            return Result; 
        } 
        catch (Exception ex) 
        { 
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
        } 
    } 
    #endregion 
    
    #region IDisposable Members 
    private void OnChannelFaulted(Object sender, EventArgs e) 
    { 
    } 

    /// <summary>
    /// Closes the channel gracefully unless it is faulted. Close on a faulted WCF channel throws,
    /// so Abort is used in that case. Nothing happens if Set_Appserver was never called.
    /// </summary>
    public void Dispose() 
    { 
    if (_com != null) 
    { 

        if (((IClientChannel)_com).State == CommunicationState.Faulted) 
        { 
            ((IClientChannel)_com).Abort(); 
        } 
        else 
        { 
            ((ICommunicationObject)_com).Close(); 
        } 
    } 
    } 

    #endregion 
  } 
} 
