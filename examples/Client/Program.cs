// Ejemplo: hace la parte de un cliente COM sobre KNmCarel.
// dotnet run --project examples/Client -- <host> <puerto> <usuario> <clave>
using System;
using KNmCarelBD;

class Program
{
    /// <summary>
    /// Expects host, port, user and password as args[0] to args[3], in that order.
    /// </summary>
    static int Main(string[] args)
    {
        KNmCarel carel = new KNmCarel();
        carel.Set_Appserver(args[0], args[1]);
        object datosLogin;
        string error;
        // A non-zero result means the login was refused, with the reason in error; the program
        // then exits with code 1.
        if (carel.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out error) != 0)
        {
            Console.WriteLine("Ingreso rechazado: " + error);
            return 1;
        }
        Console.WriteLine("Ingreso: " + Texto(datosLogin));
        carel.AsignaEmpresa(new object[] { "01" });

        // KNmCarel also implements Midas.IAppServer, so the AS_ calls below go through that
        // interface on the same object that logged in.
        Midas.IAppServer proveedor = carel;
        int errores;
        object owner = null;
        proveedor.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, 0, out errores, ref owner);
        proveedor.AS_ApplyUpdates("Empleados", new object[] { 2, "Luis" }, 0, out errores, ref owner);
        int leidos;
        object parametros = DBNull.Value;
        // Count -1 asks for every record of the provider, and leidos receives how many came back.
        object registros = proveedor.AS_GetRecords("Empleados", -1, out leidos, 0, "", ref parametros, ref owner);
        Console.WriteLine("Registros (" + leidos + "): " + Texto(registros));
        Console.WriteLine("Proveedores: " + proveedor.AS_GetProviderNames());

        Console.WriteLine("Fecha del servidor: " + carel.BuscarFechaServidor());

        object respuesta;
        int res = carel.EjecutarSQL(new object[] { "SELECT nombre FROM empleados WHERE id = ?", 1 }, out respuesta, out error);
        Console.WriteLine("EjecutarSQL: " + res + " " + Texto(respuesta) + " " + error);

        carel.ActualizarSalidas("EJEMPLO");
        carel.Dispose();
        return 0;
    }

    static string Texto(object valor)
    {
        object[] arreglo = valor as object[];
        // Arrays print recursively in braces, so an array holding {1, "Ana"} prints as {{1, Ana}};
        // a null value prints as an empty string.
        return arreglo != null ? "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}" : Convert.ToString(valor);
    }
}
