/*
 * Drives KNmRpata against the in-memory server opened by AppServer.Abrir, checking what each call
 * returns from the server, how server faults and closed or missing channels surface as
 * COMException, and how calls behave after the host is restarted. Every test instance gets its own
 * port and host, but the server keeps its rows in a static store and its password in a static
 * field, so rows outlive a restart and the tests each use their own provider names. The
 * constructor must call Set_Appserver before any call, and most tests log in through Ingresar
 * first.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmRpataBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in application server on a loopback port of its own and uses
    /// KNmRpata as the COM client does: Set_Appserver, ProgramLogin, then the job.
    /// </summary>
    public class KNmRpataTests : IDisposable
    {
        private const string Clave = "secreto";
        private readonly int port;
        private ServiceHost host;
        private readonly KNmRpata rpata = new KNmRpata();
        /// <summary>
        /// Passed by ref as OwnerData to the AS_ calls and shared by all calls within one test.
        /// </summary>
        private object owner = null;

        public KNmRpataTests()
        {
            // Binding to port 0 lets the operating system pick a free loopback port; the listener
            // is stopped at once so that Abrir can bind that same port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.AppServer.Abrir(port, Clave);
            rpata.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for open sessions to close.
            host.Abort();
        }

        /// <summary>
        /// Logs in as "ana"; the server returns 0 on success and 1 on a wrong password.
        /// </summary>
        private int Ingresar(string clave, out object datos, out string error)
        {
            return rpata.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar(Clave, out datos, out error));
        }

        private object Aplicar(string proveedor, string filas)
        {
            int errores;
            var res = rpata.AS_ApplyUpdates(proveedor, filas, 0, out errores, ref owner);
            Assert.Equal(0, errores);
            return res;
        }

        private object Leer(string proveedor, int count, out int recs)
        {
            object parametros = null;
            return rpata.AS_GetRecords(proveedor, count, out recs, 0, null, ref parametros, ref owner);
        }

        /// <summary>
        /// Aborting and reopening on the same port drops every server session and its login flag,
        /// while the static row store keeps its rows.
        /// </summary>
        private void Reabrir()
        {
            host.Abort();
            host = AppServer.AppServer.Abrir(port, Clave);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            object datos;
            string error;
            Assert.Equal(1, Ingresar("mala", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            Assert.Equal(0, Ingresar(Clave, out datos, out error));
            // On success the server sends back only the user name, so datos holds { "ana" }.
            Assert.Equal(new object[] { "ana" }, (object[])datos);
        }

        [Fact]
        public void LeerProveedor()
        {
            Ingresar();
            // The three lines become three rows: Leer with count 2 gives "a1\nb2", GetParams
            // counts 3, RowRequest index 1 gives "b2", and DataRequest("a") counts the rows
            // containing "a", which are a1 and a3, so 2.
            Aplicar("LEER", "a1\nb2\na3");
            int recs;
            Assert.Contains("LEER", ((string)rpata.AS_GetProviderNames()).Split(','));
            Assert.Equal("a1\nb2", Leer("LEER", 2, out recs));
            Assert.Equal(2, recs);
            Assert.Equal(3, rpata.AS_GetParams("LEER", ref owner));
            Assert.Equal("b2", rpata.AS_RowRequest("LEER", 1, 0, ref owner));
            Assert.Equal(2, rpata.AS_DataRequest("LEER", new object[] { "a" }));
        }

        [Fact]
        public void EscribirProveedor()
        {
            Ingresar();
            // The server returns null here, and the test expects KNmRpata to hand it back as
            // DBNull.Value; AS_Execute then removes every row equal to "x1", both copies, so
            // reading all rows (-1) leaves "x2".
            Assert.Same(DBNull.Value, Aplicar("ESCRIBIR", "x1\nx2\nx1"));
            object parametros = null;
            rpata.AS_Execute("ESCRIBIR", "x1", ref parametros, ref owner);
            int recs;
            Assert.Equal("x2", Leer("ESCRIBIR", -1, out recs));
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Ingresar();
            Assert.InRange(rpata.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic()
        {
            Ingresar();
            object salida;
            // The server echoes the array and returns its length, 2.
            Assert.Equal(2, rpata.Generic(new object[] { "uno", 2 }, out salida));
            Assert.Equal(new object[] { "uno", 2 }, (object[])salida);
        }

        [Fact]
        public void EjecutarSQL()
        {
            Ingresar();
            object salida;
            string error;
            Assert.Equal(0, rpata.EjecutarSQL(new object[] { "SELECT 1", 5 }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1", 5 }, (object[])salida);
            // A statement that is only whitespace counts as empty and gives 1 with the server's
            // error text.
            Assert.Equal(1, rpata.EjecutarSQL(new object[] { " " }, out salida, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void AsignaEmpresa_LuegoBuscarPathProgramaArreglo()
        {
            Ingresar();
            // The company is kept per session, so it must be set in the same session that builds
            // the paths, giving EMP1/nomina.exe and EMP1/caja.exe.
            rpata.AsignaEmpresa(new object[] { "EMP1" });
            object rutas;
            rpata.BuscarPathProgramaArreglo(new object[] { "nomina", "caja" }, "", "", "ana", out rutas);
            Assert.Equal(new object[] { Path.Combine("EMP1", "nomina.exe"), Path.Combine("EMP1", "caja.exe") }, (object[])rutas);
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Ingresar();
            // ActualizarSalidas creates the SALIDAS provider when it is absent, so the read that
            // follows does not fault.
            rpata.ActualizarSalidas("PRG01");
            int recs;
            Assert.Contains("PRG01", ((string)Leer("SALIDAS", -1, out recs)).Split('\n'));
        }

        [Fact]
        public void GenerarRMT()
        {
            Ingresar();
            // The server appends both items to its RMT rows and returns how many it received.
            Assert.Equal(2, rpata.GenerarRMT(new object[] { "r1", "r2" }));
        }

        [Fact]
        public void Reconexion_LasLlamadasQueReintentanIngresanDeNuevo()
        {
            Ingresar();
            Aplicar("RECONEXION", "f1");
            int recs;
            object salida;
            string error;
            // Each restart leaves the client on a session with no login, so the test expects Leer,
            // Aplicar and EjecutarSQL to log in again by themselves.
            Reabrir();
            Assert.Equal("f1", Leer("RECONEXION", -1, out recs));
            Reabrir();
            Aplicar("RECONEXION", "f2");
            Reabrir();
            Assert.Equal(0, rpata.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // Both rows are present because the static store survived the three restarts.
            Assert.Equal("f1\nf2", Leer("RECONEXION", -1, out recs));
            Reabrir();
            // Generic is expected not to log in again, so after a restart the server's fault
            // reaches the caller.
            Assert.Throws<COMException>(() => rpata.Generic(new object[] { "" }, out salida));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Ingresar();
            rpata.Dispose();
            object salida;
            // After Dispose the test expects any further call to raise COMException.
            Assert.Throws<COMException>(() => rpata.Generic(new object[] { "" }, out salida));
        }

        [Fact]
        public void FallaDelServicio_LlegaComoCOMExceptionConSoloElTextoDelServidor()
        {
            object parametros = null;
            // Without a login the server faults with "Sesión sin ingreso", and the message must be
            // that text alone.
            Assert.Equal("Sesión sin ingreso", Assert.Throws<COMException>(() => rpata.BuscarFechaServidor()).Message);
            Assert.Equal("Sesión sin ingreso", Assert.Throws<COMException>(() => rpata.AS_GetProviderNames()).Message);
            // Filas checks the login before touching the store, so this call fails without
            // creating the FALLA provider.
            Assert.Equal("Sesión sin ingreso", Assert.Throws<COMException>(() => Aplicar("FALLA", "")).Message);
            object salida;
            string error;
            Assert.Equal("Sesión sin ingreso",
                Assert.Throws<COMException>(() => rpata.EjecutarSQL(new object[] { "" }, out salida, out error)).Message);
            Ingresar();
            int recs;
            // Once logged in, calls that do not create providers fault with the missing provider's
            // name.
            Assert.Equal("Proveedor NOEXISTE no existe", Assert.Throws<COMException>(() => Leer("NOEXISTE", -1, out recs)).Message);
            Assert.Equal("Proveedor NOEXISTE no existe",
                Assert.Throws<COMException>(() => rpata.AS_Execute("NOEXISTE", "", ref parametros, ref owner)).Message);
        }

        [Fact]
        public void LlamadaAntesDeSetAppserver_LanzaCOMException()
        {
            // This instance never gets Set_Appserver, and calls on it are expected to raise
            // COMException.
            var nuevo = new KNmRpata();
            object salida;
            Assert.Throws<COMException>(() => nuevo.Generic(new object[] { "" }, out salida));
            Assert.Throws<COMException>(() => nuevo.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_EnviaDBNullYEscalaresComoArreglosYDevuelveParamsVacio()
        {
            Ingresar();
            Aplicar("PARAMS", "p1");
            // DBNull, a scalar and an array must each be accepted as Params, and each time Params
            // is expected back as "".
            foreach (var valor in new object[] { DBNull.Value, 5, new object[] { "x" } })
            {
                object parametros = valor;
                int recs;
                Assert.Equal("p1", rpata.AS_GetRecords("PARAMS", -1, out recs, 0, null, ref parametros, ref owner));
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void GenericYAS_DataRequest_EnvianDBNullComoArregloConTextoVacio()
        {
            Ingresar();
            Aplicar("DATOS", "d1\nd2");
            object salida;
            // The server echoes what it gets, so a count of 1 and { "" } show that DBNull went out
            // as a one-element array holding an empty string.
            Assert.Equal(1, rpata.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            // With Data[0] empty, every row contains it, so both rows d1 and d2 are counted.
            Assert.Equal(2, rpata.AS_DataRequest("DATOS", DBNull.Value));
        }
    }
}
