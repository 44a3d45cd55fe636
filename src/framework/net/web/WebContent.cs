using System;
using Newtonsoft.Json;
using System.Text;

namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>Represents a common web request/response content.</summary>
    public class WebContent
    {
        /// <summary>
        /// Null until a setter runs. Read then returns null, and ReadAsString and ReadAs throw.
        /// </summary>
        private byte[] _data;

        public WebContent()
        {
        }

        /// <summary>Setting a byte array data.</summary>
        /// <param name="data">Set a byte array data.</param>
        public void Set(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data must not null");
            }

            _data = data;
        }

        /// <summary>Setting a json string data.</summary>
        /// <param name="jsonString">Setting a josn string to serialize.</param>
        public void SetAsString(string jsonString)
        {
            // An empty string is rejected as well as null.
            if (string.IsNullOrEmpty(jsonString))
            {
                throw new ArgumentNullException("argument must not null");
            }

            _data = Encoding.UTF8.GetBytes(jsonString);
        }

        /// <summary>Setting to serialize to a json string data.</summary>
        /// <typeparam name="T">Type to serialize data type.</typeparam>
        /// <param name="data">Setting the object deserialize to a json string.</param>
        public void SetAs<T>(T data) where T : class
        {
            if (data == null)
            {
                throw new ArgumentNullException("argument must not null");
            }

            // Serialized with Json.NET's default settings and encoded as UTF-8 without a byte
            // order mark.
            _data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
        }

        /// <summary>Readings a byte array data.</summary>
        /// <returns>Returns a byte array data.</returns>
        public byte[] Read()
        {
            return _data;
        }

        /// <summary>Reading to deserialize a josn string.</summary>
        /// <returns>Returns a json string.</returns>
        public string ReadAsString()
        {
            return Encoding.UTF8.GetString(_data);
        }

        /// <summary>Deserialize a byte array data.</summary>
        /// <typeparam name="T">Deserialize to type data type</typeparam>
        public T ReadAs<T>()
        {
            // JSON text "null" yields default(T).
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(this._data));
        }
    }
}
