namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>
    /// WebClient Response Paramter
    /// </summary>
    public class WebResponseMessage
    {
        private bool _isError;

        /// <summary>
        /// A new message reads as OK with IsError false, so a response counts as successful unless
        /// something sets these fields. Callers check both fields.
        /// </summary>
        private WebStatusCode _statusCode = WebStatusCode.OK;

        /// <summary>
        /// ErrorMessage starts as an empty string, not null.
        /// </summary>
        private string _errorMessage = string.Empty;

        private WebHeaders _headers = new WebHeaders();

        private WebContent _content = new WebContent();

        public WebResponseMessage()
        {
        }

        /// <summary>
        /// HTTP 상태코드
        /// </summary>
        public WebStatusCode StatusCode
        {
            get
            {
                return _statusCode;
            }
            // StatusCode is writable, and it is rewritten after the fact when an API key fetch
            // fails.
            set
            {
                _statusCode = value;
            }
        }

        /// <summary>
        /// HTTP Request Is Error
        /// </summary>
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                _isError = value;
            }
        }

        /// <summary>
        /// HTTP Request Fail Error Message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }

        /// <summary>
        /// HTTP 응답 헤더 가져오기
        /// </summary>
        public WebHeaders Headers
        {
            get
            {
                return _headers;
            }
        }
        
        /// <summary>
        /// HTTP 응답 콘텐츠 가져오기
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
