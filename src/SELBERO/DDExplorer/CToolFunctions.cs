namespace SELBERO.DDExplorer
{
    public static class CToolFunctions
    {
        /// <summary>
        /// Returns the text before the first separator and cuts it, with the separator, off text;
        /// without a separator the whole text is returned and text becomes "".
        /// </summary>
        public static string NextString(ref string text, string separator)
        {
            string result = text;
            int pos = text.IndexOf(separator, System.StringComparison.Ordinal);
            if (pos < 0)
            {
                text = "";
            }
            else
            {
                result = text.Substring(0, pos);
                text = text.Substring(pos + separator.Length);
            }
            return result;
        }
    }
}
