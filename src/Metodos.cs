/*
 * Small helper methods: two add a fixed amount to a non-negative integer, two append the letter a
 * to a string, and two return or print fixed text.
 */
using System;
namespace Pinpadremota
{

    public class Metodos
    {
        public string AID_15 = "";

        public int Sumar(int numero)
        {


            // Zero passes, but any negative value throws before the addition, so Sumar(5) returns
            // 8 and Sumar(-1) never returns.
            if (numero < 0) // Validación de entrada
            {
                throw new ArgumentException("El número debe ser positivo");
            }
            return numero + 3;

        }
        public static int Sumardos(int numero)
        {
            if (numero < 0) // Validación de entrada
            {
                throw new ArgumentException("El número debe ser positivo");
            }
            return numero + 2;

        }



        public string Letra(string letraa) => letraa + "a";
        public static string Letrados(string letraa) => letraa + "a";



        public static string Vacia()
        {
            return "ya corrio la funcion";
        }
        public static void Consola()
        {
            Console.WriteLine("Si se cargo corrctamente la dll");
        }
      
    }
}
