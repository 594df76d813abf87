/*
 * Returns true only for the eight integer types, float, double and decimal; char, bool, enums and
 * nullable types give false.
 */
using System;

namespace WELTETIX.BaseControls
{
	public class TypeHelper
	{
		public static bool IsNumericType(Type AType)
		{
			if
				(
				(AType==typeof(int)) ||
				(AType==typeof(uint)) ||
				(AType==typeof(long)) ||
				(AType==typeof(ulong)) ||
				(AType==typeof(double)) ||
				(AType==typeof(float)) ||
				(AType==typeof(decimal)) ||
				(AType==typeof(short)) ||
				(AType==typeof(ushort)) ||
				(AType==typeof(byte)) ||
				(AType==typeof(sbyte))
				)

			{
				return true;
			}

			return false;
		}
	}
}
