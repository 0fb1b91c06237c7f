using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace Asteroids.Tests
{
	/// <summary>
	/// The game as Main sets it up, in the folder it reads its art from, driven by keys and paints.
	/// </summary>
	public class TestGame : AsteroidGame
	{
		public TestGame() {
			Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
				"..", "..", "..", "..", "src", "bin", "Debug"));
			Show();
			InitializeSound();
			Call("InitializeGraphics");
		}

		public Ship Ship {
			get { return Get<Ship>("ship"); }
		}

		public void Press(Keys key) {
			OnKeyDown(new KeyEventArgs(key));
		}

		public void Release(Keys key) {
			OnKeyUp(new KeyEventArgs(key));
		}

		/// <summary>
		/// One frame, a little after the last.
		/// </summary>
		public void Frame() {
			Thread.Sleep(20);
			OnPaint(null);
		}

		public void PaintUntil(Func<bool> done) {
			for (int i = 0; i < 200 && !done(); i++)
				Frame();
		}

		/// <summary>
		/// Presses a key once the game accepts keys again, a second after a pause began.
		/// </summary>
		public void PressAfterPause(Keys key) {
			Thread.Sleep(1000);
			Frame();
			Press(key);
		}

		/// <summary>
		/// A rock of the first kind at x, y, z.
		/// </summary>
		public Obstacle AddRock(float x, float y, float z) {
			Obstacle rock = new Obstacle(Get<Device>("device"), x, y, z, Get<Mesh>("obstacleMesh1"),
				Get<Material[]>("obstacleMaterials1"), Get<Texture[]>("obstacleTextures1"), true);
			Get<Obstacles>("obstacles").Add(rock);
			return rock;
		}

		public T Get<T>(string field) {
			return (T)Field(field).GetValue(this);
		}

		public void Set(string field, object value) {
			Field(field).SetValue(this, value);
		}

		public void Call(string method) {
			typeof(AsteroidGame).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
		}

		private static FieldInfo Field(string name) {
			return typeof(AsteroidGame).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		}
	}
}
