// The library's example: mono Example.exe HOST PORT USER PASSWORD
using System;
using System.Linq;
using KGnCcostBD;

/// <summary>
/// Runs each library call once against the server named on the command line and prints what comes
/// back. The arguments are host, port, user and password, in that order, and a missing one throws
/// IndexOutOfRangeException.
/// </summary>
class Example
{
    /// <summary>
    /// Turns a value into console text and recurses into nested object arrays. For example, {{1,
    /// "Ana"}, {2, "Luis"}} prints as {{1, Ana}, {2, Luis}}. Any other value goes through
    /// Convert.ToString.
    /// </summary>
    static string Show(object value)
    {
        object[] values = value as object[];
        return values == null ? Convert.ToString(value) : "{" + String.Join(", ", values.Select(Show)) + "}";
    }

    static void Main(string[] args)
    {
        // Leaving the using block disposes the client, which the tests show closes its channel.
        using (KGnCcost server = new KGnCcost())
        {
            // Set_Appserver must come first. The tests show that a call made before it fails with
            // a COMException.
            server.Set_Appserver(args[0], args[1]);
            // ownerData and parameters go by ref to several calls, so each call can overwrite what
            // the previous one left.
            object data, ownerData = "", parameters = DBNull.Value;
            string error;
            int code = server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(data) + " " + error);
            // Code 1 is a refused login. The tests also show that an unreachable server gives code
            // 0 with error text, so 0 alone does not prove the session is logged in.
            if (code != 0)
                return;
            server.AsignaEmpresa(new object[] { "EMPRESA1" });
            Console.WriteLine("AsignaEmpresa: EMPRESA1");
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            int count;
            // MaxErrors is 0 and count receives the error count. An empty answer arrives as
            // DBNull, which the next line prints as a word.
            object answer = server.AS_ApplyUpdates("CLIENTES", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out count, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + (answer is DBNull ? "DBNull" : Show(answer)) + ", errores " + count);
            // Count -1 asks for every row. The tests show that a null CommandText is sent as an
            // empty string and that DBNull parameters come back as "".
            answer = server.AS_GetRecords("CLIENTES", -1, out count, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + count + " " + Show(answer));
            Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(server.AS_GetParams("CLIENTES", ref ownerData)));
            Console.WriteLine("AS_RowRequest: " + Show(server.AS_RowRequest("CLIENTES", 1, 0, ref ownerData)));
            Console.WriteLine("AS_DataRequest: " + Show(server.AS_DataRequest("CLIENTES", DBNull.Value)));
            // AS_Execute replaces parameters with the server's answer, which the next line prints.
            parameters = 7;
            server.AS_Execute("CLIENTES", "RECALCULAR", ref parameters, ref ownerData);
            Console.WriteLine("AS_Execute: " + Show(parameters));
            code = server.Generic(new object[] { "GENERICO", 1 }, out data);
            Console.WriteLine("Generic: " + code + " " + Show(data));
            server.ActualizarSalidas("PROG01");
            Console.WriteLine("ActualizarSalidas: PROG01");
            server.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "", "A", args[2], out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "RMT", 2026 }));
            code = server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error);
            Console.WriteLine("EjecutarSQL: " + code + " " + Show(data) + " " + error);
        }
    }
}
