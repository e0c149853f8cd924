/*
 * Runs PinpadInterface's sale and key load from start to finish. Each test instance moves the
 * process working directory to a fresh temporary folder in its constructor, then restores it and
 * deletes the folder in Dispose, so the day's log always starts absent. Tests that need the calls
 * to go ahead first create the fixed driver folder C:\libreriasbanorte. They then check the
 * returned RespuestaVenta fields and the single log*.txt file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace Pinpadremota.Tests
{
    /// <summary>
    /// Runs the sale and the key load against the stand-ins in stubs/, each test in a fresh
    /// working directory, where the driver folder and the day's log live.
    /// </summary>
    public class PinpadInterfaceTests : IDisposable
    {
        private readonly string original = Directory.GetCurrentDirectory();
        /// <summary>
        /// xUnit constructs the class once per test, so each test gets its own folder and no log
        /// carries over from an earlier test.
        /// </summary>
        private readonly string carpeta = Directory.CreateTempSubdirectory().FullName;

        public PinpadInterfaceTests()
        {
            Directory.SetCurrentDirectory(carpeta);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(original);
            Directory.Delete(carpeta, true);
        }

        private static string Log()
        {
            // Assert.Single fails unless exactly one log file matches, so any test using this also
            // checks that all its errors went to one file.
            return File.ReadAllText(Assert.Single(Directory.GetFiles(".", "log*.txt")));
        }

        private static RespuestaVenta Venta(string password)
        {
            return new PinpadInterface().RealizarVenta("127.0.0.1", "8080", "usuario", password, "VND", "12345", 150.50f, "ONLINE", "REF1", 60);
        }

        [Fact]
        public void SaleApprovedFillsEveryField()
        {
            Directory.CreateDirectory(@"C:\libreriasbanorte");
            RespuestaVenta respuesta = Venta("secreto");
            Assert.False(respuesta.eserror);
            Assert.Equal("A", respuesta.spaywresult.ToString());
            Assert.Equal("12345", respuesta.scontrolnumber.ToString());
            foreach (FieldInfo campo in typeof(RespuestaVenta).GetFields())
            {
                if (campo.GetValue(respuesta) is StringBuilder valor)
                {
                    Assert.True(valor.Length > 0, campo.Name + " is empty");
                }
            }
            // An approved sale must write no log file at all.
            Assert.Empty(Directory.GetFiles(".", "log*.txt"));
        }

        [Fact]
        public void SaleDeclinedLogsWithMaskedPassword()
        {
            Directory.CreateDirectory(@"C:\libreriasbanorte");
            // With an empty password the sale is expected to be declined. The log must carry the
            // folio with the returned text, and show the password masked as ****.
            RespuestaVenta respuesta = Venta("");
            Assert.True(respuesta.eserror);
            Assert.NotEqual("A", respuesta.spaywresult.ToString());
            Assert.NotEqual("", respuesta.spaywcode.ToString());
            Assert.NotEqual("", respuesta.stext.ToString());
            string log = Log();
            Assert.Contains("Nuevo error al querer vender", log);
            Assert.Contains("Folio: 12345: " + respuesta.stext, log);
            Assert.Contains("password:****,", log);
        }

        [Fact]
        public void KeyLoadApprovedThenDeclined()
        {
            Directory.CreateDirectory(@"C:\libreriasbanorte");
            RespuestaVenta aprobada = new PinpadInterface().Cargarllaves("127.0.0.1", "8080", "usuario", "secreto", "LOADKEYS", "999", "ONLINE");
            Assert.False(aprobada.eserror);
            Assert.Equal("A", aprobada.spaywresult.ToString());
            Assert.Equal("999", aprobada.scontrolnumber.ToString());

            // The same key load with an empty user is expected to be declined and logged, and the
            // password from neither call may appear in the log.
            RespuestaVenta rechazada = new PinpadInterface().Cargarllaves("127.0.0.1", "8080", "", "secreto", "LOADKEYS", "1000", "ONLINE");
            Assert.True(rechazada.eserror);
            Assert.NotEqual("", rechazada.spaywcode.ToString());
            string log = Log();
            Assert.Contains("Nuevo error al querer cargar llaves", log);
            Assert.DoesNotContain("secreto", log);
        }

        [Fact]
        public void MissingDriverFolderStopsBothJobs()
        {
            const string mensaje = @"No se han encontrado las dlls en la ruta: C:\libreriasbanorte";
            RespuestaVenta venta = Venta("secreto");
            RespuestaVenta llaves = new PinpadInterface().Cargarllaves("127.0.0.1", "8080", "usuario", "secreto", "LOADKEYS", "999", "ONLINE");
            Assert.True(venta.eserror);
            Assert.Equal(mensaje, venta.stext.ToString());
            Assert.True(llaves.eserror);
            Assert.Equal(mensaje, llaves.stext.ToString());
            Assert.Equal("", venta.spaywresult.ToString());
            Assert.Contains("]" + mensaje + Environment.NewLine, Log());
        }
    }
}
