/*
 * Exercises the project's small helpers and model types one at a time on inputs built inline, with
 * no server or engine. Each test pins down edge cases: where sequences stop, what null or unknown
 * input gives, and what equality compares.
 */
using System.Net;
using System.Net.Http;
using Speaker.Models;
using Xunit;

public class HelperTests
{
    [Fact]
    public void ToQueryStringEscapesValues()
    {
        // Values are URL-encoded, so a space becomes + and & becomes %26, and the pairs are joined
        // with & in the dictionary's order.
        var query = new Dictionary<string, string> { ["text"] = "a b&c", ["voice"] = "x" }.ToQueryString();
        Assert.Equal("text=a+b%26c&voice=x", query);
    }

    [Fact]
    public void UnfoldStopsWhereTheConditionFails()
    {
        // Unfold yields the seed first and stops at the first value that fails the condition, here
        // 16. UnfoldWhileNotNull stops at the null that "c" produces.
        Assert.Equal(new[] { 1, 2, 4, 8 }, 1.Unfold(x => x * 2, x => x < 10));
        Assert.Equal(new[] { "abc", "bc", "c" }, "abc".UnfoldWhileNotNull(s => s.Length > 1 ? s.Substring(1) : null));
    }

    [Fact]
    public void IterateWhileStopsWhereThePredicateFails()
    {
        Assert.Equal(new[] { 3, 2, 1 }, 3.IterateWhile(x => x - 1, x => x > 0));
        // A null seed yields nothing, so the seed itself is checked before it is yielded.
        Assert.Empty(((string)null).IterateWhileNotNull(s => s));
    }

    [Fact]
    public async Task ReadJsonAsyncReadsTheBody()
    {
        var response = new HttpResponseMessage { Content = new StringContent("{\"voices\":[{\"name\":\"a\"}]}") };
        var json = await response.ReadJsonAsync();
        Assert.Equal("a", (string)json["voices"][0]["name"]);
    }

    [Fact]
    public void GameInfoEqualityGoesByIdAndHandlesNulls()
    {
        var game = new GameInfo { Id = "1", Name = "One" };
        // Equality compares Id alone, so a different Name still counts as equal. Comparing with
        // null or with a string gives false, null equals null, and ToString gives the Name.
        Assert.True(game == new GameInfo { Id = "1", Name = "Other" });
        Assert.False(game == new GameInfo { Id = "2" });
        Assert.False(game == null);
        Assert.True((GameInfo)null == null);
        Assert.False(game.Equals("1"));
        Assert.Equal("One", game.ToString());
    }

    [Fact]
    public void LabelledIdMarksVisibleOutputs()
    {
        // An inactive entry gets " (Output)" after its label; an active one shows the label alone.
        Assert.Equal("Speakers (Output)", new LabelledId { Label = "Speakers" }.ToString());
        Assert.Equal("No audio", new LabelledId { Label = "No audio", IsActive = true }.ToString());
    }

    [Fact]
    public void NamedChoiceFindIgnoresCaseAndAnswersNullForUnknown()
    {
        // Find matches Value ignoring case and returns the same instance; an unknown value gives
        // null.
        Assert.Same(NamedChoice.Secondary, NamedChoice.Find(NamedChoice.Secondary.Value.ToUpperInvariant()));
        Assert.Null(NamedChoice.Find("unknown"));
    }

    [Fact]
    public void RateLimitFromResponseReadsHeadersOrGivesNull()
    {
        var response = new HttpResponseMessage();
        // A response without the headers gives null, while a null response throws
        // ArgumentNullException.
        Assert.Null(RateLimit.FromResponse(response));
        Assert.Throws<ArgumentNullException>(() => RateLimit.FromResponse(null));

        response.Headers.Add(Module.q<string>(-1116419999), "30");
        // A header that is not a number makes the whole result null, not a partial limit.
        response.Headers.Add(Module.p<string>(-290780584), "many");
        response.Headers.Add(Module.p<string>(85781410), "0");
        Assert.Null(RateLimit.FromResponse(response));

        // The header is removed first because Add would append a second value to it.
        response.Headers.Remove(Module.p<string>(-290780584));
        response.Headers.Add(Module.p<string>(-290780584), "29");
        // With all three numeric, 30, 29 and 0 come back as Limit, Remaining and a Reset at the
        // Unix epoch.
        var limit = RateLimit.FromResponse(response);
        Assert.Equal(30, limit.Limit);
        Assert.Equal(29, limit.Remaining);
        Assert.Equal(DateTime.UnixEpoch, limit.Reset.ToUniversalTime());
    }

    [Fact]
    public void TierNamesRoundTripAndUnknownFallsBackToTier1()
    {
        // Text that matches no tier falls back to Tier1; the other tiers round-trip through their
        // descriptions.
        Assert.Equal(SubscriptionTier.Tier1, "anything".ParseTier());
        foreach (var tier in new[] { SubscriptionTier.Prime, SubscriptionTier.Tier2, SubscriptionTier.Tier3 })
            Assert.Equal(tier, tier.GetTierDescription().ParseTier());
        Assert.NotEqual(SubscriptionTier.Tier1.GetTierDisplayName(), SubscriptionTier.Tier2.GetTierDisplayName());
    }

    [Fact]
    public void ShuffleKeepsTheItemsAndRandomElementRefusesAnEmptySource()
    {
        var items = Enumerable.Range(0, 50).ToList();
        // Shuffle works in place and keeps every item. Fifty items keeping their order by chance
        // has odds of 1 in 50!, so NotEqual holds in practice.
        items.Shuffle();
        Assert.Equal(Enumerable.Range(0, 50), items.OrderBy(x => x));
        Assert.NotEqual(Enumerable.Range(0, 50), items);
        Assert.Contains(new[] { 7, 8, 9 }.RandomElement(), new[] { 7, 8, 9 });
        // RandomElement returns one of the source's items and throws ArgumentException for an
        // empty source.
        Assert.Throws<ArgumentException>(() => new int[0].RandomElement());
    }

    [Fact]
    public void FragmentsAreReadFromTheirJson()
    {
        // The camelCase JSON names bind to the fragments' properties.
        var cheer = Newtonsoft.Json.JsonConvert.DeserializeObject<CheerFragment>("{\"name\":\"cheer\",\"bits\":100,\"color\":\"#fff\",\"startIndex\":1,\"endIndex\":9}");
        Assert.Equal(("cheer", 100, "#fff", 1, 9), (cheer.Name, cheer.Bits, cheer.Color, cheer.StartIndex, cheer.EndIndex));
        Assert.Equal("e1", Newtonsoft.Json.JsonConvert.DeserializeObject<EmoteFragment>("{\"id\":\"e1\"}").Id);
    }
}
