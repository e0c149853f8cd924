/*
 * Parses command-line arguments into either a sale or a key-load call on PinpadInterface, then
 * prints every public field of the returned RespuestaVenta by reflection, one "name: value" line
 * each.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Pinpadremota.Example
{
    /// <summary>
    /// A point-of-sale caller: runs a sale or a key load with the arguments given and prints the
    /// RespuestaVenta it gets back.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            RespuestaVenta respuesta;
            // A sale needs exactly eleven arguments: the verb plus ten values. The amount at index
            // 7 is parsed with the invariant culture, so "150.50" reads the same on any locale,
            // and bad numeric text makes Parse throw.
            if (args.Length == 11 && args[0] == "venta")
            {
                respuesta = new PinpadInterface().RealizarVenta(args[1], args[2], args[3], args[4], args[5], args[6],
                    float.Parse(args[7], CultureInfo.InvariantCulture), args[8], args[9], int.Parse(args[10]));
            }
            else if (args.Length == 8 && args[0] == "llaves")
            {
                respuesta = new PinpadInterface().Cargarllaves(args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
            }
            else
            {
                // Any other argument count or verb prints both usages and exits with code 1
                // without calling the pinpad.
                Console.WriteLine("venta IP PUERTO USUARIO PASSWORD COMMANDO NUMERODECONTROL IMPORTE MODOPINPAD REFERENCIA1 SEGUNDOSTIMEOUT");
                Console.WriteLine("llaves IP PUERTO USUARIO PASSWORD COMMANDO NUMERODECONTROL MODOPINPAD");
                return 1;
            }
            foreach (FieldInfo campo in typeof(RespuestaVenta).GetFields())
            {
                Console.WriteLine(campo.Name + ": " + campo.GetValue(respuesta));
            }
            return 0;
        }
    }
}
