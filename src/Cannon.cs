using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;

namespace Asteroids
{
	/// <summary>
	/// One cannon shot, flying away from the ship.
	/// </summary>
	public class Cannon
	{
		/// <summary>
		/// Size of the shot.
		/// </summary>
		private const float Radius = 0.25f;
		/// <summary>
		/// Depth of the shot.
		/// </summary>
		public float Depth;
		/// <summary>
		/// Position of the shot across the screen.
		/// </summary>
		private float locationX, locationY;
		/// <summary>
		/// How far the shot came towards the obstacles in the last update, as they move too.
		/// </summary>
		private float travel = 0;
		private Mesh mesh = null;
		private Material[] materials = null;
		private Texture[] textures = null;
		/// <summary>
		/// The cannon sound.
		/// </summary>
		private SecondaryBuffer sound = null;

		public Cannon(Microsoft.DirectX.Direct3D.Device device, float x, float y, float z) {
			locationX = x;
			locationY = y;
			Depth = z;
			mesh = AsteroidGame.LoadMesh(device, @"..\..\cannon.x", ref materials, ref textures);
		}

		public void playCannon(Microsoft.DirectX.DirectSound.Device soundDevice) {
			sound = new SecondaryBuffer(@"..\..\cannon.wav", soundDevice);
			sound.Play(0, BufferPlayFlags.Default);
		}

		/// <summary>
		/// The shot flies at twice the speed of space, away from the ship.
		/// </summary>
		/// <param name="elapsedTime">seconds since the last update.</param>
		/// <param name="spaceSpeed">speed of the space scrolling towards the ship.</param>
		public void Update(float elapsedTime, float spaceSpeed) {
			Depth -= 2 * spaceSpeed * elapsedTime;
			travel = 3 * spaceSpeed * elapsedTime;
		}

		/// <summary>
		/// Sphere test along the way the shot came since the last update, so that a shot cannot
		/// jump over an obstacle in one frame.
		/// </summary>
		public bool IsHittingObstacle(float x, float y, float z, float radius) {
			float dx = x - locationX;
			float dy = y - locationY;
			float dz = z - Math.Max(Depth, Math.Min(z, Depth + travel));
			return dx * dx + dy * dy + dz * dz < (radius + Radius) * (radius + Radius);
		}

		public void Draw(Microsoft.DirectX.Direct3D.Device device) {
			device.Transform.World = Matrix.Translation(locationX, locationY, Depth);
			Utility.DrawMesh(device, mesh, materials, textures);
		}

		public void Dispose() {
			mesh.Dispose();
		}
	}

	/// <summary>
	/// Cannon shots in flight.
	/// </summary>
	public class Cannons : List<Cannon>
	{
	}
}
