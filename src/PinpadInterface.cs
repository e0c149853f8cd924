/*
 * Drives a payment terminal through native functions exported by the Pinpad.tpv library and packs
 * each outcome into a RespuestaVenta. RealizarVenta and Cargarllaves follow the same order. They
 * point the DLL search path at a fixed folder, pass connection and transaction values through the
 * PPSet functions, run the transaction with PPSendTxn, and then copy results into the response's
 * StringBuilder buffers through the PPVBGet functions. Only a result of exactly "A" counts as
 * success and leads to reading the full set of card and authorization fields. Any other result, or
 * an exception, marks the response as an error and writes details to a daily log file through
 * EscribirLog.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Pinpadremota
{
	public class PinpadInterface
	{
		/// <summary>
		/// Adds a folder to the Windows DLL search path for this process; it has to run before the
		/// first call to any Pinpad.tpv function, because the runtime resolves and loads that
		/// library on first use.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", SetLastError = true)]
		private static extern bool SetDllDirectory(string lpPathName);

		/// <summary>
		/// Every native import below uses the cdecl convention and ANSI strings, so .NET strings
		/// are converted to the system ANSI code page before they reach the library.
		/// </summary>
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCommPort(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetIPAddressPort(string szparam, string szparam2);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetUser(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetPassword(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCommand(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetControlNumber(string szparam);
		/// <summary>
		/// The amount crosses to native code as a 32-bit float, which carries only about seven
		/// significant digits.
		/// </summary>
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetTransactionAmount(float flparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCashBackAmount(float flparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetMode(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetPaywReference(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetGroup(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetAuthCode(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCustomerRef1(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCustomerRef3(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCustomerRef4(string szparam);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSetCustomerRef5(string szparam);
		/// <summary>
		/// Runs the transaction built from the values stored by the PPSet calls; its argument is
		/// the timeout in seconds, passed through from the caller in RealizarVenta and fixed at 90
		/// in Cargarllaves.
		/// </summary>
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPSendTxn(int segundostimeout);
		/// <summary>
		/// Each PPVBGet function writes a text value into the given StringBuilder; with LPStr
		/// marshaling the native side receives a buffer sized from the builder's capacity, so the
		/// capacities set in RespuestaVenta bound how much text each call can return.
		/// </summary>
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetCommConf([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetPaywResult([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetPaywCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetText([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAffiliation([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetControlNumber([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetCardType([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetCardBrand([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetIssuingBank([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAuthResult([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAuthCode([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetCustReqDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAuthReqDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetCustRespDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAuthRespDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetPaywReference([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetBin([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetPan([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAppPrefName([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAppLabel([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetAppID([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetTVR([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetCardExpireDate([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetEntryMode([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetPINRequested([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetDLLVersion([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		[DllImport("Pinpad.tpv", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PPVBGetSerialPinpad([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

		/// <summary>
		/// Runs one sale and returns a RespuestaVenta whose eserror flag reports the outcome, while
		/// its buffers hold whatever the library wrote; importe is the sale amount and
		/// segundostimeout is the wait passed to PPSendTxn.
		/// </summary>
		public RespuestaVenta RealizarVenta(
			string ip,
			string puerto,
			string usuario,
			string password,
			string commando,
			string numerodecontrol,
			float importe,
			string modopinpad,
			string referencia1,
			int segundostimeout)
		{
			RespuestaVenta objerventa = new RespuestaVenta();
			// Fixed folder holding the native libraries; changing it changes where Pinpad.tpv is
			// looked up for the whole process.
			string Ruta = @"C:\libreriasbanorte";

			// If the folder cannot be set, the method returns before any native call, with eserror
			// true and the folder path in stext.
			if (!SetDllDirectory(Ruta))
			{
				objerventa.eserror = true;
				objerventa.stext.Append("No se han encontrado las dlls en la ruta: ");
				objerventa.stext.Append(Ruta);
				EscribirLog(objerventa.stext.ToString());
				return objerventa;
			}

			// The try also covers load failures: if Pinpad.tpv or one of its entry points cannot
			// be found, the first PP call throws and control goes to the catch below.
			try
			{
				// All setters must run before PPSendTxn, which uses the values they stored.
				PPSetIPAddressPort(ip, puerto);
				PPSetUser(usuario);
				PPSetPassword(password);
				PPSetCommand(commando);
				PPSetControlNumber(numerodecontrol);
				PPSetTransactionAmount(importe);
				PPSetMode(modopinpad);
				PPSetCustomerRef1(referencia1);
				PPSendTxn(segundostimeout);
				// The result is read first because it decides which other fields are fetched.
				PPVBGetPaywResult(objerventa.spaywresult);

				// The comparison is exact, so "A" succeeds, while an empty result, a lowercase "a"
				// or "A" with trailing spaces all take the error branch.
				if (objerventa.spaywresult.ToString() != "A")
				{
					objerventa.eserror = true;
					// Only the code and text are fetched on failure, so the card and authorization
					// buffers stay empty.
					PPVBGetPaywCode(objerventa.spaywcode);
					PPVBGetText(objerventa.stext);
					EscribirLog("Nuevo error al querer vender");
					EscribirLog("Folio: " + numerodecontrol + ": " + objerventa.stext.ToString());
					// The password is replaced by **** so the log file does not hold it; the other
					// parameters are written as given.
					EscribirLog("Ip:" + ip + ", puerto:" + puerto + ", usuario:" + usuario + ", password:****" + ", commando:" + commando + ", numerodecontrol:" + numerodecontrol + ", importe:" + importe + ", modopinpad" + modopinpad + ", referencia1: " + referencia1 + ", segundostimeout:" + segundostimeout);
				}
				else
				{
					// eserror starts true in RespuestaVenta, so on this path this assignment is
					// what reports success.
					objerventa.eserror = false;
					PPVBGetPaywCode(objerventa.spaywcode);
					PPVBGetText(objerventa.stext);
					// These reads run one after another with no check between them, and each fills
					// its own buffer from the transaction just completed.
					PPVBGetAffiliation(objerventa.saffiliation);
					PPVBGetControlNumber(objerventa.scontrolnumber);
					PPVBGetCardType(objerventa.scardtype);
					PPVBGetCardBrand(objerventa.scardbrand);
					PPVBGetIssuingBank(objerventa.sissuingbank);
					PPVBGetAuthResult(objerventa.sauthresult);
					PPVBGetAuthCode(objerventa.sauthcode);
					PPVBGetCustReqDate(objerventa.scustreqdate);
					PPVBGetAuthReqDate(objerventa.sautreqdate);
					PPVBGetCustRespDate(objerventa.scustrespdate);
					PPVBGetAuthRespDate(objerventa.sauthrespdate);
					PPVBGetPaywReference(objerventa.spaywreference);
					PPVBGetBin(objerventa.sbin);
					PPVBGetPan(objerventa.span);
					PPVBGetCardExpireDate(objerventa.scardexpiredate);
					PPVBGetEntryMode(objerventa.sentrymode);
					PPVBGetPINRequested(objerventa.spinrequested);
					PPVBGetAppPrefName(objerventa.sappprefname);
					PPVBGetAppLabel(objerventa.sapplabel);
					PPVBGetAppID(objerventa.sappid);
					PPVBGetTVR(objerventa.stvr);
					PPVBGetDLLVersion(objerventa.sdllversion);
					PPVBGetSerialPinpad(objerventa.spinpadserial);
				}

			}
			catch (Exception e)
			{
				// Exceptions from any PP call land here, including ones raised partway through the
				// getters, so some buffers may already hold values while eserror is true; the
				// message is appended after any text PPVBGetText already wrote into stext.
				objerventa.eserror = true;
				objerventa.stext.Append("Error: " + e.Message);
				EscribirLog("Nuevo error al querer vender");
				EscribirLog("Folio: " + numerodecontrol + ": " + objerventa.stext.ToString());
				EscribirLog("Ip:" + ip + ", puerto:" + puerto + ", usuario:" + usuario + ", password:****" + ", commando:" + commando + ", numerodecontrol:" + numerodecontrol + ", importe:" + importe + ", modopinpad" + modopinpad + ", referencia1: " + referencia1 + ", segundostimeout:" + segundostimeout);
				Console.WriteLine("Error al llamar la transaccion: " + e.Message);
			}

			// These three values are printed after both success and failure, but not on the early
			// return when the DLL folder cannot be set.
			Console.WriteLine("m_paywresult: " + objerventa.spaywresult.ToString());
			Console.WriteLine("m_paywcode: " + objerventa.spaywcode.ToString());
			Console.WriteLine("m_text: " + objerventa.stext.ToString());
			return objerventa;
		}
		/// <summary>
		/// Runs a key-loading transaction with the same setup and result handling as RealizarVenta,
		/// but without an amount or customer reference and with a fixed timeout.
		/// </summary>
		public RespuestaVenta Cargarllaves(
			string ip,
			string puerto,
			string usuario,
			string password,
			string commando,
			string numerodecontrol,
			string modopinpad)
		{
			RespuestaVenta objerventa = new RespuestaVenta();
			string Ruta = @"C:\libreriasbanorte";

			if (!SetDllDirectory(Ruta))
			{
				objerventa.eserror = true;
				objerventa.stext.Append("No se han encontrado las dlls en la ruta: ");
				objerventa.stext.Append(Ruta);
				EscribirLog(objerventa.stext.ToString());
				return objerventa;
			}

			try
			{
				PPSetIPAddressPort(ip, puerto);
				PPSetUser(usuario);
				PPSetPassword(password);
				PPSetCommand(commando);
				PPSetControlNumber(numerodecontrol);
				PPSetMode(modopinpad);
				// The timeout here is fixed at 90 seconds, unlike RealizarVenta, where the caller
				// supplies it.
				PPSendTxn(90);
				PPVBGetPaywResult(objerventa.spaywresult);

				// Same exact "A" test as RealizarVenta; on success the full set of card and
				// authorization fields is read as well.
				if (objerventa.spaywresult.ToString() != "A")
				{
					objerventa.eserror = true;
					PPVBGetPaywCode(objerventa.spaywcode);
					PPVBGetText(objerventa.stext);
					EscribirLog("Nuevo error al querer cargar llaves");
					EscribirLog("Folio: " + numerodecontrol + ": " + objerventa.stext.ToString());
					// This log line carries no amount or timeout, since neither is a parameter of
					// this method.
					EscribirLog("Ip:" + ip + ", puerto:" + puerto + ", usuario:" + usuario + ", password:****" + ", commando:" + commando + ", numerodecontrol:" + numerodecontrol + "modopinpad" + modopinpad);
				}
				else
				{
					objerventa.eserror = false;
					PPVBGetPaywCode(objerventa.spaywcode);
					PPVBGetText(objerventa.stext);
					PPVBGetAffiliation(objerventa.saffiliation);
					PPVBGetControlNumber(objerventa.scontrolnumber);
					PPVBGetCardType(objerventa.scardtype);
					PPVBGetCardBrand(objerventa.scardbrand);
					PPVBGetIssuingBank(objerventa.sissuingbank);
					PPVBGetAuthResult(objerventa.sauthresult);
					PPVBGetAuthCode(objerventa.sauthcode);
					PPVBGetCustReqDate(objerventa.scustreqdate);
					PPVBGetAuthReqDate(objerventa.sautreqdate);
					PPVBGetCustRespDate(objerventa.scustrespdate);
					PPVBGetAuthRespDate(objerventa.sauthrespdate);
					PPVBGetPaywReference(objerventa.spaywreference);
					PPVBGetBin(objerventa.sbin);
					PPVBGetPan(objerventa.span);
					PPVBGetCardExpireDate(objerventa.scardexpiredate);
					PPVBGetEntryMode(objerventa.sentrymode);
					PPVBGetPINRequested(objerventa.spinrequested);
					PPVBGetAppPrefName(objerventa.sappprefname);
					PPVBGetAppLabel(objerventa.sapplabel);
					PPVBGetAppID(objerventa.sappid);
					PPVBGetTVR(objerventa.stvr);
					PPVBGetDLLVersion(objerventa.sdllversion);
					PPVBGetSerialPinpad(objerventa.spinpadserial);
				}

			}
			catch (Exception e)
			{
				// As in RealizarVenta, a failure partway through the getters leaves earlier
				// buffers filled while eserror is true.
				objerventa.eserror = true;
				objerventa.stext.Append("Error: " + e.Message);
				EscribirLog("Nuevo error al querer cargar llaves");
				EscribirLog("Folio: " + numerodecontrol + ": " + objerventa.stext.ToString());
				EscribirLog("Ip:" + ip + ", puerto:" + puerto + ", usuario:" + usuario + ", password:****" + ", commando:" + commando + ", numerodecontrol:" + numerodecontrol + "modopinpad" + modopinpad);
				Console.WriteLine("Error al llamar la transaccion: " + e.Message);
			}

			Console.WriteLine("m_paywresult: " + objerventa.spaywresult.ToString());
			Console.WriteLine("m_paywcode: " + objerventa.spaywcode.ToString());
			Console.WriteLine("m_text: " + objerventa.stext.ToString());
			return objerventa;
		}

		/// <summary>
		/// Appends one timestamped line to the day's log file, which is created in the process's
		/// current working directory if it does not exist yet.
		/// </summary>
		private void EscribirLog(string texto)
		{
			// The date picks the daily file, for example log240105.txt.
			string dia = DateTime.Now.ToString("yyMMdd");
			// Timestamp prefix in yyMMdd_HHmmss form, so a line written at 14:32:10 gets a prefix
			// ending in _143210].
			string fecha = DateTime.Now.ToString("yyMMdd") + "_" + DateTime.Now.ToString("HHmmss");
			// File.AppendText opens the file for appending and creates it when missing; the writer
			// is closed after each line, so the file is released between calls.
			StreamWriter log = File.AppendText("log" + dia + ".txt");
			try
			{
				log.WriteLine("[" + fecha + "]" + texto);
				log.Close();
			}

			catch (Exception e)
			{
				// If writing the line fails, the exception message is written to the same writer
				// before it is closed.
				log.WriteLine(e.Message);
				log.Close();
			}
		}
	}
}
