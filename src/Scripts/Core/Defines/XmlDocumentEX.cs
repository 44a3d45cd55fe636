/*
 * Turns raw bytes into an XmlDocument or a string, giving null or an empty string for null or
 * empty input rather than failing.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// Reads a document or a text from bytes, by their BOM or declared encoding
    /// </summary>
    public static class XmlDocumentEX
    {
        public static XmlDocument LoadXmlDocument(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    xmlDoc.Load(ms);
                }
                return xmlDoc;
            }
            catch (XmlException)
            {
                // Only malformed XML gives null here; any other exception from loading still
                // propagates.
                return null;
            }
        }

        public static string ReadText(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return string.Empty;

            // UTF-8 applies only when no BOM is found, because the true flag lets a UTF-16 or
            // UTF-32 BOM choose the decoder and keeps the mark out of the text.
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
