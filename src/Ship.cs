using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Asteroids
{
	/// <summary>
	/// The player's ship.
	/// </summary>
	public class Ship
	{
		/// <summary>
		/// Horizontal position; left is +x.
		/// </summary>
		public float LocationX = 0.5f;
		/// <summary>
		/// Vertical position.
		/// </summary>
		public float LocationY = 0;
		/// <summary>
		/// Depth of the ship. Obstacles count as passed beyond Diameter - 4, so one reaches the
		/// ship before it goes.
		/// </summary>
		public float LocationZ = -4;
		/// <summary>
		/// Units the ship moves per second.
		/// </summary>
		public float Speed = 10;
		/// <summary>
		/// Size of the ship.
		/// </summary>
		public float Diameter = 2;
		/// <summary>
		/// Directions the ship is moving in.
		/// </summary>
		public bool IsMovingLeft, IsMovingRight, IsMovingUp, IsMovingDown;
		/// <summary>
		/// True, the move keys were released and the ship stands still.
		/// </summary>
		public bool IsNotMoving = false;
		/// <summary>
		/// The ship mesh.
		/// </summary>
		private Mesh mesh = null;
		/// <summary>
		/// The ship materials.
		/// </summary>
		private Material[] materials = null;
		/// <summary>
		/// The ship textures.
		/// </summary>
		private Texture[] textures = null;

		public Ship(Device device) {
			mesh = AsteroidGame.LoadMesh(device, @"..\..\ship.x", ref materials, ref textures);
		}

		/// <summary>
		/// Moves the ship in its direction, inside the borders of the game window.
		/// </summary>
		/// <param name="elapsedTime">seconds since the last update.</param>
		public void Update(float elapsedTime) {
			if (IsNotMoving)
				return;
			float step = Speed * elapsedTime;
			if (IsMovingLeft)
				LocationX = Math.Min(LocationX + step, AsteroidGame.Left);
			if (IsMovingRight)
				LocationX = Math.Max(LocationX - step, AsteroidGame.Right);
			if (IsMovingUp)
				LocationY = Math.Min(LocationY + step, AsteroidGame.Top);
			if (IsMovingDown)
				LocationY = Math.Max(LocationY - step, AsteroidGame.Bottom);
		}

		/// <summary>
		/// The ship goes a little faster.
		/// </summary>
		public void IncrementSpeed() {
			Speed += 0.1f;
		}

		public void Draw(Device device) {
			device.Transform.World = Matrix.Translation(LocationX, LocationY, LocationZ);
			Utility.DrawMesh(device, mesh, materials, textures);
		}
	}
}
