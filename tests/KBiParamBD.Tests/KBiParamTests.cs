/*
 * Runs the KBiParam client against a KBiParamServer hosted in the same process on a free loopback
 * port, one server for the whole class through ServidorFixture, and checks that each call reaches
 * it and that results, out and ref values come back. Tests open clients through Conectar, which
 * logs in as ana when given a password and records the client so Dispose closes it afterwards.
 * Tests seed and read the server's shared dictionaries and queue directly; because every test of
 * the class shares that server, checks on shared state use Contains or provider names that no
 * other test writes. One test starts its own server with a one-second inactivity limit.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using KBiParamBD;
using KBiParamServer;
using Xunit;

namespace KBiParamBD.Tests
{
    public class ServidorFixture : IDisposable
    {
        /// <summary>
        /// 600 seconds keeps the inactivity timer from aborting the shared server's sessions while
        /// the tests run.
        /// </summary>
        public readonly Servidor Servidor = Iniciar(600);

        public static Servidor Iniciar(int segundosInactividad)
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped at once so
            // the server can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // ProgramLogin on this server accepts only user ana with password secreta.
            return Servidor.Iniciar(puerto, segundosInactividad, new Dictionary<string, string> { { "ana", "secreta" } });
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for sessions that are still open.
            Servidor.Abort();
        }
    }

    public class KBiParamTests : IClassFixture<ServidorFixture>, IDisposable
    {
        readonly Servidor servidor;
        readonly List<KBiParam> abiertos = new List<KBiParam>();

        public KBiParamTests(ServidorFixture fixture)
        {
            servidor = fixture.Servidor;
        }

        // Cada prueba cierra sus canales, como el cliente: bajo Mono un ServiceHost atiende a lo sumo diez sesiones abiertas.
        public void Dispose()
        {
            abiertos.ForEach(k => k.Dispose());
        }

        /// <summary>
        /// Without a password the channel is opened but not logged in, so calls guarded by
        /// Verificar fail with "Sesión no iniciada", while BuscarFechaServidor and ProgramLogin
        /// still answer.
        /// </summary>
        KBiParam Conectar(Servidor servidor, string clave = null)
        {
            KBiParam kbiparam = new KBiParam();
            abiertos.Add(kbiparam);
            // BaseAddresses[0] is the net.tcp URI the host was built with, so its Port is the one
            // the fixture picked.
            kbiparam.Set_Appserver("localhost:" + servidor.BaseAddresses[0].Port, "KBiParam");
            if (clave != null)
            {
                object datosSalida;
                string error;
                Assert.Equal(0, kbiparam.ProgramLogin(new object[] { "ana", clave }, out datosSalida, out error));
            }
            return kbiparam;
        }

        #region "Llamadas"
        [Fact]
        public void ProgramLogin_DevuelveUsuarioYSesion()
        {
            KBiParam kbiparam = Conectar(servidor);
            object datosSalida;
            string error;
            Assert.Equal(0, kbiparam.ProgramLogin(new object[] { "ana", "secreta" }, out datosSalida, out error));
            Assert.Equal("ana", ((object[])datosSalida)[0]);
            // The second element comes from Interlocked.Increment on the shared Sesiones counter,
            // so its value depends on earlier logins in the run and only its type is checked.
            Assert.IsType<int>(((object[])datosSalida)[1]);
        }

        [Fact]
        public void AS_GetProviderNames_ListaLosProveedores()
        {
            KBiParam kbiparam = Conectar(servidor, "secreta");
            object ownerData = null;
            // AS_Execute stores the command text in Comandos, and AS_GetProviderNames lists the
            // union of Comandos and Paquetes keys, so Cargos shows up without any packet.
            kbiparam.AS_Execute("Cargos", "SELECT * FROM CARGOS", ref ownerData, ref ownerData);
            Assert.Contains("Cargos", ((string)kbiparam.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_ApplyUpdates_SeLeeConAS_GetRecords()
        {
            KBiParam kbiparam = Conectar(servidor, "secreta");
            int errores;
            object ownerData = null;
            // The server returns null; the test expects it to arrive as DBNull.Value.
            Assert.Equal(DBNull.Value, kbiparam.AS_ApplyUpdates("Empleados", new byte[] { 1, 2 }, -1, out errores, ref ownerData));
            Assert.Equal(0, errores);
            kbiparam.AS_ApplyUpdates("Empleados", new byte[] { 3 }, -1, out errores, ref ownerData);

            int registros;
            object parametros = DBNull.Value;
            // The server concatenates stored packets in order, so {1,2} then {3} gives {1,2,3},
            // while RecsOut counts packets, 2, not bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, kbiparam.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(2, registros);
            // With DBNull.Value as parameters, the test expects both OwnerData and parametros to
            // come back as empty strings.
            Assert.Equal("", ownerData);
            Assert.Equal("", parametros);

            parametros = new object[] { "10", "20" };
            kbiparam.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
            // OwnerData is the server's comma join of the parameters: "10" and "20" give "10,20".
            Assert.Equal("10,20", ownerData);

            // The packet is seeded straight into the shared store; 100000 bytes is larger than
            // WCF's default 64 KB message limit, so the length check shows the large packet
            // arrives whole.
            servidor.Paquetes["Historico"] = new List<byte[]> { new byte[100000] };
            Assert.Equal(100000, ((byte[])kbiparam.AS_GetRecords("Historico", -1, out registros, 0, "", ref parametros, ref ownerData)).Length);
        }

        [Fact]
        public void AS_Execute_SeLeeConAS_GetParams()
        {
            KBiParam kbiparam = Conectar(servidor, "secreta");
            object parametros = null;
            object ownerData = null;
            kbiparam.AS_Execute("Nomina", "EXEC LIQUIDAR", ref parametros, ref ownerData);
            Assert.Equal("EXEC LIQUIDAR", kbiparam.AS_GetParams("Nomina", ref ownerData));
        }

        [Fact]
        public void AS_RowRequestYAS_DataRequest()
        {
            KBiParam kbiparam = Conectar(servidor, "secreta");
            object ownerData = null;
            // AS_RowRequest returns Row unchanged on this server.
            Assert.Equal(new byte[] { 7, 8 }, kbiparam.AS_RowRequest("Empleados", new byte[] { 7, 8 }, 1, ref ownerData));
            Assert.Equal("a,b", kbiparam.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            // DBNull.Value as Data is expected to come back as the empty string from the server's
            // join.
            Assert.Equal("", kbiparam.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void Generic_DevuelveLoRecibido()
        {
            KBiParam kbiparam = Conectar(servidor, "secreta");
            object datosSalida;
            Assert.Equal(0, kbiparam.Generic(new object[] { "x", 5 }, out datosSalida));
            Assert.Equal(new object[] { "x", 5 }, datosSalida);
            kbiparam.Generic(DBNull.Value, out datosSalida);
            // DBNull.Value passed in is expected back as a one-element array holding an empty
            // string.
            Assert.Equal(new object[] { "" }, datosSalida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // No login is needed, since BuscarFechaServidor only refreshes the inactivity timer;
            // both clocks are on the same machine, so a one-minute margin suffices.
            Assert.InRange(Conectar(servidor).BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Conectar(servidor, "secreta").ActualizarSalidas("KNM001");
            // The host runs in this process, so its shared Salidas queue can be read directly.
            Assert.Contains("KNM001", servidor.Salidas);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            object datosSalida;
            Conectar(servidor, "secreta").BuscarPathProgramaArreglo(new object[] { "nomina", "personal" }, "/e", "A", "ana", out datosSalida);
            // The server appends ".exe " and the parameters to each program name.
            Assert.Equal(new object[] { "nomina.exe /e", "personal.exe /e" }, datosSalida);
        }

        [Fact]
        public void GenerarRMT_DevuelveLoQueCalculaElServidor()
        {
            // The server returns the number of elements received.
            Assert.Equal(3, Conectar(servidor, "secreta").GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_SeVeEnEjecutarSQL()
        {
            KBiParam kbiparam = Conectar(servidor, "secreta");
            // The company is kept per session, so AsignaEmpresa and EjecutarSQL have to go through
            // the same client for EjecutarSQL to echo it.
            kbiparam.AsignaEmpresa(new object[] { "EMP01" });
            object datosSalida;
            string error;
            Assert.Equal(0, kbiparam.EjecutarSQL(new object[] { "SELECT 1" }, out datosSalida, out error));
            Assert.Equal(new object[] { "EMP01", "SELECT 1" }, datosSalida);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KBiParam kbiparam = Conectar(servidor);
            kbiparam.BuscarFechaServidor();
            kbiparam.Dispose();
            // After Dispose the same client is expected to fail with a COMException.
            Assert.Throws<COMException>(() => kbiparam.BuscarFechaServidor());
        }
        #endregion

        #region "Errores"
        [Fact]
        public void ErrorDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            KBiParam kbiparam = Conectar(servidor);
            // The FaultException thrown by Verificar is expected to arrive as a COMException
            // carrying the fault's text.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kbiparam.AS_GetProviderNames()).Message);
            object datosSalida;
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kbiparam.Generic(new object[] { "x" }, out datosSalida)).Message);
        }

        [Fact]
        public void ProgramLogin_Rechazado_DevuelveUnoConSuTexto()
        {
            object datosSalida;
            string error;
            // A wrong password gives return code 1 and the text in pStError, not an exception.
            Assert.Equal(1, Conectar(servidor).ProgramLogin(new object[] { "ana", "mala" }, out datosSalida, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
        }

        [Fact]
        public void EjecutarSQL_SentenciaVacia_DevuelveUnoConSuTexto()
        {
            object datosSalida;
            string error;
            Assert.Equal(1, Conectar(servidor, "secreta").EjecutarSQL(new object[] { "" }, out datosSalida, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void SesionCaida_AbreOtroCanalIngresaDeNuevoYResponde()
        {
            // A fresh server with a one-second limit: its timer aborts a session's channel one
            // second after the last call.
            Servidor corto = ServidorFixture.Iniciar(1);
            try
            {
                KBiParam kbiparam = Conectar(corto, "secreta");
                int errores, registros;
                object ownerData = null;
                object parametros = DBNull.Value;
                object datosSalida;
                string error;

                // 2.5 seconds exceeds the limit, so the server has aborted the channel; the call
                // is still expected to succeed, with the client opening a new channel and logging
                // in again.
                Thread.Sleep(2500);
                Assert.Equal(DBNull.Value, kbiparam.AS_ApplyUpdates("Cargos", new byte[] { 9 }, -1, out errores, ref ownerData));
                Thread.Sleep(2500);
                Assert.Equal(new byte[] { 9 }, kbiparam.AS_GetRecords("Cargos", -1, out registros, 0, "", ref parametros, ref ownerData));
                Thread.Sleep(2500);
                Assert.Equal(0, kbiparam.EjecutarSQL(new object[] { "SELECT 2" }, out datosSalida, out error));
                // Sesiones counts successful logins on this new server: one in Conectar plus one
                // after each of the three pauses gives 4.
                Assert.Equal(4, corto.Sesiones);
                kbiparam.Dispose();
            }
            finally
            {
                // Aborted in finally so the extra server closes even when an assertion fails.
                corto.Abort();
            }
        }
        #endregion
    }
}
