// Stand-in for the application server, which is not part of this project: it hosts the contract
// IKNmPlinpWCF over net.tcp on 127.0.0.1, prints one line per call, and answers from its input.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmPlinpBD.ServiceReference;

namespace AppServer
{
   [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
   public class Server : IKNmPlinpWCF
   {
       // The providers' data packets, kept by AS_ApplyUpdates and read back by AS_GetRecords.
       private static readonly Dictionary<string, object> Providers = new Dictionary<string, object>();

       public static void Main(string[] args)
       {
           var port = args.Length > 0 ? int.Parse(args[0]) : 8523;
           Console.WriteLine("AppServer listening on " + Open(port).Description.Endpoints[0].Address);
           Thread.Sleep(Timeout.Infinite);
       }

       public static ServiceHost Open(int port)
       {
           var host = new ServiceHost(typeof(Server));
           host.AddServiceEndpoint(typeof(IKNmPlinpWCF), new NetTcpBinding(SecurityMode.None),
                                   "net.tcp://127.0.0.1:" + port + "/" + typeof(IKNmPlinpWCF).Name);
           host.Open();
           return host;
       }

       private static string Text(object value)
       {
           var items = value as object[];
           return items == null ? Convert.ToString(value) : "[" + string.Join(", ", Array.ConvertAll(items, Text)) + "]";
       }

       private static void Log(string operation, params object[] args)
       {
           Console.WriteLine(operation + "(" + string.Join(", ", Array.ConvertAll(args, Text)) + ")");
       }

       // The items sent come back out, and the result is their count.
       private static int Echo(string operation, object[] dataIn, out object[] dataOut, out string error)
       {
           Log(operation, dataIn);
           dataOut = dataIn;
           error = "";
           return dataIn == null ? 0 : dataIn.Length;
       }

       public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
       {
           Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
           lock (Providers)
           {
               Providers[ProviderName] = Delta;
           }
           ErrorCount = 0;
           return null;
       }

       public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
       {
           Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
           object data;
           lock (Providers)
           {
               if (!Providers.TryGetValue(ProviderName, out data))
               {
                   throw new FaultException("Provider " + ProviderName + " has no data");
               }
           }
           RecsOut = Params == null ? 0 : Params.Length;
           return data;
       }

       public object AS_DataRequest(string ProviderName, object[] Data)
       {
           Log("AS_DataRequest", ProviderName, Data);
           return string.Join(",", Array.ConvertAll(Data, Text));
       }

       public object AS_GetProviderNames()
       {
           Log("AS_GetProviderNames");
           lock (Providers)
           {
               return string.Join(",", Providers.Keys);
           }
       }

       public object AS_GetParams(string ProviderName, ref object OwnerData)
       {
           Log("AS_GetParams", ProviderName, OwnerData);
           return OwnerData;
       }

       public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
       {
           Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
           return Row;
       }

       public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
       {
           Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
       }

       public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
       {
           Log("ProgramLogin", pDataIN);
           var user = pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
           if (user == "")
           {
               pDataOUT = new object[0];
               pStError = "Login refused: no user given";
               return 1;
           }
           pDataOUT = new object[] { user };
           pStError = "";
           return 0;
       }

       public int Generic(object[] pDataIN, out object[] pDataOUT)
       {
           string error;
           return Echo("Generic", pDataIN, out pDataOUT, out error);
       }

       public DateTime BuscarFechaServidor()
       {
           Log("BuscarFechaServidor");
           return DateTime.Now;
       }

       public void ActualizarSalidas(string pStCodProg)
       {
           Log("ActualizarSalidas", pStCodProg);
       }

       public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
       {
           Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
           pDataOUT = Array.ConvertAll(pArrPrograma, p => (object)System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Text(p)));
       }

       public int GenerarRMT(object[] pDataIN)
       {
           Log("GenerarRMT", pDataIN);
           return pDataIN.Length;
       }

       public void AsignaEmpresa(object[] pDataIN)
       {
           Log("AsignaEmpresa", pDataIN);
       }

       public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
       {
           return Echo("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
       }

       public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
       {
           return Echo("Procesar", pDataIn, out pDataOut, out pStError);
       }

       public int Sucursales(object[] pDataIn, out object[] pDataOut, out string pStErrorr)
       {
           return Echo("Sucursales", pDataIn, out pDataOut, out pStErrorr);
       }

       public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
       {
           return Echo("Progreso", pDataIn, out pDataOut, out pStError);
       }
   }
}
