using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmCarelBD.Tests
{
    /// <summary>
    /// Each test goes through KNmCarel as a COM client does: Set_Appserver, ProgramLogin, then the
    /// call, with the AS_ calls through Midas.IAppServer.
    /// </summary>
    public class KNmCarelTests : IClassFixture<AppServerStandIn>, IDisposable
    {
        private readonly AppServerStandIn servidor;
        /// <summary>
        /// xUnit builds a new instance of this class for each test and calls Dispose after it, so
        /// this list only holds the sessions of one test.
        /// </summary>
        private readonly List<KNmCarel> abiertos = new List<KNmCarel>();

        public KNmCarelTests(AppServerStandIn servidor)
        {
            this.servidor = servidor;
        }

        public void Dispose()
        {
            abiertos.ForEach(carel => carel.Dispose());
        }

        /// <summary>Each session is closed after its test, as the stand-in limits open sessions.</summary>
        private KNmCarel Nuevo(string puerto)
        {
            var carel = new KNmCarel();
            carel.Set_Appserver("localhost", puerto);
            abiertos.Add(carel);
            return carel;
        }

        private KNmCarel Conecta(string puerto)
        {
            var carel = Nuevo(puerto);
            object datos;
            string error;
            Assert.Equal(0, carel.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            return carel;
        }

        private KNmCarel Conecta()
        {
            return Conecta(servidor.Puerto);
        }

        [Fact]
        public void ProgramLogin_devuelve_cero_y_los_datos_de_la_sesion()
        {
            object datos;
            string error;
            Assert.Equal(0, Nuevo(servidor.Puerto).ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            var salida = (object[])datos;
            Assert.Equal("ana", salida[0]);
            // The second element is the server's WCF session id.
            Assert.False(string.IsNullOrEmpty((string)salida[1]));
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords()
        {
            Midas.IAppServer proveedor = Conecta();
            int errores, leidos;
            object owner = null, parametros = new object[] { "p" };
            Assert.Equal(DBNull.Value, proveedor.AS_ApplyUpdates("Registros", new object[] { 1, "Ana" }, 0, out errores, ref owner));
            proveedor.AS_ApplyUpdates("Registros", new object[] { 2, "Luis" }, 0, out errores, ref owner);

            var todos = (object[])proveedor.AS_GetRecords("Registros", -1, out leidos, 0, null, ref parametros, ref owner);
            Assert.Equal(2, leidos);
            Assert.Equal(new object[] { 2, "Luis" }, todos[1]);
            // Count 1 takes only the first stored delta.
            var uno = (object[])proveedor.AS_GetRecords("Registros", 1, out leidos, 0, null, ref parametros, ref owner);
            Assert.Equal(1, leidos);
            Assert.Equal(new object[] { 1, "Ana" }, Assert.Single(uno));
        }

        [Fact]
        public void AS_DataRequest_y_AS_RowRequest_devuelven_lo_del_servidor()
        {
            Midas.IAppServer proveedor = Conecta();
            object owner = null;
            Assert.Equal(new object[] { "a", 1 }, proveedor.AS_DataRequest("Datos", new object[] { "a", 1 }));
            Assert.Equal("fila", proveedor.AS_RowRequest("Datos", "fila", 0, ref owner));
        }

        [Fact]
        public void AS_GetProviderNames_lista_los_proveedores_con_registros()
        {
            Midas.IAppServer proveedor = Conecta();
            int errores;
            object owner = null;
            proveedor.AS_ApplyUpdates("Nombres", new object[] { 1 }, 0, out errores, ref owner);
            // The names are joined with commas and include other tests' providers that have
            // records, hence Split and Contains.
            Assert.Contains("Nombres", ((string)proveedor.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_Execute_luego_AS_GetParams()
        {
            Midas.IAppServer proveedor = Conecta();
            object parametros = null, owner = null;
            proveedor.AS_Execute("Ejecuta", "UPDATE t SET a = 1", ref parametros, ref owner);
            Assert.Equal("UPDATE t SET a = 1", proveedor.AS_GetParams("Ejecuta", ref owner));
        }

        [Fact]
        public void Generic_y_AsignaEmpresa()
        {
            var carel = Conecta();
            object salida;
            Assert.Equal(2, carel.Generic(new object[] { "x", "y" }, out salida));
            // The output is the user, then the company, then the inputs; the company stays null
            // until AsignaEmpresa, and the result is the input count, 2.
            Assert.Equal(new object[] { "ana", null, "x", "y" }, salida);
            carel.AsignaEmpresa(new object[] { "01" });
            carel.Generic(new object[] { "x" }, out salida);
            Assert.Equal(new object[] { "ana", "01", "x" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // The server's clock is read on the same machine, so a one-minute window on either
            // side is enough.
            Assert.InRange(Conecta().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            Conecta().ActualizarSalidas("PROGSAL");
            // The server logs each call as "operation [user] arguments", with the arguments
            // separated by spaces.
            Assert.Contains("ActualizarSalidas [ana] PROGSAL", servidor.Salida);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object salida;
            Conecta().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "par", "tipo", "cod", out salida);
            // One entry per program code, each followed by the three strings.
            Assert.Equal(new object[] { new object[] { "P1", "par", "tipo", "cod" }, new object[] { "P2", "par", "tipo", "cod" } }, salida);
        }

        [Fact]
        public void GenerarRMT()
        {
            // GenerarRMT returns the number of input elements.
            Assert.Equal(3, Conecta().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            object salida;
            string error;
            Assert.Equal(0, Conecta().EjecutarSQL(new object[] { "SELECT a FROM t WHERE b = ?", 5 }, out salida, out error));
            Assert.Equal(new object[] { "SELECT a FROM t WHERE b = ?", 5 }, salida);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            var carel = Conecta();
            carel.Dispose();
            // Once disposed, a call fails with COMException instead of reaching the server.
            Assert.Throws<COMException>(() => carel.GenerarRMT(new object[] { 1 }));
        }

        [Fact]
        public void ProgramLogin_rechazado_devuelve_el_error()
        {
            var carel = Nuevo(servidor.Puerto);
            object datos;
            string error;
            Assert.NotEqual(0, carel.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Contains("vacíos", error);
        }

        [Fact]
        public void Llamada_sin_ingreso_lleva_el_error_del_servidor()
        {
            var carel = Nuevo(servidor.Puerto);
            var ex = Assert.Throws<COMException>(() => carel.GenerarRMT(new object[] { 1 }));
            Assert.Contains("ProgramLogin", ex.Message);
        }

        [Fact]
        public void Datos_que_no_son_arreglo_dan_InvalidCastException()
        {
            object salida;
            string error;
            // A string where an object array is expected fails inside KNmCarel, and the
            // InvalidCastException is named in the COM error.
            var ex = Assert.Throws<COMException>(() => Conecta().EjecutarSQL("SELECT 1", out salida, out error));
            Assert.Contains("InvalidCastException", ex.Message);
        }

        [Fact]
        public void DBNull_se_envia_como_cadena_vacia()
        {
            var carel = Conecta();
            Midas.IAppServer proveedor = carel;
            // DBNull.Value for an array argument reaches the server as a one-element array holding
            // "", which AS_DataRequest echoes and for which Generic counts 1, placing "" after the
            // user and the company.
            Assert.Equal(new object[] { "" }, proveedor.AS_DataRequest("Nulos", DBNull.Value));
            object salida;
            Assert.Equal(1, carel.Generic(DBNull.Value, out salida));
            Assert.Equal("", ((object[])salida)[2]);
            int leidos;
            object parametros = DBNull.Value, owner = null;
            proveedor.AS_GetRecords("Nulos", -1, out leidos, 0, null, ref parametros, ref owner);
            // The ref Params comes back as "" rather than DBNull.Value.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Sesion_perdida()
        {
            // This test uses its own server rather than the fixture, because it kills that server
            // and restarts one on the same port.
            var primero = new AppServerStandIn();
            var carel = Conecta(primero.Puerto);
            Midas.IAppServer proveedor = carel;
            primero.Dispose();
            int leidos;
            object parametros = null, owner = null;
            using (var segundo = new AppServerStandIn(primero.Puerto))
            {
                proveedor.AS_GetRecords("Perdida", -1, out leidos, 0, null, ref parametros, ref owner);
                // After the first loss, KNmCarel logs in again with the saved credentials before
                // repeating the call; the brackets are empty because the new session had no user
                // yet.
                Assert.Contains("ProgramLogin [] ana secreto", segundo.Salida);
                Assert.Contains("AS_GetRecords [ana] Perdida", segundo.Salida);
            }
            using (var tercero = new AppServerStandIn(primero.Puerto))
            {
                // On a second loss, calls fail with COMException and none reaches the new server:
                // no login is logged there, Generic's error mentions "tiempo de inactividad", and
                // AS_ApplyUpdates is not logged either.
                Assert.Throws<COMException>(() => proveedor.AS_Execute("Perdida", "x", ref parametros, ref owner));
                Assert.DoesNotContain("ProgramLogin", tercero.Salida);
                object salida;
                var ex = Assert.Throws<COMException>(() => carel.Generic(new object[] { 1 }, out salida));
                Assert.Contains("tiempo de inactividad", ex.Message);
                int errores;
                Assert.Throws<COMException>(() => proveedor.AS_ApplyUpdates("Perdida", new object[] { 1 }, 0, out errores, ref owner));
                Assert.DoesNotContain("AS_ApplyUpdates", tercero.Salida);
            }
        }
    }
}
