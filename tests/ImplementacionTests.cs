using System;
using System.IO;
using Xunit;

// The console and the working directory are process-wide, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pinpadremota.Tests
{
    public class ImplementacionTests
    {
        [Fact]
        public void MainPrintsItsLine()
        {
            TextWriter original = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                Implementacion.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(original);
            }
            Assert.Equal("Pinpad inicializado correctamente." + Environment.NewLine, salida.ToString());
        }
    }
}
