/*
 * Wraps a JSON web API for speech voices, with every request sent through one shared HttpClient.
 * LoginAsync stores the returned token as that client's default Authorization header, so the
 * session, voice-list and synthesis calls carry credentials only after a successful login.
 * GetVoicesAsync turns each JSON voice entry into a VoiceInfo, cleaning the id into a display name
 * and passing the language through a fixed lookup table. SynthesizeAsync posts the text with speed
 * and volume and copies the audio reply into a rewound MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public class WelderiaCloudClient : IDisposable
{
	/// <summary>
	/// Root for every relative request path; the trailing slash makes a path such as "x" resolve
	/// under "api/" instead of replacing it.
	/// </summary>
	private const string BaseUrl = "https://www.welderia-cloud.com/api/";

	private readonly HttpClient _client;

	private string _token;

	/// <summary>
	/// Display names keyed by raw locale; a locale with no entry here is shown unchanged.
	/// </summary>
	private readonly Dictionary<string, string> _localeNames = new Dictionary<string, string>();

	public WelderiaCloudClient()
	{
		_client = new HttpClient();
		// The environment variable replaces the constant when set, and it needs a trailing slash
		// for the same reason.
		_client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("WELDERIA_BASE_URL") ?? BaseUrl);
		_client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
		_client.DefaultRequestHeaders.Host = "www.welderia-cloud.com";
	}

	~WelderiaCloudClient()
	{
		Dispose();
	}

	public void Dispose()
	{
		_client?.Dispose();
	}

	public async Task<bool> LoginAsync(string userName, string password)
	{
		string url = "LOGIN_PATH";
		try
		{
			JObject body = new JObject();
			body["USER_NAME_KEY"] = userName;
			body["PASSWORD_KEY"] = password;
			HttpResponseMessage response = await AsyncExt.PostStringAsync(_client, url, body.ToString(), "application/json", "LOGIN_REQUEST");
			if (response.IsSuccessStatusCode)
			{
				JObject json = (JObject)await response.ReadJsonAsync();
				if (json.ContainsKey("TOKEN_KEY"))
				{
					_token = json.Value<string>("TOKEN_KEY").Trim();
					// Each later request on _client carries this header, and the token is trimmed
					// so that stray whitespace does not reach the header.
					_client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("AUTH_SCHEME", _token);
					return true;
				}
				// A success reply without a token gives false rather than an exception.
				return false;
			}
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				JObject errorJson = (JObject)await response.ReadJsonAsync();
				throw new MessageException(errorJson.Value<string>("ERROR_KEY"));
			}
			string content = await response.Content.ReadAsStringAsync();
			throw new HttpResponseStatusException(response.StatusCode, content);
		}
		catch (Exception ex)
		{
			// Any failure is logged and rethrown as a MessageException carrying only the message,
			// so callers see one exception type. This includes the MessageException raised for a
			// 401, which is wrapped again.
			Log.Error(ex, "LOGIN_ERROR_MESSAGE");
			throw new MessageException(ex.Message);
		}
	}

	public async Task ValidateSessionAsync()
	{
		string url = "SESSION_PATH";
		try
		{
			HttpResponseMessage response = await AsyncExt.SendWithHeadersAsync(_client, url, null, "get", "SESSION_REQUEST");
			// A null response counts as a valid session.
			if (response == null || response.IsSuccessStatusCode)
			{
				return;
			}
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				JObject errorJson = (JObject)await response.ReadJsonAsync();
				throw new MessageException(errorJson.Value<string>("ERROR_KEY"));
			}
			string content = await response.Content.ReadAsStringAsync();
			throw new HttpResponseStatusException(response.StatusCode, content);
		}
		catch (Exception ex)
		{
			// Failures, including a 401, are only logged, so the method completes normally and
			// callers cannot detect an invalid session from it.
			Log.Error(ex, "REQUEST_ERROR_MESSAGE");
		}
	}

	public async Task<List<VoiceInfo>> GetVoicesAsync()
	{
		string url = "VOICES_PATH";
		try
		{
			HttpResponseMessage response = await AsyncExt.SendWithHeadersAsync(_client, url, null, "get", "VOICES_REQUEST");
			// A null response gives an empty list, the same as a reply without the voices key.
			if (response == null)
			{
				return new List<VoiceInfo>();
			}
			if (!response.IsSuccessStatusCode)
			{
				string content = await response.Content.ReadAsStringAsync();
				throw new HttpResponseStatusException(response.StatusCode, content);
			}
			JObject json = (JObject)await response.ReadJsonAsync();
			if (!json.ContainsKey("VOICES_KEY"))
			{
				return new List<VoiceInfo>();
			}
			JArray voices = json.Value<JArray>("VOICES_KEY");
			List<VoiceInfo> result = new List<VoiceInfo>();
			foreach (JToken item in voices)
			{
				VoiceInfo voice = new VoiceInfo();
				voice.Id = item.Value<string>("ID_KEY");
				voice.Name = CleanVoiceName(voice.Id);
				voice.Gender = item.Value<int>("GENDER_KEY");
				voice.Engine = item.Value<string>("TYPE_KEY");
				string locale = item.Value<string>("LOCALE_KEY");
				// A null locale makes TryGetValue throw ArgumentNullException, which the catch
				// below wraps.
				if (_localeNames.TryGetValue(locale, out string localeName))
				{
					voice.Locale = localeName;
				}
				else
				{
					voice.Locale = locale;
				}
				voice.Language = MapLanguage(item.Value<string>("LANGUAGE_KEY"));
				result.Add(voice);
			}
			return result;
		}
		catch (Exception ex)
		{
			// Logged, then rethrown as an HttpResponseStatusException built from the message
			// alone.
			Log.Error(ex, "VOICES_ERROR_MESSAGE");
			throw new HttpResponseStatusException(ex.Message);
		}
	}

	public async Task<MemoryStream> SynthesizeAsync(VoiceInfo voice, string text, int speed, int volume)
	{
		string url = "SYNTHESIZE_PATH";
		// The body is built before the try, so a null voice throws NullReferenceException without
		// being logged or wrapped.
		JObject body = new JObject();
		body["VOICE_KEY"] = voice.Id;
		body["TEXT_KEY"] = text;
		body["OPTION_1_KEY"] = "OPTION_1_VALUE";
		body["TYPE_KEY"] = "TYPE_VALUE";
		body["SPEED_KEY"] = speed;
		body["VOLUME_KEY"] = volume;
		body["OPTION_2_KEY"] = 32768;
		body["OPTION_3_KEY"] = 22050;
		body["OPTION_4_KEY"] = "OPTION_4_VALUE";
		try
		{
			HttpResponseMessage response = await AsyncExt.PostStringAsync(_client, url, body.ToString(), "application/json", "SYNTHESIZE_REQUEST");
			if (!response.IsSuccessStatusCode)
			{
				// A non-success status gives null instead of an exception, so callers must check
				// for it.
				return null;
			}
			MemoryStream memoryStream = new MemoryStream();
			using (Stream stream = await response.Content.ReadAsStreamAsync())
			{
				// The reply is copied in 16 KiB chunks until ReadAsync returns 0.
				byte[] buffer = new byte[16384];
				int read;
				while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
				{
					memoryStream.Write(buffer, 0, read);
				}
			}
			// Rewinding lets the caller read from the start; without it, the first read would
			// return 0 bytes.
			memoryStream.Position = 0;
			return memoryStream;
		}
		catch (Exception ex)
		{
			Log.Error(ex, "REQUEST_ERROR_MESSAGE");
			throw new HttpResponseStatusException(ex.Message);
		}
	}

	/// <summary>
	/// For example, an id of the prosody-wrapped form "&lt;prosody&gt;&lt;pitch
	/// middle="L98"&gt;X&lt;/pitch&gt;&lt;/prosody&gt;" becomes "X", and each pause marker turns
	/// into a single space. A null id throws, and GetVoicesAsync wraps that exception.
	/// </summary>
	private string CleanVoiceName(string voiceId)
	{
		return voiceId.Replace("<prosody><pitch middle=\"L98\">", "").Replace("</pitch></prosody>", "")
			.Replace("###_pau=\"250\"###", " ");
	}

	private string MapLanguage(string language)
	{
		// Matching is exact and case-sensitive, and several inputs can share one result. An
		// unmatched or null input falls to the discard arm and is returned unchanged.
		return language switch
		{
			"microsoft.com/Windows/Desktop/40" => "Bakoba", 
			"microsoft.com/Windows/Desktop/41" => "Pakoba", 
			"Zuzana-Premium" => "Cerstva", 
			"Petr_Enhanced_harmony" => "Unhance2cze", 
			"Petr_EmbeddedCerence" => "embedded", 
			"Alena_Embedded" => "embedded", 
			"Zuzana-Embedded" => "embedded", 
			"Zuzana" => "Cerstva", 
			"Tomas-Premium" => "Janus", 
			"Tomas" => "Janus", 
			"Tomas-Embedded" => "embedded", 
			"mbrola_cs1" => "Cerstva", 
			"Jakub-Embedded" => "embedded", 
			"helena" => "Monika", 
			"Chantal-Embedded" => "embedded", 
			"Louis" => "Farah", 
			"Louis-Embedded" => "farah", 
			"Louis-Premium" => "Farah", 
			"Louis-Enhanced_harmony" => "EnhancedPlus", 
			"Antoine" => "Bernard", 
			"femme1" => "Bernard", 
			"Antoine-Beta" => "BernardPka30", 
			"Antoine-Embedded" => "Embedded", 
			"Antoine-Premium" => "Bernard", 
			_ => language, 
		};
	}
}
