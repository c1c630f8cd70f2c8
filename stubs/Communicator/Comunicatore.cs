// Stand-in for the dialer device: it serves the program's serial protocol on one port. It keeps a
// programming image, a voice memory, a clock, a log and an installer PIN, and answers the frames
// STX CMD LEN(u16 LE) PAYLOAD CHK with ACK CMD LEN PAYLOAD CHK, or NAK CMD 00 00 CHK to refuse.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Communicator
{
    public class Comunicatore : IDisposable
    {
        const byte STX = 0x02, ACK = 0x06, NAK = 0x15;

        // The optionsSize of the program's mapping (src/Resource.resx).
        public const int DIMENSIONE_IMMAGINE = 13872;
        public const int DIMENSIONE_VOCE = 1 << 20;

        public readonly byte[] Immagine = new byte[DIMENSIONE_IMMAGINE];
        public readonly byte[] Voce = new byte[DIMENSIONE_VOCE];
        // Raw ADC value of each of the 8 terminals.
        public readonly ushort[] Adc = new ushort[8];
        public readonly string Pin;

        private readonly SerialPort _porta;
        private readonly List<byte[]> _log = new List<byte[]>();
        private readonly Thread _servizio;
        private volatile bool _attivo = true;
        // Device clock minus the PC clock, in seconds.
        private long _scarto;

        public Comunicatore(string porta, string pin = "222222")
        {
            Pin = pin;
            _porta = new SerialPort(porta, 115200, Parity.Even, 8, StopBits.One) { ReadTimeout = 100 };
            _porta.Open();
            _servizio = new Thread(Servi) { IsBackground = true };
            _servizio.Start();
        }

        /// <summary>
        /// Seconds since 1970 of the device clock, local wall-clock time as the program sends it.
        /// </summary>
        public uint Orologio
        {
            get { return (uint)(Adesso() + _scarto); }
        }

        private static long Adesso()
        {
            return (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        private void Servi()
        {
            while (_attivo)
            {
                try
                {
                    if (_porta.ReadByte() != STX)
                        continue;
                    byte[] testa = Leggi(3);
                    byte[] payload = Leggi(testa[1] | testa[2] << 8);
                    int somma = testa[0] + testa[1] + testa[2];
                    foreach (byte b in payload)
                        somma += b;
                    if (Leggi(1)[0] != (byte)somma)
                        continue;
                    Rispondi(testa[0], Esegui((char)testa[0], payload));
                }
                catch (TimeoutException)
                {
                }
                catch (Exception) when (!_attivo)
                {
                }
            }
        }

        private byte[] Leggi(int count)
        {
            byte[] buffer = new byte[count];
            DateTime scadenza = DateTime.Now.AddSeconds(1);
            for (int letti = 0; letti < count;)
            {
                try
                {
                    letti += _porta.Read(buffer, letti, count - letti);
                }
                catch (TimeoutException)
                {
                    if (DateTime.Now > scadenza)
                        throw;
                }
            }
            return buffer;
        }

        private void Rispondi(byte comando, byte[] dati)
        {
            byte[] frame = new byte[(dati == null ? 0 : dati.Length) + 5];
            frame[0] = dati == null ? NAK : ACK;
            frame[1] = comando;
            frame[2] = (byte)(frame.Length - 5);
            frame[3] = (byte)((frame.Length - 5) >> 8);
            if (dati != null)
                dati.CopyTo(frame, 4);
            int somma = 0;
            for (int i = 1; i < frame.Length - 1; i++)
                somma += frame[i];
            frame[frame.Length - 1] = (byte)somma;
            _porta.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Answers one request; null refuses it.
        /// </summary>
        private byte[] Esegui(char comando, byte[] payload)
        {
            if (comando == 'S')
            {
                byte[] stato = new byte[200];
                for (int n = 0; n < Adc.Length; n++)
                    BitConverter.GetBytes(Adc[n]).CopyTo(stato, 8 + 2 * n);
                return stato;
            }
            if (comando == 'T' && payload.Length == 4)
            {
                _scarto = BitConverter.ToUInt32(payload, 0) - Adesso();
                Registra("DATE/TIME SET");
                return new byte[0];
            }
            if (payload.Length < 6 || Encoding.ASCII.GetString(payload, 0, 6) != Pin)
                return null;
            switch (comando)
            {
                case 'P':
                    return Immagine;
                case 'W':
                    if (payload.Length - 6 != Immagine.Length)
                        return null;
                    Array.Copy(payload, 6, Immagine, 0, Immagine.Length);
                    Registra("PROGRAMMING WRITTEN");
                    return new byte[0];
                case 'V':
                    if (payload.Length < 10)
                        return null;
                    long inizio = BitConverter.ToUInt32(payload, 6);
                    if (inizio + payload.Length - 10 > Voce.Length)
                        return null;
                    Array.Copy(payload, 10, Voce, inizio, payload.Length - 10);
                    Registra("VOICE MEMORY WRITTEN");
                    return new byte[0];
                case 'L':
                    byte[] log = new byte[_log.Count * 40];
                    for (int i = 0; i < _log.Count; i++)
                        _log[i].CopyTo(log, i * 40);
                    return log;
            }
            return null;
        }

        /// <summary>
        /// A log record: counter, device clock, text (32 bytes ASCII).
        /// </summary>
        private void Registra(string testo)
        {
            byte[] record = new byte[40];
            BitConverter.GetBytes((uint)_log.Count + 1).CopyTo(record, 0);
            BitConverter.GetBytes(Orologio).CopyTo(record, 4);
            Encoding.ASCII.GetBytes(testo).CopyTo(record, 8);
            _log.Add(record);
        }

        public void Dispose()
        {
            _attivo = false;
            _servizio.Join();
            _porta.Close();
        }
    }
}
