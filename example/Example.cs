// Does the desktop application's part: Example.exe host port user password
using System;
using System.Text;
using KNmPlinpBD;

namespace Example
{
   public static class Program
   {
       /// <summary>
       /// Reads host, port, user and password from args by index, so all four must be given in that
       /// order.
       /// </summary>
       public static void Main(string[] args)
       {
           var client = new KNmPlinp();
           client.Set_Appserver(args[0], args[1]);
           object dataOut;
           string error;
           var code = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
           if (code == 1)
           {
               Console.WriteLine("ProgramLogin refused: " + error);
               client.Dispose();
               return;
           }
           Console.WriteLine("ProgramLogin: " + code + " " + string.Join(", ", (object[])dataOut));

           Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

           code = client.Generic(new object[] { "Generic", 1 }, out dataOut);
           Console.WriteLine("Generic: " + code + " " + string.Join(", ", (object[])dataOut));

           code = client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
           Console.WriteLine("EjecutarSQL: " + code + " " + string.Join(", ", (object[])dataOut) + " " + error);

           int errorCount;
           object ownerData = null;
           // This must come before AS_GetRecords: the server keeps the packet under "Clients", and
           // reading a provider that has no packet faults. The server's null result arrives here
           // as DBNull.
           var result = client.AS_ApplyUpdates("Clients", Encoding.UTF8.GetBytes("packet"), 0, out errorCount, ref ownerData);
           Console.WriteLine("AS_ApplyUpdates: errors " + errorCount + ", result " + (result is DBNull ? "DBNull" : result));
           Console.WriteLine("AS_GetProviderNames: " + client.AS_GetProviderNames());

           int recsOut;
           // DBNull goes out as one empty item, so RecsOut prints 1 and parameters comes back as
           // an empty string.
           object parameters = DBNull.Value;
           var records = (byte[])client.AS_GetRecords("Clients", -1, out recsOut, 0, null, ref parameters, ref ownerData);
           Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(records) + ", RecsOut " + recsOut);

           client.Dispose();
       }
   }
}
