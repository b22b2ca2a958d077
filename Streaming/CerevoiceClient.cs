/*
 * Talks to the CereVoice Cloud REST service: it logs in with Basic credentials, keeps a bearer
 * token on the shared HttpClient, lists voices and turns text into WAV audio. AuthenticateAsync
 * stores the encoded credentials, fetches the first token and starts a one-shot timer. Each tick
 * fetches a new token with the same credentials and restarts the timer, so the token is renewed
 * about every minute until LogoutAsync or Dispose detaches the handler. Requests go through
 * AsyncExt helpers, and failures are logged and surface as MessageException or
 * HttpResponseStatusException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public class CerevoiceClient:IDisposable
	{
		private const string AllavelApiAddress = "https://api.cerevoice.com/v2/";
		private readonly HttpClient _client;
		private readonly Timer _timerTokenCheck;
		private const int _tokenRenewalTimeDelay = 60000;
		private string _userCredentials;
		private string _bearerToken;
		private string _tokenExpiresAt;

		public CerevoiceClient()
		{
			_client = new HttpClient();
			// When the CEREVOICE_BASE_URL environment variable is set it replaces the address,
			// while the Host header below stays fixed either way.
			_client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("CEREVOICE_BASE_URL") ?? AllavelApiAddress);
			_client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header
			_client.DefaultRequestHeaders.Host = "api.cerevoice.com";

			_timerTokenCheck = new Timer();
			// One-shot timer: each tick must call Start again, and because that happens only after
			// the refresh finishes, two refreshes never overlap.
			_timerTokenCheck.AutoReset = false;
		}

		~CerevoiceClient()
		{
			Dispose();
		}

		public async Task<bool> AuthenticateAsync(string username, string password)
		{
			string userCreds = username + ":" + password;
			// Basic credentials are the base64 of "user:password" in ISO-8859-1; for example, "ab"
			// and "cd" give "YWI6Y2Q=". They are kept so timer refreshes can log in again without
			// the original arguments.
			_userCredentials = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(userCreds));
			if (!await RequestAccessTokenAsync())
			{
				return false;
			}
			_timerTokenCheck.Interval = _tokenRenewalTimeDelay;
			// Removing the handler before adding it keeps repeated AuthenticateAsync calls from
			// stacking several handlers on the timer.
			_timerTokenCheck.Elapsed -= TokenCheckTimerEvent;
			_timerTokenCheck.Elapsed += TokenCheckTimerEvent;
			_timerTokenCheck.Start();
			return true;
		}

		/// <summary>
		/// Returns true once a token is stored, and false when there is no response or the JSON has
		/// no access_token. Every other outcome, including 401 and other error statuses, ends in
		/// the catch and is rethrown as a MessageException carrying the inner message.
		/// </summary>
		public async Task<bool> RequestAccessTokenAsync()
		{
			const string command = "oauth/authenticate";
			const string method = "post";

			try
			{
				var headers = new Dictionary<string, string>()
				{
				    {"Authorization","Basic " + _userCredentials}
				};
				HttpResponseMessage response = await AsyncExt.SendWithHeadersAsync(_client, command, headers, method);

				if (response == null)
				{
					return false;
				}
				if (response.IsSuccessStatusCode)
				{
					JObject json = (JObject)await response.ReadJsonAsync();
					if (!json.ContainsKey("access_token"))
					{
						return false;
					}
					_bearerToken = json.Value<string>("access_token").Trim();
					// expires_at is required as well: if it is absent, Trim on null throws and the
					// call fails through the catch.
					_tokenExpiresAt = json.Value<string>("expires_at").Trim();
					// Setting the default header makes every later request on this client carry
					// the new token.
					_client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _bearerToken);
					return true;
				}
				if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					JObject error = (JObject)await response.ReadJsonAsync();
					throw new MessageException(error.Value<string>("message"));
				}
				string responseString = await response.Content.ReadAsStringAsync();
				throw new HttpResponseStatusException(response.StatusCode, responseString);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "OAuth2Refresh() ");
				throw new MessageException(ex.Message);
			}
		}

		/// <summary>
		/// Timer is used to do refresh tokens
		/// </summary>
		private async void TokenCheckTimerEvent(object source, ElapsedEventArgs e)
		{
			Log.Debug("TokenRefreshTimerEvent()");
			// The handler is async void, so anything not caught below escapes to the timer thread.
			// A success and a false result both restart after one minute, since 60000 ms equals
			// TimeSpan.FromMinutes(1); a caught exception restarts with the interval unchanged.
			try
			{
				if (await RequestAccessTokenAsync())
				{
					_timerTokenCheck.Interval = _tokenRenewalTimeDelay;
					_timerTokenCheck.Start();
				}
				else
				{
					_timerTokenCheck.Interval = TimeSpan.FromMinutes(1).TotalMilliseconds;
					_timerTokenCheck.Start();
				}
			}
			catch (HttpResponseStatusException ex)
			{
				Log.Error(ex, "TokenCheckTimerEvent() ");
				_timerTokenCheck.Start();
			}
			catch (MessageException ex)
			{
				Log.Error(ex, "TokenCheckTimerEvent() ");
				_timerTokenCheck.Start();
			}
		}

		public async Task LogoutAsync()
		{
			const string command = "oauth/logout";
			const string method = "post";

			try
			{
				// The timer is detached and stopped first, so no refresh runs during or after
				// logout.
				_timerTokenCheck.Elapsed -= TokenCheckTimerEvent;
				_timerTokenCheck.Stop();

				HttpResponseMessage response = await AsyncExt.SendWithHeadersAsync(_client, command, null, method);

				// A missing response counts as done. Error statuses are thrown only to be logged
				// by the catch, so the caller never sees a logout failure.
				if (response == null || response.IsSuccessStatusCode)
				{
					return;
				}
				if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					JObject error = (JObject)await response.ReadJsonAsync();
					throw new MessageException(error.Value<string>("message"));
				}
				string responseString = await response.Content.ReadAsStringAsync();
				throw new HttpResponseStatusException(response.StatusCode, responseString);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "LogoutAsync() ");
			}
		}

		/// <summary>
		/// Returns an empty list when there is no response or no "Voices" key. An error status or
		/// any parse failure is logged and rethrown as HttpResponseStatusException.
		/// </summary>
		public async Task<List<ClsVoicesInfo>> ListVoicesAsync()
		{
			const string command = "voice_list";
			const string method = "get";

			try
			{
				HttpResponseMessage response = await AsyncExt.SendWithHeadersAsync(_client, command, null, method);

				JObject jResponse;
				if (response != null)
				{
					if (response.IsSuccessStatusCode)
					{
						jResponse = (JObject)await response.ReadJsonAsync();
					}
					else
					{
						string responseString = await response.Content.ReadAsStringAsync();
						throw new HttpResponseStatusException(response.StatusCode, responseString);
					}
				}
				else
				{
					return new List<ClsVoicesInfo>();
				}

				if (!jResponse.ContainsKey("Voices"))
				{
					return new List<ClsVoicesInfo>();
				}

				JArray voicesArray = jResponse.Value<JArray>("Voices");
				var voices = new List<ClsVoicesInfo>();

				IEnumerator<JToken> enumerator = voicesArray.GetEnumerator();

				try
				{
					while (enumerator.MoveNext())
					{
						JToken voice = enumerator.Current;
						// Gender maps "female" to 0 and anything else, including a missing field,
						// to 1.
						ClsVoicesInfo result = new ClsVoicesInfo()
						{
							Name = voice.Value<string>("name"),
							DefaultSampleRate = voice.Value<string>("default_sample_rate"),
							Description = voice.Value<string>("description"),
							Accent = voice.Value<string>("accent"),
							Product = voice.Value<string>("product"),
							Language = voice.Value<string>("language"),
							Status = voice.Value<string>("status"),
							Region = voice.Value<string>("region"),
							Version = voice.Value<string>("version"),
							Gender = voice.Value<string>("gender") == "female" ? 0 : 1
						};

						// The rate field may be an array or a single number. From an array the
						// last value is kept, so [8000, 16000, 48000] gives 48000. A voice without
						// the field makes the indexer return null and fails the whole listing.
						if (voice["available_sample_rates"].Type == JTokenType.Array)
						{
							IEnumerable<int> rates = voice["available_sample_rates"].Children().Values<int>();
							result.AvailableSampleRates = rates.Last();
						}
						else
						{
							result.AvailableSampleRates = voice.Value<int>("available_sample_rates");
						}

						voices.Add(result);
					}
				}
				finally
				{
					if (enumerator != null)
						enumerator.Dispose();
				}

				return voices;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "ListVoicesAsync() ");
				throw new HttpResponseStatusException(ex.Message);
			}
		}

		/// <summary>
		/// Posts the text as text/plain, with query parameters taken from the voice including its
		/// sample rate. It returns the WAV body in a MemoryStream rewound to position 0, which the
		/// caller owns. A non-success status returns null, and any exception is logged and rethrown
		/// as HttpResponseStatusException.
		/// </summary>
		public async Task<MemoryStream> GenerateSpeech(ClsVoicesInfo voice, string text)
		{
			var requestParameters = new Dictionary<string, string>()
            {
                {"audio_format", "wav"},
                {"voice", voice.Name},
                {"language", voice.Language},
                {"accent", voice.Accent},
                {"sample_rate", voice.AvailableSampleRates.ToString()},
			};
			string command = "speech?" + requestParameters.ToQueryString();

			try
			{
				HttpResponseMessage response = await AsyncExt.PostStringAsync(_client, command, text, "text/plain", "audio/wav");

				if (response.IsSuccessStatusCode)
				{
					MemoryStream retVal = new MemoryStream();

					using (Stream responseStream = await response.Content.ReadAsStreamAsync())
					{
						byte[] buffer = new byte[16384];
						int read;
						// Copies in 16 KiB chunks until ReadAsync returns 0.
						while ((read = await responseStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							retVal.Write(buffer, 0, read);
						}
						retVal.Position = 0;

						return retVal;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "GenerateSpeech() ");
				throw new HttpResponseStatusException(ex.Message);
			}

			return null;
		}

		public void Dispose()
		{
			// Detaches and stops the timer before disposing the client, so no refresh runs against
			// a disposed client. The finalizer also calls this method.
			_timerTokenCheck.Elapsed -= TokenCheckTimerEvent;
			_timerTokenCheck.Stop();
			_client?.Dispose();
		}
	}
