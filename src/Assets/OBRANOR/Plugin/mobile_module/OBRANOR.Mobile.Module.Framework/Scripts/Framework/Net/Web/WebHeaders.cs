using System.Collections;
using System.Collections.Generic;

namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>
    /// Web Http Header Fields 리스트
    /// </summary>
    public class WebHeaders : IEnumerable<KeyValuePair<string, string>>
    {
        /// <summary>
        /// The default comparer is case-sensitive, so "X-Access-Key" and "X-ACCESS-KEY" are stored
        /// as separate fields.
        /// </summary>
        private Dictionary<string, string> _headers = new Dictionary<string, string>();

        /// <summary>
        /// 생성자
        /// </summary>
        public WebHeaders() { }

        /// <summary>
        /// 헤더 필드 추가
        /// </summary>
        /// <param name="name">헤더 필드 이름 (가공하지 않고 값 그대로)</param>
        /// <param name="value">헤더 필드 값</param>
        public void Add(string name, string value)
        {
            // Add overwrites, so each name holds one value and a repeated Add keeps the last one.
            _headers[name] = value;
        }

        /// <summary>
        /// 헤더 필드의 값 반환
        /// </summary>
        /// <param name="name">헤더 필드 이름 (가공하지 않고 값 그대로)</param>
        /// <returns></returns>
        public string GetValue(string name)
        {
            // An absent name throws KeyNotFoundException here and in the indexer getter; there is
            // no null fallback.
            return _headers[name];
        }

        /// <summary>
        /// 헤더 필드의 값 반환
        /// </summary>
        /// <param name="name">헤더 필드 이름 (가공하지 않고 값 그대로)</param>
        /// <returns></returns>
        public string this[string name]
        {
            get
            {
                return _headers[name];
            }
            set
            {
                _headers[name] = value;
            }
        }

        /// <summary>
        /// IEnumerable<KeyValuePair<string, string>> 인터페이스 구현
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // Fields are enumerated in Dictionary order, which is not guaranteed to be insertion
            // order.
            return _headers.GetEnumerator();
        }

        /// <summary>
        /// IEnumerable 인터페이스 구현
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _headers.GetEnumerator();
        }
    }

}
