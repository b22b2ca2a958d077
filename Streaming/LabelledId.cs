/*
 * Labels an audio device with a nullable GUID and an active flag; ToString appends a suffix when
 * the device is inactive.
 */
using System;

public class LabelledId
{
    public string Label { get; set; }
    public Guid? Identifier { get; set; }
    public bool IsActive { get; set; }

    public override string ToString()
    {
        // An active entry shows its bare label, and an inactive one shows the label followed by "
        // (Output)".
        return Concatenate(Label, IsActive ? "" : " (Output)");
    }

    internal static string Concatenate(string first, string second)
    {
        return first + second;
    }
}
