// Stand-in for the ArabicSupport plug-in's ArabicFixer: reverses text for left-to-right rendering, keeping runs of Latin letters and digits in their order and writing digits as Arabic-Indic digits; contextual letter shaping is skipped.
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            var sb = new StringBuilder(str.Length);
            int i = str.Length - 1;
            while (i >= 0)
            {
                if (!IsLatinOrDigit(str[i])) { sb.Append(str[i--]); continue; }
                int end = i;
                while (i >= 0 && (IsLatinOrDigit(str[i]) || (i > 0 && (str[i] == '.' || str[i] == ',') && char.IsDigit(str[i - 1]) && char.IsDigit(str[i + 1])))) i--;
                for (int j = i + 1; j <= end; j++)
                    sb.Append(str[j] >= '0' && str[j] <= '9' ? (char)('\u0660' + (str[j] - '0')) : str[j]);
            }
            return sb.ToString();
        }

        static bool IsLatinOrDigit(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }
    }
}
