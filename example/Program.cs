// Does the COM client's part: creates QualeNia.JalviNor, connects, logs in and makes each call once.
// Arguments: host, port, user, password.
using System;
using System.Text;
using QualeNia;

static class Program
{
    /// <summary>
    /// Writes one line for each call. A byte array is shown as its UTF-8 text, an object array as
    /// its items in braces, and DBNull by name, so each kind of result the server sends back can be
    /// read.
    /// </summary>
    static void Show(string call, object value)
    {
        if (value is byte[] packet)
        {
            value = "data packet \"" + Encoding.UTF8.GetString(packet) + "\"";
        }
        else if (value is object[] items)
        {
            value = "{" + string.Join(", ", items) + "}";
        }
        else if (value is DBNull)
        {
            value = "DBNull";
        }
        Console.WriteLine(call + ": " + value);
    }

    static int Main(string[] args)
    {
        var server = new JalviNor();
        server.Set_Appserver(args[0], args[1]);
        // A result of 1 is a refused login, with the reason in error; the program then stops with
        // exit code 1 and makes no other call.
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out object login, out string error) == 1)
        {
            Console.WriteLine("Login refused: " + error);
            return 1;
        }
        Show("ProgramLogin", login);

        object ownerData = "owner";
        // This is not an array: AS_GetRecords is given a lone value, which goes out as a one-item
        // list.
        object parameters = 5;
        Show("AS_GetProviderNames", server.AS_GetProviderNames());
        Show("AS_GetParams", server.AS_GetParams("dspEmployees", ref ownerData));
        Show("AS_GetRecords", server.AS_GetRecords("dspEmployees", -1, out int recsOut, 0, "select * from employees", ref parameters, ref ownerData));
        Show("AS_GetRecords RecsOut", recsOut);
        Show("AS_RowRequest", server.AS_RowRequest("dspEmployees", "row 1", 1, ref ownerData));
        Show("AS_DataRequest", server.AS_DataRequest("dspEmployees", new object[] { "a", 2 }));
        Show("AS_ApplyUpdates", server.AS_ApplyUpdates("dspEmployees", new byte[] { 1, 2, 3 }, 0, out int errorCount, ref ownerData));
        Show("AS_ApplyUpdates ErrorCount", errorCount);
        // AS_GetRecords writes back through its ref argument, so parameters is set again before
        // AS_Execute uses it.
        parameters = "param";
        server.AS_Execute("dspEmployees", "update employees", ref parameters, ref ownerData);
        Show("AS_Execute OwnerData", ownerData);
        Show("Generic", server.Generic(new object[] { "first", "second" }, out object generic));
        Show("Generic out", generic);
        Show("BuscarFechaServidor", server.BuscarFechaServidor());
        // ActualizarSalidas and AsignaEmpresa return nothing, so a fixed word is shown once each
        // call comes back.
        server.ActualizarSalidas("PRG01");
        Show("ActualizarSalidas", "done");
        server.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "-q", "A", "ana", out object paths);
        Show("BuscarPathProgramaArreglo", paths);
        Show("GenerarRMT", server.GenerarRMT(new object[] { 1, 2, 3 }));
        server.AsignaEmpresa(new object[] { "ACME" });
        Show("AsignaEmpresa", "done");
        Show("EjecutarSQL", server.EjecutarSQL(new object[] { "select 1" }, out object rows, out string sqlError));
        Show("EjecutarSQL out", rows);
        // Dispose closes the channel, and calls made after it fail.
        server.Dispose();
        return 0;
    }
}
