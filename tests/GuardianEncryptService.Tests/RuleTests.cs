using System.Collections.Generic;
using System.Linq;
using TelraNix;
using Xunit;
using static GuardianEncryptService.Tests.Harness;

namespace GuardianEncryptService.Tests
{
    public class RuleTests
    {
        [Fact]
        public void AesRoundTripNeedsThePassPhrase()
        {
            AES aes = new AES();
            string cipher = aes.Encrypt("195001011234", "secret", "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
            Assert.NotEqual("195001011234", cipher);
            Assert.Equal("195001011234", aes.Decrypt(cipher, "secret", "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256));
            Assert.Equal("", aes.Decrypt(cipher, "wrong", "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256));
        }

        static readonly List<string> BgLines = new List<string>
        {
            Line(0, "11", 2, "0001111111", 40, "261130"),
            Line(0, "14", 2, "0005555555", 12, "1234567890", 37, "000000012345", 49, "261201", 60, "20200123"),
            Line(0, "25", 12, "|556677889901|"),
            Line(0, "15", 2, "0005555555", 12, "CRED", 37, "000000001000", 49, "261201"),
            Line(0, "26", 6, "876543", 12, "KONTANT"),
            Line(0, "27"),
            Line(0, "14", 2, "0009876543", 12, "CASH", 37, "000000002000", 49, "261201"),
            Line(0, "40", 6, "BANK01", 12, "1234-5678901234"),
            Line(0, "14", 2, "0004444444", 12, "BANK", 37, "000000003000", 49, "261201"),
            Line(0, "54", 2, "0007777777", 12, "PGREF", 37, "000000004000", 49, "261201"),
            Line(0, "11", 2, "0002222222", 40, "261130"),
            Line(0, "14", 2, "0006666666", 12, "REF6", 37, "000000005000", 49, "261201"),
            Line(0, "29"),
        };

        static string[] Summary(List<Payment> payments)
        {
            return payments.Select(p => p.Giro + "|" + p.PaymentNr + "|" + p.Amount + "|" + p.Type + "|" + p.Fromgiro).ToArray();
        }

        [Fact]
        public void ParseLinesReadsEachRecordKind()
        {
            List<Payment> payments = new BGBravevoSoc().ParseLines(BgLines, "999a0", new string[12]);
            Assert.Equal(new[]
            {
                "5555555|1234567890|123,45|bg|1111111",
                "5555555|CRED|-10,00|bg|1111111",
                "KONTANT|876543|20,00|kontant|1111111",
                "1234-5678901234|BANK01|30,00|bankkonto|1111111",
                "7777777|PGREF|40,00|pg|1111111",
                "6666666|REF6|50,00|bg|2222222",
            }, Summary(payments));
            Assert.Equal("5566778899", payments[0].PaymentOrgNr);
            Assert.Equal("20200123", payments[0].Vernr);
        }

        [Fact]
        public void ParseLinesRoutineRules()
        {
            Assert.Equal(5, new BGBravevoSoc().ParseLines(BgLines, "999a0", new[] { "1111111", null }).Count);
            Assert.Equal(new[] { "6666666|REF6|50,00|bg|2222222" }, Summary(new BGBravevoSoc().ParseLines(BgLines, "999a0", new[] { "2222222", null })));
            Assert.Equal(6, new BGBravevoSoc().ParseLines(BgLines, "999a0", new[] { "1111111", "2222222" }).Count);
            Assert.Equal("102 20200123", new BGBravevoSoc().ParseLines(BgLines, "119", new string[1])[0].Vernr);
            Assert.Equal("123456", new BGBravevoSoc().ParseLines(BgLines, "440a", new string[1])[0].PaymentNr);
        }

        [Fact]
        public void ParseLinesUtlSignsAndGiro()
        {
            List<string> lines = new List<string>
            {
                Line(0, "0", 1, "12345678", 72, "261201"),
                Line(0, "2", 1, "LEV0001"),
                Line(0, "4", 8, "DEFAULT", 20, "3CGIRO"),
                Line(0, "5", 2, "GINFO1", 8, "PAYNR5", 33, "00000010000", 54, "sek", 57, "261115", 65, "0000000020000"),
                Line(0, "6", 1, "GINFO2", 8, "PAYNR6", 33, "00000030000", 54, "SEK", 57, "261115", 65, "0000000040000"),
            };
            List<Payment> payments = new BGBravevoSoc().ParseLinesUtl(lines, "3c");
            Assert.Equal(new[] { "PAYNR5|-100,00|-200,00|SEK|3CGIRO", "PAYNR6|300,00|400,00|SEK|3CGIRO" },
                payments.Select(p => p.PaymentNr + "|" + p.Amount + "|" + p.Amount2 + "|" + p.Valuta + "|" + p.Giro));
            Assert.All(payments, p => Assert.Equal("12345678|LEV0001|2026-12-01", p.Fromgiro + "|" + p.LevNr + "|" + p.Date.ToString("yyyy-MM-dd")));
            Assert.Equal("DEFAULT 3CGIRO", new BGBravevoSoc().ParseLinesUtl(lines, "x")[0].Giro);
        }
    }
}
