using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;

namespace Asteroids
{
	/// <summary>
	/// A rock or saucer coming towards the ship.
	/// </summary>
	public class Obstacle
	{
		/// <summary>
		/// Position of the obstacle.
		/// </summary>
		public float LocationX, LocationY, LocationZ;
		/// <summary>
		/// Size of the obstacle.
		/// </summary>
		public float Radius = 1;
		/// <summary>
		/// How far the obstacle came in the last update.
		/// </summary>
		private float step = 0;
		/// <summary>
		/// True, the obstacle tumbles as it flies (rocks do, the saucer doesn't).
		/// </summary>
		private bool isTumbling;
		/// <summary>
		/// Current tumble angle.
		/// </summary>
		private float angle = 0;
		/// <summary>
		/// Mesh shared by the obstacles of one kind.
		/// </summary>
		private Mesh mesh;
		private Material[] materials;
		private Texture[] textures;
		/// <summary>
		/// The explosion sound.
		/// </summary>
		private SecondaryBuffer explosion = null;

		public Obstacle(Microsoft.DirectX.Direct3D.Device device, float x, float y, float z, Mesh mesh,
			Material[] materials, Texture[] textures, bool isTumbling) {
			LocationX = x;
			LocationY = y;
			LocationZ = z;
			this.mesh = mesh;
			this.materials = materials;
			this.textures = textures;
			this.isTumbling = isTumbling;
		}

		/// <summary>
		/// Depth of the obstacle.
		/// </summary>
		public float Depth {
			get { return LocationZ; }
		}

		/// <summary>
		/// The obstacle comes towards the ship as fast as the space does.
		/// </summary>
		public void Update(float elapsedTime, float spaceSpeed) {
			step = spaceSpeed * elapsedTime;
			LocationZ += step;
			if (isTumbling)
				angle += elapsedTime;
		}

		/// <summary>
		/// Sphere test along the way the obstacle came in the last update, so that it cannot
		/// jump over the ship in one frame.
		/// </summary>
		public bool IsHittingShip(float x, float y, float z, float diameter) {
			float dx = x - LocationX;
			float dy = y - LocationY;
			float dz = z - Math.Max(LocationZ - step, Math.Min(z, LocationZ));
			float reach = Radius + diameter / 2;
			return dx * dx + dy * dy + dz * dz < reach * reach;
		}

		public void PlayExplosion(Microsoft.DirectX.DirectSound.Device soundDevice) {
			explosion = new SecondaryBuffer(@"..\..\explosion.wav", soundDevice);
			explosion.Play(0, BufferPlayFlags.Default);
		}

		public void Draw(Microsoft.DirectX.Direct3D.Device device) {
			Matrix place = Matrix.Translation(LocationX, LocationY, LocationZ);
			if (isTumbling)
				place = Matrix.RotationYawPitchRoll(angle, angle, 0) * place;
			device.Transform.World = place;
			Utility.DrawMesh(device, mesh, materials, textures);
		}

		/// <summary>
		/// The mesh is shared by all obstacles of its kind, so it stays.
		/// </summary>
		public void Dispose() {
		}
	}

	/// <summary>
	/// Obstacles in space.
	/// </summary>
	public class Obstacles : List<Obstacle>
	{
	}
}
