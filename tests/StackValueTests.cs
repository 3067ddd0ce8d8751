/*
 * Exercises the holders through CreateValue with xUnit: which kind each CLR type maps to, value
 * round trips, Clone and SetValue, widening by AsPrimitive, wrapping ToX casts against checked
 * ConvertTo, zero and null truth, and pointer addresses.
 */
using System;
using System.Reflection;
using Xunit;
using static ArithmeticEvaluator;

public class StackValueTests {
	[Fact]
	public void WrapsEachKindAndReportsItsType()
	{
		object[] values = { true, 'a', (sbyte)-1, (byte)1, (short)-2, (ushort)2, -3, 3u, -4L, 4ul, 5.5, "text" };
		foreach (object value in values)
		{
			StackValue holder = CreateValue(value.GetType(), value);
			Assert.Equal(value, holder.GetValue());
			Assert.Equal(value.GetType(), holder.GetClrType());
			Assert.Equal(Type.GetTypeCode(value.GetType()), holder.GetTypeCode());
		}
		// Single maps to DoubleValue, so the holder reports double.
		Assert.Equal(typeof(double), CreateValue(typeof(float), 1.5f).GetClrType());
		// DateTime has no case in the type-code switch, so it falls to HandleValue, whose holder
		// reports ValueType.
		Assert.Equal(typeof(ValueType), CreateValue(typeof(DateTime), DateTime.MinValue).GetClrType());
		Assert.Equal(typeof(Array), CreateValue(typeof(int[]), new int[1]).GetClrType());
		// A null reference of any other class still gets an ObjectValue.
		Assert.Equal(typeof(object), CreateValue(typeof(Uri), null).GetClrType());
		StackValue pointer = CreateValue(typeof(int*), null);
		Assert.Equal(typeof(int*), pointer.GetClrType());
		// The pointer's type code follows the process word size.
		Assert.Equal(IntPtr.Size == 8 ? TypeCode.UInt64 : TypeCode.UInt32, pointer.GetTypeCode());
	}

	[Fact]
	public void SetValueConvertsAndCloneCopies()
	{
		// The boxed int 1 is converted to short by CreateValue.
		StackValue number = CreateValue(typeof(short), 1);
		StackValue copy = number.Clone();
		// SetValue converts, so the string "42" is parsed into the short.
		number.SetValue("42");
		Assert.Equal((short)42, number.GetValue());
		// The clone keeps the old value, so Clone copies rather than shares the holder.
		Assert.Equal((short)1, copy.GetValue());

		StackValue text = CreateValue(typeof(string), "a");
		text.SetValue(null);
		Assert.Null(text.GetValue());

		// A handle's SetValue rejects a value of another type with ArgumentException.
		Assert.Throws<ArgumentException>(() => CreateValue(typeof(DateTime), DateTime.MinValue).SetValue("text"));

		object shared = new object();
		// Cloning an object holder copies the reference, not the object.
		Assert.Same(shared, CreateValue(typeof(object), shared).Clone().GetValue());
		int[] array = { 1 };
		StackValue holder = CreateValue(typeof(int[]), new int[0]);
		holder.SetValue(array);
		Assert.Same(array, holder.Clone().GetValue());
	}

	[Fact]
	public void AsPrimitiveWidensToStackKinds()
	{
		object[] small = { true, 'A', (sbyte)-1, (byte)255, (short)-2, (ushort)65535 };
		int[] widened = { 1, 65, -1, 255, -2, 65535 };
		for (int i = 0; i < small.Length; i++)
		{
			Assert.Equal(widened[i], CreateValue(small[i].GetType(), small[i]).AsPrimitive().GetValue());
		}
		// uint.MaxValue keeps its bits when widened, giving the int -1; ulong.MaxValue likewise
		// gives -1L.
		Assert.Equal(-1, CreateValue(typeof(uint), uint.MaxValue).AsPrimitive().GetValue());
		Assert.Equal(-1L, CreateValue(typeof(ulong), ulong.MaxValue).AsPrimitive().GetValue());
		StackValue stack = CreateValue(typeof(double), 1.0);
		Assert.Same(stack, stack.AsPrimitive());
	}

	[Fact]
	public void UncheckedConversionsWrap()
	{
		Assert.Equal(44, CreateValue(typeof(int), 300).ToByte());
		// U+00E9 is 233, which wraps to 233 - 256 = -23 in an sbyte.
		Assert.Equal(-23, CreateValue(typeof(char), '\u00E9').ToSByte());
		Assert.Equal(4294967295UL, CreateValue(typeof(uint), uint.MaxValue).ToUInt64());
		// A string holder has no numeric form, so the conversion throws InvalidCastException
		// instead of parsing "1".
		Assert.Throws<InvalidCastException>(() => CreateValue(typeof(string), "1").ToInt322());
	}

	[Fact]
	public void ConvertToIsChecked()
	{
		StackValue number = CreateValue(typeof(int), -1);
		Assert.Equal((short)-1, number.ConvertTo(typeof(short), false));
		Assert.Throws<OverflowException>(() => number.ConvertTo(typeof(uint), false));
		// Read as unsigned, -1 is 4294967295, which fits a uint.
		Assert.Equal(4294967295u, number.ConvertTo(typeof(uint), true));
		// Single is not a ConvertTo target, hence ArgumentException.
		Assert.Throws<ArgumentException>(() => number.ConvertTo(typeof(float), false));
	}

	[Fact]
	public void ToBooleanTestsZeroAndNull()
	{
		Assert.False(CreateValue(typeof(long), 0L).ToBoolean());
		Assert.True(CreateValue(typeof(double), 0.5).ToBoolean());
		Assert.False(CreateValue(typeof(bool), false).ToBoolean());
		// An empty string still reads as true, so the test is not on length.
		Assert.True(CreateValue(typeof(string), "").ToBoolean());
		Assert.False(CreateValue(typeof(object), null).ToBoolean());
	}

	[Fact]
	public unsafe void PointerReadsItsAddress()
	{
		int local = 7;
		int* address = &local;
		StackValue pointer = CreateValue(typeof(int*), Pointer.Box(address, typeof(int*)));
		Assert.Equal((long)address, pointer.ToInt642());
		Assert.True(pointer.ToPointer2() == address);
		Assert.True(pointer.ToBoolean());
		// Setting null resets the address to zero, which then reads as false and as a null
		// pointer.
		pointer.SetValue(null);
		Assert.Equal(0L, pointer.ToInt642());
		Assert.False(pointer.ToBoolean());
		Assert.True(pointer.ToPointer2() == null);
	}

	[Fact]
	public void IntegerRules()
	{
		// Int32's unsigned widenings zero-extend, its signed ones sign-extend.
		StackValue minusOne = CreateValue(typeof(int), -1);
		Assert.Equal((UIntPtr)uint.MaxValue, minusOne.ToUIntPtr());
		Assert.Equal((IntPtr)(-1), minusOne.ToIntPtr());
		Assert.Equal(-2L, CreateValue(typeof(short), -2).ToInt642());

		StackValue large = CreateValue(typeof(long), -1L);
		Assert.Equal(ulong.MaxValue, large.ConvertTo(typeof(ulong), true));
		Assert.Equal((IntPtr)(-1), large.ConvertTo(typeof(IntPtr), false));
		// -1 read as signed cannot become an unsigned pointer, so Convert.ToUInt64 throws.
		Assert.Throws<OverflowException>(() => large.ConvertTo(typeof(UIntPtr), false));
	}

	[Fact]
	public void DoubleConvertToRules()
	{
		// -1.0 overflows when read as unsigned, and 200.0 exceeds the sbyte maximum of 127.
		Assert.Throws<OverflowException>(() => CreateValue(typeof(double), -1.0).ConvertTo(typeof(sbyte), true));
		Assert.Throws<OverflowException>(() => CreateValue(typeof(double), 200.0).ConvertTo(typeof(sbyte), false));
		Assert.Throws<OverflowException>(() => CreateValue(typeof(double), -1.0).ConvertTo(typeof(UIntPtr), false));
		Assert.Throws<ArgumentException>(() => CreateValue(typeof(double), 1.0).ConvertTo(typeof(float), false));
	}
}
