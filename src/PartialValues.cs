/*
 * Holds a double with wrapping casts to each integer width, and gives constructors that store a
 * value in the small-integer, uint and handle holders, plus SetValue for arrays.
 */
using System;

public partial class ArithmeticEvaluator {
	private sealed partial class DoubleValue : Frame {
		private double amount;

		public DoubleValue(double value)
		{
			amount = value;
		}

		public override Type GetClrType()
		{
			return typeof(double);
		}

		public override StackValue Clone()
		{
			return new DoubleValue(amount);
		}

		public override object GetValue()
		{
			return amount;
		}

		public override void SetValue(object value)
		{
			amount = Convert.ToDouble(value);
		}

		public override bool ToBoolean()
		{
			// NaN compares unequal to zero and so reads as true; 0.0 and -0.0 read as false.
			return amount != 0;
		}

		public override sbyte ToSByte()
		{
			// The cast truncates toward zero: 100.7 gives 100 and -1.9 gives -1.
			return (sbyte)amount;
		}

		public override byte ToByte()
		{
			return (byte)amount;
		}

		public override short ToInt16()
		{
			return (short)amount;
		}

		public override ushort ToUInt16()
		{
			return (ushort)amount;
		}

		public override int ToInt322()
		{
			return (int)amount;
		}

		public override uint ToUInt32()
		{
			return (uint)amount;
		}

		public override long ToInt642()
		{
			return (long)amount;
		}

		public override ulong ToUInt64()
		{
			return (ulong)amount;
		}

		public override float ToSingle()
		{
			// Rounds to the nearest float, so digits beyond about seven are lost.
			return (float)amount;
		}

		public override double ToDouble()
		{
			return amount;
		}
	}

	private sealed partial class Int16Value : StackValue {
		/// <summary>
		/// This holder and the next three derive from StackValue rather than Frame, so AsPrimitive
		/// turns them into a wider stack kind, as -2 widens to the int -2.
		/// </summary>
		public Int16Value(short value)
		{
			small = value;
		}
	}

	private sealed partial class UInt16Value : StackValue {
		public UInt16Value(ushort value)
		{
			unsigned = value;
		}
	}

	private sealed partial class SByteValue : StackValue {
		public SByteValue(sbyte value)
		{
			signedOctet = value;
		}
	}

	private sealed partial class UInt32Value : StackValue {
		public UInt32Value(uint value)
		{
			word = value;
		}
	}

	private sealed partial class HandleValue : Frame {
		public HandleValue(object value)
		{
			payload = value;
		}
	}

	private sealed partial class ArrayValue : Frame {
		public override void SetValue(object value)
		{
			// The cast throws InvalidCastException for a non-array; null passes and is stored.
			array = (Array)value;
		}
	}
}
