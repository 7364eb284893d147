namespace KNmCatcnBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Threading;
    using KNmCatcnServer;
    using Xunit;

    /// <summary>
    /// Drives KNmCatcn as the client program does, against the stand-in server opened on a free
    /// localhost port for each test.
    /// </summary>
    public class KNmCatcnTests : IDisposable
    {
        /// <summary>
        /// The bridge's timeout errors are expected to end with this text; the restart test expects
        /// it after the exception type name and two spaces.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        int puerto;
        ServiceHost host;
        KNmCatcn bridge = new KNmCatcn();
        object salida;
        string error;

        public KNmCatcnTests()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so the
            // host can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // A call naming any provider other than Empleados gets the server's "Proveedor
            // desconocido" fault.
            host = KNmCatcnWCF.Abrir(puerto, "Empleados");
            bridge.Set_Appserver("localhost:" + puerto, "KNmCatcnWCF");
        }

        public void Dispose()
        {
            // Abort ends the host at once instead of waiting for open sessions to close, as Close
            // would.
            host.Abort();
        }

        void Login()
        {
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ADMIN" }, out salida, out error));
        }

        /// <summary>
        /// Drops every session the way a server restart does, leaving the bridge's channel broken.
        /// </summary>
        void Reiniciar()
        {
            // Reopening on the same port and path lets the bridge reach the new host, but its old
            // channel belongs to a session the new host does not know.
            host.Abort();
            host = KNmCatcnWCF.Abrir(puerto, "Empleados");
        }

        /// <summary>
        /// Keeps each line the server prints and then holds its answer for two seconds.
        /// </summary>
        class RegistroLento : StringWriter
        {
            public override void WriteLine(string value)
            {
                // The server logs each call before handling it, so this pause delays its reply
                // past the one-second timeout that VecesTrasDemora sets on the bridge's channel.
                base.WriteLine(value);
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Runs the call while the server answers after the bridge's channel has given up waiting,
        /// and counts the times the server received the operation.
        /// </summary>
        int VecesTrasDemora(string operacion, Action llamada)
        {
            ((IContextChannel)typeof(KNmCatcn).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(bridge)).OperationTimeout = TimeSpan.FromSeconds(1);
            RegistroLento registro = new RegistroLento();
            // Console.Out is shared by the whole process, so the finally block restores it even
            // when an assertion fails; otherwise later tests would log into this writer and sleep.
            TextWriter consola = Console.Out;
            Console.SetOut(registro);
            try
            {
                COMException ex = Assert.Throws<COMException>(llamada);
                Assert.EndsWith(Inactividad, ex.Message);
            }
            finally
            {
                Console.SetOut(consola);
            }
            // Splitting on the operation name plus a space gives one more piece than there are
            // occurrences: a log holding "EjecutarSQL {SELECT 1}" once splits into two pieces,
            // giving 1, which means the bridge did not resend the call.
            return registro.ToString().Split(new[] { operacion + " " }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheUserOrTheServersError()
        {
            Login();
            Assert.Equal(new object[] { "ADMIN" }, salida);
            // With an empty user name the server answers 1 and its error text, and the bridge is
            // expected to pass both through.
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void ProviderReads_CarryValuesBothWays()
        {
            Login();
            // The server joins the provider names with commas, so a single provider comes back as
            // just its name.
            Assert.Equal("Empleados", bridge.AS_GetProviderNames());
            object ownerData = "pagina 1";
            Assert.Equal(new object[] { "Empleados", "pagina 1" }, bridge.AS_GetParams("Empleados", ref ownerData));
            int recsOut;
            object parametros = 5;
            // Params 5 is not an array; the result {5} and RecsOut 1 show that the bridge sent it
            // as a one-element array.
            Assert.Equal(new object[] { 5 }, bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parametros);
            Assert.Equal(7, bridge.AS_RowRequest("Empleados", 7, 1, ref ownerData));
            Assert.Equal(new object[] { "NIT", 8 }, bridge.AS_DataRequest("Empleados", new object[] { "NIT", 8 }));
        }

        [Fact]
        public void AS_ApplyUpdates_GivesDBNullForNothingAndIsNotResentAfterATimeout()
        {
            Login();
            int errores;
            object ownerData = null;
            // The server returns null here, and the bridge is expected to give DBNull.Value in its
            // place.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal(1, VecesTrasDemora("AS_ApplyUpdates", () => bridge.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref ownerData)));
        }

        [Fact]
        public void AS_Execute_ReachesTheServerAndRaisesItsFault()
        {
            Login();
            object parametros = 3;
            object ownerData = "x";
            StringWriter registro = new StringWriter();
            TextWriter consola = Console.Out;
            Console.SetOut(registro);
            try
            {
                bridge.AS_Execute("Empleados", "BORRAR", ref parametros, ref ownerData);
            }
            finally
            {
                Console.SetOut(consola);
            }
            // The server logs the provider, command text, Params and OwnerData, each joined by a
            // space.
            Assert.Contains("AS_Execute Empleados BORRAR 3 x", registro.ToString());
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_Execute("Otro", "BORRAR", ref parametros, ref ownerData));
            // A server fault is expected to arrive as the COMException message unchanged, with no
            // prefix.
            Assert.Equal("Proveedor desconocido: Otro", ex.Message);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyText()
        {
            Login();
            // DBNull is expected to reach the server as {""}, so Generic echoes that array and
            // returns its length, 1.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            Login();
            // Both ends run on this machine, so one minute either side covers the time the call
            // itself takes.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BusinessCalls_AnswerFromTheirValuesOnlyAfterLogin()
        {
            // Before login the server's Recibir faults, and the bridge is expected to raise that
            // fault as a COMException.
            COMException ex = Assert.Throws<COMException>(() => bridge.GenerarRMT(new object[] { 1 }));
            Assert.Equal("No hay una sesion iniciada", ex.Message);
            Login();
            bridge.ActualizarSalidas("NOM001");
            bridge.AsignaEmpresa(new object[] { "EMP1" });
            Assert.Equal(2, bridge.GenerarRMT(new object[] { 1, 2 }));
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ADMIN", out salida);
            Assert.Equal(new object[] { "NOM001" }, salida);
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal("", error);
            Assert.Equal(1, VecesTrasDemora("EjecutarSQL", () => bridge.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)));
        }

        [Fact]
        public void AfterARestart_RetryingMembersReconnectAndLogInAgain()
        {
            Login();
            Reiniciar();
            int recsOut;
            object parametros = new object[] { "NIT" };
            object ownerData = null;
            // This can only succeed if the bridge opens a new channel and logs in again, because
            // the restarted server refuses calls on a session without a user.
            Assert.Equal(new object[] { "NIT" }, bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData));

            Reiniciar();
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ADMIN" }, out salida, out error));
            // After a restart, ProgramLogin is expected to return 0 with salida 0 and a non-empty
            // error, not the server's echo of the user.
            Assert.Equal(0, salida);
            Assert.NotEqual("", error);
        }

        [Fact]
        public void AfterARestart_BuscarFechaServidorRaisesTheInactivityMessage()
        {
            Login();
            Reiniciar();
            COMException ex = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            // Unlike the retrying members, this call is expected to report the failure:
            // TimeoutException's full name, two spaces, then the inactivity text.
            Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactividad, ex.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            bridge.Dispose();
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }

        [Fact]
        public void AS_DataRequest_LetsANonArrayCastFailOutsideTheTry()
        {
            // No login is needed because the test expects a plain InvalidCastException, not a
            // COMException like the server's faults.
            Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("Empleados", "NIT"));
        }
    }
}
