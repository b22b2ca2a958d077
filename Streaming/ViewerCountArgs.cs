/*
 * Event args carrying a viewer count, copied from a payload or deserialized.
 */
using Newtonsoft.Json;
using System;

public class ViewerCountArgs : EventArgs
{
	[JsonProperty("viewers")]
	public int Viewers { get; set; }

	public ViewerCountArgs()
	{ }

	public ViewerCountArgs( ViewerCountPayload m )
	{
		Viewers = m.Viewers;
	}
}
