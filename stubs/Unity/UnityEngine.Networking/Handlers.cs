// Stand-in for Unity's UnityEngine.Networking upload and download handlers (the engine can't be had here):
// plain byte buffers that UnityWebRequest sends and fills.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] m_Data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }
}
