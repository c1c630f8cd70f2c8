using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace PRILAVIO
{
    /// <summary>
    /// The serial protocol of the communicator and its programming image. A frame is
    /// STX CMD LEN(u16 LE) PAYLOAD CHK, the checksum being the sum of every byte after the first,
    /// modulo 256; the device answers ACK with the same command, or NAK CMD 00 00 CHK to refuse.
    /// The callers build the port; each method opens it when it is closed and closes it when the
    /// exchange fails.
    /// </summary>
    public static class BRASATEC_Comm
    {
        const byte STX = 0x02;
        const byte ACK = 0x06;
        // Voice samples go to the device in blocks of this many bytes.
        const int BLOCCO_VOCE = 4096;
        // Bytes of one log record: counter u32, seconds u32, text.
        const int RECORD_LOG = 40;

        /// <summary>
        /// Reads the device's programming image into data.
        /// </summary>
        public static bool ReadProgOptionsFromCommunicator(ref SerialPort port, ref byte[] data, globaldatatype DatiGlobali, ref Brasatec_Struct BRASATEC_Struct)
        {
            byte[] risposta = Transazione(ref port, 'P', Pin(BRASATEC_Struct));
            if (risposta == null)
                return false;
            data = risposta;
            return true;
        }

        /// <summary>
        /// Reads the real-time status into rtData; returns the bytes read, 0 on failure.
        /// </summary>
        public static int ReadRealTimeStatus(ref SerialPort port, ref byte[] rtData)
        {
            byte[] risposta = Transazione(ref port, 'S', new byte[0]);
            if (risposta == null)
                return 0;
            Array.Copy(risposta, rtData, Math.Min(risposta.Length, rtData.Length));
            return risposta.Length;
        }

        /// <summary>
        /// Sets the device clock to seconds since 1970; a failure shows its own message.
        /// </summary>
        public static bool SetDateTime(ref SerialPort port, uint seconds, globaldatatype DatiGlobali)
        {
            if (Transazione(ref port, 'T', BitConverter.GetBytes(seconds)) != null)
                return true;
            MessageBox.Show(StringheFunct.CercaStringa(221, DatiGlobali.StringheGlobali, 100, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// Writes the programming image, then the samples of every voice message at its Start in
        /// the voice memory.
        /// </summary>
        public static bool WriteProgOptionsToCommunicator(ref SerialPort port, byte[] data, ref Brasatec_Struct BRASATEC_Struct)
        {
            byte[] pin = Pin(BRASATEC_Struct);
            if (Transazione(ref port, 'W', Unisci(pin, data)) == null)
                return false;
            for (int i = 0; i < BRASATEC_Struct.VoiceMsg.Length; i++)
            {
                byte[] campioni = BRASATEC_Struct.VoiceMsg[i].Samples;
                for (int pos = 0; campioni != null && pos < campioni.Length; pos += BLOCCO_VOCE)
                {
                    byte[] blocco = new byte[Math.Min(BLOCCO_VOCE, campioni.Length - pos)];
                    Array.Copy(campioni, pos, blocco, 0, blocco.Length);
                    byte[] indirizzo = BitConverter.GetBytes(BRASATEC_Struct.VoiceMsg[i].Start + (uint)pos);
                    if (Transazione(ref port, 'V', Unisci(Unisci(pin, indirizzo), blocco)) == null)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the device log into Logger, one element a record, numbered from 1.
        /// </summary>
        public static bool ReadLogFromCommunicator(ref SerialPort port, ref Brasatec_Struct BRASATEC_Struct)
        {
            byte[] risposta = Transazione(ref port, 'L', Pin(BRASATEC_Struct));
            if (risposta == null)
                return false;
            BRASATEC_Struct.Logger = new Brasatec_Struct.T_LogElement[risposta.Length / RECORD_LOG];
            for (int i = 0; i < BRASATEC_Struct.Logger.Length; i++)
            {
                int pos = i * RECORD_LOG;
                BRASATEC_Struct.Logger[i].prog = i + 1;
                BRASATEC_Struct.Logger[i].Abs_Counter = (int)BitConverter.ToUInt32(risposta, pos);
                BRASATEC_Struct.Logger[i].DataTime = new DateTime(1970, 1, 1).AddSeconds(BitConverter.ToUInt32(risposta, pos + 4));
                BRASATEC_Struct.Logger[i].EventString = Encoding.ASCII.GetString(risposta, pos + 8, RECORD_LOG - 8).TrimEnd('\0');
            }
            return true;
        }

        /// <summary>
        /// Builds the programming image from the struct, laid out by Resource.ProgrOptionsMapping.
        /// Numbers are little-endian; strings are UTF-8 in fixed fields padded with NUL.
        /// </summary>
        public static byte[] CreaImmagine(Brasatec_Struct S)
        {
            Dictionary<string, OptionMapping> mappa = new Dictionary<string, OptionMapping>();
            uint dimensione = 0;
            foreach (XElement e in XElement.Parse(Resource.ProgrOptionsMapping).Elements())
            {
                if (e.Name.LocalName == "option")
                    mappa.Add(e.Attribute("name").Value, new OptionMapping((Format)Enum.Parse(typeof(Format), e.Attribute("format").Value),
                        uint.Parse(e.Attribute("size").Value), int.Parse(e.Attribute("repetition").Value), int.Parse(e.Attribute("bit").Value),
                        uint.Parse(e.Attribute("address").Value, System.Globalization.NumberStyles.HexNumber), e.Attribute("extra").Value));
                else if (e.Name.LocalName == "optionsSize")
                    dimensione = uint.Parse(e.Value);
            }
            byte[] img = new byte[dimensione];
            BinaryWriter w = new BinaryWriter(new MemoryStream(img));
            Action<string, int> record = (nome, i) => w.Seek((int)(mappa[nome].Address + mappa[nome].Size * i), SeekOrigin.Begin);
            Action<string, int> testo = (s, len) =>
            {
                Database.ScriviStringa(s ?? "", ref img, len, (int)w.BaseStream.Position);
                w.Seek(len, SeekOrigin.Current);
            };

            // Header: SerialNumber, Size, Language, SchemeVersion, ProgrammingVersion, Crc,
            // Pin[0..2] (8 each), CommChannels IP, GPRS, GSM, PSTN.
            record("Header", 0);
            w.Write(S.Header.SerialNumber); w.Write(S.Header.Size); w.Write(S.Header.Language); w.Write(S.Header.SchemeVersion);
            w.Write(S.Header.ProgrammingVersion); w.Write(S.Header.Crc);
            foreach (string pin in S.Header.Pin)
                testo(pin, 8);
            w.Write(S.Header.CommChannels.IP); w.Write(S.Header.CommChannels.GPRS); w.Write(S.Header.CommChannels.GSM); w.Write(S.Header.CommChannels.PSTN);

            // Options: DelayMissingPSTN, MainsFaultDelay, CallAttempts, RepeatMessage, VoiceVolume,
            // DTMFVolume, PSTNInTonesVolume, PSTNprefix (8), the 16 flags a byte each, then the 20
            // DaylightSavingItem (DateTime u32, Offset i16).
            record("Options", 0);
            w.Write(S.Options.DelayMissingPSTN); w.Write(S.Options.MainsFaultDelay); w.Write(S.Options.CallAttempts); w.Write(S.Options.RepeatMessage);
            w.Write(S.Options.VoiceVolume); w.Write(S.Options.DTMFVolume); w.Write(S.Options.PSTNInTonesVolume);
            testo(S.Options.PSTNprefix, 8);
            Brasatec_Struct.T_OptionsFlags f = S.Options.Flags;
            w.Write(new byte[] { f.CheckPSTN, f.CheckGSM, f.CallAllDigital, f.CallAllVocal, f.VoiceAfterDial, f.ConfirmWithKey, f.CheckToneOnDial, f.PulseDial,
                f.NoSIAStrings, f.InvertiCID, f.JammingEnabled, f.BuzzerBeepAndBoop, f.BuzzerAlarmAndFault, f.LogSupervisionCall, f.AlarmRestoreFollowInput, f.BatteryFaultEnable });
            foreach (Brasatec_Struct.T_DaylightSavingItem d in S.Options.DaylightSavingItem)
            {
                w.Write(d.DateTime); w.Write(d.Offset);
            }

            // Gsm: VolumeIn, VolumeOut, VolumeBalance, NumSmsForwarding, AdjustDateTime.
            record("Gsm", 0);
            w.Write(new byte[] { S.Gsm.VolumeIn, S.Gsm.VolumeOut, S.Gsm.VolumeBalance, S.Gsm.NumSmsForwarding, S.Gsm.AdjustDateTime });

            // Gprs: APN_Name, User_APN, Pass_APN (32 each), SIA_ModeAES.
            record("Gprs", 0);
            testo(S.Gprs.APN_Name, 32); testo(S.Gprs.User_APN, 32); testo(S.Gprs.Pass_APN, 32);
            w.Write(S.Gprs.SIA_ModeAES);

            // CreditCheck: Option, CreditCheckPeriod, CreditThreshold, NumSmsRedirect, then the 4
            // Param: RequestNumber (16), RequestMessage (32), AnswerNumber (16), AnswerMessage (32)
            // and the 8 flags a byte each.
            record("CreditCheck", 0);
            w.Write(new byte[] { S.CreditCheck.Option, S.CreditCheck.CreditCheckPeriod, S.CreditCheck.CreditThreshold, S.CreditCheck.NumSmsRedirect });
            foreach (Brasatec_Struct.T_Param p in S.CreditCheck.Param)
            {
                testo(p.RequestNumber, 16); testo(p.RequestMessage, 32); testo(p.AnswerNumber, 16); testo(p.AnswerMessage, 32);
                w.Write(new byte[] { p.Flags.UseCmd, p.Flags.ReqModeSms, p.Flags.RepModeSms, p.Flags.Enabled, p.Flags.RequestUssd, p.Flags.RequestSms, p.Flags.RequestCall, p.Flags.RespCallSms });
            }

            // Contact: Label (16), Type, Number (24), AccountCode (8), IP, Port, Encryption,
            // Key (32), channel, backupSMS, SupervisionPeriod, SupervisionStartTime,
            // SupervisionStopTime, SupervisionVoiceMsg, SupervisionEventCode (4), the 8 SIA flags.
            for (int i = 0; i < S.Contact.Length; i++)
            {
                Brasatec_Struct.T_Contact c = S.Contact[i];
                record("Contact", i);
                testo(c.Label, 16); w.Write(c.Type); testo(c.Number, 24); testo(c.AccountCode, 8);
                w.Write(c.IP); w.Write(c.Port); w.Write(c.Encryption); testo(c.Key, 32);
                w.Write(c.Options.channel); w.Write(c.Options.backupSMS);
                w.Write(c.SupervisionPeriod); w.Write(c.SupervisionStartTime); w.Write(c.SupervisionStopTime);
                w.Write(c.SupervisionVoiceMsg); testo(c.SupervisionEventCode, 4);
                w.Write(new byte[] { c.SIA_Flags.SIA_EventLabel, c.SIA_Flags.SIA_PanelLabel, c.SIA_Flags.SIA_ZoneLabel, c.SIA_Flags.SIA_PointLabel,
                    c.SIA_Flags.SIA_PointSet, c.SIA_Flags.SIA_BlockSet, c.SIA_Flags.SIA_ZoneSet, c.SIA_Flags.SIA_IP2RX });
            }

            // Sms: Label (16), Text (160).
            for (int i = 0; i < S.Sms.Length; i++)
            {
                record("Sms", i);
                testo(S.Sms[i].Label, 16); testo(S.Sms[i].Text, 160);
            }

            // VoiceMsg: Label (16), Start, End, Encoding; the samples go to the voice memory.
            for (int i = 0; i < S.VoiceMsg.Length; i++)
            {
                record("VoiceMsg", i);
                testo(S.VoiceMsg[i].Label, 16); w.Write(S.VoiceMsg[i].Start); w.Write(S.VoiceMsg[i].End); w.Write(S.VoiceMsg[i].Encoding);
            }

            // TerminalBlockIO: thresholds[0..2], monostableDuration, attributes (bit 0 direction,
            // 1 pullup, 2 polarity, 3 supervision), a reserved byte, the function mask (bits 0-7
            // deleteAlarmCalls ... forcingPSTN, bit 8 rearm).
            for (int i = 0; i < S.TerminalBlockIO.Length; i++)
            {
                Brasatec_Struct.T_TerminalBlockIO t = S.TerminalBlockIO[i];
                Brasatec_Struct.T_MaskInFunctTBIO m = t.MaskInFunct;
                record("TerminalBlockIO", i);
                foreach (ushort soglia in t.Config.thresholds)
                    w.Write(soglia);
                w.Write(t.Config.monostableDuration);
                w.Write((byte)((t.Config.attribs.direction & 1) | (t.Config.attribs.pullup & 1) << 1 | (t.Config.attribs.polarity & 1) << 2 | (t.Config.attribs.supervision & 1) << 3));
                w.Write((byte)0);
                w.Write((byte)((m.deleteAlarmCalls & 1) | (m.deleteFaultCalls & 1) << 1 | (m.deleteOtherCalls & 1) << 2 | (m.disableAlarmCalls & 1) << 3
                    | (m.disableFaultCalls & 1) << 4 | (m.disableOtherCalls & 1) << 5 | (m.forcingCellular & 1) << 6 | (m.forcingPSTN & 1) << 7));
                w.Write((byte)(m.rearm & 1));
            }

            // EventAction: Event, Which, Output, VoiceMsg[0..3], IdxSms, Where, Who, MaskContacts,
            // CIDeventCode (4), SIAactEventCode (2), SIArestEventCode (2).
            for (int i = 0; i < S.EventAction.Length; i++)
            {
                Brasatec_Struct.T_EventAction a = S.EventAction[i];
                record("EventAction", i);
                w.Write(a.Event); w.Write(a.Which); w.Write(a.Output); w.Write(a.VoiceMsg); w.Write(a.IdxSms); w.Write(a.Where);
                w.Write(a.Who); w.Write(a.MaskContacts);
                testo(a.CIDeventCode, 4); testo(a.SIAactEventCode, 2); testo(a.SIArestEventCode, 2);
            }
            return img;
        }

        /// <summary>
        /// The installer PIN as FormPin stores it, or while it is unset the one of the programming,
        /// in a 6-byte field.
        /// </summary>
        private static byte[] Pin(Brasatec_Struct S)
        {
            byte[] pin = new byte[6];
            byte[] origine = S.InstallerPIN ?? Encoding.ASCII.GetBytes(S.Header.Pin[2]);
            Array.Copy(origine, pin, Math.Min(pin.Length, origine.Length));
            return pin;
        }

        private static byte[] Unisci(byte[] a, byte[] b)
        {
            byte[] r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }

        private static byte Checksum(byte[] frame, int fine)
        {
            int somma = 0;
            for (int i = 1; i < fine; i++)
                somma += frame[i];
            return (byte)somma;
        }

        /// <summary>
        /// Sends one request and returns the payload of the device's ACK, or null (and the port
        /// closed) on a refusal, a bad frame or no answer within about 2 s.
        /// </summary>
        private static byte[] Transazione(ref SerialPort port, char comando, byte[] payload)
        {
            try
            {
                if (!port.IsOpen)
                    port.Open();
                byte[] frame = new byte[payload.Length + 5];
                frame[0] = STX;
                frame[1] = (byte)comando;
                frame[2] = (byte)payload.Length;
                frame[3] = (byte)(payload.Length >> 8);
                payload.CopyTo(frame, 4);
                frame[frame.Length - 1] = Checksum(frame, frame.Length - 1);
                port.DiscardInBuffer();
                port.Write(frame, 0, frame.Length);

                DateTime scadenza = DateTime.Now.AddSeconds(2);
                byte[] testa = Leggi(port, 4, scadenza);
                byte[] risposta = new byte[4 + (testa[2] | testa[3] << 8) + 1];
                testa.CopyTo(risposta, 0);
                Leggi(port, risposta.Length - 4, scadenza).CopyTo(risposta, 4);
                if (testa[0] == ACK && testa[1] == (byte)comando && risposta[risposta.Length - 1] == Checksum(risposta, risposta.Length - 1))
                {
                    byte[] dati = new byte[risposta.Length - 5];
                    Array.Copy(risposta, 4, dati, 0, dati.Length);
                    return dati;
                }
            }
            catch (Exception)
            {
            }
            port.Close();
            return null;
        }

        /// <summary>
        /// Reads count bytes; each Read waits the port's ReadTimeout, until the deadline.
        /// </summary>
        private static byte[] Leggi(SerialPort port, int count, DateTime scadenza)
        {
            byte[] buffer = new byte[count];
            int letti = 0;
            while (letti < count)
            {
                if (DateTime.Now > scadenza)
                    throw new TimeoutException();
                try
                {
                    letti += port.Read(buffer, letti, count - letti);
                }
                catch (TimeoutException)
                {
                }
            }
            return buffer;
        }
    }
}
