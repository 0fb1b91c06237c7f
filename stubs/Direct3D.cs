// Stand-in for Managed DirectX 1.1 Direct3D, which is Windows-only and served by no package
// registry. It renders nothing in 3D: the device keeps a bitmap back buffer of its window's client
// size, Clear fills it, Font.DrawText writes on it, Mesh.DrawSubset marks the point where
// World x View x Projection puts the model's origin with a small dot, and Present paints it on
// the window. Only the members that the game calls.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum SwapEffect { Discard }
	public enum DepthFormat { D16 }
	public enum DeviceType { Hardware }
	public enum Format { X8R8G8B8 }
	public enum Cull { None }
	public enum LightType { Directional }
	public enum TextureFilter { Linear, Anisotropic }
	public enum MeshFlags { Managed }
	public enum DrawTextFormat { NoClip }
	[Flags] public enum CreateFlags { SoftwareVertexProcessing = 1, HardwareVertexProcessing = 2, PureDevice = 4 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }

	public class PresentParameters
	{
		public SwapEffect SwapEffect;
		public DepthFormat AutoDepthStencilFormat;
		public bool EnableAutoDepthStencil;
		public bool Windowed;
		public Format BackBufferFormat;
		public int BackBufferWidth;
		public int BackBufferHeight;
	}

	/// <summary>
	/// One adapter, whose desktop format is the only one it accepts.
	/// </summary>
	public static class Manager
	{
		public static readonly AdapterListCollection Adapters = new AdapterListCollection();

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType) {
			return new Caps();
		}

		public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat,
			Format backBufferFormat, bool windowed) {
			Format desktop = Adapters[adapter].CurrentDisplayMode.Format;
			return displayFormat == desktop && backBufferFormat == desktop;
		}
	}

	public class AdapterListCollection
	{
		private readonly AdapterInformation adapter = new AdapterInformation();

		public AdapterInformation Default { get { return adapter; } }

		public AdapterInformation this[int index] { get { return adapter; } }
	}

	public class AdapterInformation
	{
		public int Adapter { get { return 0; } }

		public DisplayMode CurrentDisplayMode { get { return new DisplayMode(); } }
	}

	public struct DisplayMode
	{
		public Format Format { get { return Format.X8R8G8B8; } }
	}

	/// <summary>
	/// No hardware transform and lighting; directional lights, 8 active lights, linear filtering.
	/// </summary>
	public class Caps
	{
		public readonly DeviceCaps DeviceCaps = new DeviceCaps();
		public readonly VertexProcessingCaps VertexProcessingCaps = new VertexProcessingCaps();
		public readonly int MaxActiveLights = 8;
		public readonly FilterCaps TextureFilterCaps = new FilterCaps();
	}

	public class DeviceCaps
	{
		public readonly bool SupportsHardwareTransformAndLight = false;
		public readonly bool SupportsPureDevice = false;
	}

	public class VertexProcessingCaps
	{
		public readonly bool SupportsDirectionalLights = true;
	}

	public class FilterCaps
	{
		public readonly bool SupportsMinifyAnisotropic = false;
		public readonly bool SupportsMinifyLinear = true;
		public readonly bool SupportsMagnifyAnisotropic = false;
		public readonly bool SupportsMagnifyLinear = true;
	}

	public class RenderStates
	{
		public Cull CullMode;
		public Color Ambient;
	}

	public class Transforms
	{
		public Matrix World = Matrix.Identity;
		public Matrix View = Matrix.Identity;
		public Matrix Projection = Matrix.Identity;
	}

	public class Light
	{
		public LightType Type;
		public Color Diffuse;
		public Vector3 Direction;
		public bool Enabled;

		public void Update() {
		}
	}

	public class Sampler
	{
		public TextureFilter MinFilter;
		public TextureFilter MagFilter;
	}

	public struct Material
	{
	}

	public struct ExtendedMaterial
	{
		public Material Material3D { get { return new Material(); } }

		public string TextureFilename { get { return null; } }
	}

	public class Texture
	{
	}

	public static class TextureLoader
	{
		public static Texture FromFile(Device device, string srcFile) {
			File.OpenRead(srcFile).Dispose();
			return new Texture();
		}
	}

	public class Device
	{
		public readonly RenderStates RenderState = new RenderStates();
		public readonly Transforms Transform = new Transforms();
		public readonly Light[] Lights = new Light[8];
		public readonly Sampler[] SamplerState = { new Sampler() };
		public readonly Caps DeviceCaps = new Caps();
		public Material Material;
		/// <summary>
		/// Raised after the back buffer follows a new window size.
		/// </summary>
		public event EventHandler DeviceReset;
		private readonly Control window;
		private Bitmap backBuffer;
		internal Graphics Surface;

		/// <summary>
		/// A full-screen device sizes its window to the back buffer.
		/// </summary>
		public Device(int adapter, DeviceType deviceType, Control renderWindow,
			CreateFlags behaviorFlags, PresentParameters presentationParameters) {
			for (int i = 0; i < Lights.Length; i++)
				Lights[i] = new Light();
			window = renderWindow;
			if (!presentationParameters.Windowed)
				window.ClientSize = new Size(presentationParameters.BackBufferWidth,
					presentationParameters.BackBufferHeight);
			CreateBackBuffer();
			window.Resize += new EventHandler(OnResize);
		}

		private void CreateBackBuffer() {
			backBuffer = new Bitmap(window.ClientSize.Width, window.ClientSize.Height);
			Surface = Graphics.FromImage(backBuffer);
		}

		private void OnResize(object sender, EventArgs e) {
			Size size = window.ClientSize;
			if (size == backBuffer.Size || size.Width == 0 || size.Height == 0)
				return;
			CreateBackBuffer();
			if (DeviceReset != null)
				DeviceReset(this, EventArgs.Empty);
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) {
			Surface.Clear(color);
		}

		public void BeginScene() {
		}

		public void EndScene() {
		}

		public void SetTexture(int stage, Texture texture) {
		}

		public void Present() {
			using (Graphics g = window.CreateGraphics())
				g.DrawImageUnscaled(backBuffer, 0, 0);
		}

		/// <summary>
		/// A dot where World x View x Projection puts the origin, if it is in front of the camera.
		/// </summary>
		internal void DrawOrigin() {
			float[] p = (Transform.World * Transform.View * Transform.Projection).Origin;
			if (p[3] <= 0)
				return;
			float x = (p[0] / p[3] + 1) * backBuffer.Width / 2;
			float y = (1 - p[1] / p[3]) * backBuffer.Height / 2;
			Surface.FillEllipse(Brushes.White, x - 2, y - 2, 4, 4);
		}
	}

	/// <summary>
	/// A mesh of one subset with one plain material and no texture, drawn as a dot at its origin.
	/// </summary>
	public class Mesh
	{
		private readonly Device device;

		private Mesh(Device device) {
			this.device = device;
		}

		public static Mesh FromFile(string filename, MeshFlags options, Device device,
			out ExtendedMaterial[] materials) {
			File.OpenRead(filename).Dispose();
			materials = new ExtendedMaterial[1];
			return new Mesh(device);
		}

		public void DrawSubset(int attributeID) {
			device.DrawOrigin();
		}

		public void Dispose() {
		}
	}

	public class Font
	{
		private readonly Device device;
		private readonly System.Drawing.Font font;

		public Font(Device device, System.Drawing.Font font) {
			this.device = device;
			this.font = font;
		}

		public void DrawText(object sprite, string text, Rectangle rect, DrawTextFormat format, Color color) {
			using (SolidBrush brush = new SolidBrush(color))
				device.Surface.DrawString(text, font, brush, rect.X, rect.Y);
		}
	}
}
