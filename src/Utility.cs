using System;
using System.Diagnostics;
using Microsoft.DirectX.Direct3D;

namespace Asteroids
{
	/// <summary>
	/// Commands of the game timer.
	/// </summary>
	public enum DirectXTimer
	{
		/// <summary>
		/// Starts or resumes the timer.
		/// </summary>
		Start,
		/// <summary>
		/// Pauses the timer.
		/// </summary>
		Stop,
		/// <summary>
		/// Seconds since the last call, 0 while stopped.
		/// </summary>
		GetElapsedTime
	}

	/// <summary>
	/// Helpers shared by the game.
	/// </summary>
	public class Utility
	{
		/// <summary>
		/// Random numbers of the whole game.
		/// </summary>
		public static Random Rnd = new Random();
		/// <summary>
		/// True, the timer is paused.
		/// </summary>
		private static bool isTimerStopped = true;
		/// <summary>
		/// Time stamp of the last timer command.
		/// </summary>
		private static long lastTime = 0;

		/// <summary>
		/// The game timer: Start and Stop return 0, GetElapsedTime the seconds since the last
		/// Start or GetElapsedTime, so a pause does not count.
		/// </summary>
		/// <param name="command">what the timer does.</param>
		/// <returns>seconds elapsed.</returns>
		public static float Timer(DirectXTimer command) {
			long now = Stopwatch.GetTimestamp();
			float elapsed = 0;
			if (command == DirectXTimer.GetElapsedTime && !isTimerStopped)
				elapsed = (float)(now - lastTime) / Stopwatch.Frequency;
			if (command == DirectXTimer.Start)
				isTimerStopped = false;
			if (command == DirectXTimer.Stop)
				isTimerStopped = true;
			lastTime = now;
			return elapsed;
		}

		/// <summary>
		/// Draws a mesh where the device's world transform puts it.
		/// </summary>
		public static void DrawMesh(Device device, Mesh mesh, Material[] materials, Texture[] textures) {
			// Each material belongs to one mesh subset.
			for (int i = 0; i < materials.Length; ++i) {
				device.Material = materials[i];
				device.SetTexture(0, textures[i]);
				mesh.DrawSubset(i);
			}
		}
	}
}
