/*
 * Holds a quaternion with vector part X, Y, Z and scalar R, and converts it to Euler angles in
 * three rotation orders, each returned as a new array of radians.
 */
namespace Prirarel.ForceDevice.Core
{
	using System;

	public struct IMUQuaternion
	{
		public double X {get;set;}
		public double Y {get;set;}
		public double Z {get;set;}
		public double R {get;set;}

		public IMUQuaternion(double x, double y, double z, double r)
		{
			X = x;
			Y = y;
			Z = z;
			R = r;
		}

		public static IMUQuaternion FromNormalised(double x, double y, double z)
		{
			// R is the non-negative root that gives the quaternion length 1; for example x = 0.6,
			// y = z = 0 gives r = 0.8, and squares summing above 1 give NaN.
			var r = Math.Sqrt(1.0 - (x * x) - (y * y) - (z * z));
			return new IMUQuaternion(x, y, z, r);
		}

		public double[] EulerXYZ => new[]
		{
			Math.Atan2(2 * (R * X - Y * Z), 1 - 2 * (X * X + Y * Y)),
			Math.Asin(2 * (X * Z + R * Y)),
			Math.Atan2(2 * (R * Z - X * Y), 1 - 2 * (Y * Y + Z * Z))
		};

		public double[] EulerZYX => new[]
		{
			Math.Atan2(2 * (R * X + Y * Z), 1 - 2 * (X * X + Y * Y)),
			Math.Asin(2 * (R * Y - Z * X)),
			Math.Atan2(2 * (R * Z + X * Y), 1 - 2 * (Y * Y + Z * Z))
		};

		public double[] EulerYZX => new[]
		{
			Math.Atan2(2 * (Y * R - X * Z), 1 - 2 * (Y * Y + Z * Z)),
			Math.Asin(2 * (X * Y + Z * R)),
			Math.Atan2(2 * (X * R - Y * Z), 1 - 2 * (X * X + Z * Z))
		};

		public double InnerProduct(IMUQuaternion value)
		{
			return this.R * value.R + this.X * value.X + this.Y * value.Y + this.Z * value.Z;
		}
	}
}
