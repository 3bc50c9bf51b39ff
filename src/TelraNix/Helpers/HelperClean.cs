namespace TelraNix.Helpers
{
    public static class HelperClean
    {
        public static string CleanFromCommas(string line)
        {
            return line.Replace(",", "");
        }

        public static string RemoveDot(string value)
        {
            return value.Replace(".", "");
        }
    }
}
