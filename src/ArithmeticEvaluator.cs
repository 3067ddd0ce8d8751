/*
 * Wraps single values of different runtime types so they can be read, written, copied and
 * converted to other numeric widths. Each class keeps one field. GetValue and SetValue move that
 * field in and out as an object, and Clone builds a new wrapper around it. The small integer, bool
 * and char kinds all widen to an Int32Value through AsPrimitive, and UInt64Value widens to an
 * Int64Value. Their narrowing casts keep only the low bits, while DoubleValue.ConvertTo throws
 * OverflowException for values out of range. PointerValue holds a boxed pointer together with an
 * integer copy of its address and forwards its numeric conversions to that copy.
 */
using System;
using System.Reflection;

public partial class ArithmeticEvaluator {
	private sealed partial class DoubleValue : Frame {
		/// <summary>
		/// Picks the cast width from IntPtr.Size. Unlike ConvertTo, the cast here is not inside a
		/// checked block.
		/// </summary>
		public override IntPtr ToIntPtr()
		{
			if (IntPtr.Size != 4)
			{
				return new IntPtr((long)amount);
			}
			return new IntPtr((int)amount);
		}

		public override UIntPtr ToUIntPtr()
		{
			if (IntPtr.Size != 4)
			{
				return new UIntPtr((ulong)amount);
			}
			return new UIntPtr((uint)amount);
		}

		/// <summary>
		/// Casts amount to the requested type inside checked blocks, so a value outside the target
		/// range throws OverflowException instead of returning a truncated result. The
		/// treatAsUnsigned flag affects only the SByte and Int16 cases.
		/// </summary>
		public override object ConvertTo(Type targetType, bool treatAsUnsigned)
		{
			// IntPtr and UIntPtr have to be tested before the switch because Type.GetTypeCode
			// gives TypeCode.Object for them, which would fall into the default case and throw.
			if (targetType == typeof(IntPtr))
			{
				return new IntPtr(checked((long)amount));
			}
			if (targetType == typeof(UIntPtr))
			{
				return new UIntPtr(checked((ulong)amount));
			}
			switch (Type.GetTypeCode(targetType))
			{
			case TypeCode.SByte:
			{
				// With treatAsUnsigned the value first passes through a checked uint cast, so
				// negative amounts are rejected. For example, -5.0 gives -5 when the flag is
				// false, but throws OverflowException at the uint step when it is true. An amount
				// of 200.0 throws in both cases at the sbyte step.
				if (treatAsUnsigned)
				{
					return checked((sbyte)(uint)amount);
				}
				return checked((sbyte)amount);
			}
			case TypeCode.Int16:
			{
				if (!treatAsUnsigned)
				{
					return checked((short)amount);
				}
				return checked((short)(uint)amount);
			}
			case TypeCode.Int32:
				// A checked double-to-integer cast truncates toward zero: 3.9 gives 3 and -3.9
				// gives -3. NaN and infinities throw OverflowException.
				return checked((int)amount);
			case TypeCode.Int64:
				return checked((long)amount);
			case TypeCode.Double:
				return amount;
			case TypeCode.Byte:
				return checked((byte)amount);
			case TypeCode.UInt16:
				return checked((ushort)amount);
			case TypeCode.UInt32:
				return checked((uint)amount);
			case TypeCode.UInt64:
				return checked((ulong)amount);
			// Any other target, including Single, Boolean and String, throws ArgumentException.
			default:
				throw new ArgumentException();
			}
		}
	}

	/// <summary>
	/// Holds a string reference, which may be null.
	/// </summary>
	private sealed class StringValue : Frame {
		private string text;

		public StringValue(string value)
		{
			text = value;
		}

		public override Type GetClrType()
		{
			return typeof(string);
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.String;
		}

		public override StackValue Clone()
		{
			return new StringValue(text);
		}

		public override object GetValue()
		{
			return text;
		}

		public override void SetValue(object value)
		{
			// A null input stays null. Any other input goes through Convert.ToString, which
			// formats numbers with the current culture.
			text = value == null ? null : Convert.ToString(value);
		}

		/// <summary>
		/// Only null counts as false, so an empty string gives true.
		/// </summary>
		public override bool ToBoolean()
		{
			return text != null;
		}

		public override string ToString()
		{
			return text;
		}
	}

	private sealed partial class Int16Value : StackValue {
		private short small;

		public override Type GetClrType()
		{
			return typeof(short);
		}

		public override StackValue Clone()
		{
			return new Int16Value(small);
		}

		public override object GetValue()
		{
			return small;
		}

		public override void SetValue(object value)
		{
			small = Convert.ToInt16(value);
		}

		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		/// <summary>
		/// Keeps the low 8 bits, for example 300 (0x012C) becomes 44 (0x2C).
		/// </summary>
		public override sbyte ToSByte()
		{
			return (sbyte)small;
		}

		public override byte ToByte()
		{
			return (byte)small;
		}

		public override short ToInt16()
		{
			return small;
		}

		/// <summary>
		/// Reinterprets the bits, so -1 becomes 65535.
		/// </summary>
		public override ushort ToUInt16()
		{
			return (ushort)small;
		}

		public override int ToInt322()
		{
			return small;
		}

		public override uint ToUInt32()
		{
			return (uint)small;
		}
	}

	private sealed partial class UInt16Value : StackValue {
		private ushort unsigned;

		public override Type GetClrType()
		{
			return typeof(ushort);
		}

		public override StackValue Clone()
		{
			return new UInt16Value(unsigned);
		}

		public override object GetValue()
		{
			return unsigned;
		}

		public override void SetValue(object value)
		{
			unsigned = Convert.ToUInt16(value);
		}

		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		public override sbyte ToSByte()
		{
			return (sbyte)unsigned;
		}

		public override byte ToByte()
		{
			return (byte)unsigned;
		}

		/// <summary>
		/// Values above 32767 wrap negative, for example 40000 becomes -25536.
		/// </summary>
		public override short ToInt16()
		{
			return (short)unsigned;
		}

		public override ushort ToUInt16()
		{
			return unsigned;
		}

		public override int ToInt322()
		{
			return unsigned;
		}

		public override uint ToUInt32()
		{
			return unsigned;
		}
	}

	private sealed class BoolValue : StackValue {
		private bool flag;

		public BoolValue(bool value)
		{
			flag = value;
		}

		public override Type GetClrType()
		{
			return typeof(bool);
		}

		public override StackValue Clone()
		{
			return new BoolValue(flag);
		}

		public override object GetValue()
		{
			return flag;
		}

		public override void SetValue(object value)
		{
			flag = Convert.ToBoolean(value);
		}

		/// <summary>
		/// The Int32Value holds 1 for true and 0 for false.
		/// </summary>
		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		public override int ToInt322()
		{
			if (flag)
			{
				return 1;
			}
			return 0;
		}
	}

	private sealed class CharValue : StackValue {
		private char symbol;

		public CharValue(char value)
		{
			symbol = value;
		}

		public override Type GetClrType()
		{
			return typeof(char);
		}

		public override StackValue Clone()
		{
			return new CharValue(symbol);
		}

		public override object GetValue()
		{
			return symbol;
		}

		/// <summary>
		/// Convert.ToChar rejects bool and floating-point inputs with InvalidCastException, and
		/// accepts a string only if it has exactly one character.
		/// </summary>
		public override void SetValue(object value)
		{
			symbol = Convert.ToChar(value);
		}

		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		/// <summary>
		/// The conversions work on the UTF-16 code unit. For example, 'é' (233) becomes -23 as an
		/// sbyte and 233 as a byte.
		/// </summary>
		public override sbyte ToSByte()
		{
			return (sbyte)symbol;
		}

		public override byte ToByte()
		{
			return (byte)symbol;
		}

		public override short ToInt16()
		{
			return (short)symbol;
		}

		public override ushort ToUInt16()
		{
			return symbol;
		}

		public override int ToInt322()
		{
			return symbol;
		}

		public override uint ToUInt32()
		{
			return symbol;
		}
	}

	private sealed class ByteValue : StackValue {
		private byte octet;

		public ByteValue(byte value)
		{
			octet = value;
		}

		public override Type GetClrType()
		{
			return typeof(byte);
		}

		public override StackValue Clone()
		{
			return new ByteValue(octet);
		}

		public override object GetValue()
		{
			return octet;
		}

		public override void SetValue(object value)
		{
			octet = Convert.ToByte(value);
		}

		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		/// <summary>
		/// Values above 127 wrap negative, for example 255 becomes -1.
		/// </summary>
		public override sbyte ToSByte()
		{
			return (sbyte)octet;
		}

		public override byte ToByte()
		{
			return octet;
		}

		public override short ToInt16()
		{
			return octet;
		}

		public override ushort ToUInt16()
		{
			return octet;
		}

		public override int ToInt322()
		{
			return octet;
		}

		public override uint ToUInt32()
		{
			return octet;
		}
	}

	private sealed partial class SByteValue : StackValue {
		private sbyte signedOctet;

		public override Type GetClrType()
		{
			return typeof(sbyte);
		}

		public override StackValue Clone()
		{
			return new SByteValue(signedOctet);
		}

		public override object GetValue()
		{
			return signedOctet;
		}

		public override void SetValue(object value)
		{
			signedOctet = Convert.ToSByte(value);
		}

		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		public override sbyte ToSByte()
		{
			return signedOctet;
		}

		public override byte ToByte()
		{
			return (byte)signedOctet;
		}

		public override short ToInt16()
		{
			return signedOctet;
		}

		/// <summary>
		/// The value is sign-extended before it is reinterpreted, so -1 becomes 65535 here and
		/// 4294967295 in ToUInt32.
		/// </summary>
		public override ushort ToUInt16()
		{
			return (ushort)signedOctet;
		}

		public override int ToInt322()
		{
			return signedOctet;
		}

		public override uint ToUInt32()
		{
			return (uint)signedOctet;
		}
	}

	private sealed partial class UInt32Value : StackValue {
		private uint word;

		public override Type GetClrType()
		{
			return typeof(uint);
		}

		public override StackValue Clone()
		{
			return new UInt32Value(word);
		}

		public override object GetValue()
		{
			return word;
		}

		public override void SetValue(object value)
		{
			word = Convert.ToUInt32(value);
		}

		/// <summary>
		/// Reinterprets the bits rather than checking the range, so 4294967295 widens to an
		/// Int32Value holding -1.
		/// </summary>
		public override Frame AsPrimitive()
		{
			return new Int32Value(ToInt322());
		}

		public override sbyte ToSByte()
		{
			return (sbyte)word;
		}

		public override byte ToByte()
		{
			return (byte)word;
		}

		public override short ToInt16()
		{
			return (short)word;
		}

		public override ushort ToUInt16()
		{
			return (ushort)word;
		}

		public override int ToInt322()
		{
			return (int)word;
		}

		public override uint ToUInt32()
		{
			return word;
		}
	}

	private sealed class UInt64Value : StackValue {
		private ulong number;

		public UInt64Value(ulong value)
		{
			number = value;
		}

		public override Type GetClrType()
		{
			return typeof(ulong);
		}

		public override StackValue Clone()
		{
			return new UInt64Value(number);
		}

		public override object GetValue()
		{
			return number;
		}

		public override void SetValue(object value)
		{
			number = Convert.ToUInt64(value);
		}

		/// <summary>
		/// Widens to 64 bits instead of 32. Values above long.MaxValue wrap, so ulong.MaxValue
		/// becomes -1.
		/// </summary>
		public override Frame AsPrimitive()
		{
			return new Int64Value(ToInt642());
		}

		public override sbyte ToSByte()
		{
			return (sbyte)number;
		}

		public override byte ToByte()
		{
			return (byte)number;
		}

		public override short ToInt16()
		{
			return (short)number;
		}

		public override ushort ToUInt16()
		{
			return (ushort)number;
		}

		public override int ToInt322()
		{
			return (int)number;
		}

		public override uint ToUInt32()
		{
			return (uint)number;
		}

		public override long ToInt642()
		{
			return (long)number;
		}

		public override ulong ToUInt64()
		{
			return number;
		}
	}

	private sealed class ObjectValue : Frame {
		private object content;

		public ObjectValue(object value)
		{
			content = value;
		}

		public override Type GetClrType()
		{
			return typeof(object);
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.Object;
		}

		/// <summary>
		/// The clone points to the same object as the original. Changes made through the object are
		/// visible from both wrappers, but a later SetValue on one wrapper does not affect the
		/// other.
		/// </summary>
		public override StackValue Clone()
		{
			return new ObjectValue(content);
		}

		public override object GetValue()
		{
			return content;
		}

		public override void SetValue(object value)
		{
			content = value;
		}

		/// <summary>
		/// Any non-null object, even a boxed zero or false, counts as true.
		/// </summary>
		public override bool ToBoolean()
		{
			return content != null;
		}
	}

	/// <summary>
	/// Keeps three things: the boxed pointer as given, the pointer type reported by GetClrType, and
	/// an integer wrapper of the address. The numeric conversions go through that integer wrapper.
	/// </summary>
	private sealed class PointerValue : Frame {
		private object reference;

		private Type kind;

		private StackValue inner;

		public PointerValue(object value, Type pointerType)
		{
			reference = value;
			kind = pointerType;
			inner = WrapObject(value);
		}

		/// <summary>
		/// Pointer.Unbox reads the address out of a System.Reflection.Pointer box and throws if
		/// given any other kind of object. Null maps to address zero. The wrapper is sized to match
		/// the process pointer width.
		/// </summary>
		private static unsafe StackValue WrapObject(object value)
		{
			IntPtr address = value == null ? IntPtr.Zero : (IntPtr)Pointer.Unbox(value);
			if (IntPtr.Size == 4)
			{
				return new Int32Value(address.ToInt32());
			}
			return new Int64Value(address.ToInt64());
		}

		public override Type GetClrType()
		{
			return kind;
		}

		/// <summary>
		/// Reports an unsigned code of pointer width, even though the inner wrapper stores the
		/// address as a signed integer.
		/// </summary>
		public override TypeCode GetTypeCode()
		{
			if (IntPtr.Size != 4)
			{
				return TypeCode.UInt64;
			}
			return TypeCode.UInt32;
		}

		public override StackValue Clone()
		{
			return new PointerValue(reference, kind);
		}

		public override object GetValue()
		{
			return reference;
		}

		/// <summary>
		/// Both fields have to be updated together, or the numeric conversions would still return
		/// the old address. The pointer type in kind is left unchanged.
		/// </summary>
		public override void SetValue(object value)
		{
			reference = value;
			inner = WrapObject(value);
		}

		public override bool ToBoolean()
		{
			return reference != null;
		}

		public override sbyte ToSByte()
		{
			return inner.ToSByte();
		}

		public override short ToInt16()
		{
			return inner.ToInt16();
		}

		public override int ToInt322()
		{
			return inner.ToInt322();
		}

		public override long ToInt642()
		{
			return inner.ToInt642();
		}

		public override byte ToByte()
		{
			return inner.ToByte();
		}

		public override ushort ToUInt16()
		{
			return inner.ToUInt16();
		}

		public override uint ToUInt32()
		{
			return inner.ToUInt32();
		}

		public override ulong ToUInt64()
		{
			return inner.ToUInt64();
		}

		public override float ToSingle()
		{
			return inner.ToSingle();
		}

		public override double ToDouble()
		{
			return inner.ToDouble();
		}

		public override IntPtr ToIntPtr()
		{
			return inner.ToIntPtr();
		}

		public override UIntPtr ToUIntPtr()
		{
			return inner.ToUIntPtr();
		}

		public override unsafe void* ToPointer2()
		{
			// A null reference stands for address zero, as in WrapObject.
			if (reference == null)
			{
				return null;
			}
			return Pointer.Unbox(reference);
		}

		/// <summary>
		/// Uses the inner integer's conversion rules, so the result is checked against the address
		/// value.
		/// </summary>
		public override object ConvertTo(Type targetType, bool treatAsUnsigned)
		{
			return inner.ConvertTo(targetType, treatAsUnsigned);
		}
	}

	private sealed partial class HandleValue : Frame {
		private object payload;

		/// <summary>
		/// Always reports ValueType, whatever the payload's actual type is.
		/// </summary>
		public override Type GetClrType()
		{
			return typeof(ValueType);
		}

		public override StackValue Clone()
		{
			return new HandleValue(payload);
		}

		public override object GetValue()
		{
			return payload;
		}

		/// <summary>
		/// Allows null or any boxed value type. A reference-type argument throws ArgumentException
		/// and leaves payload as it was.
		/// </summary>
		public override void SetValue(object value)
		{
			if (value != null && !(value is ValueType))
			{
				throw new ArgumentException();
			}
			payload = value;
		}
	}

	private sealed partial class ArrayValue : Frame {
		private Array array;

		public ArrayValue(Array value)
		{
			array = value;
		}

		public override Type GetClrType()
		{
			return typeof(Array);
		}

		/// <summary>
		/// Both wrappers share the same array instance, so writing to an element through one is
		/// seen through the other.
		/// </summary>
		public override StackValue Clone()
		{
			return new ArrayValue(array);
		}

		public override object GetValue()
		{
			return array;
		}
	}
}
