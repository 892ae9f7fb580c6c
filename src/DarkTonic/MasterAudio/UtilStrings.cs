/*
 * String helpers that trim text, with null or empty input giving an empty string, and that escape
 * three characters as XML entities.
 */
namespace DarkTonic.MasterAudio {
    public static class UtilStrings {
        public static string TrimSpace(string untrimmed) {
            if (string.IsNullOrEmpty(untrimmed)) {
                return string.Empty;
            }

            return untrimmed.Trim();
        }

        public static string ReplaceUnsafeChars(string source) {
            // Ampersands are replaced first so the entities added below are not escaped again; for
            // example a"b becomes a&quot;b.
            source = source.Replace("&", "&amp;");
            source = source.Replace("'", "&apos;");
            source = source.Replace("\"", "&quot;");

            return source;
        }
    }
}
