/*
 * Sends HTTP requests through an HttpClient and turns network failures into logged errors and a
 * null response instead of exceptions. Both methods build an HttpRequestMessage, copy any extra
 * headers onto it unvalidated, await SendAsync, and log failures with the caller's member name and
 * the URL. Callers must check for null before using the result, and they own the disposal of any
 * response returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Serilog;

public static class AsyncExt
{
    // This method catch and log potential exceptions in a standardised way.
    // If an exception is raised, the request URL and the calling member are logged (Error) with the exception.
    public static async Task<HttpResponseMessage> SendWithHeadersAsync( this HttpClient client,
                                                                         string url,
                                                                         Dictionary<string, string>
                                                                             headers = null,
                                                                         string method = "get",
                                                                         [CallerMemberName] string
                                                                             callerName = null )
    {
        // Stays null on every caught failure, so null is the caller's only failure signal.
        HttpResponseMessage response = null;
        try
        {
            // Building the request sits inside the try, but errors from it are not of the filtered
            // types and still reach the caller.
            var request =
                new HttpRequestMessage( HttpMethod.Parse( method ), url );
            if ( headers != null )
                foreach ( var header in headers )
                    request.Headers.TryAddWithoutValidation( header.Key, header.Value );

            // ConfigureAwait(false) lets the continuation run without the captured synchronization
            // context.
            response = await client.SendAsync( request ).ConfigureAwait( false );
        }
        catch ( Exception e ) when ( e is WebException || e is HttpRequestException || e is SocketException )
        {
            Log.Error( e, @"HTTP request sent to, {0}. Request: {1}.", callerName, url );
        }
        catch ( Exception e ) when ( e is AggregateException )
        {
            // Only exceptions yielded along the InnerException chain whose type is exactly
            // WebException are logged, since subclasses fail the equality test. If none match, the
            // aggregate is swallowed silently and null is returned.
            foreach ( var innerEx in e.UnfoldWhileNotNull( ex => ex.InnerException )
                                      .Where( ex => ex.GetType() == typeof( WebException ) ) )
                Log.Error( innerEx, @"HTTP request sent to, {0}. Request: {1}.", callerName, url );
        }

        return response;
    }

    // Sends a request with a text body; exceptions are caught and logged like in SendWithHeadersAsync.
    public static async Task<HttpResponseMessage> PostStringAsync( this HttpClient client,
                                                                   string url,
                                                                   string body,
                                                                   string mediaType,
                                                                   [CallerMemberName] string
                                                                       callerName = null,
                                                                   Dictionary<string, string> headers = null )
    {
        HttpResponseMessage response = null;
        // The request is built before the try, so a null body throws here and reaches the caller
        // unlogged.
        var request = new HttpRequestMessage( HttpMethod.Post, url )
        {
            //Prepare a new body (content;) for the request, HTTP.
            Content = new StringContent( body.ToString(), Encoding.UTF8, mediaType )
        };
        // TryAddWithoutValidation ignores failures, so a header the request rejects, such as a
        // content header, is dropped without notice.
        if ( headers != null )
            foreach ( var header in headers )
                request.Headers.TryAddWithoutValidation( header.Key, header.Value );
        try
        {
            // Exceptions outside the filters below, such as a timeout's TaskCanceledException,
            // propagate to the caller.
            response = await client.SendAsync( request ).ConfigureAwait( false );
        }
        catch ( Exception e ) when ( e is WebException || e is HttpRequestException || e is SocketException )
        {
            Log.Error( e, @"HTTP request sent to, {0}. Request: {1}.", callerName, url );
        }
        catch ( Exception e ) when ( e is AggregateException )
        {
            foreach ( var innerEx in e.UnfoldWhileNotNull( ex => ex.InnerException )
                                      .Where( ex => ex.GetType() == typeof( WebException ) ) )
                Log.Error( innerEx, @"HTTP request sent to, {0}. Request: {1}.", callerName, url );
        }

        // This is null after any caught failure, even when nothing was logged.
        return response;
    }
}
