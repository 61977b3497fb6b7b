/*
 * Example client that logs in to the server at the host and port given as the first two arguments,
 * using the user and password in the next two. On success it selects company 001, creates and
 * fills a clientes table, and prints the provider names and clientes records decoded from UTF-8.
 * It then prints the server date, records an exit for EJEMPLO and disposes the session.
 */
namespace KSoIamenEjemplo
{
    using System;
    using System.Text;
    using KSoIamenBD;

    public static class Program
    {
        public static int Main(string[] args)
        {
            KSoIamen k = new KSoIamen();
            k.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            // Any nonzero result prints the error and exits with code 1.
            if (k.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error) != 0)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Ingreso: " + ((object[])salida)[0]);
            k.AsignaEmpresa(new object[] { "001" });
            k.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS clientes(codigo, nombre)" }, out salida, out error);
            // The four values after the SQL text fill the four ? placeholders in order.
            k.EjecutarSQL(new object[] { "INSERT INTO clientes VALUES (?, ?), (?, ?)", "1", "Ana", "2", "Luis" }, out salida, out error);
            Console.WriteLine("Proveedores:\n" + Encoding.UTF8.GetString((byte[])k.AS_GetProviderNames()));
            int registros;
            object parametros = DBNull.Value, owner = null;
            // Count -1 sets no record limit, and the empty command text asks for the provider's
            // own records.
            object datos = k.AS_GetRecords("clientes", -1, out registros, 0, "", ref parametros, ref owner);
            Console.WriteLine("clientes (" + registros + "):\n" + Encoding.UTF8.GetString((byte[])datos));
            Console.WriteLine("Fecha del servidor: " + k.BuscarFechaServidor());
            k.ActualizarSalidas("EJEMPLO");
            k.Dispose();
            return 0;
        }
    }
}
