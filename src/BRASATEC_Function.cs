using System;
using System.Text;
using System.Windows;

namespace PRILAVIO
{
    /// <summary>
    /// Bit, number-base and text helpers shared by the windows and the database.
    /// </summary>
    public static class BRASATEC_Function
    {
        // Fixed key for the users' fields in the database.
        private static readonly byte[] Chiave = Encoding.ASCII.GetBytes("PRILAVIO-Utenti");

        public static bool IsBitSet(byte value, int bit)
        {
            return ((value >> bit) & 1) != 0;
        }

        public static byte SetBit(byte value, int bit, bool on)
        {
            return on ? (byte)(value | (1 << bit)) : (byte)(value & ~(1 << bit));
        }

        public static bool IsBitSet32(uint mask, byte bit)
        {
            return ((mask >> bit) & 1) != 0;
        }

        public static uint SetBit32(uint mask, byte bit, bool on)
        {
            return on ? mask | (1u << bit) : mask & ~(1u << bit);
        }

        /// <summary>
        /// Converts an unsigned number between bases 2, 8, 10 and 16; the output is upper case and
        /// not padded, e.g. "255" from 10 to 16 gives "FF".
        /// </summary>
        public static string ConvertAny2Any(string value, int from, int to)
        {
            return Convert.ToString((long)Convert.ToUInt32(value, from), to).ToUpper();
        }

        /// <summary>
        /// XOR with a fixed key, then Base64, so the text never holds a quote.
        /// </summary>
        public static string EncryptString(string testo)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(testo)));
        }

        public static string DecryptString(string cifrato)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(cifrato)));
        }

        private static byte[] Xor(byte[] dati)
        {
            for (int i = 0; i < dati.Length; i++)
                dati[i] ^= Chiave[i % Chiave.Length];
            return dati;
        }

        /// <summary>
        /// Returns true only when PortaSeriale holds a name containing "COM". Otherwise it opens
        /// the port dialog once and checks again.
        /// </summary>
        public static bool CheckSeriale(ref Brasatec_Struct BRASATEC_Struct, globaldatatype DatiGlobali)
        {
            if (BRASATEC_Struct.PortaSeriale.Contains("COM"))
                return true;
            FormSerial frm = new FormSerial(ref BRASATEC_Struct, 0, DatiGlobali);
            frm.ShowDialog();
            frm.Close();
            if (BRASATEC_Struct.PortaSeriale.Contains("COM"))
                return true;
            MessageBox.Show(StringheFunct.CercaStringa(200, DatiGlobali.StringheGlobali, 153, true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }
    }
}
