using System.Text.RegularExpressions;

namespace TelraNix.Helpers
{
    /// <summary>
    /// Tells Swedish personal identity numbers from organisation numbers.
    /// </summary>
    public static class HelperValidation
    {
        /// <summary>
        /// True for YYMMDDNNNN or YYYYMMDDNNNN, with an optional '-' or '+' before the last four
        /// digits, whose month part is 01-12. An organisation number has 20 or more there.
        /// </summary>
        public static bool IsPerson(string number)
        {
            Match match = Regex.Match(number, @"^(\d{2})?\d{2}(\d{2})\d{2}[-+]?\d{4}$");
            if (!match.Success)
            {
                return false;
            }
            int month = int.Parse(match.Groups[2].Value);
            return month >= 1 && month <= 12;
        }

        /// <summary>
        /// True for ten digits, or twelve beginning with 16, whose third digit of the ten is 2 or
        /// more. Spaces and '-' are ignored.
        /// </summary>
        public static bool CheckIfCompanyOrgNr(string number)
        {
            string digits = number.Replace(" ", "").Replace("-", "");
            if (digits.Length == 12 && digits.StartsWith("16"))
            {
                digits = digits.Substring(2);
            }
            return Regex.IsMatch(digits, @"^\d{2}[2-9]\d{7}$");
        }
    }
}
