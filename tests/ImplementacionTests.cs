using System;
using System.IO;
using Xunit;

// The console and the working directory are process-wide, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pinpadremota.Tests
{
    public class ImplementacionTests
    {
        /// <summary>
        /// What the action writes to the console.
        /// </summary>
        internal static string Salida(Action accion)
        {
            TextWriter original = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                accion();
            }
            finally
            {
                Console.SetOut(original);
            }
            return salida.ToString();
        }

        [Fact]
        public void MainPrintsItsLine()
        {
            Assert.Equal("Pinpad inicializado correctamente." + Environment.NewLine, Salida(() => Implementacion.Main(new string[0])));
        }
    }
}
