/*
 * Blends two colours channel by channel into target; amount 0.5 between 0 and 255 gives 127, since
 * the byte cast truncates 127.5.
 */
using Microsoft.Xna.Framework;

namespace VellaVia.Core
{
	public static class ElmeroMathHelper
	{

		public static void Lerp(Color value1, Color value2, ref Color target, float amount)
		{

			target.R = (byte)MathHelper.Lerp(value1.R, value2.R, amount);
			target.G = (byte)MathHelper.Lerp(value1.G, value2.G, amount);
			target.B = (byte)MathHelper.Lerp(value1.B, value2.B, amount);
			target.A = (byte)MathHelper.Lerp(value1.A, value2.A, amount);
		}

	}
}
