/*
 * Defines the base holder and its stack-kind subclass Frame. Every conversion on StackValue is
 * virtual and by default asks the Frame that AsPrimitive returns, so a narrow kind only has to
 * widen itself, while a Frame overrides whichever conversions it supports.
 */
using System;

public partial class ArithmeticEvaluator {
	public abstract class StackValue {
		public abstract Type GetClrType();

		public virtual TypeCode GetTypeCode()
		{
			// Derived from GetClrType, so a kind whose type code differs, such as a pointer,
			// overrides this.
			return Type.GetTypeCode(GetClrType());
		}

		public abstract StackValue Clone();

		public abstract object GetValue();

		public abstract void SetValue(object value);

		public abstract Frame AsPrimitive();

		// A conversion the kind does not override answers through its evaluation-stack form.
		private Frame Widened()
		{
			Frame primitive = AsPrimitive();
			// Without this check a Frame lacking an override would call itself until the call
			// stack overflowed; instead the unsupported conversion surfaces as
			// InvalidCastException.
			if (primitive == this)
			{
				// A stack kind has no wider form to ask.
				throw new InvalidCastException();
			}
			return primitive;
		}

		public virtual bool ToBoolean()
		{
			return Widened().ToBoolean();
		}

		public virtual sbyte ToSByte()
		{
			return Widened().ToSByte();
		}

		public virtual byte ToByte()
		{
			return Widened().ToByte();
		}

		public virtual short ToInt16()
		{
			return Widened().ToInt16();
		}

		public virtual ushort ToUInt16()
		{
			return Widened().ToUInt16();
		}

		public virtual int ToInt322()
		{
			return Widened().ToInt322();
		}

		public virtual uint ToUInt32()
		{
			return Widened().ToUInt32();
		}

		public virtual long ToInt642()
		{
			return Widened().ToInt642();
		}

		public virtual ulong ToUInt64()
		{
			return Widened().ToUInt64();
		}

		public virtual float ToSingle()
		{
			return Widened().ToSingle();
		}

		public virtual double ToDouble()
		{
			return Widened().ToDouble();
		}

		public virtual IntPtr ToIntPtr()
		{
			return Widened().ToIntPtr();
		}

		public virtual UIntPtr ToUIntPtr()
		{
			return Widened().ToUIntPtr();
		}

		public virtual unsafe void* ToPointer2()
		{
			return Widened().ToPointer2();
		}

		public virtual object ConvertTo(Type targetType, bool treatAsUnsigned)
		{
			// The unsigned flag passes unchanged to the widened kind.
			return Widened().ConvertTo(targetType, treatAsUnsigned);
		}
	}

	/// <summary>
	/// A kind that lives on the evaluation stack as it is.
	/// </summary>
	public abstract class Frame : StackValue {
		public override Frame AsPrimitive()
		{
			return this;
		}
	}
}
