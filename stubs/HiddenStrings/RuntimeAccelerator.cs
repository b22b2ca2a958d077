// Stand-in for the obfuscator's RuntimeAccelerator string constants, which the first commit leaves out.
// It decodes nothing: a constant is a placeholder made from its name; Concat is plain concatenation.
public static class RuntimeAccelerator
{
    public enum StringConstant
    {
        SPEAKER_REQUEST_FORMAT,
        TEXT_AWS,
        TEXT_AZURE,
        TEXT_CEREPROC,
        TEXT_GOOGLE,
        TEXT_HYPEN,
        TEXT_LEFT_BRACKET,
        TEXT_RIGHT_BRACKET,
        TEXT_RIGHT_HYPEN,
        TEXT_TRUE,
        TEXT_TTSMONSTER,
        TEXT_UBERDUCK,
        TEXT_WATSON,
        TEXT_WELDERIA
    }

    public static string Constant(StringConstant constant) => constant.ToString();

    public static class Methods
    {
        public static string Constant(StringConstant constant) => RuntimeAccelerator.Constant(constant);

        public static string Concat(params string[] parts) => string.Concat(parts);
    }
}
