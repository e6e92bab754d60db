/*
 * Console client that connects a KNmActen proxy to a host and port, logs in, then calls each proxy
 * method once with fixed sample data and prints every result. Show turns nested arrays into
 * readable text. The calls share ownerData and parameters as ref arguments, so a value one call
 * writes back is what the next call sends.
 */
using System;
using System.Linq;
using KNmActenBD;

// The MIDAS client's part: Example host port user password
static class Example
{
    /// <summary>
    /// Gives DBNull as the word DBNull, an object array as braces around its items shown
    /// recursively, and any other value by string concatenation, so null prints as nothing; for
    /// example an array holding { 1, "uno" } prints {{1, uno}}.
    /// </summary>
    static string Show(object value)
    {
        object[] items = value as object[];
        if (value is DBNull) return "DBNull";
        return items == null ? "" + value : "{" + string.Join(", ", items.Select(Show)) + "}";
    }

    static int Main(string[] args)
    {
        using (KNmActen proxy = new KNmActen())
        {
            object dataOut, ownerData = null, parameters = DBNull.Value;
            string error;
            int count;
            // Connects before any call; the arguments are host, port, user and password, in that
            // order.
            proxy.Set_Appserver(args[0], args[1]);
            int login = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " " + error);
            // A non-zero login result ends the run with exit code 1 before any other call is made.
            if (login != 0)
                return 1;
            // Each row's first item is its key, which the later AS_DataRequest and AS_RowRequest
            // calls look up.
            object rows = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            Console.WriteLine("AS_ApplyUpdates: " + Show(proxy.AS_ApplyUpdates("clientes", rows, 0, out count, ref ownerData)) + ", errors " + count);
            Console.WriteLine("AS_GetRecords: " + Show(proxy.AS_GetRecords("clientes", -1, out count, 0, null, ref parameters, ref ownerData)) + ", " + count + " records");
            Console.WriteLine("AS_DataRequest: " + Show(proxy.AS_DataRequest("clientes", new object[] { 2 })));
            Console.WriteLine("AS_GetProviderNames: " + Show(proxy.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(proxy.AS_GetParams("clientes", ref ownerData)));
            Console.WriteLine("AS_RowRequest: " + Show(proxy.AS_RowRequest("clientes", new object[] { 1 }, 0, ref ownerData)));
            // AS_Execute takes parameters by ref, so the AS_GetRecords call below sends whatever
            // AS_Execute left in it.
            parameters = new object[] { "todos" };
            proxy.AS_Execute("clientes", "DELETE", ref parameters, ref ownerData);
            Console.WriteLine("AS_Execute DELETE: " + Show(proxy.AS_GetRecords("clientes", -1, out count, 0, "", ref parameters, ref ownerData)) + ", " + count + " records");
            Console.WriteLine("Generic: " + proxy.Generic(new object[] { "a", "b" }, out dataOut) + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
            proxy.ActualizarSalidas("NOMINA");
            Console.WriteLine("ActualizarSalidas: done");
            proxy.BuscarPathProgramaArreglo(new object[] { "NOMINA", "ACTIVOS" }, "/p", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + proxy.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            proxy.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: done");
            Console.WriteLine("EjecutarSQL: " + proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + Show(dataOut) + " " + error);
        }
        return 0;
    }
}
