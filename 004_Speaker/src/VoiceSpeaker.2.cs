using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Speaker.Enums;

public partial class VoiceSpeaker
{
    [AsyncStateMachine(typeof(WelderiaSetupStateMachine))]
    public Task<bool> SetupWelderiaAsync(string apiUser, string apiKey)
    {
        WelderiaSetupStateMachine stateMachine = new WelderiaSetupStateMachine();
        stateMachine._Bmmue4ffCpu2WjEHU8j2tnsdD9B = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.ApiUser = apiUser;
        stateMachine.ApiKey = apiKey;
        stateMachine.State = -1;
        stateMachine._Bmmue4ffCpu2WjEHU8j2tnsdD9B.Start(ref stateMachine);
        return stateMachine._Bmmue4ffCpu2WjEHU8j2tnsdD9B.Task;
    }

    [AsyncStateMachine(typeof(CereVoiceSetupStateMachine))]
    public Task<bool> SetupCereVoiceAsync(string apiUser, string apiKey)
    {
        CereVoiceSetupStateMachine stateMachine = new CereVoiceSetupStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.ApiUser = apiUser;
        stateMachine.ApiKey = apiKey;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(UberDuckLoader))]
    public Task<bool> LoadUberDuckAsync(string endpoint, string apiKey, int timeout)
    {
        UberDuckLoader stateMachine = new UberDuckLoader();
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.Endpoint = endpoint;
        stateMachine.ApiKey = apiKey;
        stateMachine.Timeout = timeout;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(SpeechRequestState))]
    public Task<bool> SetupServiceAsync(string account, string apiKey)
    {
        SpeechRequestState stateMachine = new SpeechRequestState();
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine._ppTcpskUC2mg6J75WIN8pb2jufx = account;
        stateMachine.ApiKey = apiKey;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(RemoveVoiceStateMachine))]
    public Task RemoveVoiceAsync(VoiceType voiceType)
    {
        RemoveVoiceStateMachine stateMachine = new RemoveVoiceStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.Voice = voiceType;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    private void SetState(State newState)
    {
        state = newState;
        stateChangedHandler?.Invoke(this, state);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnVoiceStarted(object sender, VoiceType voiceType)
    {
        PrintLine(ConcatStrings(voiceType.ToString(), ""));
        queuedHandler?.Invoke(this, currentRequest);
        SetState(State.Speaking);
        OpenGate(_hKIorhQ7HVraNl6DTnt2BBF2Bs1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnVoiceCompleted(object sender, VoiceType voiceType)
    {
        PrintLine(ConcatStrings(voiceType.ToString(), ""));
        speakingCompletedHandler?.Invoke(this, currentRequest);
        SetState(_jE0cR1w4gUJSawbPfTRKFPkN5Fm ? State.Stopped : State.Idle);
        CloseGate(_hKIorhQ7HVraNl6DTnt2BBF2Bs1);
    }

    ~VoiceSpeaker()
    {
    }

    private bool HasEngines
    {
        get
        {
            return activeVoices.Values.Any(_4moB3BLbIzehJKde2MB3DcgJawS.fi._g5dYZK3sxaGJasoN7roK0U6Eg4F);
        }
    }

    [AsyncStateMachine(typeof(_Vt7SUnftxcrdHMeG2wIicbNbWm1))]
    private Task ProcessQueueAsync(CancellationTokenSource cancelSource)
    {
        _Vt7SUnftxcrdHMeG2wIicbNbWm1 stateMachine = new _Vt7SUnftxcrdHMeG2wIicbNbWm1();
        stateMachine._c5K5fJLXHQNd1NdQ1q1NUSaDomd = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.CancelSource = cancelSource;
        stateMachine.State = -1;
        stateMachine._c5K5fJLXHQNd1NdQ1q1NUSaDomd.Start(ref stateMachine);
        return stateMachine._c5K5fJLXHQNd1NdQ1q1NUSaDomd.Task;
    }

    [AsyncStateMachine(typeof(StopVoicesStateMachine))]
    public Task StopAllAsync()
    {
        StopVoicesStateMachine stateMachine = new StopVoicesStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(_doC7ryiveecmFFa6PD5enuhcOKH))]
    public Task ReloadEnginesAsync()
    {
        _doC7ryiveecmFFa6PD5enuhcOKH stateMachine = new _doC7ryiveecmFFa6PD5enuhcOKH();
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    public List<string> GetVoiceDescriptions()
    {
        return voices.Select(_4moB3BLbIzehJKde2MB3DcgJawS.fi.DescribeVoice).ToList();
    }

    public List<VoiceDescriptor> GetVoices()
    {
        return voices.ToList();
    }

    public bool HasVoice(string name)
    {
        _s5I79jDe4fLFmhc7aqEeHprvgah matcher = new _s5I79jDe4fLFmhc7aqEeHprvgah();
        matcher._Vz2PkEvcbFzBXMS3hIVKnLFYW9R = name;
        return voices.FirstOrDefault(matcher.NameEquals) != null;
    }

    public void ResetVoices()
    {
        voices.ForEach(_4moB3BLbIzehJKde2MB3DcgJawS.fi.DisableVoice);
    }

    public bool SelectVoiceByName(string name)
    {
        _7PW3M9UpqatbS6W9D5EF1YRBREA matcher = new _7PW3M9UpqatbS6W9D5EF1YRBREA();
        matcher._UMpYanpK4hf7dwqkWfuUCXgp3lA = name;
        VoiceDescriptor voice = voices.FirstOrDefault(matcher.NameMatches);
        if (voice != null)
        {
            voice.IsDefault = true;
            return true;
        }
        return false;
    }

    public bool SelectVoicesById(string id)
    {
        _wy9ju9lXSDOQJ0EJxJmmMkUsZhg matcher = new _wy9ju9lXSDOQJ0EJxJmmMkUsZhg();
        matcher._GXOwbohFWOpTEp2A3TCMFiYR0dj = id;
        if (IsBlank(matcher._GXOwbohFWOpTEp2A3TCMFiYR0dj))
        {
            return false;
        }
        foreach (VoiceDescriptor item in voices.Where(matcher.IdEquals))
        {
            item.IsDefault = true;
        }
        return true;
    }

    public void SelectVoices(List<string> names, List<string> ids = null)
    {
        ResetVoices();
        foreach (string item in names)
        {
            SelectVoiceByName(item);
        }
        if (ids == null)
        {
            return;
        }
        foreach (string item2 in ids)
        {
            _4tZdKRgkQe6BhvqNNF3emrlCdLC matcher = new _4tZdKRgkQe6BhvqNNF3emrlCdLC();
            matcher._IpzOjjszMZtBIAJYjaMZqKmgjdq = item2;
            foreach (VoiceDescriptor item3 in voices.Where(matcher.IdMatches))
            {
                item3.IsDefault = true;
            }
        }
    }

    public List<VoiceDescriptor> GetDisabledVoices()
    {
        return voices.Where(_4moB3BLbIzehJKde2MB3DcgJawS.fi.IsDisabled).ToList();
    }

    public void QueueSpeech(SpeechItem item)
    {
        item.Text = TrimText(item.Text);
        if (IsBlank(item.Text))
        {
            return;
        }
        failedHandler?.Invoke(this, item);
        pending.Enqueue(item);
    }
}
