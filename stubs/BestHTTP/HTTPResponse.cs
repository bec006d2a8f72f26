// Stand-in for BestHTTP's HTTPResponse: the status code and the body of a server's answer.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public HTTPResponse(int statusCode, string dataAsText)
        {
            StatusCode = statusCode;
            DataAsText = dataAsText;
        }

        public int StatusCode { get; private set; }
        public string DataAsText { get; private set; }

        /// <summary>A 2xx status, or a 304.</summary>
        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }
    }
}
