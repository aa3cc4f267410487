namespace SOLVONEX.SharedLibrary.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Uses <see cref="replacement"/> to replace invalid file path characters. Additionally removes whitespaces (configurable)
        /// </summary>
        /// <see cref="https://stackoverflow.com/questions/1976007/what-characters-are-forbidden-in-windows-and-linux-directory-names"/>
        /// <param name="input"></param>
        /// <param name="replacement"></param>
        /// <param name="removeWhiteSpaces"></param>
        /// <returns></returns>
        public static string EscapeInvalidFilenameCharacters(this string input, char replacement = '-',
            bool removeWhiteSpaces = true)
        {
            // Only Windows-forbidden printable characters are replaced; control characters and
            // tabs are left unchanged.
            var result = input
                .Replace('\\', replacement)
                .Replace('/', replacement)
                .Replace(':', replacement)
                .Replace('*', replacement)
                .Replace('?', replacement)
                .Replace('"', replacement)
                .Replace('<', replacement)
                .Replace('>', replacement)
                .Replace('|', replacement);
            // Only spaces are removed, other whitespace is not.
            return removeWhiteSpaces ? result.Replace(" ", "") : result;
        }
    }
}
