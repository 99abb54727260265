using System.Text;

namespace DrateNor.TaggingContacts.Utilities
{
    /// <summary>
    /// The first letter of a name's pinyin. The common Chinese characters (GB2312 level 1, codes
    /// 0xB0A1 to 0xD7F9) are ordered by pinyin, so the code where each initial starts places them.
    /// </summary>
    public static class PinYinLibrary
    {
        private static readonly int[] initialStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1 };
        private const string initials = "abcdefghjklmnopqrstwxyz";
        private const int levelOneEnd = 0xD7F9;

        private static Encoding gb2312 = null;

        public static void Init()
        {
            if (gb2312 == null)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                gb2312 = Encoding.GetEncoding("gb2312");
            }
        }

        /// <summary>
        /// A Latin letter gives itself in lower case and a Chinese character the first letter of its
        /// pinyin; digits, symbols and an empty name give '#'; any other letter '◎'.
        /// </summary>
        public static char GetFirstChar(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return '#';
            }
            char first = name[0];
            if ((first >= 'a' && first <= 'z') || (first >= 'A' && first <= 'Z'))
            {
                return char.ToLower(first);
            }
            if (!char.IsLetter(first))
            {
                return '#';
            }
            byte[] bytes = gb2312.GetBytes(first.ToString());
            if (bytes.Length == 2)
            {
                int code = bytes[0] * 256 + bytes[1];
                if (code >= initialStarts[0] && code <= levelOneEnd)
                {
                    int i = initialStarts.Length - 1;
                    while (code < initialStarts[i])
                    {
                        i--;
                    }
                    return initials[i];
                }
            }
            return '◎';
        }
    }
}
