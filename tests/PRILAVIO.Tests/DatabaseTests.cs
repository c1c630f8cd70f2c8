/*
 * Tests Database against an Access file made new at the start of the run. It covers saving,
 * reloading, replacing and deleting a programming, the encrypted user table, the program settings,
 * and backup and compaction through AccessUtility. Every class in the "Database" collection shares
 * the one DatabaseNuovo fixture, so these tests run one after another on the same file and must
 * leave the settings they change as they found them. Compilata fills fields at their limits and
 * with special characters, so a field stored too narrow or quoted wrongly would read back
 * different.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    /// <summary>
    /// A fresh database, made as the program makes it at its start.
    /// </summary>
    public class DatabaseNuovo
    {
        public DatabaseNuovo()
        {
            // Deleting the file first means the first UpdateDatabase pass starts with no database,
            // and the second pass runs against one already at DbVersion.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "Data", "DB.mdb"));
            for (int volta = 0; volta < 2; volta++)
                Esegui(conn => Database.UpdateDatabase(Brasatec_General.DbVersion, conn));
        }

        public static void Esegui(Action<OleDbConnection> azione)
        {
            OleDbConnection conn = new OleDbConnection();
            // A connection that fails to open fails the fixture or test; otherwise the action gets
            // an open connection, which is closed after it returns.
            Assert.True(Database.ApriChiudiConnessione(ref conn, "", "", Brasatec_General.PathDataDB(), true));
            azione(conn);
            conn.Close();
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseNuovo> { }

    [Collection("Database")]
    public class DatabaseTests
    {
        private static Brasatec_Struct Compilata()
        {
            Brasatec_Struct s = new Brasatec_Struct();
            s.Soluzione.NUM_SOLUZIONE = "001";
            // The apostrophe in the description must survive the round trip unchanged.
            s.Soluzione.DESCRIZIONE = "Banca d'Italia";
            s.Soluzione.NOTE = "note";
            // uint and ushort maxima, a negative offset, bit 31 in the mask and 0x00/0xFF sample
            // bytes would each read back wrong if a column were narrower or signed differently.
            s.Header.SerialNumber = 4294967295;
            s.Header.Pin = new string[] { "111111", "122222", "201230" };
            s.Header.CommChannels.GSM = 1;
            s.Options.DelayMissingPSTN = 300;
            s.Options.MainsFaultDelay = 600;
            s.Options.PSTNprefix = "0";
            s.Options.Flags.VoiceAfterDial = 1;
            s.Options.DaylightSavingItem[3].DateTime = 1774746000;
            s.Options.DaylightSavingItem[3].Offset = -3600;
            s.Gprs.APN_Name = "apn";
            s.Gsm.VolumeIn = 5;
            s.CreditCheck.Option = 255;
            s.CreditCheck.CreditThreshold = 10;
            s.CreditCheck.Param[0].RequestNumber = "404";
            s.CreditCheck.Param[0].AnswerMessage = "credito";
            s.CreditCheck.Param[0].Flags.RequestSms = 1;
            s.Contact[31].Label = "Vigilanza";
            s.Contact[31].Type = 11;
            s.Contact[31].Number = "0612345";
            s.Contact[31].IP = 0x0100007F;
            s.Contact[31].Port = 65535;
            s.Contact[31].Key = "chiave";
            s.Contact[31].SupervisionPeriod = 0xFFFFFFFF;
            s.Contact[31].SIA_Flags.SIA_IP2RX = 128;
            s.Sms[5].Label = "Allarme";
            s.Sms[5].Text = "Intrusione";
            s.VoiceMsg[7].Label = "Messaggio";
            s.VoiceMsg[7].Samples = new byte[] { 0x00, 0x0A, 0xFF, 0x31 };
            s.VoiceMsg[7].Start = 1000;
            s.VoiceMsg[7].End = 1004;
            s.TerminalBlockIO[6].Config.thresholds = new ushort[] { 2781, 30000, 62754 };
            s.TerminalBlockIO[6].Config.attribs.pullup = 1;
            s.TerminalBlockIO[6].MaskInFunct.rearm = 1;
            s.EventAction[4].Event = 65535;
            s.EventAction[4].VoiceMsg = new byte[] { 1, 2, 255, 255 };
            s.EventAction[4].MaskContacts = 0x80000001;
            s.EventAction[4].CIDeventCode = "130";
            return s;
        }

        private static Brasatec_Struct Carica(int id)
        {
            Brasatec_Struct s = new Brasatec_Struct();
            // Only the ID is set; LoadProgrammazione fills in the rest from the database.
            s.Soluzione.ID_SOLUZIONE = id;
            Database.LoadProgrammazione(ref s, new globaldatatype());
            return s;
        }

        private static DataRow[] Elenco()
        {
            return Database.LoadSOLUZIONI_SMALL(new Brasatec_Struct()).Tables[0].Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void Soluzione_SalvaRicaricaSostituisceElimina()
        {
            Brasatec_Struct s = Compilata();
            Assert.True(Database.SaveProgrammazione(ref s, new globaldatatype()));
            int id = s.Soluzione.ID_SOLUZIONE;
            // Saving a new programming writes its new ID back into the struct.
            Assert.NotEqual(-1, id);

            Brasatec_Struct r = Carica(id);
            Assert.Equal("Banca d'Italia", r.Soluzione.DESCRIZIONE);
            Assert.Equal(4294967295u, r.Header.SerialNumber);
            Assert.Equal("201230", r.Header.Pin[2]);
            Assert.Equal(1, r.Header.CommChannels.GSM);
            Assert.Equal(300, r.Options.DelayMissingPSTN);
            Assert.Equal(600, r.Options.MainsFaultDelay);
            Assert.Equal(1, r.Options.Flags.VoiceAfterDial);
            Assert.Equal(1774746000u, r.Options.DaylightSavingItem[3].DateTime);
            Assert.Equal(-3600, r.Options.DaylightSavingItem[3].Offset);
            Assert.Equal("apn", r.Gprs.APN_Name);
            Assert.Equal(5, r.Gsm.VolumeIn);
            Assert.Equal(255, r.CreditCheck.Option);
            Assert.Equal(10, r.CreditCheck.CreditThreshold);
            Assert.Equal("404", r.CreditCheck.Param[0].RequestNumber);
            Assert.Equal("credito", r.CreditCheck.Param[0].AnswerMessage);
            Assert.Equal(1, r.CreditCheck.Param[0].Flags.RequestSms);
            Assert.Equal("Vigilanza", r.Contact[31].Label);
            Assert.Equal(11, r.Contact[31].Type);
            Assert.Equal("0612345", r.Contact[31].Number);
            Assert.Equal(0x0100007Fu, r.Contact[31].IP);
            Assert.Equal(65535, r.Contact[31].Port);
            Assert.Equal("chiave", r.Contact[31].Key);
            Assert.Equal(0xFFFFFFFFu, r.Contact[31].SupervisionPeriod);
            Assert.Equal(128, r.Contact[31].SIA_Flags.SIA_IP2RX);
            Assert.Equal("Intrusione", r.Sms[5].Text);
            Assert.Equal("Messaggio", r.VoiceMsg[7].Label);
            Assert.Equal(new byte[] { 0x00, 0x0A, 0xFF, 0x31 }, r.VoiceMsg[7].Samples);
            Assert.Equal(1004u, r.VoiceMsg[7].End);
            // A voice message that was never given samples loads with null Samples.
            Assert.Null(r.VoiceMsg[8].Samples);
            Assert.Equal(new ushort[] { 2781, 30000, 62754 }, r.TerminalBlockIO[6].Config.thresholds);
            Assert.Equal(1, r.TerminalBlockIO[6].Config.attribs.pullup);
            Assert.Equal(1, r.TerminalBlockIO[6].MaskInFunct.rearm);
            Assert.Equal(65535, r.EventAction[4].Event);
            Assert.Equal(new byte[] { 1, 2, 255, 255 }, r.EventAction[4].VoiceMsg);
            Assert.Equal(0x80000001u, r.EventAction[4].MaskContacts);
            Assert.Equal("130", r.EventAction[4].CIDeventCode);

            r.Soluzione.DESCRIZIONE = "Seconda";
            r.Sms[5].Text = "";
            Assert.True(Database.SaveProgrammazione(ref r, new globaldatatype()));
            // Saving a loaded programming keeps its ID and replaces its row, so the list holds a
            // single entry for it, with the new description.
            Assert.Equal(id, r.Soluzione.ID_SOLUZIONE);
            Assert.Single(Elenco(), dr => Convert.ToInt32(dr["ID_SOLUZIONE"]) == id && dr["DESCRIZIONE"].ToString() == "Seconda");
            // An emptied text is stored as empty, not left with its old value.
            Assert.Equal("", Carica(id).Sms[5].Text);

            Database.EliminaProgrammazione(ref r, id);
            Assert.DoesNotContain(Elenco(), dr => Convert.ToInt32(dr["ID_SOLUZIONE"]) == id);
            // After deletion a load finds nothing, so the contact keeps the empty label of a new
            // struct.
            Assert.Equal("", Carica(id).Contact[31].Label);
        }

        [Fact]
        public void UtenteIniziale_SiDecifraConIlSuoPrefisso()
        {
            // The admin user that a new database starts with has IDUSER 2.
            DataRow dr = Database.CaricaDatasetUtente("admin").Tables[0].Rows[0];
            Assert.Equal(2, Convert.ToInt32(dr["IDUSER"]));
            // Stored secrets are encrypted with the user's ID in three digits in front: ID 2 puts
            // "002" before "admin".
            Assert.Equal("002admin", BRASATEC_Function.DecryptString(dr["PWD"].ToString()));
            Assert.Equal("002AM", BRASATEC_Function.DecryptString(dr["LVLUSER"].ToString()));
            Assert.Equal(0, Database.CaricaDatasetUtente("nessuno").Tables[0].Rows.Count);
        }

        [Fact]
        public void Utente_InserisciModificaEliminaCifrato()
        {
            Assert.True(Database.InserisciUtente("mario", "segreta", "US", "1234"));
            DataRow dr = Database.CaricaDatasetUtente("mario").Tables[0].Rows[0];
            int id = Convert.ToInt32(dr["IDUSER"]);
            // With an id of 7, for example, the password decrypts to "007segreta", and PIN_PANEL
            // carries the same prefix.
            Assert.Equal(id.ToString("000") + "segreta", BRASATEC_Function.DecryptString(dr["PWD"].ToString()));
            Assert.Equal(id.ToString("000") + "1234", BRASATEC_Function.DecryptString(dr["PIN_PANEL"].ToString()));
            // UpdateUtente encrypts the new password and level under the same ID prefix.
            Assert.True(Database.UpdateUtente("mario", "nuova", "AM", id));
            dr = Database.CaricaDatasetUtente("mario").Tables[0].Rows[0];
            Assert.Equal(id.ToString("000") + "nuova", BRASATEC_Function.DecryptString(dr["PWD"].ToString()));
            Assert.Equal(id.ToString("000") + "AM", BRASATEC_Function.DecryptString(dr["LVLUSER"].ToString()));
            Assert.True(Database.EliminaUtente("mario", id));
            Assert.Equal(0, Database.CaricaDatasetUtente("mario").Tables[0].Rows.Count);
        }

        [Fact]
        public void Impostazioni_LinguaUltimoUtenteERicordaPassword()
        {
            DatabaseNuovo.Esegui(conn =>
            {
                int utente = 0;
                Assert.True(Database.LoadLSTL(ref utente, conn));
                // A new database holds no last user, which reads as -1.
                Assert.Equal(-1, utente);
                Assert.True(Database.UpdateLanguage("it.str", conn));
                Assert.True(Database.UpdateLSTL(2, conn));
                Assert.True(Database.UpdateUSER_RQP("1", 2, conn));
                string lingua = "";
                Assert.True(Database.LoadLanguage(ref lingua, conn));
                Assert.Equal("it.str", lingua);
                Assert.True(Database.LoadLSTL(ref utente, conn));
                Assert.Equal(2, utente);
                // Restores -1 so that the shared database is left with no last user.
                Assert.True(Database.UpdateLSTL(-1, conn));
            });
            DataRow dr = Database.CaricaDatasetUtente("admin").Tables[0].Rows[0];
            // UpdateUSER_RQP stored "1" for user 2 under that user's prefix, hence "0021".
            Assert.Equal("0021", BRASATEC_Function.DecryptString(dr["RQP"].ToString()));
        }

        [Fact]
        public void Backup_CopiaCompattaERifiutaUnFileMancante()
        {
            Brasatec_Struct s = Compilata();
            // 200000 bytes of samples make the file large enough for compaction to show a clear
            // drop in size.
            s.VoiceMsg[7].Samples = new byte[200000];
            Assert.True(Database.SaveProgrammazione(ref s, new globaldatatype()));
            string copia = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bdk");
            // The program's own path has '\' separators, which only Windows reads.
            string db = Brasatec_General.PathDataDB().Replace('\\', '/');
            AccessUtility a = new AccessUtility();
            a.Backup(db, copia);
            // Deleting from the live database after the backup leaves this solution only in the
            // copy.
            Database.EliminaProgrammazione(ref s, s.Soluzione.ID_SOLUZIONE);
            OleDbConnection conn = new OleDbConnection();
            Assert.True(Database.ApriChiudiConnessione(ref conn, "", "", copia, true));
            // Emptying the voice-message table in the copy frees space that only Compact gives
            // back.
            new OleDbCommand("DELETE FROM [DIALERVOICEMSG]", conn).ExecuteNonQuery();
            conn.Close();
            long prima = new FileInfo(copia).Length;

            a.Compact(copia);
            // Compaction must give back more than 150000 of the 200000 freed bytes.
            Assert.True(new FileInfo(copia).Length < prima - 150000);
            Assert.True(Database.ApriChiudiConnessione(ref conn, "", "", copia, true));
            DataSet ds = new DataSet();
            new OleDbDataAdapter("SELECT [DESCRIZIONE] FROM [SOLUZIONI]", conn).Fill(ds);
            conn.Close();
            // The compacted copy must still open and hold the solution saved before the backup.
            Assert.Contains(ds.Tables[0].Rows.Cast<DataRow>(), dr => dr["DESCRIZIONE"].ToString() == "Banca d'Italia");

            // A missing source must throw exactly Exception, since Assert.Throws matches the exact
            // type, with this text as its message.
            Exception ex = Assert.Throws<Exception>(() => a.Backup(copia + ".manca", copia));
            Assert.Equal("TheDBFileDoesNotExist", ex.Message);
        }
    }
}
