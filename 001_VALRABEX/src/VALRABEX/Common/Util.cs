using System;
using System.Globalization;
using System.Text;

namespace VALRABEX.Common {
    public static class Util {
        public static string EscapeSqlString(string value) {
            return value.Replace("'", "''");
        }

        // Takes the quoted token text: strips the quotes and undoes '' and backslash escapes
        public static string UnescapeSqlString(string quoted) {
            var sb = new StringBuilder();
            for (int i = 1; i < quoted.Length - 1; i++) {
                char c = quoted[i];
                if ((c == '\'' || c == '\\') && i + 1 < quoted.Length - 1) {
                    c = quoted[++i];
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public static class DTUtils {
        // The date as text in the form of defaultValue, which stands for a date with no value
        public static string makeSugarDateTime(DateTime date, string defaultValue) {
            if (date == DateTime.MinValue) {
                return defaultValue;
            }
            return date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
