// Plays the Delphi client's part: the calls it makes on KBiParamBD.KBiParam through COM.
using System;
using System.Text;
using KBiParamBD;

namespace Cliente
{
    class Program
    {
        /// <summary>
        /// Expects four arguments: server address, service name, user and password; with fewer, an
        /// IndexOutOfRangeException is thrown before anything is sent.
        /// </summary>
        static void Main(string[] args)
        {
            KBiParam kbiparam = new KBiParam();
            kbiparam.Set_Appserver(args[0], args[1]);

            object datosSalida;
            string error;
            // Zero means the login succeeded and datosSalida holds an object array; any other
            // value leaves the reason in error, which is printed instead.
            int retorno = kbiparam.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error);
            Console.WriteLine("ProgramLogin: " + retorno + " " + (retorno == 0 ? string.Join(", ", (object[])datosSalida) : error));

            int errores;
            object ownerData = null;
            object resultado = kbiparam.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Empleado 1"), -1, out errores, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + (resultado is DBNull ? "DBNull" : resultado) + ", errores " + errores);

            int registros;
            object parametros = DBNull.Value;
            // The packet is cast to byte[] and decoded back as UTF-8 text, so the bytes sent as
            // the delta above can be read in the output.
            byte[] paquete = (byte[])kbiparam.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " paquetes, " + Encoding.UTF8.GetString(paquete));

            Console.WriteLine("AS_GetProviderNames: " + kbiparam.AS_GetProviderNames());
            Console.WriteLine("BuscarFechaServidor: " + kbiparam.BuscarFechaServidor());
            kbiparam.Dispose();
        }
    }
}
