/*
 * Scans the directories listed in the rootPath setting for files that are not yet in the
 * sent-files log and have stopped changing. It then picks the files whose name or folder fits the
 * rules of the routine chosen in configuration and uploads them through a SOAP client, either as
 * they are or after rewriting. CheckFromFiles drives each pass: it loads the log once, asks
 * CheckSentFiles about each file, and then either copies a chosen file to tempPath for SendFile or
 * hands it to a rewriting method, which writes a reduced or partly encrypted copy and calls
 * SendFile itself. SendFile looks up the upload key by setting name and uploads the bytes. On a
 * zero result it records the original path through AddToSentFiles and may delete both the temp
 * copy and the source. The XML log named by sentFiles is the only state kept between passes, so a
 * file whose upload fails stays unlogged and is tried again on the next pass.
 */
using TelraNix.Helpers;
using TelraNix.Fenlefen;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace TelraNix
{
    /// <summary>
    /// Apart from the single AES instance used by the encrypting methods, the class keeps no state
    /// between calls. The sent-files log is read from disk at the start of each pass, and it is
    /// reread and rewritten on every log entry.
    /// </summary>
    class GetData
    {
        /// <summary>
        /// Runs one full pass and returns 0 when every listed directory has been walked, or -1 when
        /// an exception escapes. An escaping exception can come from a missing setting, an
        /// unreadable directory, a failed copy or a name test. It stops the pass at the current
        /// file, so the remaining files wait for the next call. Exceptions raised inside SendFile
        /// and the rewriting methods are caught and logged there, so they do not stop the pass.
        /// </summary>
        public int CheckFromFiles()
        {
            try
            {
                // The log is loaded once per pass. Entries that AddToSentFiles writes during this
                // pass are not added to this table and only take effect when the next pass reloads
                // the file. If loading fails the table is null. Every CheckSentFiles call then
                // ends in its catch and reports the file as sent, so nothing is uploaded in that
                // pass.
                DataTable LoggedFiles = LoadSentFiles();

                // rootPath holds one or more directories separated by '|', for example dirA|dirB.
                // If the setting is missing, Split is called on null and the pass returns -1
                // before any file is looked at. Routines 1000 and 1148 read this same list again
                // and use the position of a directory in it to pick a pattern or a key.
                string[] paths = ConfigurationManager.AppSettings["rootPath"].Split('|');
                for (int i = 0; i < paths.Length; i++)
                {
                    DirectoryInfo directory = new DirectoryInfo(paths[i]);
                    // Only the top level of each directory is listed; subdirectories are not
                    // searched. On Windows the *.* pattern also matches names without an
                    // extension, so every file in the folder is considered.
                    FileInfo[] files = directory.GetFiles("*.*");

                    foreach (var file in files)
                    {
                        // Files whose full path and last write time are already logged are
                        // skipped. CheckSentFiles also accepts a logged time one hour earlier or
                        // later, so a one-hour shift in the reported time does not cause a second
                        // upload.
                        if (!CheckSentFiles(LoggedFiles, file))
                        {
                            string minutesSetting = ConfigurationManager.AppSettings["minutesFiles"];
                            // This is the stability window in minutes, and it defaults to 1 when
                            // the setting is absent. The setting is read again for each unlogged
                            // file, and a value that is not a number makes int.Parse throw, which
                            // ends the pass.
                            int minuteOverride = minutesSetting != null ? int.Parse(minutesSetting) : 1;
                            // Only files left unchanged for longer than the window are taken, so a
                            // file that is still being written waits for a later pass. For
                            // example, with minutesFiles set to 5, a file last written 3 minutes
                            // ago is skipped now and picked up once more than 5 minutes have
                            // passed. Both sides of the comparison use local time.
                            if (DateTime.Now.Subtract(file.LastWriteTime).TotalMinutes > minuteOverride)
                            {
                                // tempPath is joined directly to the file name with no separator
                                // added, so the setting must end with a directory separator. The
                                // copy made at this path is what SendFile uploads for plain sends.
                                // Each File.Copy below passes true, so it overwrites an earlier
                                // copy of the same name.
                                string path = ConfigurationManager.AppSettings["tempPath"] + file.Name;
                                // The routine number chooses exactly one rule set in the switch.
                                // It is parsed once for each unlogged, stable file, and a missing
                                // or non-numeric setting ends the pass. A number with no matching
                                // case falls to default, so the file is neither sent nor logged
                                // and is looked at again on every pass.
                                int routine = int.Parse(ConfigurationManager.AppSettings["routine"]);
                                // Each case either copies a file to tempPath and uploads it as it
                                // is, or passes it to a rewriting method that writes and uploads
                                // its own output. The fourth argument to SendFile is the name of
                                // an appSettings entry that holds the upload key, not the key
                                // itself. string.Empty selects the entry named key, so passing
                                // "key" reads that same entry.
                                switch (routine)
                                {
                                    // Routine 3 uploads every stable, unlogged file with the
                                    // default key and applies no name test.
                                    case 3:
                                        File.Copy(file.FullName, path, true);
                                        SendFile(file.Name, file.FullName, path, string.Empty);
                                        break;
                                    case 5: //Case for ECLAS files
                                        // The first two lowercased letters choose the handling. su
                                        // files are reduced to encrypted payment lines, lb files
                                        // are filtered down to a few record types, and fs files
                                        // are rewritten with parts of some records encrypted. A
                                        // file with any other prefix is neither sent nor logged,
                                        // so it is looked at again on later passes.
                                        switch (file.Name.ToLower().Substring(0, 2))
                                        {
                                            case "su":
                                                EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                                break;
                                            case "lb":
                                                CleanAndSendLBFile(file.Name, file.FullName);
                                                break;
                                            case "fs":
                                                EncryptCleanAndSendFSFile(file.Name, file.FullName);
                                                break;
                                        }
                                        break;
                                    case 6: //Case for ECLAS (Räddningstjänsten) files
                                        // The test compares the first three lowercased characters,
                                        // so EZR_1.txt and ezr1.dat both match and are uploaded
                                        // with the default key.
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 7: //Case for Visma Proceedo files
                                        // Only names starting with pgu, in any case, are taken.
                                        // Other files in the folder stay unlogged and are tested
                                        // again on each pass.
                                        if (file.Name.ToLower().Substring(0, 3) == "pgu")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    // Routine 8 maps each three-character prefix to its own key
                                    // setting. The prefixes all differ, so at most one of these
                                    // independent tests matches a given file. For example,
                                    // 02_x.txt is sent with the key02 setting, gp_x.txt with the
                                    // default key and 10_x.txt with key10.
                                    case 8: //Case for Monitor files
                                        if (file.Name.ToLower().Substring(0, 3) == "gp_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Gironummer i Monitor
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "02_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key02");//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "sp_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keySP");//Leverantörsreskon
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "cp_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyCP");//Kund rescon
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "lb_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyLB");//LB fil (lev, stb, refnr, belopp)
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "60_")//Debiteringsfiler
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key60");//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "01_")//Tidsmatchning
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key01");//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "80_")//Fakturaspecifikation
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key80");//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "10_")//Faktura
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key10");//Avier
                                        }
                                        break;
                                    case 10:
                                        // A name of seven or more characters that starts with
                                        // faktura, or a name that starts with bg-, is sent with
                                        // the default key. The length test keeps Substring(0, 7)
                                        // inside the name.
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "faktura")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "bg-")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    // Like routine 3, routine 28 uploads every stable, unlogged
                                    // file without looking at its name.
                                    case 28:
                                        File.Copy(file.FullName, path, true);
                                        SendFile(file.Name, file.FullName, path, string.Empty);
                                        break;
                                    case 30:
                                        // bg files are uploaded unchanged. A name starting with
                                        // sus goes to EncryptAndSendSUFile instead, which uploads
                                        // only the reformatted 30 records, not the original
                                        // content.
                                        if (file.Name.ToLower().Substring(0, 2) == "bg")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "sus")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                        }
                                        break;
                                    case 34:
                                        // bg, pg and in prefixes are handled the same way, as a
                                        // plain upload with the default key. Any other prefix
                                        // leaves the file untouched and unlogged.
                                        switch (file.Name.ToLower().Substring(0, 2))
                                        {
                                            case "bg":
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);
                                                break;
                                            case "pg":
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);
                                                break;
                                            case "in":
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);
                                                break;
                                        }
                                        break;
                                    case 36:
                                        // The first branch needs both a \fabo\ folder in the
                                        // lowercased path and a name starting with faktura, and it
                                        // uses key02. The else branch covers every other name
                                        // longer than four characters. Its inner else belongs to
                                        // the inner if, so the bg1 and fak tests are alternatives.
                                        // A file named Faktura_1.txt outside that folder therefore
                                        // still matches fak and is sent with the default key.
                                        if (file.FullName.ToLower().IndexOf(@"\fabo\") > -1 && file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "faktura")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key02"); //Faktura
                                        }
                                        else if (file.Name.Length > 4)
                                            if (file.Name.ToLower().Substring(0, 3) == "bg1")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                            }
                                            else if(file.Name.ToLower().Substring(0, 3) == "fak")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                            }

                                        // These three checks run independently of the branch
                                        // above. Each needs both its name prefix and its folder in
                                        // the lowercased path, and all three use the key01
                                        // setting. The length guards match the prefix lengths:
                                        // lbfavrab needs at least eight characters and the two
                                        // seven-letter prefixes need at least seven.
                                        if (file.Name.Length > 7 && file.Name.ToLower().Substring(0, 8) == "lbfavrab" && file.FullName.ToLower().IndexOf(@"\favrab\") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key01"); //LB fil
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "lbvivab" && file.FullName.ToLower().IndexOf(@"\vivab\") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key01"); //LB fil
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "lbvavab" && file.FullName.ToLower().IndexOf(@"\vavab\") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key01"); //LB fil
                                        }
                                        break;
                                    case 38:
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        break;
                                    case 39:
                                        // Names of at least seven characters starting with faktura
                                        // are sent with the default key. Shorter names are passed
                                        // over by the length guard before Substring runs.
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "faktura")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Faktura
                                        }
                                        break;
                                    case 40:
                                        // bg and pg names are two independent tests, and both
                                        // upload with the default key. Since the prefixes differ,
                                        // a file matches at most one of them.
                                        if (file.Name.ToLower().Substring(0, 2) == "bg")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 2) == "pg")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Faktura
                                        }
                                        break;
                                    case 45:
                                        // A length above 7 gives room for the six-character prefix
                                        // 101ls_. A name of exactly six or seven characters is
                                        // therefore not sent even when it has that prefix.
                                        if (file.Name.Length > 7 && file.Name.ToLower().Substring(0, 6) == "101ls_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 46:
                                        // cf files are passed to EncryptCleanAndSendFSFile, which
                                        // encrypts the text after the first 17 characters of
                                        // selected records. bg and pg files are uploaded unchanged
                                        // with the default key.
                                        switch (file.Name.ToLower().Substring(0, 2))
                                        {
                                            case "cf":
                                                EncryptCleanAndSendFSFile(file.Name, file.FullName); //Fristående krediter
                                                break;
                                            case "bg":
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                                break;
                                            case "pg":
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Faktura
                                                break;
                                        }
                                        break;
                                    case 47:
                                        if (file.Name.ToLower().Substring(0, 2) == "bg")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        if (file.Name.ToLower().Substring(0, 2) == "pg")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 54:
                                        // Only names of at least six characters that start with
                                        // bg.001 qualify; the path then decides the key. The
                                        // folder fragments are tried in order, and the first one
                                        // found in the lowercased full path wins. For example, a
                                        // bg.001 file whose path contains the second fragment is
                                        // sent with keymk. A path containing none of the fragments
                                        // is not sent and stays unlogged.
                                        if (file.Name.ToLower().Length >= 6)
                                            if (file.Name.ToLower().Substring(0, 6) == "bg.001")
                                            {
                                                if (file.FullName.ToLower().IndexOf(@"raindancelk") > -1)//Låne och krediär
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, string.Empty);
                                                }
                                                else if (file.FullName.ToLower().IndexOf(@"raindancemk") > -1)//Medlemmar och kunder
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keymk");
                                                }
                                                else if (file.FullName.ToLower().IndexOf(@"raindanceak\dfiles$\ut\utbet\bg") > -1)//Avier
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyak");
                                                }
                                                else if (file.FullName.ToLower().IndexOf(@"raindanceak\dfiles$\ut\320\utbet\bg") > -1)//Avier Vatten
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyab");
                                                }
                                                else if (file.FullName.ToLower().IndexOf(@"raindanceak\dfiles$\ut\330\utbet\bg") > -1)//Avier Avlopp
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyan");
                                                }
                                            }
                                        break;
                                    case 55:
                                        // The seven-character prefix be_bgi_ is tested only after
                                        // the length guard confirms the name has at least seven
                                        // characters. The upload uses the default key.
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "be_bgi_")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 58:
                                        // Each four-character prefix maps to its own key: bgfk to
                                        // the default key, bgbk to keybk, bgak to keyak and bgdk
                                        // to keydk. The guards skip names of three characters or
                                        // fewer before Substring(0, 4) runs.
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "bgfk")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "bgbk")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keybk");
                                        }
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "bgak")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyak");
                                        }
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "bgdk")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keydk");
                                        }
                                        break;
                                    case 59:
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 60:
                                        // Unlike routine 58, where bgdk uses keydk, routine 60
                                        // sends bgdk files with the default key.
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "bgdk")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Faktura
                                        }
                                        break;
                                    case 64:
                                        // Names starting with bet, in any case, are uploaded with
                                        // the default key.
                                        if (file.Name.ToLower().Substring(0, 3) == "bet")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 69: //EzRent för Räddningstjänsten
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        break;
                                    case 72: //EzRent för Räddningstjänsten
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        break;
                                    case 74:
                                        // su files are reduced by EncryptAndSendSUFile and lev
                                        // files are sent unchanged. The two tests are independent
                                        // but their prefixes differ, so a file takes only one
                                        // path.
                                        if (file.Name.ToLower().Substring(0, 2) == "su")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "lev")//Lev fil
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);
                                        }
                                        break;
                                    case 75:
                                        // Routine 75 maps prefixes to key settings. pg10a10 goes
                                        // to key10, the six bg3xa3x prefixes all go to key30, bg50
                                        // goes to key50, four bg8x prefixes go to key80 and
                                        // bgcdata.in goes to key90. The prefixes differ over their
                                        // compared lengths, so a file matches at most one test.
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "pg10a10")//Ekonomi Fakturor
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key10");
                                        }
                                        
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bg30a30")//Fel penning - Lärobinas avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key30");
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bg31a31")//Fel penning - Särskolan avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key30");
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bg32a32")//Fel penning - förskolans avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key30");
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bg33a33")//Fel penning - förskoleklassens avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key30");
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bg34a34")//Fel penning - Skola o fritids avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key30");
                                        }
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bg35a35")//Fel penning - skolbarnomsorgens avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key30");
                                        }
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "bg50")//Social avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key50");
                                        }
                                        // The four alternatives share the key80 setting and are
                                        // each compared with the same seven-character prefix. For
                                        // example, BG85A85_x.txt lowercases to bg85a85 and is sent
                                        // with key80.
                                        if (file.Name.Length > 6 && (file.Name.ToLower().Substring(0, 7) == "bg84a84" || file.Name.ToLower().Substring(0, 7) == "bg85a85" || file.Name.ToLower().Substring(0, 7) == "bg87a87" || file.Name.ToLower().Substring(0, 7) == "bg88a88"))//Vård o omsorgs avier
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key80");
                                        }
                                        // >= 10 is the exact length that Substring(0, 10) needs.
                                        // It is the same kind of guard as the > 6 tests written
                                        // before seven-character comparisons.
                                        if (file.Name.Length >= 10 && file.Name.ToLower().Substring(0, 10) == "bgcdata.in")//Lönefil
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key90");
                                        }
                                        break;
                                    case 77:
                                        // ext files go to EncryptAndSendSUFile2, which rewrites
                                        // the delimited file into four selected fields per line
                                        // and uploads that instead of the original.
                                        if (file.Name.ToLower().Substring(0, 3) == "ext")//Lev fil
                                        {
                                            EncryptAndSendSUFile2(file.Name, file.FullName);
                                        }
                                        break;
                                    case 79:
                                        // su files go to EncryptAndSendSUFileAB. It splits them
                                        // into encrypted lines for non-company records and a copy
                                        // of the rest, and uploads both files.
                                        if (file.Name.ToLower().Substring(0, 2) == "su")//Leverantörsreskontra
                                        {
                                            EncryptAndSendSUFileAB(file.Name, file.FullName, string.Empty);
                                        }
                                        break;
                                    case 80:
                                        // The outer length test allows the two- and
                                        // three-character prefix checks. pg1 files are uploaded
                                        // unchanged, and cf files are split by
                                        // EncryptAndSendSUFileAB. pe1ae1 and pe2ae2 files, which
                                        // need at least six characters, use the keyte setting.
                                        if (file.Name.Length > 2)
                                        {
                                            if (file.Name.ToLower().Substring(0, 3) == "pg1")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty); //Faktura
                                            }
                                            if (file.Name.ToLower().Substring(0, 2) == "cf")
                                            {
                                                EncryptAndSendSUFileAB(file.Name, file.FullName, string.Empty); //Observera, samma metod som för leverantörsreskontra, men ska vara frist. krediter
                                            }
                                            if (file.Name.Length > 5)
                                            {
                                                if (file.Name.ToLower().Substring(0, 6) == "pe1ae1" || file.Name.ToLower().Substring(0, 6) == "pe2ae2")
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyte"); //PGSE fil
                                                }
                                            }
                                        }
                                        break;
                                    case 82:
                                        // bg1 and pg1 are independent tests, and both use the
                                        // default key. Their prefixes differ, so one file triggers
                                        // at most one upload.
                                        if (file.Name.ToLower().Substring(0, 3) == "bg1")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 3) == "pg1")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Faktura
                                        }
                                        break;
                                    case 87:
                                        if (file.Name.ToLower().Substring(0, 3) == "pg1")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Faktura
                                        }
                                        break;
                                    case 88: //EzRent för Räddningstjänsten 
                                        // The four-character prefix ezrf accepts any name that
                                        // continues with further characters. Names beginning
                                        // ezrfp, ezrfo and ezrfb all match and are uploaded with
                                        // the default key.
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "ezrf") //Skickar ezrfp* och ezrfo*
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Faktura
                                        }
                                        break;
                                    case 90: //EzRent för Räddningstjänsten - nu med backup
                                        // This routine narrows the test to the five-character
                                        // prefix ezrfb. A name such as ezrfp1.txt, which routine
                                        // 88 would send, is ignored here.
                                        if (file.Name.Length > 4 && file.Name.ToLower().Substring(0, 5) == "ezrfb") //Skickar ezrfb*
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Faktura
                                        }
                                        break;
                                    case 93: //Faktura utbetalningar
                                        // The prefix check needs at least ten characters, so
                                        // fakturautb itself qualifies but a name such as
                                        // faktura.txt does not.
                                        if (file.Name.Length > 9 && file.Name.ToLower().Substring(0, 10) == "fakturautb")// hämtar bara fakturautb, gäller inte exportering från Viola
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Faktura
                                        }
                                        break;
                                    case 94: //EzRent för Räddningstjänsten
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        break;
                                    case 99:
                                        // Two groups of lbut files are told apart only by folder
                                        // fragments in the full path. The first group uses the
                                        // default key and the second uses keysk. The fragments
                                        // include drive and folder names, so moving these
                                        // directories changes which key is used, or whether the
                                        // file is sent at all.
                                        if (file.Name.ToLower().Length > 4)
                                        {
                                            if (file.Name.ToLower().Substring(0, 4) == "lbut")
                                            {
                                                if (file.FullName.ToLower().IndexOf(@"d:\raindance\ekeby\ut\lb-betalning") > -1 || file.FullName.ToLower().IndexOf(@"d:\raindance\elnät\ut\lb-betalning") > -1 || file.FullName.ToLower().IndexOf(@"d:\raindance\närsam\ut\lb-betalning") > -1 || file.FullName.ToLower().IndexOf(@"d:\raindance\energi\ut\lb-betalning") > -1 || file.FullName.ToLower().IndexOf(@"d:\raindance\energi_fastighet\ut\lb-betalning") > -1 || file.FullName.ToLower().IndexOf(@"d:\raindance\fjärrvärme\ut\lb-betalning") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, string.Empty);
                                                }
                                            }
                                            // && binds more tightly than ||, so each of the three
                                            // alternatives needs the lbut prefix together with its
                                            // own path fragment. The outer length test already
                                            // guarantees the name has more than four characters.
                                            if (file.Name.ToLower().Substring(0, 4) == "lbut" && file.FullName.ToLower().IndexOf(@"d:\raindance\lindvik\ut\lb-betalning") > -1
                                                 || file.Name.ToLower().Substring(0, 4) == "lbut" && file.FullName.ToLower().IndexOf(@"d:\raindance\stiftelsen granlunden\ut\lb-betalning") > -1
                                                 || file.Name.ToLower().Substring(0, 4) == "lbut" && file.FullName.ToLower().IndexOf(@"d:\raindance\lindvik\ut\lb-betalning_va") > -1
                                                 )
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keysk");
                                            }
                                        }
                                        break;
                                    case 100:
                                        if (file.Name.ToLower().Substring(0, 3) == "bg1")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        break;
                                    case 111:
                                        // ut0 may appear anywhere in the name, while the lb test
                                        // checks only the start. The two ifs are independent, so a
                                        // name that passes both is handled by each in turn, with
                                        // the default key and then key01.
                                        if (file.Name.ToLower().IndexOf("ut0") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier & fakturor
                                        }
                                        if(file.Name.ToLower().Substring(0,2) == "lb")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key01"); //LB fil
                                        }
                                        break;
                                    case 132:
                                        if (file.Name.ToLower().Length > 2)
                                        {
                                            // A name that contains the first literal is sent
                                            // whatever folder it is in. Otherwise the file needs
                                            // backup somewhere in its lowercased path and ezrfb in
                                            // its name. Both branches use the default key.
                                            if (file.Name.ToLower().Contains("almstads"))
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);
                                            }
                                            else if(file.FullName.ToLower().IndexOf("backup") > -1 && file.Name.ToLower().Contains("ezrfb"))
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);
                                            }
                                        }
                                        break;
                                    case 134:
                                        // The name must contain ezrfb somewhere, and the folder
                                        // fragment then decides the key: the default key for the
                                        // first fragment and keyev for the second. The two path
                                        // tests are independent ifs.
                                        if (file.Name.ToLower().Length > 4 && file.Name.ToLower().IndexOf("ezrfb") > -1)
                                        {
                                            if (file.FullName.ToLower().IndexOf(@"soergk") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                            }
                                            if (file.FullName.ToLower().IndexOf(@"vikenenergi") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyev");//Avier
                                            }
                                        }
                                        break;
                                    case 153:
                                        // Nested length tests keep each Substring in range. More
                                        // than 4 characters allows the five-character bg100 test,
                                        // more than 5 allows bg1ahk, and more than 9 allows
                                        // faktbg.001. For example, bg100.txt goes with keyhb,
                                        // faktbg.001 with keyhf and bg1ahk1.txt with the default
                                        // key.
                                        if (file.Name.ToLower().Length > 4)
                                        {
                                            if (file.Name.ToLower().Length > 5)
                                            {
                                                if (file.Name.ToLower().Substring(0, 6) == "bg1ahk")
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, string.Empty);//Avier vatten
                                                }
                                            }
                                            if (file.Name.ToLower().Substring(0, 5) == "bg100")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyhb"); //Avier hyra
                                            }
                                            if (file.Name.ToLower().Length > 9)
                                            {
                                                if (file.Name.ToLower().Substring(0, 10) == "faktbg.001")
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyhf"); //Faktura hyra
                                                }
                                            }
                                        }
                                        break;
                                    case 173: //Nyttorapportsflöde
                                        if (file.Name.ToLower().Length > 4)
                                            if (file.Name.ToLower().IndexOf(".txt") > -1)
                                            {
                                                // The queueFiles setting decides whether the file is
                                                // placed in a queue folder or uploaded directly.
                                                // When the setting is absent, the direct upload is
                                                // used. A value other than true or false, in any
                                                // case, makes bool.Parse throw, which ends the pass.
                                                if (System.Configuration.ConfigurationSettings.AppSettings["queueFiles"] != null) //Undantag för visma
                                                {
                                                    if (bool.Parse(System.Configuration.ConfigurationSettings.AppSettings["queueFiles"])) //Hanterar köfunktion för Visma
                                                    {
                                                        // The queue folder is a fixed subpath under
                                                        // tempPath, and this expression adds its own leading
                                                        // backslash before the subfolder names.
                                                        string queuePath = System.Configuration.ConfigurationSettings.AppSettings["tempPath"] + @"\Inyett\In"; //Köhanteraren tar över och hämtar en fil åt gången
                                                        // File.Copy without the overwrite flag throws when a
                                                        // file of that name is already in the queue folder.
                                                        // That ends the pass through the outer catch and
                                                        // leaves this file unlogged, so it is tried again
                                                        // later.
                                                        File.Copy(file.FullName, queuePath + "\\" + file.Name);
                                                        // Nothing is uploaded on this branch, so the file is
                                                        // logged here directly. Without this entry the same
                                                        // file would be copied into the queue folder again
                                                        // on every pass.
                                                        AddToSentFiles(file.FullName); //Lägg till i LoggedFiles
                                                    }
                                                    else  //Ingen logg/temp-fil
                                                    {
                                                        File.Copy(file.FullName, path, true);
                                                        SendFile(file.Name, file.FullName, path, string.Empty); //PGSE (Opay.txt)
                                                    }
                                                }
                                                else
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, string.Empty); //PGSE (Opay.txt)
                                                }
                                            }
                                        break;
                                    case 186:
                                        // The outer test admits names of at least six characters.
                                        // ezrfb files are uploaded unchanged. A name that starts
                                        // with sus and contains .eko is reduced by
                                        // EncryptAndSendSUFile and sent with keysu.
                                        if (file.Name.ToLower().Length > 5)
                                        {
                                            if (file.Name.ToLower().Substring(0, 5) == "ezrfb")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                            }
                                            if (file.Name.ToLower().Substring(0, 3) == "sus" && file.Name.ToLower().IndexOf(".eko") >-1)//Leverantörsreskontra (utan filtyp .txt)
                                            {
                                                EncryptAndSendSUFile(file.Name, file.FullName, "keysu");
                                            }
                                        }
                                        break;
                                    case 196:
                                        // Routine 196 maps each name prefix to its own key
                                        // setting, and each guard matches the length of its
                                        // prefix. For example, pg1aek_1.txt is sent with keykf and
                                        // pgapz.txt with keypz.
                                        if (file.Name.ToLower().Length > 5 && file.Name.ToLower().Substring(0, 6) == "pg1aek")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keykf");//Faktura Kf
                                        }
                                        if (file.Name.ToLower().Length > 5 && file.Name.ToLower().Substring(0, 6) == "pg7atf")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keytf");//Faktura Tf
                                        }
                                        if (file.Name.ToLower().Length > 4 && file.Name.ToLower().Substring(0, 5) == "pgapz")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keypz");//Faktura Pz
                                        }
                                        if (file.Name.ToLower().Length > 6 && file.Name.ToLower().Substring(0, 7) == "pgebaeb")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyeb");//Faktura Eb
                                        }
                                        // faktura100.sv, faktura110.sv and faktura200.sv are
                                        // thirteen-character prefixes, each with its own key:
                                        // keyee, keyel and keyko. The > 12 guards keep
                                        // Substring(0, 13) inside the name.
                                        if (file.Name.ToLower().Length > 12 && file.Name.ToLower().Substring(0, 13) == "faktura100.sv")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyee");//Faktura Ee
                                        }
                                        if (file.Name.ToLower().Length > 12 && file.Name.ToLower().Substring(0, 13) == "faktura110.sv")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyel");//Faktura El
                                        }
                                        if (file.Name.ToLower().Length > 12 && file.Name.ToLower().Substring(0, 13) == "faktura200.sv")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyko");//Faktura Ko
                                        }
                                        break;
                                    case 212:
                                        // The name needs more than seven characters and a bg-
                                        // prefix. The host fragment in the path then decides the
                                        // key: default, keyst or keyla. The three path tests are
                                        // independent ifs.
                                        if (file.Name.ToLower().Length > 7)
                                            if (file.Name.ToLower().Substring(0, 3) == "bg-")
                                            {
                                                if (file.FullName.ToLower().IndexOf(@"progapp03") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                                }
                                                if (file.FullName.ToLower().IndexOf(@"progapp05") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyst");//Avier
                                                }
                                                if (file.FullName.ToLower().IndexOf(@"progapp62") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyla");//Avier
                                                }
                                            }
                                        break;
                                    case 255:
                                        // Either an ezr or a gd prefix qualifies the name. The
                                        // folder fragment in the lowercased full path then picks
                                        // the default key, keymo or keyae.
                                        if (file.Name.ToLower().Length > 4)
                                            if (file.Name.ToLower().Substring(0, 3) == "ezr" || file.Name.ToLower().Substring(0, 2) == "gd")
                                            {
                                                if (file.FullName.ToLower().IndexOf(@"orsak") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                                }
                                                if (file.FullName.ToLower().IndexOf(@"morak") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keymo");//Avier
                                                }
                                                if (file.FullName.ToLower().IndexOf(@"aelenk") > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "keyae");//Avier
                                                }
                                            }
                                        break;
                                    case 239:
                                        // With more than nine characters, the ten-character prefix
                                        // tests are in range. bgcdata.in goes with the default
                                        // key. bgcdata.lb needs one of two server fragments in the
                                        // path, which pick keyva or keytv. An lb prefix together
                                        // with faktura in the path picks keyso.
                                        if (file.Name.ToLower().Length > 9)
                                        {
                                            if (file.Name.ToLower().Substring(0, 10) == "bgcdata.in")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Fakturor
                                            }
                                            if (file.Name.ToLower().Substring(0, 10) == "bgcdata.lb" && file.FullName.ToLower().IndexOf(@"komfile04") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyva");//LB fil
                                            }
                                            if (file.Name.ToLower().Substring(0, 10) == "bgcdata.lb" && file.FullName.ToLower().IndexOf(@"komfile03") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keytv");//LB fil
                                            }
                                            if (file.Name.ToLower().Substring(0, 2) == "lb" && file.FullName.ToLower().IndexOf(@"faktura") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyso");//LB fil FOR social
                                            }
                                        }
                                        break;
                                    case 243:
                                        // The else makes su take precedence. An ezr file is
                                        // uploaded unchanged only when it does not start with su,
                                        // which its prefix already ensures.
                                        if (file.Name.ToLower().Substring(0, 2) == "su")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, "keysu");
                                        }
                                        else if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Avier
                                        }
                                        break;
                                    case 293:
                                        // ezrfb files are uploaded unchanged. tr and su files both
                                        // go to EncryptAndSendSUFile with the default key, so
                                        // their uploads contain only the reformatted 30 records.
                                        if (file.Name.ToLower().Length > 5)
                                            if (file.Name.ToLower().Substring(0, 5) == "ezrfb")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty); //Avi
                                            }
                                        if (file.Name.ToLower().Length > 2)
                                        {
                                            if (file.Name.ToLower().Substring(0, 2) == "tr") //Leverantörsfaktura Import
                                            {
                                                EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                            }
                                        }
                                        if (file.Name.ToLower().Length > 2)
                                            if (file.Name.ToLower().Substring(0, 2) == "su") //Leverantörsfaktura Import
                                            {
                                                EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                            }
                                        break;
                                    case 366:
                                        // Apart from the pgah prefix, files are chosen by their
                                        // full lowercased name. abar.txt uses keyrh, salj.txt uses
                                        // keyaa and nat.txt uses keyae. Any other name is ignored.
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "pgah")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Faktura
                                        }
                                        if (file.Name.ToLower() == "abar.txt")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyrh"); //Avier
                                        }
                                        if (file.Name.ToLower() == "salj.txt")//Befintligt namn fran specen
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyaa"); //Avier FV
                                        }
                                        if (file.Name.ToLower() == "nat.txt")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyae"); //Avier
                                        }
                                        break;
                                    case 383:
                                        if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                        }
                                        if (file.Name.ToLower().Substring(0, 2) == "su")//Leverantörsreskontra
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, "keysu");
                                        }
                                        break;
                                    case 468:
                                        // The two patterns may appear anywhere in the lowercased
                                        // name, for example x_lrutbsk.in_2. Such files are
                                        // uploaded unchanged with the default key.
                                        if (file.Name.ToLower().Length > 9)
                                        {
                                            if (file.Name.ToLower().IndexOf("lrutbsk.in") > -1 || file.Name.ToLower().IndexOf("lrutbva.in") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);//Avier
                                            }
                                        }
                                        if(file.Name.ToLower().Length > 2)
                                        {
                                            if(file.Name.ToLower().Substring(0,2) == "su")
                                            {
                                                // Passing true for wwt makes EncryptAndSendSUFile
                                                // take the payment date from the 05 records inside
                                                // the file instead of from fixed positions on the
                                                // first line.
                                                EncryptAndSendSUFile(file.Name, file.FullName, "keysu", true);
                                            }
                                        }
                                        break;
                                    case 473:
                                        // The folder on a fixed network share decides the key,
                                        // keyVE or keyVV. The true argument gives each upload a
                                        // unique name by appending a GUID.
                                        if (file.FullName.ToLower().IndexOf(@"\\fileserver1.example\ledpriv$\bankfiler\dalby energi ek.för") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyVE", true); //Avier
                                        }
                                        if(file.FullName.ToLower().IndexOf(@"\\fileserver1.example\ledpriv$\bankfiler\dalby värme ab") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keyVV", true); //Avier
                                        }
                                        break;
                                    case 506:
                                        // As in routine 243, su takes precedence through the else
                                        // and uses keysu. ezr files go out unchanged with the
                                        // default key.
                                        if (file.Name.ToLower().Substring(0, 2) == "su")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, "keysu");
                                        }
                                        else if (file.Name.ToLower().Substring(0, 3) == "ezr")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty); //Avier
                                        }
                                        break;
                                    case 516:
                                        // Only su files are handled, and they go to
                                        // EncryptAndSendSUFile with the default key. Any other
                                        // file stays unlogged.
                                        if (file.Name.ToLower().Substring(0, 2) == "su")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                        }
                                        break;
                                    case 517:
                                        // cf files go to EncryptAndSendSUFileAndCP with the keysu
                                        // setting, which uploads two derived files. bg and pg
                                        // files are uploaded unchanged with the default key.
                                        if(file.Name.ToLower().Length > 2)
                                        {
                                            if(file.Name.ToLower().Substring(0,2) == "cf")
                                            {
                                                EncryptAndSendSUFileAndCP(file.Name, file.FullName, "keysu");
                                            }
                                            if(file.Name.ToLower().Substring(0, 2) == "bg")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty); //Avier
                                            }
                                            if (file.Name.ToLower().Substring(0, 2) == "pg")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty); //Avier
                                            }
                                        }
                                        break;
                                    case 531:
                                        if (file.Name.ToLower().Substring(0, 2) == "su")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                        }
                                        break;
                                    case 544:
                                        if (file.Name.ToLower().Substring(0, 2) == "su")
                                        {
                                            EncryptAndSendSUFile(file.Name, file.FullName, string.Empty);
                                        }
                                        break;
                                    case 550:
                                        // lb files are parsed by EncryptAndSendBGFile, which
                                        // uploads one line per payment with the giro value
                                        // encrypted.
                                        if (file.Name.ToLower().Substring(0, 2) == "lb")
                                        {
                                            EncryptAndSendBGFile(file.Name, file.FullName, string.Empty);
                                        }
                                        break;
                                    case 614:
                                        // Names of at least seven characters starting with bgcdata
                                        // are uploaded with the default key. A GUID is appended to
                                        // the uploaded name, so repeated uploads of the same name
                                        // stay distinct.
                                        if(file.Name.Length > 6 && file.Name.ToLower().Substring(0,7) == "bgcdata")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty, true); //Avier
                                        }
                                        break;
                                    case 624:
                                        if(file.Name.Length > 6 && file.Name.ToLower().Substring(0,7) == "bgcdata")
                                        {
                                            // A path containing sbvt uses keysbvt. Every other
                                            // bgcdata file uses "key", which reads the same
                                            // setting as the default key. Both branches append a
                                            // GUID to the uploaded name.
                                            if(file.FullName.ToLower().IndexOf("sbvt") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keysbvt", true); //LB fil
                                            } else
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key", true); //LB fil
                                            }
                                        }
                                        break;
                                    case 625:
                                        // The chain is tested in order: sk_, then 200, 210, 220 or
                                        // 230, then levbet_, then ga_. Each picks its own key
                                        // setting. The levbet_ branch adds its own length test,
                                        // because the outer guard only ensures three characters.
                                        if (file.Name.ToLower().Length > 2)
                                        {
                                            if(file.Name.ToLower().Substring(0,3) =="sk_")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key"); //LB fil
                                            }
                                            else if(file.Name.ToLower().Substring(0,3) =="200" || file.Name.ToLower().Substring(0, 3) == "210" || file.Name.ToLower().Substring(0, 3) == "220" || file.Name.ToLower().Substring(0, 3) == "230")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyse"); //LB fil
                                            }
                                            else if(file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "levbet_")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keysh"); //LB fil
                                            }
                                            else if(file.Name.ToLower().Substring(0,3) == "ga_")
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyga"); //LB fil
                                            }
                                        }
                                        break;
                                    case 638:
                                        // Routine 638 uploads every stable, unlogged file. Because
                                        // of the true argument, each upload gets a GUID suffix.
                                        File.Copy(file.FullName, path, true);
                                        SendFile(file.Name, file.FullName, path, "key", true); //Avier
                                        break;
                                    case 711:
                                        // The three path fragments come from configuration and are
                                        // lowercased to match the lowercased full path. A missing
                                        // setting makes ToLower throw, which ends the pass. The
                                        // first fragment found wins, so a path containing both
                                        // pathPart1 and pathPart2 is sent with key1.
                                        string pathPart1 = ConfigurationSettings.AppSettings["pathPart1"].ToLower();
                                        string pathPart2 = ConfigurationSettings.AppSettings["pathPart2"].ToLower();
                                        string pathPart3 = ConfigurationSettings.AppSettings["pathPart3"].ToLower();

                                        if (file.FullName.ToLower().IndexOf(pathPart1) > -1) 
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key1", true);
                                        }
                                        else if (file.FullName.ToLower().IndexOf(pathPart2) > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key2", true);
                                        }
                                        else if (file.FullName.ToLower().IndexOf(pathPart3) > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key3", true);
                                        }
                                        
                                        break;
                                    case 713:
                                        // The fakt prefix admits the file. A fixed share path then
                                        // decides between "key", which is the default setting, and
                                        // keyth. Both branches append a GUID to the uploaded name.
                                        if (file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "fakt")
                                        {
                                            if (file.FullName.ToLower().IndexOf(@"\\fileserver2.example\vol1\summarum\0pgbg\tbab".ToLower()) > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key", true);//Faktura - avier
                                            }
                                            else
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyth", true);//Faktura
                                            }
                                        }
                                        break;
                                    case 764:
                                        // This matches routine 614: bgcdata names, the default key
                                        // and a GUID suffix.
                                        if(file.Name.Length > 6 && file.Name.ToLower().Substring(0,7) == "bgcdata")
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, string.Empty, true); //Avier
                                        }
                                        break;
                                    case 781:
                                        // Names starting with sep are taken. A fixed share folder
                                        // in the path selects keyna, and every other location uses
                                        // the default setting. Both branches append a GUID.
                                        if (file.Name.ToLower().Substring(0,3) == "sep")
                                        {
                                            if(file.FullName.ToLower().IndexOf(@"\\fileserver3.example\common\116common\ekonomi\bank\girolink".ToLower()) > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keyna", true);
                                            } else
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key", true);
                                            }
                                        }
                                        break;
                                    case 801:
                                        // && binds more tightly than ||, so the test reads as (at
                                        // least seven characters and bgcdata) or (at least four
                                        // characters and sepa). The folder then picks keykm or the
                                        // default key. A qualifying name in neither folder is not
                                        // sent.
                                        if (file.Name.Length > 6 && file.Name.ToLower().Substring(0, 7) == "bgcdata" || file.Name.Length > 3 && file.Name.ToLower().Substring(0, 4) == "sepa") //Sepaxml
                                        {
                                            if(file.FullName.ToLower().IndexOf(@"\\fileserver4.example\monwin\betalningar\seb\monbet".ToLower()) > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "keykm");
                                            } else if (file.FullName.ToLower().IndexOf(@"\\fileserver5.example\data\sve\ekonomi\seb\monbet".ToLower()) > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key");
                                            }
                                            
                                        }
                                        break;
                                    case 895:
                                        // No name test is applied here. The numbered folder under
                                        // either of two share paths picks the key: default, keybs
                                        // or keybh. The first matching pair wins.
                                        if(file.FullName.ToLower().IndexOf(@"fileserver6.example\bglbf\005") > -1 || file.FullName.ToLower().IndexOf(@"fileserver6.example\bglbl\005") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key");
                                        }
                                        else if(file.FullName.ToLower().IndexOf(@"fileserver6.example\bglbf\010") > -1 || file.FullName.ToLower().IndexOf(@"fileserver6.example\bglbl\010") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keybs");
                                        }
                                        else if (file.FullName.ToLower().IndexOf(@"fileserver6.example\bglbf\050") > -1 || file.FullName.ToLower().IndexOf(@"fileserver6.example\bglbl\050") > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "keybh");
                                        }
                                        break;
                                    case 998:
                                        {
                                            // Routines 998 to 1148 use one wildcard scheme, read
                                            // from '|'-separated patterns in configuration. If the
                                            // pattern setting is missing, Split is called on null,
                                            // which ends the pass.
                                            bool foundPattern = false;
                                            string[] patterns = ConfigurationSettings.AppSettings["pattern"].Split('|');
                                            foreach (string patt in patterns)
                                            {
                                                // A pattern with * at both ends matches anywhere in
                                                // the name, * at the end only a prefix, * at the
                                                // start only a suffix, and no * the exact name. Case
                                                // is ignored and every * is removed, including any
                                                // in the middle. For example, BG*|*.xml matches
                                                // bg123.txt and report.XML but not a.xmlx.
                                                if (patt.EndsWith("*") && patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().IndexOf(patt.ToLower().Replace("*", "")) > -1)
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.EndsWith("*"))
                                                {
                                                    if (file.Name.ToLower().StartsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().EndsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else
                                                {
                                                    if (file.Name.ToLower() == patt.ToLower())
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                            }
                                            // Every pattern is tested even after a match, and the
                                            // flag only records that at least one matched. Routine
                                            // 998 differs from 999 only in passing true, so its
                                            // uploads get a GUID suffix.
                                            if (foundPattern)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty, true);
                                            }
                                            break;
                                        }
                                    case 999:
                                        {
                                            // The matching is the same as in routine 998, but here
                                            // the file is uploaded under its own name with the
                                            // default key.
                                            bool foundPattern = false;
                                            string[] patterns = ConfigurationSettings.AppSettings["pattern"].Split('|');
                                            foreach (string patt in patterns)
                                            {
                                                if (patt.EndsWith("*") && patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().IndexOf(patt.ToLower().Replace("*", "")) > -1)
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.EndsWith("*"))
                                                {
                                                    if (file.Name.ToLower().StartsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().EndsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else
                                                {
                                                    if (file.Name.ToLower() == patt.ToLower())
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                            }
                                            if (foundPattern)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, string.Empty);
                                            }
                                            break;
                                        }
                                    case 1000:
                                        {
                                            bool foundPattern = false;
                                            // The list is read again so the file can be linked to
                                            // the directory it came from. That directory's
                                            // position decides both which pattern setting applies
                                            // and which key is used.
                                            string[] roots = ConfigurationManager.AppSettings["rootPath"].Split('|');
                                            int rootCounter = 0;
                                            foreach(string root in roots)
                                            {
                                                // Contains is case-sensitive here, unlike the
                                                // lowercased path tests elsewhere, and the first
                                                // root found in the path wins. With rootPath
                                                // C:\a|C:\ab, a file under C:\ab\ also contains C:\a
                                                // and gets index 0.
                                                if (file.FullName.Contains(root))
                                                    break;
                                                rootCounter++;
                                            }
                                            // The root's index names the pattern setting
                                            // (pattern0, pattern1 and so on) and later the key
                                            // setting with the same number. If no root is found in
                                            // the path, the index equals the number of roots. A
                                            // pattern setting with that number must then exist, or
                                            // Split throws and ends the pass.
                                            string[] patterns = ConfigurationSettings.AppSettings["pattern" + rootCounter.ToString()].Split('|');
                                            foreach (string patt in patterns)
                                            {
                                                if (patt.EndsWith("*") && patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().IndexOf(patt.ToLower().Replace("*", "")) > -1)
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.EndsWith("*"))
                                                {
                                                    if (file.Name.ToLower().StartsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().EndsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else
                                                {
                                                    if (file.Name.ToLower() == patt.ToLower())
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                            }
                                            if (foundPattern)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                // For example, a file under the second root that
                                                // matches one of the pattern1 patterns is uploaded
                                                // with the key1 setting under its own name.
                                                SendFile(file.Name, file.FullName, path, "key" + rootCounter.ToString());
                                            }
                                            break;
                                        }
                                    case 1010:
                                        {
                                            bool foundPattern = false;
                                            // Groups are separated by commas and the patterns
                                            // within a group by '|'. The index of the first group
                                            // with a match picks the key. With pattern set to
                                            // bg*|pg*,*.xml, bg1.txt uses key0 and data.xml uses
                                            // key1. Spaces are not trimmed, so ', *.xml' yields '
                                            // *.xml', which is compared as an exact name.
                                            string[] patternGroups = ConfigurationManager.AppSettings["pattern"].Split(',');
                                            int length = patternGroups.Length;
                                            int patternKey = 0;
                                            for (int x = 0; x < length; x++)
                                            {
                                                string[] patterns = patternGroups[x].Split('|');
                                                foreach (string patt in patterns)
                                                {
                                                    if (patt.EndsWith("*") && patt.StartsWith("*"))
                                                    {
                                                        if (file.Name.ToLower().IndexOf(patt.ToLower().Replace("*", "")) > -1)
                                                        {
                                                            foundPattern = true;
                                                        }
                                                    }
                                                    else if (patt.EndsWith("*"))
                                                    {
                                                        if (file.Name.ToLower().StartsWith(patt.ToLower().Replace("*", "")))
                                                        {
                                                            foundPattern = true;
                                                        }
                                                    }
                                                    else if (patt.StartsWith("*"))
                                                    {
                                                        if (file.Name.ToLower().EndsWith(patt.ToLower().Replace("*", "")))
                                                        {
                                                            foundPattern = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (file.Name.ToLower() == patt.ToLower())
                                                        {
                                                            foundPattern = true;
                                                        }
                                                    }
                                                }
                                                // The loop stops at the first group with a match, so
                                                // a file that matches patterns in two groups takes
                                                // the lower index and its key.
                                                if (foundPattern)
                                                {
                                                    patternKey = x;
                                                    break;
                                                }
                                            }

                                            if (foundPattern)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key" + patternKey.ToString());
                                            }
                                            break;
                                        }
                                    case 1017:
                                        
                                        // This is the two-fragment form of routine 711. The
                                        // lowercased fragments are tried in order, and a match
                                        // gives key1 or key2 with a GUID suffix on the uploaded
                                        // name.
                                        string pathPart1New = ConfigurationSettings.AppSettings["pathPart1"].ToLower();
                                        string pathPart2New = ConfigurationSettings.AppSettings["pathPart2"].ToLower();

                                        if (file.FullName.ToLower().IndexOf(pathPart1New) > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key1", true);
                                        }
                                        else if (file.FullName.ToLower().IndexOf(pathPart2New) > -1)
                                        {
                                            File.Copy(file.FullName, path, true);
                                            SendFile(file.Name, file.FullName, path, "key2", true);
                                        }

                                        break;
                                    case 1148:
                                        {
                                            // This routine first applies the same wildcard test as
                                            // routine 998. Only a matching file goes on to the
                                            // root check, which picks its key.
                                            bool foundPattern = false;
                                            string[] patterns = ConfigurationSettings.AppSettings["pattern"].Split('|');
                                            foreach (string patt in patterns)
                                            {
                                                if (patt.EndsWith("*") && patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().IndexOf(patt.ToLower().Replace("*", "")) > -1)
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.EndsWith("*"))
                                                {
                                                    if (file.Name.ToLower().StartsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else if (patt.StartsWith("*"))
                                                {
                                                    if (file.Name.ToLower().EndsWith(patt.ToLower().Replace("*", "")))
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                                else
                                                {
                                                    if (file.Name.ToLower() == patt.ToLower())
                                                    {
                                                        foundPattern = true;
                                                    }
                                                }
                                            }
                                            if (foundPattern)
                                            {
                                                // The lowercase setting name reads the same rootPath
                                                // entry, because appSettings lookups ignore case.
                                                // The first two roots are used, and the first one
                                                // found in the lowercased path picks key0 or key1.
                                                // With fewer than two roots, the [1] index throws
                                                // and ends the pass.
                                                string rootPart1 = ConfigurationSettings.AppSettings["rootpath"].ToLower().Split('|')[0];
                                                string rootPart2 = ConfigurationSettings.AppSettings["rootpath"].ToLower().Split('|')[1];

                                                if (file.FullName.ToLower().IndexOf(rootPart1) > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "key0", true);
                                                }
                                                else if (file.FullName.ToLower().IndexOf(rootPart2) > -1)
                                                {
                                                    File.Copy(file.FullName, path, true);
                                                    SendFile(file.Name, file.FullName, path, "key1", true);
                                                }
                                            }
                                            break;
                                        }
                                    case 1165:
                                        {
                                            // The fragments are searched for in the whole
                                            // lowercased path, so a directory name containing them
                                            // counts as much as the file name does. The first pair
                                            // gives key1 and the second gives key2, both with a
                                            // GUID suffix.
                                            if (file.FullName.ToLower().IndexOf(@"bg1asm") > -1 || file.FullName.ToLower().IndexOf(@"bg1bsm") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key1", true);
                                            }
                                            else if (file.FullName.ToLower().IndexOf(@"bg1amf") > -1 || file.FullName.ToLower().IndexOf(@"bg1bmf") > -1)
                                            {
                                                File.Copy(file.FullName, path, true);
                                                SendFile(file.Name, file.FullName, path, "key2", true);
                                            }
                                            break;
                                        }
                                    default:
                                        // An unknown routine number does nothing, so every file
                                        // stays unlogged and is checked again on each pass.
                                        break;
                                }
                            }
                        }
                    }
                }
                // 0 means every directory was walked without an escaping exception. It does not
                // mean any file was sent, since uploads that fail inside SendFile are only logged.
                return 0;
            }
            catch (Exception ex)
            {
                // The whole pass reports a single error code. Files not yet reached stay unlogged
                // and are considered again on the next call.
                EventLogger.LoggError("", ex, 128);
                return -1;
            }
        }

        /// <summary>
        /// Returns true when the log holds a row with this file's full path and a fileDate equal to
        /// its UTC last write time, or to that time one hour later or earlier. Any error, including
        /// a null table from a failed load, counts as already sent. Such a file is held back rather
        /// than uploaded.
        /// </summary>
        public bool CheckSentFiles(DataTable dt, FileInfo file)
        {
            try
            {
                // Single quotes are doubled because the path is placed inside a single-quoted
                // literal of the DataTable filter expression. For example, C:\it's\a.txt becomes
                // C:\it''s\a.txt.
                string fileName = file.FullName.Replace("'", "''");
                // String concatenation turns the DateTime into text using the current culture's
                // format, and the filter compares that text with the stored fileDate. With the
                // table's default CaseSensitive value of false, the path comparison ignores case.
                if (dt.Select("file = '" + fileName + "' and fileDate = '" + file.LastWriteTimeUtc + "'").Length != 0)
                    return true;
                if (dt.Select("file = '" + fileName + "' and fileDate = '" + file.LastWriteTimeUtc.AddHours(1) + "'").Length != 0)
                    return true;
                if (dt.Select("file = '" + fileName + "' and fileDate = '" + file.LastWriteTimeUtc.Subtract(TimeSpan.FromHours(1)) + "'").Length != 0)
                    return true;
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// A single instance is used by every encrypting method. Each call passes the passPhrase
        /// setting together with the same literal arguments, so a change to any of them has to be
        /// repeated at every call site to keep the outputs alike.
        /// </summary>
        AES _aes = new AES();

        /// <summary>
        /// Reads the sent-files log named by the sentFiles setting and creates it on first use. It
        /// returns the first table of the DataSet, or null after logging when reading or writing
        /// fails.
        /// </summary>
        private DataTable LoadSentFiles()
        {
            try
            {
                string filePath = ConfigurationManager.AppSettings["sentFiles"];

                DataSet ds = new DataSet();

                if (!File.Exists(filePath))
                {
                    // A new log has three columns: the full source path, its UTC last write time
                    // as CheckSentFiles compares it, and the local time of the upload.
                    DataTable dt = new DataTable();
                    dt.TableName = "GuardianSentFiles";
                    dt.Columns.Add(new DataColumn("file", typeof(string)));
                    dt.Columns.Add(new DataColumn("fileDate", typeof(DateTime)));
                    dt.Columns.Add(new DataColumn("dateUploaded", typeof(DateTime)));

                    // The placeholder row makes WriteXml write a table element. Later ReadXml
                    // calls infer the schema from the data and so find a table at index 0. An
                    // empty table would leave no table to read back, and the ds.Tables[0] lookups
                    // would fail. The placeholder path never equals a real file path.
                    dt.Rows.Add("Empty Record", DateTime.Now, DateTime.Now);
                    ds.Tables.Add(dt);
                    ds.WriteXml(filePath);
                }
                else
                {
                    // The file holds no schema, so ReadXml rebuilds the table and its columns from
                    // the elements written earlier by this method or by AddToSentFiles.
                    ds.ReadXml(filePath);
                }
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 131);
                return null;
            }
        }

        /// <summary>
        /// Appends one row holding the path, its current UTC last write time and the local time, by
        /// rereading and rewriting the whole XML file. It does not change the table CheckFromFiles
        /// is using, so the entry takes effect on the next pass. Any failure is logged and leaves
        /// the file unlogged, so it is sent again later.
        /// </summary>
        private void AddToSentFiles(string file)
        {
            try
            {
                string filePath = ConfigurationSettings.AppSettings["sentFiles"];
                FileInfo fi = new FileInfo(file);
                DataSet ds = new DataSet();
                // This reads the file that LoadSentFiles created. When the pass starts with no log
                // file, the table is created and written by LoadSentFiles first, so this read
                // succeeds.
                ds.ReadXml(filePath);
                ds.Tables[0].Rows.Add(file, fi.LastWriteTimeUtc, DateTime.Now);
                ds.WriteXml(filePath);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 130);
            }
        }

        /// <summary>
        /// Splits one record file into two derived files in the system temp folder and uploads
        /// both. PI records for persons become semicolon lines with the identifier encrypted. All
        /// other records are copied unchanged into the CP file. Any exception is logged and stops
        /// the method before anything is sent.
        /// </summary>
        private void EncryptAndSendSUFileAndCP(string fileName, string filePath, string key)
        {
            try
            {
                string line;

                // The two outputs are named after the source with different prefixes, so several
                // source files can be processed in one pass without overwriting each other's temp
                // files.
                string filePathLorriLix = Path.GetTempPath() + "SUS_" + fileName;
                string filePathCP =  Path.GetTempPath() + "CP_" + fileName;
                StreamWriter streamWriterLorriLix = new StreamWriter(filePathLorriLix, false, Encoding.Default);
                StreamWriter streamWriterCP = new StreamWriter(filePathCP, false, Encoding.Default);

                using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // Only PI records are examined. Every other record is copied unchanged to
                        // the CP output, in its original order.
                        if (line.Substring(0, 2) == "PI")
                        {
                            // The record uses fixed positions: the identifier is characters 10 to
                            // 23, trimmed, the date is 24 to 31 and the amount is 32 to 44.
                            string orgNr = line.Substring(10, 14).Trim();
                            // Records that HelperValidation.IsPerson accepts go to the encrypted
                            // output. Other PI records stay in the CP output as they are.
                            if(HelperValidation.IsPerson(orgNr))
                            {
                                string tempOrgNr = _aes.Encrypt(orgNr, ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                string fromDateString = line.Substring(24, 8);
                                // Parsing drops leading zeros, so 0000000012500 is written as
                                // 12500. A value outside the int range throws, and then neither
                                // output is sent.
                                int amount = int.Parse(line.Substring(32, 13));
                                // The record after a person PI record is read here for its part
                                // payment number, taken from characters 4 to 9 and trimmed. It is
                                // written to neither output.
                                line = streamReader.ReadLine();
                                string partPaymentNr = line.Substring(4, 6).Trim();
                                // Each person record becomes date;part payment number;encrypted
                                // identifier;amount, for example 20240131;123456;<cipher>;12500.
                                streamWriterLorriLix.WriteLine(fromDateString + ";" + partPaymentNr.Trim() + ";" + tempOrgNr + ";" + amount.ToString() );
                            }
                            else
                            {
                                streamWriterCP.WriteLine(line);
                            }
                        }
                        else
                        {
                            streamWriterCP.WriteLine(line);
                        }
                    }
                    // The writers are flushed and closed before the uploads so that SendFile reads
                    // complete files. Both writers were opened outside the using block, so they
                    // are closed explicitly here.
                    streamReader.Close();
                    streamWriterLorriLix.Flush();
                    streamWriterCP.Flush();
                    streamWriterLorriLix.Close();
                    streamWriterCP.Close();
                }
                // Both outputs are uploaded under the original file name with the same key. Each
                // successful upload logs the source path. With deleteProdFiles set, the first
                // success already deletes the source, and the second upload still works because it
                // reads its own temp file.
                SendFile(fileName, filePath, filePathLorriLix, key);
                SendFile(fileName, filePath, filePathCP, key);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }

        /// <summary>
        /// Splits a record file into two files in the system temp folder. A_ receives one encrypted
        /// line for each 30 record that HelperValidation.CheckIfCompanyOrgNr rejects. B_ receives
        /// the header and the records that follow company 30 records. It uploads A_ and then B_
        /// under the original name with the same key.
        /// </summary>
        private void EncryptAndSendSUFileAB(string fileName, string filePath, string key)
        {
            try
            {
                string line;
                string filePathSU = Path.GetTempPath() + "A_" + fileName;
                string filePathCT = Path.GetTempPath() + "B_" + fileName;
                StreamWriter streamWriterSU = new StreamWriter(filePathSU, false, Encoding.Default);
                StreamWriter streamWriterCT = new StreamWriter(filePathCT, false, Encoding.Default);

                // The flag carries over from line to line. A non-company 30 record switches
                // copying to B_ off, and a company 30 record switches it back on, so the lines
                // that follow a 30 record share its fate.
                bool found = true;

                using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    // The first line is treated as a header. Its characters 58 to 65 give the date
                    // used on every A_ line, and the header is always copied to B_.
                    line = streamReader.ReadLine();
                    string paymentDateString = line.Substring(58, 8);
                    streamWriterCT.WriteLine(line);
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        if (line.Substring(0, 2) == "30")
                        {
                            int pgNr = 0;
                            string orgNr = string.Empty;
                            string paymentNr = line.Substring(42, 10);
                            // The identifier field is characters 58 to 72, and it is tested as it
                            // is, untrimmed.
                            string orgNrString = line.Substring(58, 15);
                            if (!HelperValidation.CheckIfCompanyOrgNr(orgNrString))
                            {
                                found = false;
                                if (orgNrString.Trim() != "")
                                {
                                    orgNr = _aes.Encrypt(orgNrString, ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                    // The number is parsed from 15 characters starting two past
                                    // the first '  000' found at or after index 73, so the parse
                                    // starts at its 000. For example, if '  000' begins at index
                                    // 90, characters 92 to 106 are parsed. A failed parse leaves
                                    // pgNr at 0.
                                    int sIndex = line.IndexOf("  000", 73);
                                    int.TryParse(line.Substring(sIndex + 2, 15), out pgNr);
                                }
                                else
                                {
                                    // When the identifier field is blank, the value to encrypt is
                                    // taken from characters 120 to 138 and the number from 139 to
                                    // 153.
                                    orgNr = _aes.Encrypt(line.Substring(120, 19), ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                    int.TryParse(line.Substring(139, 15), out pgNr);
                                }
                                streamWriterSU.WriteLine(paymentDateString + ";" + paymentNr.Trim() + ";" + orgNr + ";" + pgNr);
                            }
                            else
                            {
                                found = true;
                            }
                        }
                        // A line reaches B_ while found is true: anything before the first 30
                        // record, each company 30 record, and the lines after it up to the next
                        // non-company 30 record. For example, header, 30 company, 40, 30 person,
                        // 40 gives B_ the header, the company record and the first 40. The person
                        // goes to A_.
                        if (found)
                        {
                            streamWriterCT.WriteLine(line);
                        }
                    }
                    streamReader.Close();
                    streamWriterSU.Flush();
                    streamWriterCT.Flush();
                    streamWriterSU.Close();
                    streamWriterCT.Close();
                }
                // A_ and B_ are uploaded under the same original name and key. Each successful
                // upload logs the source path, so the source is logged even if only the second
                // upload succeeds.
                SendFile(fileName, filePath, filePathSU, key);
                SendFile(fileName, filePath, filePathCT, key);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }

        /// <summary>
        /// Reduces a file to one semicolon line per 30 record: payment date, payment number,
        /// encrypted identifier and a number taken from fixed positions. All other records are
        /// dropped. The date comes from the first line, or from 05 records when wwt is set.
        /// </summary>
        private void EncryptAndSendSUFile(string fileName, string filePath, string key, bool wwt = false)
        {
            try
            {
                string line;
                // The output lands in the system temp folder under the source name, unlike the
                // tempPath copies used for plain uploads. Two sources with the same name from
                // different roots would share this temp file.
                string filePathSU = Path.GetTempPath() + fileName;

                StreamWriter streamWriterSU = new StreamWriter(filePathSU, false, Encoding.Default);

                using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    bool mandatoryRow = false;
                    string paymentDateString = "";
                    // The first line is consumed before the loop. Without wwt, its characters 58
                    // to 65 give the date for all records. With wwt it is skipped without being
                    // examined.
                    line = streamReader.ReadLine();
                    if (!wwt)
                    {
                        paymentDateString = line.Substring(58, 8);
                    }

                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // mandatoryRow stays false throughout, so in wwt mode every 05 record
                        // replaces the date. Each 30 record then takes the date of the latest 05
                        // record before it, and 30 records before any 05 get an empty date.
                        if (wwt && !mandatoryRow)
                        {
                            if (line.Substring(0, 2) == "05")
                            {
                                paymentDateString = line.Substring(58, 8);
                            }
                        }
                        if (line.Substring(0, 2) == "30")
                        {
                            int pgNr = 0;
                            string orgNr = string.Empty;
                            string paymentNr = line.Substring(42, 10);
                            // Here the identifier field is characters 61 to 72, which is narrower
                            // than the 58 to 72 span EncryptAndSendSUFileAB tests.
                            string orgNrString = line.Substring(61, 12);
                            if (orgNrString.Trim() != "")
                            {
                                orgNr = _aes.Encrypt(orgNrString, ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                // Both branches take the number from characters 139 to 153. A
                                // failed parse writes 0.
                                int.TryParse(line.Substring(139, 15), out pgNr);
                            }
                            else
                            {
                                orgNr = _aes.Encrypt(line.Substring(120, 19), ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                int.TryParse(line.Substring(139, 15), out pgNr);
                            }
                            // For example, with the date 20240131, payment number 0000123456 and
                            // number 000000000054321, the output line is
                            // 20240131;0000123456;<cipher>;54321. Trim removes spaces only, so the
                            // zeros of the payment number stay.
                            streamWriterSU.WriteLine(paymentDateString + ";" + paymentNr.Trim() + ";" + orgNr + ";" + pgNr);
                        }

                    }
                    streamReader.Close();
                    streamWriterSU.Flush();
                    streamWriterSU.Close();
                }
                SendFile(fileName, filePath, filePathSU, key);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }

        /// <summary>
        /// Parses the whole file with BGBravevoSoc.ParseLines and writes one line per returned
        /// payment: date, trimmed payment number, encrypted giro value and amount, separated by
        /// semicolons and ending in CRLF. An empty list still writes an empty file, which is then
        /// uploaded.
        /// </summary>
        private void EncryptAndSendBGFile(string fileName, string filePath, string key, bool wwt = false)
        {
            try
            {
                string[] lines;

                string filePathSU = Path.GetTempPath() + fileName;

                lines = File.ReadAllLines(filePath, Encoding.Default);
                string[] fromGiros = new string[12];
                List<Payment> payments = new BGBravevoSoc().ParseLines(lines.ToList(), "999a0", fromGiros);

                string line = "";
                foreach (var payment in payments)
                {
                    // The encrypted value replaces the giro number in the line. The date and
                    // amount are written with their default ToString formatting.
                    line = line + payment.Date.ToString() + ";" + payment.PaymentNr.Trim() + ";" + _aes.Encrypt(payment.Giro, ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256) + ";" + payment.Amount.ToString() + "\r\n";
                }

                // Encoding.Default matches the encoding used to read the source, so characters
                // outside ASCII pass through in the same code page.
                File.WriteAllText(filePathSU, line, Encoding.Default);
                SendFile(fileName, filePath, filePathSU, key);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }


        /// <summary>
        /// Copies to tempPath only the record types this method keeps, in their original order, and
        /// uploads the result with the default key.
        /// </summary>
        private void CleanAndSendLBFile(string fileName, string filePath)
        {
            try
            {
                string path = ConfigurationSettings.AppSettings["tempPath"] + fileName;
                StreamWriter streamWriter = new StreamWriter(path, false, Encoding.Default);
  
                string line;
                using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // Records 11, 13, 14 and 29 are kept whole. Every other record type is
                        // dropped, apart from the 25 records handled next.
                        if (line.Substring(0, 2) == "11" || line.Substring(0, 2) == "13" || line.Substring(0, 2) == "14" || line.Substring(0, 2) == "29")
                        {
                            streamWriter.WriteLine(line);
                        }
                        // A 25 record is kept only when it contains Betalningar with that exact
                        // capitalisation, because IndexOf with a string argument compares
                        // case-sensitively.
                        if (line.Substring(0, 2) == "25")
                            if (line.IndexOf("Betalningar") > -1)
                            {
                                streamWriter.WriteLine(line);
                            }
                    }
                    streamReader.Close();
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                SendFile(fileName, filePath, path, string.Empty);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }

        /// <summary>
        /// Copies every line to tempPath but encrypts part of each 37, 53 and 43 record, leaving
        /// the first 17 characters readable. The result is uploaded with the default key.
        /// </summary>
        private void EncryptCleanAndSendFSFile(string fileName, string filePath)
        {
            try
            {
                string path = ConfigurationSettings.AppSettings["tempPath"] + fileName;
                StreamWriter streamWriter = new StreamWriter(path, false, Encoding.Default);
                string line;

                using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // For a 37 record, everything after the first 17 characters is replaced by
                        // its ciphertext.
                        if (line.Substring(0, 2) == "37")
                        {
                            string rtl = line.Substring(0, 17);
                            string amount1 = _aes.Encrypt(line.Substring(17), ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                            line = rtl + amount1;
                        }
                        // For a 53 record, only characters 17 to 43 are encrypted. For example, in
                        // a 60-character line, characters 0 to 16 stay, 17 to 43 become ciphertext
                        // and 44 to 59 stay. The ciphertext length differs from 27, so the fields
                        // after it no longer sit at fixed positions.
                        if (line.Substring(0, 2) == "53")
                        {
                            string rtl = line.Substring(0, 17);
                            string amount1 = _aes.Encrypt(line.Substring(17, 27), ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                            line = rtl + amount1 + line.Substring(44);
                        }
                        // The tests are separate ifs. A rewritten line keeps its first 17
                        // characters, so it still has its original two-character prefix and cannot
                        // match a later test.
                        if(line.Substring(0, 2) == "43")
                        {
                            string amount1;

                            string rtl = line.Substring(0, 17);
                            // When the marker is present, only the text between position 17 and
                            // the marker is encrypted, and the marker and everything after it stay
                            // readable. Without it, all text after position 17 is encrypted.
                            int index = line.IndexOf("BETALNINGAR:");
                            if(index > -1)
                            {
                                amount1 = _aes.Encrypt(line.Substring(17, index - 17), ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                line = rtl + amount1 + line.Substring(index);
                            } else
                            {
                                amount1 = _aes.Encrypt(line.Substring(17), ConfigurationSettings.AppSettings["passPhrase"], "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
                                line = rtl + amount1;
                            }
                        }
                        streamWriter.WriteLine(line);
                    }
                    streamReader.Close();
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                SendFile(fileName, filePath, path, string.Empty);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }

        /// <summary>
        /// Rewrites a semicolon-delimited file into four chosen fields per line, in a new order,
        /// and uploads the result with the default key. No value is encrypted here.
        /// </summary>
        private void EncryptAndSendSUFile2(string fileName, string filePath)
        {
            try
            {
                string path = Path.GetTempPath() + fileName;
                StreamWriter streamWriter = new StreamWriter(path, false, Encoding.Default);

                string[] lines = File.ReadAllLines(filePath, Encoding.Default);
                // The loop starts at index 1, so the first line is skipped. Blank lines are
                // skipped as well.
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].Trim() != "")
                    {
                        string[] fields = HelperClean.CleanFromCommas(lines[i]).Split(';');
                        // Each line needs at least 48 fields. A shorter line throws, and because
                        // the catch is outside the loop, nothing is sent for that file. Field 47
                        // passes through HelperClean.RemoveDot before it is written.
                        streamWriter.WriteLine(fields[43] + ";" + fields[5] + ";" + fields[3] + ";" + HelperClean.RemoveDot(fields[47]));
                    }
                }
                streamWriter.Flush();
                streamWriter.Close();
                SendFile(fileName, filePath, path, string.Empty);
            }
            catch (Exception ex)
            {
                EventLogger.LoggError("", ex, 128);
            }
        }

        /// <summary>
        /// Uploads the bytes of tempFile through Service1SoapClient under fileName, using the key
        /// read from the setting named by key. On a zero result it logs the source path through
        /// AddToSentFiles and then applies the two delete settings. Any other result is only
        /// written to the event log, so the file is tried again on a later pass.
        /// </summary>
        public void SendFile(string fileName, string filePath, string tempFile, string key, bool sameFileName = false)
        {
            try
            {
                Service1SoapClient s = new Service1SoapClient();
                string tempKey = string.Empty;
                // The whole temp file is read into memory in one buffer. Its length is cast to
                // int, which limits the file to about 2 GB.
                FileStream readFile = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
                int readFileLength = (int)readFile.Length;
                byte[] fileBytes = new byte[readFileLength];
                readFile.Read(fileBytes, 0, readFileLength);
                readFile.Close();
                // key names a setting; it is not the key value. An empty string means the setting
                // named key, and a name such as keyLB reads that setting. A missing setting gives
                // null, which is passed to the service as it is.
                if (key == string.Empty)
                {
                    tempKey = ConfigurationManager.AppSettings["key"];
                }
                else
                {
                    tempKey = ConfigurationManager.AppSettings[key];
                }

                int result = -1;

                // With sameFileName, the uploaded name becomes the file name followed by an
                // underscore and a 36-character GUID string, so repeated uploads of one name do
                // not collide.
                if (sameFileName)
                {
                    result = s.SendFile(tempKey, fileBytes, fileName + "_" + Guid.NewGuid().ToString());
                }
                else
                {
                    result = s.SendFile(tempKey, fileBytes, fileName);
                }
                
                // Only a result of 0 counts as success. Any other value, and an exception from the
                // call, leaves the file unlogged.
                if (result == 0)
                {
                    EventLogger.Logg("Fil " + filePath + " skickad till Fenlefen systemet", 127);
                    // The source path, not the temp copy, is logged, because CheckSentFiles looks
                    // files up by the path found when the directory is scanned.
                    AddToSentFiles(filePath);
                    // Both delete settings are required. A missing value makes bool.Parse throw
                    // after the file has already been logged, which leaves the temp and source
                    // files in place but marked as sent.
                    if (bool.Parse(ConfigurationManager.AppSettings["deleteTempFiles"]))
                    {
                        File.Delete(tempFile);
                    }
                    if (bool.Parse(ConfigurationManager.AppSettings["deleteProdFiles"]))
                    {
                        File.Delete(filePath);
                    }
                }
                else
                {
                    // A non-zero result is logged as its number only, without the file name.
                    EventLogger.Logg(result.ToString(), 135);
                }
            }
            catch (Exception ex)
            {
                // An exception before AddToSentFiles runs, for example a missing temp file or a
                // failed call, is logged and leaves the file unlogged. Such a file is sent again
                // on a later pass.
                EventLogger.LoggError("", ex, 129);
            }
        }



    }
}
