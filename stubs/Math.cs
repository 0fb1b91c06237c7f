// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX), which is Windows-only and served by no
// package registry: Vector3 and Matrix with real math, for the calls the game makes only.
using System;

namespace Microsoft.DirectX
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z) {
			X = x; Y = y; Z = z;
		}
	}

	/// <summary>
	/// A 4 x 4 matrix for row vectors (v' = v * M), row by row.
	/// </summary>
	public struct Matrix
	{
		private float[] values;

		private Matrix(params float[] values) {
			this.values = values;
		}

		internal static Matrix Identity {
			get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
		}

		/// <summary>
		/// Where the matrix puts the origin: x, y, z and w of its last row.
		/// </summary>
		internal float[] Origin {
			get { return new float[] { values[12], values[13], values[14], values[15] }; }
		}

		public static Matrix operator *(Matrix a, Matrix b) {
			float[] product = new float[16];
			for (int row = 0; row < 4; row++)
				for (int column = 0; column < 4; column++)
					for (int k = 0; k < 4; k++)
						product[row * 4 + column] += a.values[row * 4 + k] * b.values[k * 4 + column];
			return new Matrix(product);
		}

		public static Matrix Translation(float x, float y, float z) {
			return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
		}

		/// <summary>
		/// Roll about z, then pitch about x, then yaw about y.
		/// </summary>
		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll) {
			float cy = (float)Math.Cos(yaw), sy = (float)Math.Sin(yaw);
			float cp = (float)Math.Cos(pitch), sp = (float)Math.Sin(pitch);
			float cr = (float)Math.Cos(roll), sr = (float)Math.Sin(roll);
			return new Matrix(cr, sr, 0, 0, -sr, cr, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
				* new Matrix(1, 0, 0, 0, 0, cp, sp, 0, 0, -sp, cp, 0, 0, 0, 0, 1)
				* new Matrix(cy, 0, -sy, 0, 0, 1, 0, 0, sy, 0, cy, 0, 0, 0, 0, 1);
		}

		/// <summary>
		/// Left-handed perspective: depth 0 at the near plane and 1 at the far one, w = view z.
		/// </summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane) {
			float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
			float depth = zfarPlane / (zfarPlane - znearPlane);
			return new Matrix(yScale / aspectRatio, 0, 0, 0, 0, yScale, 0, 0, 0, 0, depth, 1,
				0, 0, -znearPlane * depth, 0);
		}

		/// <summary>
		/// Left-handed view from the camera's position towards its target.
		/// </summary>
		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) {
			Vector3 z = Normalize(new Vector3(cameraTarget.X - cameraPosition.X,
				cameraTarget.Y - cameraPosition.Y, cameraTarget.Z - cameraPosition.Z));
			Vector3 x = Normalize(Cross(cameraUpVector, z));
			Vector3 y = Cross(z, x);
			return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
				-Dot(x, cameraPosition), -Dot(y, cameraPosition), -Dot(z, cameraPosition), 1);
		}

		private static float Dot(Vector3 a, Vector3 b) {
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		private static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		private static Vector3 Normalize(Vector3 v) {
			float length = (float)Math.Sqrt(Dot(v, v));
			return new Vector3(v.X / length, v.Y / length, v.Z / length);
		}
	}
}
