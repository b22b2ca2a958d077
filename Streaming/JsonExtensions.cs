using Newtonsoft.Json.Linq;

public static class JsonExtensions
{
    // A token that is missing, null, an empty string, or an array/object without values.
    public static bool IsNullOrEmpty(this JToken token)
    {
        return token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined
            || (token.Type == JTokenType.String && token.ToString().Length == 0)
            || ((token.Type == JTokenType.Array || token.Type == JTokenType.Object) && !token.HasValues);
    }
}
