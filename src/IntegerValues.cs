/*
 * Holds 32- and 64-bit signed integers and converts them to each primitive target. The ToX methods
 * are plain casts that wrap, while ConvertTo is range-checked; Int32Value hands its checked
 * conversions to a temporary Int64Value, so the checks live in one switch.
 */
using System;

public partial class ArithmeticEvaluator {
	private sealed class Int32Value : Frame {
		private int integer;

		public Int32Value(int value)
		{
			integer = value;
		}

		public override Type GetClrType()
		{
			return typeof(int);
		}

		public override StackValue Clone()
		{
			return new Int32Value(integer);
		}

		public override object GetValue()
		{
			return integer;
		}

		public override void SetValue(object value)
		{
			// Convert.ToInt32 accepts strings and other numerics and throws OverflowException or
			// FormatException when the value cannot become an int.
			integer = Convert.ToInt32(value);
		}

		public override bool ToBoolean()
		{
			return integer != 0;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)integer;
		}

		public override byte ToByte()
		{
			// Keeps the low eight bits: 300 becomes 44.
			return (byte)integer;
		}

		public override short ToInt16()
		{
			return (short)integer;
		}

		public override ushort ToUInt16()
		{
			return (ushort)integer;
		}

		public override int ToInt322()
		{
			return integer;
		}

		public override uint ToUInt32()
		{
			return (uint)integer;
		}

		public override long ToInt642()
		{
			return integer;
		}

		public override ulong ToUInt64()
		{
			// Zero-extends, as IL's conv.u8 does: a uint widened to -1 still gives 4294967295.
			return (uint)integer;
		}

		public override float ToSingle()
		{
			// Values above 2^24 in magnitude may round to the nearest float.
			return integer;
		}

		public override double ToDouble()
		{
			return integer;
		}

		public override IntPtr ToIntPtr()
		{
			// The implicit int-to-IntPtr conversion sign-extends, so -1 stays -1; ToUIntPtr goes
			// through uint instead and gives 4294967295.
			return integer;
		}

		public override UIntPtr ToUIntPtr()
		{
			return (uint)integer;
		}

		public override object ConvertTo(Type targetType, bool treatAsUnsigned)
		{
			if (treatAsUnsigned)
			{
				// The unsigned read first reinterprets the bits as uint, so -1 becomes 4294967295,
				// which a long holds exactly before the checked conversion runs.
				return new Int64Value(ToUInt32()).ConvertTo(targetType, false);
			}
			// A long holds every int, so widening loses nothing and the range check sees the
			// original value.
			return new Int64Value(integer).ConvertTo(targetType, false);
		}
	}

	private sealed class Int64Value : Frame {
		private long large;

		public Int64Value(long value)
		{
			large = value;
		}

		public override Type GetClrType()
		{
			return typeof(long);
		}

		public override StackValue Clone()
		{
			return new Int64Value(large);
		}

		public override object GetValue()
		{
			return large;
		}

		public override void SetValue(object value)
		{
			large = Convert.ToInt64(value);
		}

		public override bool ToBoolean()
		{
			return large != 0;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)large;
		}

		public override byte ToByte()
		{
			return (byte)large;
		}

		public override short ToInt16()
		{
			return (short)large;
		}

		public override ushort ToUInt16()
		{
			return (ushort)large;
		}

		public override int ToInt322()
		{
			return (int)large;
		}

		public override uint ToUInt32()
		{
			return (uint)large;
		}

		public override long ToInt642()
		{
			return large;
		}

		public override ulong ToUInt64()
		{
			return (ulong)large;
		}

		public override float ToSingle()
		{
			return large;
		}

		public override double ToDouble()
		{
			return large;
		}

		public override IntPtr ToIntPtr()
		{
			return (IntPtr)large;
		}

		public override UIntPtr ToUIntPtr()
		{
			return (UIntPtr)large;
		}

		public override object ConvertTo(Type targetType, bool treatAsUnsigned)
		{
			// Convert.ToX throws OverflowException outside the target's range. The unsigned flag
			// reads the value as ulong first, as IL's conv.ovf.*.un does.
			object source = large;
			if (treatAsUnsigned)
			{
				source = (ulong)large;
			}
			// IntPtr and UIntPtr report TypeCode.Object, so they must be matched here or the
			// switch would send them to the default.
			if (targetType == typeof(IntPtr))
			{
				// new IntPtr(long) itself throws OverflowException in a 32-bit process when the
				// value exceeds the int range.
				return new IntPtr(Convert.ToInt64(source));
			}
			if (targetType == typeof(UIntPtr))
			{
				return new UIntPtr(Convert.ToUInt64(source));
			}
			switch (Type.GetTypeCode(targetType))
			{
			case TypeCode.SByte:
				return Convert.ToSByte(source);
			case TypeCode.Int16:
				return Convert.ToInt16(source);
			case TypeCode.Int32:
				return Convert.ToInt32(source);
			case TypeCode.Int64:
				return Convert.ToInt64(source);
			case TypeCode.Double:
				return Convert.ToDouble(source);
			case TypeCode.Byte:
				return Convert.ToByte(source);
			case TypeCode.UInt16:
				return Convert.ToUInt16(source);
			case TypeCode.UInt32:
				return Convert.ToUInt32(source);
			case TypeCode.UInt64:
				return Convert.ToUInt64(source);
			// Boolean, Char, Single, Decimal and any other target are rejected with
			// ArgumentException, so a float target does not convert.
			default:
				throw new ArgumentException();
			}
		}
	}
}
