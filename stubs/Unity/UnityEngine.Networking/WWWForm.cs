// Stand-in for Unity's UnityEngine.WWWForm (the engine can't be had here): builds a real multipart/form-data
// body, as Unity does for forms with files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWWForm, which also has AddField and public headers and data, this stub takes
    /// only binary fields; with none, the body is empty though Content-Type still says multipart.
    /// </summary>
    public class WWWForm
    {
        private readonly List<(string name, byte[] contents, string fileName, string mimeType)> m_Files = new List<(string, byte[], string, string)>();
        private readonly string m_Boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        internal Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", "multipart/form-data; boundary=\"" + m_Boundary + "\"" }
                };
            }
        }

        internal byte[] data
        {
            get
            {
                var body = new MemoryStream();
                if (m_Files.Count == 0)
                    return new byte[0];
                foreach (var file in m_Files)
                {
                    Write(body, "--" + m_Boundary + "\r\n");
                    Write(body, "Content-Type: " + file.mimeType + "\r\n");
                    Write(body, "Content-disposition: form-data; name=\"" + Quote(file.name) + "\"; filename=\"" + Quote(file.fileName) + "\"\r\n\r\n");
                    body.Write(file.contents, 0, file.contents.Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + m_Boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static string Quote(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
