/*
 * Holds one communicator's programming and the session state in a single object that MainWindow's
 * controls, the dialogs and BRASATEC_Comm all read and write. The field initializers fix the
 * record counts: 32 contacts, SMS and event actions, 100 voice messages and 8 terminal blocks.
 * CreaImmagine writes one image record for each element, and MainWindow builds one control for
 * each, so these lengths and MainWindow's loop bounds of 32, 100 and 8 must stay in step. The
 * constructor runs after the initializers, so its loops see the allocated arrays and can give the
 * text fields empty values before any window shows them.
 */
using System;

namespace PRILAVIO
{
    /// <summary>
    /// The whole programming of one communicator plus the session data (users, serial port,
    /// language). It is a class: every window keeps the instance it is given and writes straight
    /// into it. The nested records are structs exposed as fields, so they need no allocation;
    /// the constructor allocates every array and sets every string.
    /// </summary>
    public class Brasatec_Struct
    {
        /// <summary>
        /// Sizes User. CaricaUtenti in MainWindow uses the database's IDUSER as the slot index, so
        /// every stored ID must be below 100.
        /// </summary>
        public const int MAX_NUM_USER = 100;

        /// <summary>
        /// Written into the image right after the three PINs, one byte each, in declaration order.
        /// </summary>
        public struct T_CommChannels
        {
            public byte IP, GPRS, GSM, PSTN;
        }

        /// <summary>
        /// Written first in the "Header" record, field by field in declaration order. BinaryWriter
        /// writes a uint as 4 bytes and a byte as 1, so changing a field's type shifts every later
        /// offset in the record.
        /// </summary>
        public struct T_Header
        {
            public uint SerialNumber;
            public uint Size;
            public byte Language;
            public byte SchemeVersion;
            public uint ProgrammingVersion;
            public uint Crc;
            // Pin[2] is the installer PIN: "2" followed by five digits.
            public string[] Pin;
            public T_CommChannels CommChannels;
        }

        public struct T_OptionsFlags
        {
            public byte CheckPSTN, CheckGSM, CallAllDigital, CallAllVocal, VoiceAfterDial, ConfirmWithKey,
                CheckToneOnDial, PulseDial, NoSIAStrings, InvertiCID, JammingEnabled, BuzzerBeepAndBoop,
                BuzzerAlarmAndFault, LogSupervisionCall, AlarmRestoreFollowInput, BatteryFaultEnable;
        }

        /// <summary>
        /// Each item takes 6 bytes in the image: DateTime as a little-endian u32, then Offset as an
        /// i16.
        /// </summary>
        public struct T_DaylightSavingItem
        {
            // Seconds since 1970 (local time); UInt32.MaxValue marks an empty slot.
            public uint DateTime;
            public short Offset;
        }

        /// <summary>
        /// The two delays are ushort and go in as 2 bytes each. PSTNprefix fills a fixed 8-byte
        /// field, and the 16 flags follow as one byte each.
        /// </summary>
        public struct T_Options
        {
            public ushort DelayMissingPSTN;
            public ushort MainsFaultDelay;
            public byte CallAttempts, RepeatMessage, VoiceVolume, DTMFVolume, PSTNInTonesVolume;
            public string PSTNprefix;
            public T_OptionsFlags Flags;
            public T_DaylightSavingItem[] DaylightSavingItem;
        }

        public struct T_Gprs
        {
            public string APN_Name, User_APN, Pass_APN;
            public byte SIA_ModeAES;
        }

        public struct T_Gsm
        {
            public byte VolumeIn, VolumeOut, VolumeBalance, NumSmsForwarding, AdjustDateTime;
        }

        public struct T_ParamFlags
        {
            public byte UseCmd, ReqModeSms, RepModeSms, Enabled, RequestUssd, RequestSms, RequestCall, RespCallSms;
        }

        public struct T_Param
        {
            public string RequestNumber, RequestMessage, AnswerNumber, AnswerMessage;
            public T_ParamFlags Flags;
        }

        /// <summary>
        /// Each of the 4 Param entries is written as 16+32+16+32 text bytes plus 8 flag bytes,
        /// which is 104 bytes.
        /// </summary>
        public struct T_CreditCheck
        {
            // 255 disabled, 1 manual, 0 automatic.
            public byte Option;
            public byte CreditCheckPeriod, CreditThreshold, NumSmsRedirect;
            public T_Param[] Param;
        }

        /// <summary>
        /// Not part of the device image. MainWindow sets ID_SOLUZIONE from the solution window and
        /// then loads the programming by that ID.
        /// </summary>
        public struct T_Soluzione
        {
            // -1 until the solution is stored.
            public int ID_SOLUZIONE;
            public string NUM_SOLUZIONE, DESCRIZIONE, BRAND, EMAIL, TELEFONO1, TELEFONO2, INDIRIZZO, NOTE;
            public int ManualNetwork;
        }

        public struct T_ContactOptions
        {
            public byte channel, backupSMS;
        }

        public struct T_SIA_Flags
        {
            public byte SIA_EventLabel, SIA_PanelLabel, SIA_ZoneLabel, SIA_PointLabel, SIA_PointSet,
                SIA_BlockSet, SIA_ZoneSet, SIA_IP2RX;
        }

        public struct T_Contact
        {
            public string Label;
            public byte Type;
            public string Number;
            public string AccountCode;
            // First octet in the low byte.
            public uint IP;
            public ushort Port;
            public byte Encryption;
            public string Key;
            public T_ContactOptions Options;
            // Minutes; 0xFFFFFFFF means off.
            public uint SupervisionPeriod;
            // Seconds after midnight.
            public uint SupervisionStartTime, SupervisionStopTime;
            public byte SupervisionVoiceMsg;
            public string SupervisionEventCode;
            public T_SIA_Flags SIA_Flags;
        }

        public struct T_Sms
        {
            public string Label, Text;
        }

        /// <summary>
        /// Start and End are voice-memory addresses. WriteProgOptionsToCommunicator sends Samples
        /// in 4096-byte blocks at Start, Start+4096 and so on, so a 10000-byte message goes as
        /// 4096, 4096 and 1808 bytes.
        /// </summary>
        public struct T_VoiceMsg
        {
            public string Label;
            // IMA ADPCM, two samples a byte; null means no message.
            public byte[] Samples;
            public uint Start, End;
            public ushort Encoding;
        }

        /// <summary>
        /// BinaryWriter.Write(byte[]) writes as many bytes as the array holds, so VoiceMsg must
        /// keep exactly 4 elements to keep the record layout.
        /// </summary>
        public struct T_EventAction
        {
            public ushort Event;
            public byte Which, Output;
            public byte[] VoiceMsg;
            public byte IdxSms, Where;
            public ushort Who;
            // Bit n is contact n.
            public uint MaskContacts;
            public string CIDeventCode, SIAactEventCode, SIArestEventCode;
        }

        /// <summary>
        /// Packed into one byte: bit 0 of each field becomes bits 0 to 3 in declaration order. With
        /// direction=1 and polarity=1, the byte is 0x05.
        /// </summary>
        public struct T_Attribs
        {
            public byte direction, pullup, polarity, supervision;
        }

        /// <summary>
        /// CreaImmagine writes every element of thresholds as a u16, so the array length sets the
        /// record's size.
        /// </summary>
        public struct T_Config
        {
            public ushort[] thresholds;
            // Tenths of a second; 0 is off.
            public ushort monostableDuration;
            public T_Attribs attribs;
        }

        /// <summary>
        /// CreaImmagine packs bit 0 of the first eight fields into one byte, in declaration order
        /// from bit 0 to bit 7. With deleteAlarmCalls=1 and forcingPSTN=1, that byte is 0x81. rearm
        /// goes alone into the next byte.
        /// </summary>
        public struct T_MaskInFunctTBIO
        {
            public byte deleteAlarmCalls, deleteFaultCalls, deleteOtherCalls, disableAlarmCalls, disableFaultCalls,
                disableOtherCalls, forcingCellular, forcingPSTN, rearm, unused;
            public ushort MaskInFunct;
        }

        public struct T_TerminalBlockIO
        {
            public T_Config Config;
            public T_MaskInFunctTBIO MaskInFunct;
        }

        /// <summary>
        /// Filled by CaricaUtenti. isPresent marks slots that have a database row, and the text
        /// fields hold the decrypted values without their three-character prefix.
        /// </summary>
        public struct T_User
        {
            public bool isPresent;
            public int IDUser;
            public string Username, Password, Pin_Panel, LVLUSER, Level_SW, RQP;
        }

        /// <summary>
        /// Filled by ReadLogFromCommunicator. prog counts from 1 and DataTime is built from the
        /// record's seconds since 1970.
        /// </summary>
        public struct T_LogElement
        {
            public int prog;
            public int Abs_Counter;
            public DateTime DataTime;
            public string EventString;
        }

        public T_Header Header;
        public T_Options Options;
        public T_Gsm Gsm;
        public T_Gprs Gprs;
        public T_CreditCheck CreditCheck;
        public T_Soluzione Soluzione;
        public T_Contact[] Contact = new T_Contact[32];
        public T_Sms[] Sms = new T_Sms[32];
        public T_VoiceMsg[] VoiceMsg = new T_VoiceMsg[100];
        public T_EventAction[] EventAction = new T_EventAction[32];
        public T_TerminalBlockIO[] TerminalBlockIO = new T_TerminalBlockIO[8];
        public T_User[] User = new T_User[MAX_NUM_USER];
        public T_User CurrentUser;
        /// <summary>
        /// Empty until a read. ReadLogFromCommunicator replaces the array with one sized as answer
        /// length / 40, so a 120-byte answer gives 3 elements.
        /// </summary>
        public T_LogElement[] Logger = new T_LogElement[0];
        /// <summary>
        /// CheckSeriale accepts any value containing "COM". The empty default makes it open the
        /// serial-port window before the first exchange.
        /// </summary>
        public string PortaSeriale = "";
        // Name of the language file, e.g. "it.str".
        public string Language = "";
        // ASCII of "2" and the five PIN digits, as FormPin stores it; null until set.
        public byte[] InstallerPIN;

        public Brasatec_Struct()
        {
            Header.Pin = new string[] { "", "", "" };
            Options.PSTNprefix = "";
            Options.DaylightSavingItem = new T_DaylightSavingItem[20];
            Gprs.APN_Name = Gprs.User_APN = Gprs.Pass_APN = "";
            CreditCheck.Param = new T_Param[4];
            for (int i = 0; i < CreditCheck.Param.Length; i++)
                CreditCheck.Param[i].RequestNumber = CreditCheck.Param[i].RequestMessage =
                    CreditCheck.Param[i].AnswerNumber = CreditCheck.Param[i].AnswerMessage = "";
            Soluzione.ID_SOLUZIONE = -1;
            Soluzione.NUM_SOLUZIONE = Soluzione.DESCRIZIONE = Soluzione.BRAND = Soluzione.EMAIL =
                Soluzione.TELEFONO1 = Soluzione.TELEFONO2 = Soluzione.INDIRIZZO = Soluzione.NOTE = "";
            for (int i = 0; i < Contact.Length; i++)
                Contact[i].Label = Contact[i].Number = Contact[i].AccountCode = Contact[i].Key =
                    Contact[i].SupervisionEventCode = "";
            for (int i = 0; i < Sms.Length; i++)
                Sms[i].Label = Sms[i].Text = "";
            for (int i = 0; i < VoiceMsg.Length; i++)
                VoiceMsg[i].Label = "";
            for (int i = 0; i < EventAction.Length; i++)
            {
                // Four voice slots for each event, written to the image as 4 raw bytes.
                EventAction[i].VoiceMsg = new byte[4];
                EventAction[i].CIDeventCode = EventAction[i].SIAactEventCode = EventAction[i].SIArestEventCode = "";
            }
            for (int i = 0; i < TerminalBlockIO.Length; i++)
                TerminalBlockIO[i].Config.thresholds = new ushort[] { 2781, 32767, 62754 };
            for (int i = 0; i < User.Length; i++)
                User[i].Username = User[i].Password = User[i].Pin_Panel = User[i].LVLUSER = User[i].RQP = "";
        }
    }
}
