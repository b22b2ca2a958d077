/// <summary>
/// Carries an HTTP status code alongside the message, so catch blocks can branch on StatusCode.
/// </summary>
public class HttpStatusCodeException : System.Exception {
    private readonly System.Net.HttpStatusCode _statusCode;

    public System.Net.HttpStatusCode StatusCode {
        get {
            return _statusCode;
        }
    }

    public HttpStatusCodeException(System.Net.HttpStatusCode statusCode, string message) : base(message) {
        _statusCode = statusCode;
    }
}
