using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Shared contract for all speech engines
/// </summary>
interface ISpeechEngine {
    /// <summary>
    /// Get a list of all voices of the engine
    /// </summary>
    /// <returns>List of all voices</returns>
    Task<List<VoiceDescriptor>> GetVoicesAsync();

    /// <summary>
    /// Stop speaking
    /// </summary>
    void Stop();

    /// <summary>
    /// Whether the engine is playing now
    /// </summary>
    bool IsPlaybackGateSet();

    /// <summary>
    /// Speak text that is given
    /// </summary>
    /// <param name="textToSpeak">Text which you wish to speak</param>
    void Speak(SpeechItem textToSpeak);
}
