/*
 * Lists the speech engine kinds, each with an explicit integer value.
 */
using System;

namespace Speaker.Enums {
    public enum VoiceType {
        SAPI5 = 0,
        /// <summary>
        /// Any use of OneCore raises a compiler warning, but value 1 stays defined.
        /// </summary>
        [Obsolete("This engine is no longer available")]
        OneCore = 1,
        AmazonPolly = 2,
        Google = 3,
        Watson = 4,
        MicrosoftAzure = 5,
        WelderiaCloud = 6,
        CereVoiceCloud = 7,
        UberDuck = 8,
        TtsMonster = 9,
    }
}
