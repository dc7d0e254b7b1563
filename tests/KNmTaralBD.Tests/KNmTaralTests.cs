using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmTaralBD;
using KNmTaralBD.ServiceReference;
using KNmTaralServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmTaralBD.Tests
{
    /// <summary>
    /// Created once for KNmTaralTests: the host opens when the field initializes and closes when
    /// xUnit disposes the fixture after the class's last test.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public ServiceHost Host = Programa.Hospedar("48731");

        public void Dispose()
        {
            Host.Close();
        }
    }

    // The stand-in, slower than the client waits in AS_ApplyUpdates and EjecutarSQL: it still does the call.
    public class ServidorLento : KNmTaralWCF, IKNmTaralWCF
    {
        /// <summary>
        /// Because the class lists IKNmTaralWCF again, C# maps the interface to these new methods,
        /// so WCF dispatch reaches the sleeping versions and not the base ones. The 1000 ms sleep
        /// outlasts the 300 ms OperationTimeout set by the slow-server test.
        /// </summary>
        public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Thread.Sleep(1000);
            return base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
        }

        public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Thread.Sleep(1000);
            return base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
        }
    }

    public class KNmTaralTests : IClassFixture<ServidorFixture>
    {
        private static KNmTaral Conectar(string pStPuerto = "48731")
        {
            KNmTaral servidor = new KNmTaral();
            servidor.Set_Appserver("localhost", pStPuerto);
            object datosSalida;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datosSalida, out error));
            Assert.Equal(new object[] { "ana" }, datosSalida);
            return servidor;
        }

        [Fact]
        public void ProgramLogin_IngresaYRechazaUsuarioVacio()
        {
            using (KNmTaral servidor = Conectar())
            {
                object datosSalida;
                string error;
                Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out datosSalida, out error));
                Assert.Contains("Usuario vacío", error);
            }
        }

        [Fact]
        public void AsignaEmpresa_LlegaAGeneric()
        {
            using (KNmTaral servidor = Conectar())
            {
                servidor.AsignaEmpresa(new object[] { "EMP01" });
                object datosSalida;
                // Generic returns the input's length, 2 here, and prefixes the session's user and
                // the company set just before, so { "a", 7 } becomes { "ana", "EMP01", "a", 7 }.
                Assert.Equal(2, servidor.Generic(new object[] { "a", 7 }, out datosSalida));
                Assert.Equal(new object[] { "ana", "EMP01", "a", 7 }, datosSalida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DaLaFechaDelServidor()
        {
            using (KNmTaral servidor = Conectar())
            {
                // The host runs in this process, so its clock is the test's clock, and a minute
                // either way allows for slow runs.
                Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            using (KNmTaral servidor = Conectar())
            {
                servidor.ActualizarSalidas("NMPRG01");
                Assert.Contains("NMPRG01", KNmTaralWCF.gSalidas);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnPathPorPrograma()
        {
            using (KNmTaral servidor = Conectar())
            {
                object datosSalida;
                servidor.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "", "A", "ana", out datosSalida);
                Assert.Equal(new object[] { "NM01.exe", "NM02.exe" }, datosSalida);
            }
        }

        [Fact]
        public void GenerarRMT_CuentaLoEnviado()
        {
            using (KNmTaral servidor = Conectar())
            {
                Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSentenciaORechazaLaVacia()
        {
            using (KNmTaral servidor = Conectar())
            {
                object datosSalida;
                string error;
                Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datosSalida, out error));
                Assert.Equal(new object[] { "SELECT 1" }, datosSalida);
                Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out datosSalida, out error));
                Assert.Contains("vacía", error);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_YAS_GetRecords_DevuelvenLasFilas()
        {
            using (KNmTaral servidor = Conectar())
            {
                int errores, registros;
                object datosDueno = null, parametros = DBNull.Value;
                object[] filas = { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
                Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("pvRecords", filas, 0, out errores, ref datosDueno));
                Assert.Equal(0, errores);
                Assert.Equal(filas, servidor.AS_GetRecords("pvRecords", -1, out registros, 0, null, ref parametros, ref datosDueno));
                Assert.Equal(2, registros);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void AS_GetProviderNames_NombraElProveedorConFilas()
        {
            using (KNmTaral servidor = Conectar())
            {
                int errores;
                object datosDueno = null;
                servidor.AS_ApplyUpdates("pvNombres", new object[] { new object[] { 1 } }, 0, out errores, ref datosDueno);
                // The test uses Split and Contains because other tests leave their own providers
                // with rows in the shared dictionary.
                Assert.Contains("pvNombres", ((string)servidor.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void AS_Execute_GuardaLosParamsDeAS_GetParams()
        {
            using (KNmTaral servidor = Conectar())
            {
                object parametros = new object[] { "p1", 5 }, datosDueno = null;
                servidor.AS_Execute("pvExecute", "UPDATE t", ref parametros, ref datosDueno);
                // AS_Execute stores Params by provider name, and AS_GetParams returns them.
                Assert.Equal(new object[] { "p1", 5 }, servidor.AS_GetParams("pvExecute", ref datosDueno));
            }
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaFilaDeLaLlave()
        {
            using (KNmTaral servidor = Conectar())
            {
                int errores;
                object datosDueno = null;
                servidor.AS_ApplyUpdates("pvFila", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, 0, out errores, ref datosDueno);
                Assert.Equal(new object[] { 2, "dos" }, servidor.AS_RowRequest("pvFila", 2, 0, ref datosDueno));
            }
        }

        [Fact]
        public void AS_DataRequest_DevuelveLoEnviado()
        {
            using (KNmTaral servidor = Conectar())
            {
                Assert.Equal(new object[] { "" }, servidor.AS_DataRequest("pvDatos", DBNull.Value));
                Assert.Equal(new object[] { "x", 1 }, servidor.AS_DataRequest("pvDatos", new object[] { "x", 1 }));
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmTaral servidor = Conectar();
            servidor.Dispose();
            // After Dispose, the client reports the call as a COMException.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void LlamadaSinLogin_DaCOMExceptionConLaRazonDelServidor()
        {
            using (KNmTaral servidor = new KNmTaral())
            {
                servidor.Set_Appserver("localhost", "48731");
                Assert.Equal("No hay una sesión activa: ingrese primero con ProgramLogin", Assert.Throws<COMException>(() => servidor.GenerarRMT(new object[0])).Message);
            }
        }

        [Fact]
        public void ServidorReiniciado_AS_GetRecordsReingresaYAS_GetProviderNamesYProgramLoginAvisan()
        {
            // This host is on its own port, so closing it leaves the fixture's host running.
            ServiceHost host = Programa.Hospedar("48732");
            KNmTaral lector = Conectar("48732"), otro = Conectar("48732"), ingreso = Conectar("48732");
            int errores, registros;
            object datosDueno = null, parametros = DBNull.Value, datosSalida;
            string error;
            // The row goes into the static dictionary, which outlives the host, so the restarted
            // host still has it.
            lector.AS_ApplyUpdates("pvReinicio", new object[] { new object[] { 1 } }, 0, out errores, ref datosDueno);
            host.Close();
            // The new host starts with no sessions, so all three clients have lost theirs.
            host = Programa.Hospedar("48732");
            try
            {
                Assert.Equal(new object[] { new object[] { 1 } }, lector.AS_GetRecords("pvReinicio", -1, out registros, 0, null, ref parametros, ref datosDueno));
                // The other two clients are expected to report the lost session:
                // AS_GetProviderNames as a COMException with this text, and ProgramLogin as return
                // code 1.
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => otro.AS_GetProviderNames()).Message);
                Assert.Equal(1, ingreso.ProgramLogin(new object[] { "ana", "clave" }, out datosSalida, out error));
            }
            finally
            {
                lector.Dispose();
                host.Close();
            }
        }

        [Fact]
        public void ServidorLento_AS_ApplyUpdatesYEjecutarSQLNoSeReenvian()
        {
            ServiceHost host = new ServiceHost(typeof(ServidorLento));
            TiposConocidos.Aplicar(host.AddServiceEndpoint(typeof(IKNmTaralWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:48733/KNmTaralWCF"));
            host.Open();
            KNmTaral servidor = Conectar("48733");
            // The client's private field com holds its channel, and the test sets that channel's
            // OperationTimeout through IContextChannel.
            FieldInfo canal = typeof(KNmTaral).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            int errores;
            object datosDueno = null, datosSalida;
            string error;
            try
            {
                ((IContextChannel)canal.GetValue(servidor)).OperationTimeout = TimeSpan.FromMilliseconds(300);
                // The 300 ms timeout against the 1000 ms sleep makes the client time out, which
                // the test expects as a COMException.
                Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("pvLento", new object[] { new object[] { 1 } }, 0, out errores, ref datosDueno));
                ((IContextChannel)canal.GetValue(servidor)).OperationTimeout = TimeSpan.FromMilliseconds(300);
                // The timeout is set again on whatever channel com holds after the first failure.
                Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "INSERT INTO t VALUES (1)" }, out datosSalida, out error));
            }
            finally
            {
                servidor.Dispose();
                host.Close();
            }
        }
    }
}
