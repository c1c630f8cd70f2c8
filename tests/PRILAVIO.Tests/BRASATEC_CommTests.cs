/*
 * Drives BRASATEC_Comm's serial exchanges against a Comunicatore on the far end of a socat
 * pseudo-terminal pair, then checks the values returned to the program and the state the
 * Comunicatore ends up in. Collegamento opens the pair once for the whole class, so the
 * Comunicatore's clock, ADC values, voice memory and log carry over from test to test, in whatever
 * order the tests run. Each test takes a new, unopened SerialPort from Porta, passes it by ref to
 * the protocol methods and closes it at the end. Programmazione builds a programming whose values
 * differ from block to block, so byte and bit offsets can be told apart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Communicator;
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    /// <summary>
    /// A socat pty pair: the device stand-in serves one end, the program's port is the other.
    /// </summary>
    public sealed class Collegamento : IDisposable
    {
        public readonly string PortaProgramma;
        public readonly Comunicatore Dispositivo;
        private readonly Process _socat;

        public Collegamento()
        {
            // A new folder for each run keeps the link names from clashing with those of an
            // earlier run.
            string cartella = Path.Combine(Path.GetTempPath(), "prilavio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(cartella);
            PortaProgramma = Path.Combine(cartella, "COM1");
            string portaDispositivo = Path.Combine(cartella, "COM2");
            _socat = Process.Start("socat", "pty,raw,echo=0,link=" + PortaProgramma + " pty,raw,echo=0,link=" + portaDispositivo);
            // socat creates the links on its own schedule, so this polls for both links for up to
            // 100 × 50 ms = 5 s before the Comunicatore opens its end.
            for (int i = 0; i < 100 && !(File.Exists(PortaProgramma) && File.Exists(portaDispositivo)); i++)
                Thread.Sleep(50);
            Dispositivo = new Comunicatore(portaDispositivo);
        }

        /// <summary>
        /// The port as the program builds it, but without DTR, which a pty refuses, and without
        /// parity, which a pty lacks (.NET then refuses to open it a second time with Even).
        /// </summary>
        public SerialPort Porta()
        {
            // The port is returned unopened, and each read waits at most 100 ms.
            return new SerialPort(PortaProgramma) { Parity = Parity.None, DataBits = 8, StopBits = StopBits.One, BaudRate = 115200, DtrEnable = false, ReadTimeout = 100 };
        }

        public void Dispose()
        {
            Dispositivo.Dispose();
            _socat.Kill();
        }
    }

    public class BRASATEC_CommTests : IClassFixture<Collegamento>
    {
        private readonly Collegamento _c;

        public BRASATEC_CommTests(Collegamento c)
        {
            _c = c;
        }

        private static Brasatec_Struct Programmazione()
        {
            Brasatec_Struct s = new Brasatec_Struct();
            s.Header.Pin[2] = "222222";
            for (int i = 0; i < 8; i++)
            {
                // The thresholds are offset by the block index and use both bytes of a ushort;
                // 65000 + 7 = 65007 still fits.
                s.TerminalBlockIO[i].Config.thresholds = new ushort[] { (ushort)(1000 + i), (ushort)(30000 + i), (ushort)(65000 + i) };
                s.TerminalBlockIO[i].Config.monostableDuration = (ushort)(10 * i);
                // The three attribute flags take bits 0, 1 and 2 of the index, so each combination
                // appears once across the eight blocks; for i = 5 (binary 101), direction and
                // polarity are 1 and pullup is 0.
                s.TerminalBlockIO[i].Config.attribs.direction = (byte)(i & 1);
                s.TerminalBlockIO[i].Config.attribs.pullup = (byte)(i >> 1 & 1);
                s.TerminalBlockIO[i].Config.attribs.polarity = (byte)(i >> 2 & 1);
                s.TerminalBlockIO[i].Config.attribs.supervision = (byte)(i == 7 ? 1 : 0);
                s.TerminalBlockIO[i].MaskInFunct.disableFaultCalls = (byte)(i & 1);
                s.TerminalBlockIO[i].MaskInFunct.forcingPSTN = 1;
                s.TerminalBlockIO[i].MaskInFunct.rearm = (byte)(i == 3 ? 1 : 0);
            }
            // 5000 bytes that count 0..255 over and over, placed at voice offset 2001, so a wrong
            // start shows up in the Comunicatore's Voce array.
            s.VoiceMsg[9].Samples = Enumerable.Range(0, 5000).Select(n => (byte)n).ToArray();
            s.VoiceMsg[9].Start = 2001;
            return s;
        }

        [Fact]
        public void SetDateTime_ImpostaLOrologio()
        {
            SerialPort porta = _c.Porta();
            Assert.True(BRASATEC_Comm.SetDateTime(ref porta, 1800000000, new globaldatatype()));
            porta.Close();
            // The range allows up to 2 s for the Comunicatore's clock to run between the set and
            // the check.
            Assert.InRange(_c.Dispositivo.Orologio, 1800000000u, 1800000002u);
        }

        [Fact]
        public void ReadRealTimeStatus_ValoriAdcA8Piu2n()
        {
            _c.Dispositivo.Adc[5] = 54321;
            _c.Dispositivo.Adc[0] = 7;
            byte[] rtData = new byte[200];
            SerialPort porta = _c.Porta();
            // The method returns the number of status bytes read, 200 here.
            Assert.Equal(200, BRASATEC_Comm.ReadRealTimeStatus(ref porta, ref rtData));
            porta.Close();
            // ADC channel n sits little-endian at offset 8 + 2n, so channel 5 is at 18 and channel
            // 0 is at 8.
            Assert.Equal(54321, BitConverter.ToUInt16(rtData, 8 + 2 * 5));
            Assert.Equal(7, BitConverter.ToUInt16(rtData, 8));
        }

        [Fact]
        public void Programmazione_ScrittaRilettaEDecodificataComeFormSoglie()
        {
            Brasatec_Struct s = Programmazione();
            byte[] immagine = BRASATEC_Comm.CreaImmagine(s);
            SerialPort porta = _c.Porta();
            Assert.True(BRASATEC_Comm.WriteProgOptionsToCommunicator(ref porta, immagine, ref s));
            byte[] letta = new byte[0];
            Assert.True(BRASATEC_Comm.ReadProgOptionsFromCommunicator(ref porta, ref letta, new globaldatatype(), ref s));
            porta.Close();
            // The image read back must match the written one byte for byte.
            Assert.Equal(immagine, letta);
            Assert.Equal(s.VoiceMsg[9].Samples, _c.Dispositivo.Voce.Skip(2001).Take(5000));

            // Decoded as FormSoglie.Leggi(0) does, from the mapping's TerminalBlockIO option.
            XElement opzione = XElement.Parse(Resource.ProgrOptionsMapping).Elements("option").Single(e => e.Attribute("name").Value == "TerminalBlockIO");
            // The mapping gives the block's address in hexadecimal and its size in decimal.
            int inizio = Convert.ToInt32(opzione.Attribute("address").Value, 16);
            int dimensione = int.Parse(opzione.Attribute("size").Value);
            for (int i = 0; i < 8; i++)
            {
                int r = inizio + i * dimensione;
                Brasatec_Struct.T_TerminalBlockIO t = s.TerminalBlockIO[i];
                for (int k = 0; k < 3; k++)
                    Assert.Equal(t.Config.thresholds[k], letta[r + 2 * k] + letta[r + 2 * k + 1] * 256);
                Assert.Equal(t.Config.monostableDuration, letta[r + 6] + letta[r + 7] * 256);
                // Byte 8 holds the attribute bits 0 to 3. Byte 10 holds deleteAlarmCalls at bit 0,
                // disableFaultCalls at bit 4 and forcingPSTN at bit 7. Byte 11 holds rearm at bit
                // 0. Programmazione never sets deleteAlarmCalls, so it must read back 0.
                Assert.Equal(t.Config.attribs.direction, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 8], 0)));
                Assert.Equal(t.Config.attribs.pullup, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 8], 1)));
                Assert.Equal(t.Config.attribs.polarity, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 8], 2)));
                Assert.Equal(t.Config.attribs.supervision, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 8], 3)));
                Assert.Equal(t.MaskInFunct.deleteAlarmCalls, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 10], 0)));
                Assert.Equal(t.MaskInFunct.disableFaultCalls, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 10], 4)));
                Assert.Equal(t.MaskInFunct.forcingPSTN, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 10], 7)));
                Assert.Equal(t.MaskInFunct.rearm, Convert.ToByte(BRASATEC_Function.IsBitSet(letta[r + 11], 0)));
            }
        }

        [Fact]
        public void PinErrato_Rifiutato()
        {
            Brasatec_Struct s = Programmazione();
            // The Comunicatore refuses this installer PIN, and each protocol call below must then
            // return false.
            s.InstallerPIN = Encoding.ASCII.GetBytes("201230");
            SerialPort porta = _c.Porta();
            byte[] letta = new byte[0];
            Assert.False(BRASATEC_Comm.ReadProgOptionsFromCommunicator(ref porta, ref letta, new globaldatatype(), ref s));
            // A refused read leaves the port closed, and the later calls get that same SerialPort
            // object.
            Assert.False(porta.IsOpen);
            Assert.False(BRASATEC_Comm.WriteProgOptionsToCommunicator(ref porta, BRASATEC_Comm.CreaImmagine(s), ref s));
            Assert.False(BRASATEC_Comm.ReadLogFromCommunicator(ref porta, ref s));
        }

        [Fact]
        public void ReadLog_ElencaScritturaEOra()
        {
            Brasatec_Struct s = Programmazione();
            SerialPort porta = _c.Porta();
            Assert.True(BRASATEC_Comm.SetDateTime(ref porta, 1900000000, new globaldatatype()));
            Assert.True(BRASATEC_Comm.WriteProgOptionsToCommunicator(ref porta, BRASATEC_Comm.CreaImmagine(s), ref s));
            Assert.True(BRASATEC_Comm.ReadLogFromCommunicator(ref porta, ref s));
            porta.Close();

            // Last is used because the shared Comunicatore's log may already hold the same events
            // from other tests.
            Brasatec_Struct.T_LogElement ora = s.Logger.Last(l => l.EventString == "DATE/TIME SET");
            Brasatec_Struct.T_LogElement scrittura = s.Logger.Last(l => l.EventString == "PROGRAMMING WRITTEN");
            // The write came after the time was set, so its absolute counter must be higher.
            Assert.True(scrittura.Abs_Counter > ora.Abs_Counter);
            // The write carries the newly set clock: within 3 s of 1900000000 seconds after 1970.
            Assert.InRange(scrittura.DataTime, new DateTime(1970, 1, 1).AddSeconds(1900000000), new DateTime(1970, 1, 1).AddSeconds(1900000003));
            // prog must number the read entries 1, 2, 3 and on, with no gap.
            Assert.Equal(Enumerable.Range(1, s.Logger.Length), s.Logger.Select(l => l.prog));
        }
    }
}
