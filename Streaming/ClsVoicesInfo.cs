public class ClsVoicesInfo
	{
		public string Name { get; set; }
		public string DefaultSampleRate { get; set; }
		public string Description { get; set; }
		public string Accent { get; set; }
		public string Product { get; set; }
		public string Language { get; set; }
		public string Status { get; set; }
		public string Region { get; set; }
		public string Version { get; set; }
		// 0 female, 1 male
		public int Gender { get; set; }
		// The voice's sample rate (the last, where the service lists several); speech is asked for at it.
		public int AvailableSampleRates { get; set; }
	}
