/*
 * Value type holding an aspect ratio as two doubles. Equality and hashing use only the quotient,
 * and a zero nominator marks automatic mode.
 */
using System;

namespace WELTETIX.MediaPlay
{
	public struct AspectRatio
	{
		public double Nominator;
		public double Denominator;

		public AspectRatio(double nominator, double denominator)
		{
			this.Nominator = nominator;
			this.Denominator = denominator;
		}

		public double Ratio
		{
			get
			{
				return Nominator / Denominator;
			}

		}

		/// <summary>
		/// A zero nominator means automatic, so Automatic and, for example, (0, 5) both qualify.
		/// </summary>
		public bool IsAutomatic
		{
			get
			{
				return Nominator == 0.0;
			}
		}
		public static AspectRatio Automatic = new AspectRatio(0, 1);
		public static AspectRatio R4_3 = new AspectRatio(4, 3);
		public static AspectRatio R16_9 = new AspectRatio(16, 9);

		public override string ToString()
		{
			return String.Format("{0} : {1} = {2}", Nominator.ToString(),Denominator.ToString(), Ratio.ToString());
		}

		public override bool Equals(object obj)
		{
			if( obj is AspectRatio)
			{
				AspectRatio o = (AspectRatio)obj;
				// Compares quotients, so (8, 6) equals (4, 3) because both give 1.333.
				return (o.Ratio == this.Ratio);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Hashes the quotient, so values that compare equal also hash alike.
			return Ratio.GetHashCode();
		}
		public static bool operator == (AspectRatio ar1, AspectRatio ar2)
		{
			return ar1.Ratio == ar2.Ratio;
		}
		public static bool operator != (AspectRatio ar1, AspectRatio ar2)
		{
			return !(ar1.Ratio == ar2.Ratio);
		}
	}
}
