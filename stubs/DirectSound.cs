// Stand-in for Managed DirectX 1.1 DirectSound, which is Windows-only and served by no package
// registry. A sound device is not rebuilt: buffers open their files and no sound comes out.
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel { Normal }
	public enum BufferPlayFlags { Default }

	public class Device
	{
		public void SetCooperativeLevel(Control owner, CooperativeLevel level) {
		}
	}

	public class SecondaryBuffer
	{
		public SecondaryBuffer(string fileName, Device parent) {
			File.OpenRead(fileName).Dispose();
		}

		public void Play(int priority, BufferPlayFlags flags) {
		}
	}
}
