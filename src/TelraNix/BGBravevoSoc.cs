/*
 * Turns the lines of a payment file into Payment objects. ParseLines handles files whose records
 * start with a two-character code. It steps through the lines and hands each record-start line to
 * a TK method, which may read further lines around it. CalculateNextIndex then jumps past the
 * lines a multi-line record used, and ParseLines applies routine-code adjustments and the
 * sender-giro filter. ParseLinesUtl handles a second layout keyed on the first character and
 * builds one payment per '5' or '6' line. Every field is read at a fixed character position and
 * tidied by FormatGiro, FormatPaymentNr, FormatAmount or FormatDate, while LastDate carries a
 * fallback date between reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelraNix
{
    class BGBravevoSoc
    {
        /// <summary>
        /// Holds the last date read from an '11' line by GetTK11Date; TKKredit and TK54 fall back
        /// to it when a line's own date can't be parsed.
        /// </summary>
        private DateTime lastDate;
        public DateTime LastDate
        {
            get 
            {
                // A field that was never set holds DateTime.MinValue (year 1), so the first read
                // before any set returns tomorrow's date and caches it; a later set to MinValue is
                // replaced the same way on the next read.
                if (lastDate.Year < 1700)
                {
                    lastDate = DateTime.Now.AddDays(1);
                }
                return lastDate;
            }
            set { lastDate = value; }
        }

        /// <summary>
        /// fromGiros needs at least one element: a null first element accepts every sender giro,
        /// otherwise a payment is kept only when the current '11' giro equals one of the entries.
        /// Every line that is dispatched on must be at least two characters long.
        /// </summary>
        public List<Payment> ParseLines(List<string> lines, string routineCode, string[] fromGiros)
        {
            // Sender giro from the most recent '11' line; it applies to every payment that follows
            // until the next '11' line.
            string fromGiro = "";
            
            List<Payment> payments = new List<Payment>();
            Payment payment = new Payment();
            // index is the position of the next line to dispatch on, and i counts the lines as the
            // loop walks them; lines in between belong to the previous record and are skipped.
            int index = 0;
            int i = 0;
            foreach (string line in lines)
            {
                // A fresh Payment has a null Giro, so a line that produces no payment falls
                // through the Giro check below.
                payment = new Payment();
                if (i == index)
                {
                    // The first two characters choose the record handler; any other code yields no
                    // payment.
                    switch (line.Substring(0, 2))
                    {
                        case ("11"):
                            fromGiro = TK11(lines, index);
                            break;
                        case ("14"):
                            payment = TK14(lines, index);
                            break;
                        // Codes '15', '16' and '17' are one-line records read by TKKredit with the
                        // amount negated.
                        case ("15"):
                            payment = TKKredit(line);
                            payment.Type = "bg";
                            break;
                        case ("16"):
                            payment = TKKredit(line);
                            payment.Type = "bg";
                            break;
                        case ("17"):
                            payment = TKKredit(line);
                            payment.Type = "bg";
                            break;
                        // A '26' line starts a payment only when the next line is a '27'; reading
                        // lines[i + 1] requires a following line.
                        case ("26"):
                            if (lines[i + 1].StartsWith("27"))
                            {
                                payment = TK26(lines, index);
                                payment.Type = "kontant";
                            }
                            break;
                        // TK40 reads ahead to the partner line after the '40', and
                        // CalculateNextIndex later skips those lines.
                        case ("40"):
                            payment = TK40(lines, index, routineCode);
                            payment.Type = "bankkonto";
                            break;
                        case ("54"):
                            payment = TK54(lines, index);
                            payment.Type = "pg";
                            break;
                    }
                }
                // Only records for which a handler set Giro are adjusted and kept. Case '14' keeps
                // the Type TK14 chose, either 'bg' or 'bankkonto'.
                if (payment.Giro != null)
                {
                    // Routine codes starting with '1', other than '119', replace Vernr with the
                    // one GetSpecialVerNr finds, which is an empty string when no '25' line has
                    // it.
                    if (routineCode.Substring(0, 1) == "1" && routineCode != "119")
                    {
                        payment.Vernr = GetSpecialVerNr(routineCode, lines, index);
                    }
					payment.PaymentOrgNr = GetPaymentOrgNr(routineCode, lines, index);
                    if (routineCode == "119")
                    {
                        payment.Vernr = SetVerNrPrefix(routineCode, payment.Vernr);
                    }
                    // For routine '440a', a payment number longer than five characters loses its
                    // last four: 'ABC12345' becomes 'ABC1'.
                    if (routineCode == "440a" && payment.PaymentNr.Length > 5)
                    {
                        payment.PaymentNr = payment.PaymentNr.Substring(0, payment.PaymentNr.Length - 4);
                    }

					if (fromGiros[0] == null)
					{
						payment.Fromgiro = fromGiro;
						payments.Add(payment);
					}
					else
					{
						// The break means a payment is added at most once, even when fromGiros
						// lists the same giro twice.
						for (int j = 0; j < fromGiros.Length; j++)
						{
							if (fromGiro == fromGiros[j])
							{
								payment.Fromgiro = fromGiro;
								payments.Add(payment);
								break;
							}
						}
					}
                }
                i++;
                if (index == (i - 1))
                {
                    index = CalculateNextIndex(lines, index);
                }
            }
            return payments;
        }

        /// <summary>
        /// For routine '119', prefixes Vernr with a three-digit group chosen by its numeric range.
        /// The five ranges don't overlap, so at most one prefix applies. Example: '20250000' lies
        /// in 20200000–20299999 and becomes '102 20250000'. A number that can't be parsed (which
        /// ParseInt reports as 0) or lies outside every range is returned unchanged.
        /// </summary>
        private string SetVerNrPrefix(string routineCode, string vernr)
        {
            string _vernr = vernr;

            try
            {
                if (routineCode == "119")
                {
                    int verNr = ParseInt(_vernr);
                    if (verNr >= 20000000 && verNr <= 20099999)
                    {
                        // The prefix is joined to the original, untrimmed value.
                        _vernr = "101 " + vernr;
                    }
                    if (verNr >= 20200000 && verNr <= 20299999)
                    {
                        _vernr = "102 " + vernr;
                    }
                    if (verNr >= 20400000 && verNr <= 20499999)
                    {
                        _vernr = "103 " + vernr;
                    }
                    if (verNr >= 20800000 && verNr <= 20899999)
                    {
                        _vernr = "104 " + vernr;
                    }
                    if (verNr >= 20900000 && verNr <= 20999999)
                    {
                        _vernr = "105 " + vernr;
                    }
                }
                return _vernr;
            }
            catch
            {
                return _vernr;
            }
        }

        /// <summary>
        /// Trims and parses the text; any failure, including null input, gives 0.
        /// </summary>
        private int ParseInt(string verNr)
        {
            try
            {
                return Int32.Parse(verNr.Trim());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Scans the '2x' lines after the record for the first '25' line without a '|' and takes
        /// characters 12–19 of it as Vernr. The scan stops at the first line that doesn't start
        /// with '2' or at a '29' line, and it never examines the last line of the file. Returns an
        /// empty string when nothing is found or a line is too short to read.
        /// </summary>
        private string GetSpecialVerNr(string routineCode, List<string> lines, int index)
        {
            string vernr = "";
            try
            {
            for (int i = index + 1;i < lines.Count - 1; i++)
            {
                if (lines[i].Substring(0, 1) != "2")
                {
                    break;
                }
                if ((lines[i].Substring(0, 2) == "25") && (lines[i].IndexOf("|") == -1))
                {
                    vernr = lines[i].Substring(12, 8);
                    break;
                }
                    if ((lines[i].Substring(0, 2) == "29")) // Avsluta letningen vid nästa postnivå
                {
                    break;
                }
            }
            }
            catch
            {
                // hittade ingen vernr
            }
            return vernr;
        }

        /// <summary>
        /// Finds an organisation number written between the first two '|' of a '25' or '65' line.
        /// It searches first the '2x'/'6x' lines after the record and then, if that finds nothing,
        /// earlier lines that share the record's giro. Returns an empty string when neither search
        /// finds one or a read fails.
        /// </summary>
        private string GetPaymentOrgNr(string routineCode, List<string> lines, int index)
        {
            string paymentOrgNr = "";
            string giro = string.Empty;
            
            try
            {
                // The record's own giro; the backward search runs only while earlier lines show
                // the same giro.
                giro = FormatGiro(lines[index].Substring(2, 10));
                for (int i = index + 1; i < lines.Count - 1; i++)
                {
                    if (lines[i].Substring(0, 1) != "2" && lines[i].Substring(0, 1) != "6")
                    {
                        break;
                    }
                    if ((lines[i].Substring(0, 2) == "25") || (lines[i].Substring(0, 2) == "65"))
                    {
                        if (lines[i].IndexOf("|") > -1)
                        {
                            int firstIndex = lines[i].IndexOf("|");
                            int secondIndex = lines[i].IndexOf("|", firstIndex + 1);
                            // The text between the pipes is stripped to digits and dots, and a
                            // 12-character result ending in '01' keeps its first ten. Example:
                            // '|1234567890 01|' gives '123456789001', then '1234567890'.
                            paymentOrgNr = lines[i].Substring(firstIndex + 1, secondIndex - (firstIndex + 1));
                            Regex rgx = new Regex("[^0-9.]");
                            paymentOrgNr = rgx.Replace(paymentOrgNr, "");
                            if (paymentOrgNr.Length == 12 && paymentOrgNr.EndsWith("01"))
                            {
                                paymentOrgNr = paymentOrgNr.Substring(0, 10);
                            }
                            else
                            {
                                // Either branch ends the search at the first line that has a pipe;
                                // a value not in the 12-character form is kept as stripped.
                                break;
                            }
                            break;
                        }
                    }
                    if ((lines[i].Substring(0, 2) == "29")) // Avsluta letningen vid nästa postnivå
                    {
                        break;
                    }
                }
                if (paymentOrgNr == "")
                {
                    for (int i = index - 1; i > 2; i--)
                    {
                        if (FormatGiro(lines[i].Substring(2, 10)) != giro)
                        {
                            break;
                        }

                        if ((lines[i].Substring(0, 2) == "25") || (lines[i].Substring(0, 2) == "65"))
                        {
                            if (lines[i].IndexOf("|") > -1)
                            {
                                int firstIndex = lines[i].IndexOf("|");
                                int secondIndex = lines[i].IndexOf("|", firstIndex + 1);
                                paymentOrgNr = lines[i].Substring(firstIndex + 1, secondIndex - (firstIndex + 1));
                                Regex rgx = new Regex("[^0-9.]");
                                paymentOrgNr = rgx.Replace(paymentOrgNr, "");
                                if (paymentOrgNr.Length == 12 && paymentOrgNr.EndsWith("01"))
                            {
                                    paymentOrgNr = paymentOrgNr.Substring(0, 10);
                                }
                                else
                                {
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch
    {
                // hittade inget orgnr
    }
            return paymentOrgNr;
}

        /// <summary>
        /// Reads the layout keyed on a single leading character. The first line supplies the sender
        /// giro from characters 1–8, set on every payment; if that line can't be read, the giro
        /// stays empty. A '2' line starts a payment and a '4' line sets its giro. Each '5' or '6'
        /// line after them adds one payment, so several amount lines under one '2' share its LevNr
        /// and Giro.
        /// </summary>
        public List<Payment> ParseLinesUtl(List<string> lines, string routine)
        {
            string fromGiro = "";
            try
            {
                fromGiro = FormatGiro(lines[0].Substring(1, 8));
            }
            catch
            {
                // ERROR
            }
            List<Payment> payments = new List<Payment>();
            Payment payment = new Payment();
            bool addRecord = false;
            // Stays at DateTime.MinValue unless a '0' line parses, since TryParseExact resets it
            // on failure; the year-1990 checks below then use each line's own date.
            DateTime paymentFileDate = new DateTime();
            foreach (string line in lines)
            {
                if (line.Length > 0)
                {
                    switch (line.Substring(0, 1))
                    {
                        case "0":
                            DateTime.TryParseExact(line.Substring(72, 6), "yyMMdd", null, DateTimeStyles.None, out paymentFileDate);
                            break;
                        case "2": // Ny betalning
                            payment = new Payment();
                            payment.Type = "utland";
                            payment.LevNr = line.Substring(1, 7);
                            break;
                        case "4":            // Levnr 
                            // Routines '3c' and '501' read the giro from character 20 to the end
                            // of the line; the others read from character 8.
                            switch (routine)
                            {
                                case "3c":
                                    payment.Giro = FormatGiro(line.Substring(20, (line.Length - 20)));
                                    break;
                                case "501":
                                    payment.Giro = FormatGiro(line.Substring(20, (line.Length - 20)));
                                    break;
                                default:
                                    payment.Giro = FormatGiro(line.Substring(8)).Trim();
                                    break;
                            }
                            break;
                        // '5' lines are credits, so both amounts are negated before parsing.
                        // GiroInfo here is the raw six characters.
                        case "5":            // Information om betalningen
                            payment.GiroInfo = line.Substring(2, 6);
                            payment.PaymentNr = FormatPaymentNr(line.Substring(8, 25));
                            payment.Amount = FormatAmount("-" + line.Substring(33, 11));
                            payment.Amount2 = FormatAmount("-" + line.Substring(65, 13));
                            if (paymentFileDate.Year < 1990)
                            {
                                payment.Date = FormatDate(line.Substring(57, 6));
                            }
                            else
                            {
                                payment.Date = paymentFileDate;
                            }
                            payment.Valuta = line.Substring(54, 3).ToUpper();
                            addRecord = true;
                            break;
                        // '6' lines carry positive amounts, and GiroInfo is run through
                        // FormatGiro, unlike on '5' lines.
                        case "6":            // Information om betalningen
                            payment.GiroInfo = FormatGiro(line.Substring(1, 7));
                            payment.PaymentNr = FormatPaymentNr(line.Substring(8, 25)); 
                            payment.Amount = FormatAmount(line.Substring(33, 11));
                            payment.Amount2 = FormatAmount(line.Substring(65, 13));
                            if (paymentFileDate.Year < 1990)
                            {
                                payment.Date = FormatDate(line.Substring(57, 6));
                            }
                            else
                            {
                                payment.Date = paymentFileDate;
                            }
                            payment.Valuta = line.Substring(54, 3).ToUpper();
                            addRecord = true;
                            break;
                    }
                    if (addRecord)
                    {
                        if (routine == "440a" && payment.PaymentNr.Length > 5)
                        {
                            payment.PaymentNr = payment.PaymentNr.Substring(0, payment.PaymentNr.Length - 4);
                        }
                    // The working payment is reused by later '5'/'6' lines, so each added entry is
                    // a clone with its own UniqueId. The clone is shallow, so all entries from one
                    // '2' line share one Warnings dictionary.
                    Payment thePayment = payment.Clone();
                    thePayment.UniqueId = Guid.NewGuid();

                    thePayment.Fromgiro = fromGiro;

                    payments.Add(thePayment);
                    addRecord = false;
                }
                }
            }
            return payments;
        }

        /// <summary>
        /// Sender giro from characters 2–11 of an '11' line; an empty string if the line is too
        /// short.
        /// </summary>
        private string TK11(List<string> lines, int startIndex)
        {
            string fromGiro = "";
            try
            {
                fromGiro = FormatGiro(lines[startIndex].Substring(2, 10));
            }
            catch
            {
                // ERROR --- INGET GIRO
            }
            return fromGiro;

        }

        private Payment TK14(List<string> lines, int startIndex)
        {
            Payment payment = new Payment();
            payment.Type = "bg";
            if (FormatPaymentNr(lines[startIndex].Substring(6, 6)) == "")
            {
                bool goodTransaction = false;
                int i = startIndex;

                payment.PaymentNr = FormatPaymentNr(lines[i].Substring(12, 25));
                payment.Amount = FormatAmount(lines[i].Substring(37, 12));
                // This branch calls FormatDate directly, without GetDate's fallback, so an invalid
                // six-character date throws out to the caller.
                payment.Date = FormatDate(lines[i].Substring(49, 6));
                payment.Vernr = FormatGiro(lines[i].Substring(60, 20));

                while (!goodTransaction)
                {
                    i--;
                    if (i == 0)
                    {
                        break;
                    }
                    if (lines[i].StartsWith("54") || lines[i].StartsWith("14"))
                    {
                        if (FormatPaymentNr(lines[i].Substring(6, 6)) != "")
                        {
                            goodTransaction = true;
                        }
                    }
                }

                payment.Giro = FormatGiro(lines[i].Substring(2, 10));
            }
            else
            {
                payment.Giro = FormatGiro(lines[startIndex].Substring(2, 10));
                payment.PaymentNr = FormatPaymentNr(lines[startIndex].Substring(12, 25));
                try
                {
                    // An empty payment number is taken from the text after 'Betalningar:' two
                    // lines below; 12 is that label's length. A missing line is ignored.
                    if (payment.PaymentNr == "" && lines[startIndex + 2].Contains("Betalningar:"))
                    {
                        payment.PaymentNr = lines[startIndex + 2].Substring(lines[startIndex + 2].IndexOf("Betalningar:") + 12).Trim();
                    }
                }
                catch
                {
                }
                // Walks upward from this line. It stops at an '11' or '13' line, or at a line
                // longer than 11 characters whose characters 2–11 give another giro. A '40' line
                // reached first makes this a bank payment, with the account from characters 12–27.
                // Because the giro check runs first, that '40' line's characters 2–11 must give
                // the same giro.
                int j = startIndex;
                for (; j > 0; j--)
                {
                    if (lines[j].StartsWith("11") || lines[j].StartsWith("13") || (lines[j].Length > 11 && FormatGiro(lines[j].Substring(2, 10)) != payment.Giro))
                    {
                        break;
                    }
                    if (lines[j].StartsWith("40"))
                    {
                        payment.Type = "bankkonto";
                        payment.Giro = FormatGiro(lines[j].Substring(12, 16));
                        break;
                    }
                }

                payment.Amount = FormatAmount(lines[startIndex].Substring(37, 12));
                payment.Date = GetDate(lines, startIndex);
                // Vernr is characters 60–79 for lines of 80 or more characters, from 60 to the end
                // for lines of 60–79, and empty for shorter lines; the other handlers use the same
                // rule.
                if (lines[startIndex].Length < 60)
                {
                    payment.Vernr = string.Empty;
                }
                else if (lines[startIndex].Length > 79)
                {
                    payment.Vernr = FormatGiro(lines[startIndex].Substring(60, 20));
                }
                else
                {
                    payment.Vernr = FormatGiro(lines[startIndex].Substring(60, lines[startIndex].Length - 60));
                }
            }
            return payment;
        }

        /// <summary>
        /// Reads a one-line credit record ('15'–'17'), with the amount negated. A line too short
        /// for a date, or a date ParseExact rejects, falls back to LastDate; a blank date field
        /// gives DateTime.MinValue instead, because FormatDate doesn't throw for it.
        /// </summary>
        private Payment TKKredit(string line)
        {
            Payment payment = new Payment();
            payment.Giro = FormatGiro(line.Substring(2, 10));
            payment.PaymentNr = FormatPaymentNr(line.Substring(12, 25));
            payment.Amount = FormatAmount("-" + line.Substring(37, 12));
            try
            {
                payment.Date = FormatDate(line.Substring(49, 6));
            }
            catch
            {
                payment.Date = LastDate;
            }
            if (line.Length < 60)
            {
                payment.Vernr = string.Empty;
            }
            else if (line.Length > 79)
            {
                payment.Vernr = FormatGiro(line.Substring(60, 20));
            }
            else
            {
                payment.Vernr = FormatGiro(line.Substring(60, line.Length - 60));
            }
            return payment;
        }

        /// <summary>
        /// Reads a '26'+'27' cash record. Its key (characters 6–11) becomes PaymentNr, and its giro
        /// comes from characters 12–46, or from 12 to the end on shorter lines. The scan then finds
        /// the first later line with the same key: a '14' keeps the key as PaymentNr, and a '54'
        /// replaces it with that line's characters 12–36. Amount, date and Vernr come from the
        /// found line; if no line matches, i stops on the last line, which is read instead.
        /// </summary>
        private Payment TK26(List<string> lines, int startIndex)
        {
            Payment payment = new Payment();
            payment.PaymentNr = FormatPaymentNr(lines[startIndex].Substring(6, 6));

            try
            {
                payment.Giro = FormatGiro(lines[startIndex].Substring(12, 35));
            }
            catch
            {
                payment.Giro = FormatGiro(lines[startIndex].Substring(12));
            }
            
            bool newPayment = false;
            int i = startIndex;
            for (; i < lines.Count - 1; i++)
            {
                if (payment.PaymentNr == FormatPaymentNr(lines[i].Substring(6, 6)))
                {
                    if (lines[i].StartsWith("14"))
                    {
                        break;
                    }
                    if (lines[i].StartsWith("54"))
                    {
                        newPayment = true;
                        break;
                    }
                }
            }
            if (newPayment)
            {
                payment.PaymentNr = FormatPaymentNr(lines[i].Substring(12, 25));
            }
            payment.Amount = FormatAmount(lines[i].Substring(37, 12));

            payment.Date = GetDate(lines, i);


            if (lines[i].Length < 60)
            {
                payment.Vernr = string.Empty;
            }
            else if (lines[i].Length > 79)
            {
                payment.Vernr = FormatGiro(lines[i].Substring(60, 20));
            }
            else
            {
                payment.Vernr = FormatGiro(lines[i].Substring(60, lines[i].Length - 60));
            }

            return payment;
        }

        /// <summary>
        /// Dispatches on the line after a '40' record: '14', '15' and '16' go to TK4014 and '26' to
        /// TK4026. Any other code returns a Payment with a null Giro, which ParseLines drops. A
        /// following line must exist.
        /// </summary>
        private Payment TK40(List<string> lines, int startIndex, string routineCode)
        {
            Payment payment = new Payment();
            switch (lines[startIndex + 1].Substring(0, 2))
            {
                case ("14"):
                    payment = TK4014(lines, startIndex, routineCode);
                    break;
                case ("15"):
                    payment = TK4014(lines, startIndex, routineCode);
                    break;
                case ("16"):
                    payment = TK4014(lines, startIndex, routineCode);
                    break;
                case ("26"):
                    payment = TK4026(lines, startIndex, routineCode);
                    break;
            }
            return payment;
        }

        /// <summary>
        /// Reads a '54' record. With a blank key (characters 6–11), number, amount, date and Vernr
        /// come from this line. The giro then comes from the first '14' or '54' line anywhere in
        /// the file whose key equals this PaymentNr; if none matches, Giro stays null and
        /// ParseLines drops the payment. With a non-blank key, every field comes from this line,
        /// and a 'Betalningar:' line two below always overrides PaymentNr.
        /// </summary>
        private Payment TK54(List<string> lines, int startIndex)
        {
            Payment payment = new Payment();
            if (FormatPaymentNr(lines[startIndex].Substring(6, 6)) == "")
            {
                int i = startIndex;

                payment.PaymentNr = FormatPaymentNr(lines[i].Substring(12, 25));
                payment.Amount = FormatAmount(lines[i].Substring(37, 12));

                payment.Date = GetDate(lines, i);
                if (lines[i].Length < 60)
                {
                    payment.Vernr = string.Empty;
                }
                else if (lines[i].Length > 79)
                {
                    payment.Vernr = FormatGiro(lines[i].Substring(60, 20));
                }
                else
                {
                    payment.Vernr = FormatGiro(lines[i].Substring(60, lines[i].Length - 60));
                }


                // The giro search starts again from the first line of the file, not from this
                // record.
                i = 0;
                for (; i < lines.Count - 1; i++)
                {
                    if (payment.PaymentNr == FormatPaymentNr(lines[i].Substring(6, 6)))
                    {
                        if (lines[i].StartsWith("14") || lines[i].StartsWith("54"))
                        {
                            payment.Giro = FormatGiro(lines[i].Substring(2, 10));
                            break;
                        }
                    }
                }
            }
            else
            {
                payment.Giro = FormatGiro(lines[startIndex].Substring(2, 10));
                payment.PaymentNr = FormatPaymentNr(lines[startIndex].Substring(12, 25));
                try
                {
                    if (lines[startIndex + 2].Contains("Betalningar:"))
                    {
                        payment.PaymentNr = lines[startIndex + 2].Substring(lines[startIndex + 2].IndexOf("Betalningar:") + 12).Trim();
                    }
                }
                catch
                {
                }
                payment.Amount = FormatAmount(lines[startIndex].Substring(37, 12));
                // A line too short for a date, or a date ParseExact rejects, falls back to
                // LastDate.
                try
                {
                    payment.Date = FormatDate(lines[startIndex].Substring(49, 6));
                }
                catch
                {
                    payment.Date = LastDate;
                }

                if (lines[startIndex].Length < 60)
                {
                    payment.Vernr = string.Empty;
                }
                else if (lines[startIndex].Length > 79)
                {
                    payment.Vernr = FormatGiro(lines[startIndex].Substring(60, 20));
                }
                else
                {
                    payment.Vernr = FormatGiro(lines[startIndex].Substring(60, lines[startIndex].Length - 60));
                }
            }
            return payment;
        }

        /// <summary>
        /// Date from characters 49–54. A blank field (which gives MinValue) or a failed read falls
        /// back to the date on the nearest earlier '11' line.
        /// </summary>
        private DateTime GetDate(List<string> lines, int startIndex)
        {
            DateTime date = DateTime.MinValue;

            try
            {
                date = FormatDate(lines[startIndex].Substring(49, 6));
                if (date == DateTime.MinValue)
                {
                    return GetTK11Date(lines, startIndex);
                }
            }
            catch
            {
                return GetTK11Date(lines, startIndex);
            }
            return date;
        }

        /// <summary>
        /// Takes characters 40–45 of the nearest '11' line above startIndex and also stores the
        /// result in LastDate, which later TKKredit and TK54 fallbacks read. Returns
        /// DateTime.MinValue when there is no such line or its date fails to parse.
        /// </summary>
        private DateTime GetTK11Date(List<string> lines, int startIndex)
        {
            try
            {
                DateTime date = DateTime.MinValue;
                for (int i = startIndex - 1; i >= 0; i--)
                {
                    if (lines[i].Substring(0, 2) == "11")
                    {
                        date = FormatDate(lines[i].Substring(40, 6));
                        LastDate = date;
                        break;
                    }
                }
                return date;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Combines a '40' line with the '14', '15' or '16' line after it. The '40' line gives the
        /// key (characters 6–11) and the bank account (characters 12–27); the partner line gives
        /// amount, date and Vernr. Only a '14' partner gives a positive amount, while '15' and '16'
        /// are negated. A 'Betalningar:' text three lines below the '40', which is two below its
        /// partner, replaces PaymentNr.
        /// </summary>
        private Payment TK4014(List<string> lines, int startIndex, string routineCode)
        {
            Payment payment = new Payment();
            payment.PaymentNr = FormatPaymentNr(lines[startIndex].Substring(6, 6));
            payment.Giro = FormatGiro(lines[startIndex].Substring(12, 16));
            payment.Amount = FormatAmount((lines[startIndex + 1].StartsWith("14") ? "" : "-") + lines[startIndex + 1].Substring(37, 12));

            payment.Date = GetDate(lines, startIndex + 1);

            if (lines[startIndex + 1].Length < 60)
            {
                payment.Vernr = string.Empty;
            }
            else if (lines[startIndex + 1].Length > 79)
            {
                payment.Vernr = FormatGiro(lines[startIndex + 1].Substring(60, 20));
            }
            else
            {
                payment.Vernr = FormatGiro(lines[startIndex + 1].Substring(60, lines[startIndex + 1].Length - 60));
            }
            
            try
            {
                if (lines[startIndex + 3].Contains("Betalningar:"))
                {
                    payment.PaymentNr = lines[startIndex + 3].Substring(lines[startIndex + 3].IndexOf("Betalningar:") + 12).Trim();
                }
            }
            catch
            {
            }
            return payment;
        }

        /// <summary>
        /// Handles a '40' followed by '26'. The account comes from the '40' line, and everything
        /// else comes from the first later '14' line (positive amount) or '16' line (negative
        /// amount); '15' lines don't stop the scan. If neither appears, indexing past the end
        /// throws out of ParseLines.
        /// </summary>
        private Payment TK4026(List<string> lines, int startIndex, string routineCode)
        {
            Payment payment = new Payment();
            payment.Giro = FormatGiro(lines[startIndex].Substring(12, 16));
            bool goodPayment = false;
            bool negative = false;
            int i = startIndex + 1;

            while (!goodPayment)
            {
                if (lines[i].StartsWith("14")){
                    goodPayment = true;
                }
                if (lines[i].StartsWith("16"))
                {
                    goodPayment = true;
                    negative = true;
                }
                // i ends one past the matching line, hence the i - 1 reads below.
                i++;
            }
            if (negative)
            {
                payment.Amount = FormatAmount("-" + lines[i - 1].Substring(37, 12));
            }
            else
            {
                payment.Amount = FormatAmount(lines[i - 1].Substring(37, 12));
            }

            payment.PaymentNr = FormatPaymentNr(lines[i - 1].Substring(12, 25));

            payment.Date = GetDate(lines, i - 1);

            if (lines[i - 1].Length < 60)
            {
                payment.Vernr = string.Empty;
            }
            else if (lines[i - 1].Length > 79)
            {
                payment.Vernr = FormatGiro(lines[i - 1].Substring(60, 20));
            }
            else
            {
                payment.Vernr = FormatGiro(lines[i - 1].Substring(60, lines[i - 1].Length - 60));
            }
            return payment;
        }

        /// <summary>
        /// Returns the next line for ParseLines to dispatch on; most records are one line long,
        /// giving startIndex + 1. A '26' followed by '27' skips to just past the first '14' or
        /// '54', while a '26' without a '27' counts as one line. A '40' skips to just past the
        /// first '14', '15', '16' or '17'. Example: '26', '27', '14', '11' at positions 0–3 gives
        /// 3. A group whose closing line is missing runs past the end and throws.
        /// </summary>
        private int CalculateNextIndex(List<string> lines, int startIndex)
        {
            int index = startIndex + 1;
            switch (lines[startIndex].Substring(0, 2))
            {
                case ("26"):
                    int i = startIndex + 1;
                    if (lines[i].Substring(0, 2) == "27")
                    {
                        while ((lines[i].Substring(0, 2) != "14") && (lines[i].Substring(0, 2) != "54"))
                        {
                            i++;
                        }
                        i++;
                    }
                    index = i;
                    break;
                case ("40"):
                    int j = startIndex + 1;
                    while ((lines[j].Substring(0, 2) != "14") && (lines[j].Substring(0, 2) != "15") && (lines[j].Substring(0, 2) != "16") && (lines[j].Substring(0, 2) != "17"))
                    {
                        j++;
                    }
                    j++;
                    index = j;
                    break;
            }
            return index;
        }

        /// <summary>
        /// Strips leading zeros, collapses runs of spaces and trims. The zeros go before the trim,
        /// so '0012 345  ' becomes '12 345' but '  0012' becomes '0012'; an all-zero field becomes
        /// empty.
        /// </summary>
        private string FormatGiro(string giro)
        {
            while (giro.StartsWith("0"))
            {
                giro = giro.Substring(1);
            }
            while (giro.Contains("  "))
            {
                giro = giro.Replace("  ", " ");
            }
            return giro.Trim();
        }

        /// <summary>
        /// Collapses runs of spaces and trims; unlike FormatGiro it keeps leading zeros. An
        /// all-blank field becomes empty, which TK14, TK26 and TK54 use to test for a blank key.
        /// </summary>
        private string FormatPaymentNr(string paymentNr)
        {
            while (paymentNr.Contains("  "))
            {
                paymentNr = paymentNr.Replace("  ", " ");
            }
            return paymentNr.Trim();
        }

        /// <summary>
        /// Treats the last two characters as decimals by inserting a comma: '-00000012345' becomes
        /// '-000000123,45', that is -123.45. decimal.Parse uses the current culture, so the comma
        /// acts as a decimal separator only where that culture uses one. Input that can't be
        /// parsed, or is shorter than two characters, gives 0.
        /// </summary>
        private decimal FormatAmount(string amount)
        {
            try
            {
                return decimal.Parse(amount.Substring(0, (amount.Length - 2)) + "," + amount.Substring((amount.Length - 2)));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The literal 'GENAST' gives the current time. Six characters after trimming are parsed as
        /// yyMMdd, which throws if they aren't a valid date; anything else gives DateTime.MinValue.
        /// </summary>
        private DateTime FormatDate(string input)
        {
            DateTime theDate = DateTime.MinValue;
            if (input == "GENAST")
            {
                theDate = DateTime.Now;
            }
            else if (input.Trim().Length == 6)
            {
                theDate = DateTime.ParseExact(input, "yyMMdd", null);
            }
            return theDate;
        }
    }
}
