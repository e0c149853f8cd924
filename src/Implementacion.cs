/*
 * Entry point that writes a startup message to the console, or an error message with the exception
 * text if writing it throws.
 */
using System;

namespace Pinpadremota
{
    public class Implementacion
    {
        public static void Main(string[] args)
        {
             try
            {
                Console.WriteLine("Pinpad inicializado correctamente.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error al inicializar el Pinpad: " + ex.Message);
          
            }
        }
    }
}
