/*
 * Converts a voice object from any of several speech back ends into one common shape. Each
 * constructor overload takes that provider's own voice type and builds a display Name from a
 * provider prefix constant and voice fields joined by hyphen constants. It also sets the matching
 * Provider value, keeps the original object in Source and puts a language, locale or accent in
 * Detail. SpeechItem reads Name, Provider and Source from the descriptor it holds. IsDisabled is
 * not set by any constructor here, so it stays false until a caller changes it.
 */
using Amazon;
using Amazon.Polly;
using Amazon.Polly.Model;
using Google.Cloud.TextToSpeech.V1;
using IBM.Watson.TextToSpeech.v1.Model;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Speaker.Enums;
using System.Speech.Synthesis;
using static RuntimeAccelerator;

/// Ignore Spelling: Apla Cereproc Sapi

public class VoiceDescriptor
{
    public string Name { get; set; }
    public VoiceType Provider { get; set; }
    /// <summary>
    /// Typed as object so that one property can hold any provider's voice, which means callers need
    /// Provider to know which type to cast it back to.
    /// </summary>
    public object Source { get; set; }
    public string Detail { get; set; }
    public bool IsDisabled { get; set; }

    public VoiceDescriptor(System.Speech.Synthesis.VoiceInfo voice)
    {
        Name = voice.Name;
        Provider = VoiceType.SAPI5;
        Source = voice;
        // Detail receives the culture name, so a voice with an en-US culture gets "en-US".
        Detail = voice.Culture.Name;
    }

    public VoiceDescriptor(VoiceConfiguration voice)
    {
        // The name needs both SelectedVoice and SelectedEngine to be present, because the engine
        // value is placed between the bracket constants after the voice name.
        Name = Methods.Concat(new string[] { Constant(StringConstant.TEXT_AWS), voice.SelectedVoice.LanguageName, Constant(StringConstant.TEXT_HYPEN), voice.SelectedVoice.Name, Constant(StringConstant.TEXT_LEFT_BRACKET), voice.SelectedEngine.Value, Constant(StringConstant.TEXT_RIGHT_BRACKET) });
        Provider = VoiceType.AmazonPolly;
        Source = voice;
        Detail = voice.SelectedVoice.LanguageCode.Value;
    }

    public VoiceDescriptor(Google.Cloud.TextToSpeech.V1.Voice voice)
    {
        var name = voice.Name;
        var gender = voice.SsmlGender;
        // Only the first language code is kept, so a voice with an empty LanguageCodes list throws
        // here.
        var lang = voice.LanguageCodes[0];

        Name = Constant(StringConstant.TEXT_GOOGLE) + name + Constant(StringConstant.TEXT_HYPEN) + gender.ToString();
        Provider = VoiceType.Google;
        Source = voice;
        Detail = lang;
    }

    public VoiceDescriptor(IBM.Watson.TextToSpeech.v1.Model.Voice voice)
    {
        Name = Constant(StringConstant.TEXT_WATSON) + voice.Name + Constant(StringConstant.TEXT_HYPEN) + voice.Gender;
        Provider = VoiceType.Watson;
        Source = voice;
        Detail = voice.Language;
    }

    public VoiceDescriptor(Microsoft.CognitiveServices.Speech.VoiceInfo voice)
    {
        // Before the name is appended after the Azure prefix, every occurrence of one separator
        // constant in it is replaced by the hyphen constant.
        Name = Methods.Concat(
            Constant(StringConstant.TEXT_AZURE),
            voice.Name.Replace(Constant(StringConstant.TEXT_RIGHT_HYPEN), Constant(StringConstant.TEXT_HYPEN)));
        Provider = VoiceType.MicrosoftAzure;
        Source = voice;
        Detail = voice.Locale;
    }

    public VoiceDescriptor(VoiceInfo voice)
    {
        Name = Constant(StringConstant.TEXT_WELDERIA) + voice.Name + Constant(StringConstant.TEXT_HYPEN) + voice.Gender;
        Provider = VoiceType.WelderiaCloud;
        Source = voice;
        Detail = voice.Language;
    }

    public VoiceDescriptor(ClsVoicesInfo voice)
    {
        // Unlike the other overloads, this one puts language in the name and uses the accent as
        // Detail.
        Name = Methods.Concat(Constant(StringConstant.TEXT_CEREPROC), voice.Name, Constant(StringConstant.TEXT_HYPEN), voice.Gender.ToString(), Constant(StringConstant.TEXT_HYPEN), voice.Language);
        Provider = VoiceType.CereVoiceCloud;
        Source = voice;
        Detail = voice.Accent;
    }

    public VoiceDescriptor(VoiceModel voice)
    {
        Name = Methods.Concat(Constant(StringConstant.TEXT_UBERDUCK), voice.Name, Constant(StringConstant.TEXT_HYPEN), voice.Category, Constant(StringConstant.TEXT_HYPEN), voice.Language);
        Provider = VoiceType.UberDuck;
        Source = voice;
        Detail = voice.Locale;
    }

    public VoiceDescriptor(TtsMonsterVoiceData voice)
    {
        Name = Methods.Concat(Constant(StringConstant.TEXT_TTSMONSTER), voice.GetName());
        Provider = VoiceType.TtsMonster;
        Source = voice;
        // A fixed label is used as Detail because this voice type supplies no language field here.
        Detail = "TtsMonster";
    }

    public override string ToString()
    {
        // This returns Name followed by the provider enum name inside the bracket constants.
        return Methods.Concat(Name, Constant(StringConstant.TEXT_LEFT_BRACKET), Provider.ToString(), Constant(StringConstant.TEXT_RIGHT_BRACKET));
    }
}
