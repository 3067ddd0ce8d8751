/*
 * Maps a CLR type and a raw value to the holder class for its kind, converting the value with
 * System.Convert so it matches the holder's field type.
 */
using System;

public partial class ArithmeticEvaluator {
	/// <summary>
	/// Wraps a value of the CLR type <paramref name="type"/> in the holder for its kind. A pointer
	/// type takes null or a boxed pointer.
	/// </summary>
	public static StackValue CreateValue(Type type, object value)
	{
		// Pointers and arrays are tested first because their type code is Object, and without
		// these checks they would reach the final ObjectValue branch.
		if (type.IsPointer)
		{
			return new PointerValue(value, type);
		}
		if (type.IsArray)
		{
			return new ArrayValue((Array)value);
		}
		// An enum reports its underlying type code, so it lands in the integer holder of that
		// width; Convert.ToX throws OverflowException when the value does not fit, such as 300 for
		// Byte.
		switch (Type.GetTypeCode(type))
		{
		case TypeCode.Boolean:
			return new BoolValue(Convert.ToBoolean(value));
		case TypeCode.Char:
			return new CharValue(Convert.ToChar(value));
		case TypeCode.SByte:
			return new SByteValue(Convert.ToSByte(value));
		case TypeCode.Byte:
			return new ByteValue(Convert.ToByte(value));
		case TypeCode.Int16:
			return new Int16Value(Convert.ToInt16(value));
		case TypeCode.UInt16:
			return new UInt16Value(Convert.ToUInt16(value));
		case TypeCode.Int32:
			return new Int32Value(Convert.ToInt32(value));
		case TypeCode.UInt32:
			return new UInt32Value(Convert.ToUInt32(value));
		case TypeCode.Int64:
			return new Int64Value(Convert.ToInt64(value));
		case TypeCode.UInt64:
			return new UInt64Value(Convert.ToUInt64(value));
		// Single shares DoubleValue, so a float comes back as a double.
		case TypeCode.Single:
		case TypeCode.Double:
			return new DoubleValue(Convert.ToDouble(value));
		case TypeCode.String:
			return new StringValue((string)value);
		}
		if (type.IsValueType)
		{
			return new HandleValue(value);
		}
		return new ObjectValue(value);
	}
}
