// Does a COM client's part: mono Example.exe HOST PORT USER PASSWORD
using System;
using ProgramGateway;

namespace Example
{
    class Example
    {
        static void Main(string[] args)
        {
            var client = new GatewayClient();
            // The port is passed as given on the command line, as a string.
            client.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            int res = client.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + res + " " + error);
            // Only a result of 0 means the sign-in worked; any other result leaves the reason in
            // error.
            if (res == 0)
            {
                client.EjecutarSQL(new object[] { "CREATE TABLE clientes (id INTEGER, nombre TEXT)" }, out salida, out error);
                int errores, filas;
                object owner = "", pars = DBNull.Value;
                client.AS_ApplyUpdates("clientes", "<DocumentElement><clientes><id>1</id><nombre>Ana</nombre></clientes>"
                    + "<clientes><id>2</id><nombre>Luis</nombre></clientes></DocumentElement>", -1, out errores, ref owner);
                object datos = client.AS_GetRecords("clientes", -1, out filas, 0, "", ref pars, ref owner);
                Console.WriteLine("AS_GetRecords: " + filas + " filas" + Environment.NewLine + datos);
                Console.WriteLine("Fecha del servidor: " + client.BuscarFechaServidor());
            }
            // Close the client: under Mono the server serves no new session while a connected one
            // has sent nothing.
            client.Dispose();
        }
    }
}
