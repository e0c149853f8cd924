/*
 * Checks the helpers on Metodos: the sums add fixed amounts and reject negatives, the letter
 * helpers append "a" and treat null as empty, and the load checks return or print fixed messages.
 */
using System;
using Xunit;

namespace Pinpadremota.Tests
{
    public class MetodosTests
    {
        [Fact]
        public void SumasAddAndRefuseNegatives()
        {
            Metodos metodos = new Metodos();
            // Sumar(0) gives 3 and Sumardos(5) gives 7, while -1 makes both throw
            // ArgumentException.
            Assert.Equal(3, metodos.Sumar(0));
            Assert.Equal(7, Metodos.Sumardos(5));
            Assert.Throws<ArgumentException>(() => metodos.Sumar(-1));
            Assert.Throws<ArgumentException>(() => Metodos.Sumardos(-1));
        }

        [Fact]
        public void LetrasAppendAAndTakeNull()
        {
            Metodos metodos = new Metodos();
            Assert.Equal("ba", metodos.Letra("b"));
            Assert.Equal("a", metodos.Letra(null));
            Assert.Equal("ca", Metodos.Letrados("c"));
            Assert.Equal("a", Metodos.Letrados(null));
        }

        [Fact]
        public void VaciaAndConsolaSayTheLoadWorked()
        {
            Assert.Equal("ya corrio la funcion", Metodos.Vacia());
            Assert.Equal("Si se cargo corrctamente la dll" + Environment.NewLine, ImplementacionTests.Salida(Metodos.Consola));
        }
    }
}
