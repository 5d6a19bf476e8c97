// Does the part of the COM client program: creates KNmRpata, connects it to the application
// server, logs in and runs a few jobs.
using System;
using KNmRpataBD;

public static class Example
{
    public static int Main(string[] args)
    {
        var rpata = new KNmRpata();
        rpata.Set_Appserver(args[0], args[1]);
        object datos;
        string error;
        if (rpata.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        int errores, registros;
        object owner = null, parametros = DBNull.Value;
        rpata.AS_ApplyUpdates("CLIENTES", "Ana Pérez\nLuis Gómez", 0, out errores, ref owner);
        Console.WriteLine("Proveedores: " + rpata.AS_GetProviderNames());
        Console.WriteLine(rpata.AS_GetRecords("CLIENTES", -1, out registros, 0, null, ref parametros, ref owner));
        Console.WriteLine("Fecha del servidor: " + rpata.BuscarFechaServidor());
        rpata.Dispose();
        return 0;
    }
}
