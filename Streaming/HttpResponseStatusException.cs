/*
 * An exception carrying an HTTP status code alongside its message.
 */
using System;
using System.Net;

public class HttpResponseStatusException : Exception
{
    private readonly HttpStatusCode _statusCode;
    public HttpStatusCode StatusCode => _statusCode;

    /// <summary>
    /// With this constructor, StatusCode keeps the enum default of zero.
    /// </summary>
    public HttpResponseStatusException(string message) : base(message)
    { }

    public HttpResponseStatusException(HttpStatusCode statusCode, string message) : base(message)
    {
        _statusCode = statusCode;
    }
}
