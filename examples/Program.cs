/*
 * Runs a few holders made by CreateValue and prints their results, setting the wrapping ToByte
 * against the range-checked ConvertTo, which throws OverflowException for 300 into a byte.
 */
using System;

// Wraps a few values through CreateValue and prints what their holders compute.
ArithmeticEvaluator.StackValue widened = ArithmeticEvaluator.CreateValue(typeof(ushort), 65535).AsPrimitive();
Console.WriteLine("ushort 65535 widened: " + widened.GetClrType().Name + " " + widened.GetValue());

ArithmeticEvaluator.StackValue number = ArithmeticEvaluator.CreateValue(typeof(int), 300);
// ToByte keeps only the low eight bits, so 300 prints 44.
Console.WriteLine("int 300 ToByte: " + number.ToByte());
try
{
	Console.WriteLine("int 300 ConvertTo byte: " + number.ConvertTo(typeof(byte), false));
}
catch (OverflowException error)
{
	Console.WriteLine("int 300 ConvertTo byte: " + error.GetType().Name + ": " + error.Message);
}

ArithmeticEvaluator.StackValue fraction = ArithmeticEvaluator.CreateValue(typeof(double), 100.7);
Console.WriteLine("double 100.7 ConvertTo sbyte: " + fraction.ConvertTo(typeof(sbyte), false));
Console.WriteLine("null string ToBoolean: " + ArithmeticEvaluator.CreateValue(typeof(string), null).ToBoolean());
