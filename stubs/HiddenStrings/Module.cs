// Stand-in for the obfuscator's hidden string table (Module.o/p/q/r/s), which the first commit leaves out.
// It decodes nothing: each call returns a placeholder made from its key, the number's text.
public static class Module
{
    public static T o<T>(int key) => Placeholder<T>(key);

    public static T p<T>(int key) => Placeholder<T>(key);

    public static T q<T>(int key) => Placeholder<T>(key);

    public static T r<T>(int key) => Placeholder<T>(key);

    public static T s<T>(int key) => Placeholder<T>(key);

    private static T Placeholder<T>(int key) => (T)(object)key.ToString();
}
