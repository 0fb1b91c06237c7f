// Stand-in for Managed DirectX 1.1 AudioVideoPlayback, which is Windows-only and served by no
// package registry. There is no decoder: a file is taken as 128 kbit/s CBR mp3, so its length
// gives its Duration, and CurrentPosition runs with the clock while playing, up to Duration.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.DirectX.AudioVideoPlayback
{
	public class Audio
	{
		private const double BytesPerSecond = 128000 / 8;
		private readonly Stopwatch clock = new Stopwatch();
		private double duration;

		public Audio(string fileName, bool autoRun) {
			Open(fileName, autoRun);
		}

		public void Open(string fileName, bool autoRun) {
			using (FileStream file = File.OpenRead(fileName))
				duration = file.Length / BytesPerSecond;
			clock.Reset();
			if (autoRun)
				clock.Start();
		}

		public void Stop() {
			clock.Reset();
		}

		public bool Playing {
			get { return clock.IsRunning; }
		}

		public double Duration {
			get { return duration; }
		}

		public double CurrentPosition {
			get { return Math.Min(clock.Elapsed.TotalSeconds, duration); }
		}
	}
}
