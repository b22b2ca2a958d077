/// <summary>
/// Wraps a RateLimit taken from an API response and exposes it through Response; the HTTP
/// constructor builds that RateLimit itself and refuses to create the exception when none can be
/// parsed.
/// </summary>
public class ApiResponseException : System.Exception {
    private readonly RateLimit _response;

    public RateLimit Response {
        get {
            return _response;
        }
    }

    public ApiResponseException(RateLimit response) {
        _response = response;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ApiResponseException(System.Net.Http.HttpResponseMessage message) {
        // If FromResponse yields null, the constructor throws a plain System.Exception with a
        // stored message, so callers get that exception rather than an ApiResponseException with a
        // null Response.
        RateLimit parsed = RateLimit.FromResponse(message);
        RateLimit value = parsed;
        if (parsed == null) {
            throw CreateException(Module.s<string>(1418924243));
        }
        _response = value;
    }


    internal static System.Exception CreateException(string message) {
        return new System.Exception(message);
    }
}
