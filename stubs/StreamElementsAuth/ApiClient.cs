// Stand-in for the OAuth sign-in client StreamElementsClient builds (ApiClient, ApiRequestBuilder and their exceptions).
// Sign-in services are not rebuilt: it answers from the tokens and settings it was built with and refuses when it has none.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public class ApiRequestBuilder
{
    internal string Name, AccessToken, RefreshToken, RedirectUri, ClientId, ClientSecret, AuthorizeUrl, TokenUrl;
    internal List<string> Scopes;

    public void SetName(string value) => Name = value;
    public void SetAccessToken(string value) => AccessToken = value;
    public void SetRefreshToken(string value) => RefreshToken = value;
    public void SetRedirectUri(string value) => RedirectUri = value;
    public void SetClientId(string value) => ClientId = value;
    public void SetClientSecret(string value) => ClientSecret = value;
    public void SetAuthorizeUrl(string value) => AuthorizeUrl = value;
    public void SetTokenUrl(string value) => TokenUrl = value;
    public void SetScopes(List<string> value) => Scopes = value;
}

public class ApiClient
{
    private const long Lifetime = 3600;
    private readonly ApiRequestBuilder settings;

    public ApiClient(ApiRequestBuilder builder) => settings = builder;

    // Signs in with the access token it was built with.
    public Task<OAuthToken> AuthorizeAsync(string code, bool useStoredTokens, string state)
    {
        if (string.IsNullOrEmpty(settings.ClientId) || string.IsNullOrEmpty(settings.AccessToken))
            throw new AuthorizationException(settings.Name + ": no access token to sign in with");
        return Task.FromResult(Issue(settings.RefreshToken, null, null));
    }

    // Renews the given token with its refresh token.
    public Task<OAuthToken> RefreshAsync(OAuthToken tokens)
    {
        if (string.IsNullOrEmpty(settings.ClientId) || string.IsNullOrEmpty(tokens?.Refresh))
            throw new TokenRefreshException(settings.Name + ": no refresh token");
        return Task.FromResult(Issue(tokens.Refresh, tokens.Jwt, tokens.AuthToken));
    }

    private OAuthToken Issue(string refresh, string jwt, string authToken) => new OAuthToken
    {
        Access = settings.AccessToken,
        Refresh = refresh,
        Expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Lifetime,
        Jwt = jwt,
        AuthToken = authToken
    };
}

public class AuthorizationException : Exception
{
    public AuthorizationException(string message) : base(message) { }
}

public class TokenRefreshException : Exception
{
    public TokenRefreshException(string message) : base(message) { }
}
