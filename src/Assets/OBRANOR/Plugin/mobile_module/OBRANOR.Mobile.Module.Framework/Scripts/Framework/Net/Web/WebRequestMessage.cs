namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>
    /// WebClient Request Paramter
    /// </summary>
    public class WebRequestMessage
    {        
        /// <summary>
        /// Method stays default(WebMethod) unless set; the shown callers choose the verb through
        /// the client method they call.
        /// </summary>
        private WebMethod _method;

        private string _requestUri = string.Empty;

        /// <summary>
        /// Headers and Content are getter-only and created per message, so callers fill them in
        /// place. Sharing one message between requests would share its headers and content.
        /// </summary>
        private WebHeaders _headers = new WebHeaders();

        private WebContent _content = new WebContent();

        public WebRequestMessage()
        {            
        }

        /// <summary>
        /// 반환되는 실제 URI를 포함 기본 URI 가져오기 또는 설정
        /// </summary>
        public string RequestUri
        {
            get
            {
                return _requestUri;
            }
            set
            {                
                _requestUri = value;
            }
        }

        /// <summary>
        /// HTTP 메서드 가져오기 또는 설정
        /// </summary>
        public WebMethod Method
        {
            get
            {
                return _method;
            }
            set
            {
                _method = value;
            }
        }

        /// <summary>
        /// HTTP 요청 헤더 가져오기
        /// </summary>
        public WebHeaders Headers
        {
            get
            {
                return _headers;
            }            
        }

        /// <summary>
        /// HTTP 요청 콘텐츠 가져오기
        /// </summary>
        public WebContent Content
        {
            get
            {
                return _content;
            }
        }
    }

}
