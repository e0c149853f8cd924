/*
 * Holds the outcome of one pinpad transaction: an error flag plus one text buffer for each value
 * the native library can return. The PPVBGet calls in PinpadInterface fill the buffers in place
 * rather than replacing them, so each instance should serve a single transaction.
 */
using System.Text;

namespace Pinpadremota {
    public class RespuestaVenta {
		/// <summary>
		/// Starts true, so a response counts as failed until a success path explicitly sets it to
		/// false.
		/// </summary>
		public bool eserror = true;

		/// <summary>
		/// The constructor argument is the initial capacity, which the marshaler uses as the native
		/// buffer size; stext, for example, gets room for 300 characters, the largest of these
		/// buffers.
		/// </summary>
		public StringBuilder spaywresult = new StringBuilder(100);
		public StringBuilder spaywcode = new StringBuilder(100);
		public StringBuilder stext = new StringBuilder(300);
		public StringBuilder saffiliation = new StringBuilder(100);
		public StringBuilder scontrolnumber = new StringBuilder(100);
		public StringBuilder scardtype = new StringBuilder(150);
		public StringBuilder scardbrand = new StringBuilder(150);
		public StringBuilder sissuingbank = new StringBuilder(150);
		public StringBuilder sauthresult = new StringBuilder(150);
		public StringBuilder sauthcode = new StringBuilder(100);
		public StringBuilder scustreqdate = new StringBuilder(100);
		public StringBuilder sautreqdate = new StringBuilder(100);
		public StringBuilder scustrespdate = new StringBuilder(100);
		public StringBuilder sauthrespdate = new StringBuilder(100);
		public StringBuilder spaywreference = new StringBuilder(100);
		public StringBuilder sbin = new StringBuilder(150);
		public StringBuilder span = new StringBuilder(150);
		public StringBuilder sappprefname = new StringBuilder(150);
		public StringBuilder sapplabel = new StringBuilder(150);
		public StringBuilder sappid = new StringBuilder(150);
		public StringBuilder stvr = new StringBuilder(150);
		public StringBuilder scardexpiredate = new StringBuilder(100);
		public StringBuilder sentrymode = new StringBuilder(100);
		public StringBuilder spinrequested = new StringBuilder(100);
		public StringBuilder sdllversion = new StringBuilder(100);
		public StringBuilder spinpadserial = new StringBuilder(150);

    }
}
