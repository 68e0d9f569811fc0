/*
 * Holds the numeric constant values the folder computes with, and their comparison and conversion
 * rules. Every value derives from IConstantValue, whose defaults answer false to type queries and
 * throw ConstantOperationException for operations a subclass does not support. ArgumentBase adds
 * the contract for numeric values: conversions, arithmetic, bitwise, shift and comparison.
 * DoubleValue and Int32Operand implement parts of that contract here, and NativeIntOperand
 * supplies the ordering comparisons. Each binary operation first resolves a reference operand to
 * its target. It then dispatches on the operand's concrete type, and mixed Int32/native-int
 * comparisons are routed to NativeIntOperand.
 */
using System;

namespace Evaluation {
	internal partial class ConstantFolder {
		private partial class NativeIntOperand : ArgumentBase
		{
			/// <summary>
			/// Signed this &lt;= a, where a may be an Int32Operand or another native int. Any other
			/// operand type, such as a float, throws ConstantOperationException.
			/// </summary>
			public override bool IsLessOrEqualInt(IConstantValue a)
			{
				// References are unwrapped first, so the type tests below see the referenced value
				// rather than the reference wrapper.
				if (a.IsReference())
				{
					a = a.Resolve();
				}
				if (a.IsInt32())
				{
					// The native width comes from the running process. With 8-byte pointers both
					// sides are widened through AsInt64 and compared as 64-bit. Otherwise both
					// sides are compared as 32-bit payloads.
					if (IntPtr.Size == 8)
					{
						return this.AsInt64().Payload.Signed <= ((Int32Operand)a).AsInt64().Payload.Signed;
					}
					return this.AsInt32().Value.Signed <= ((Int32Operand)a).Value.Signed;
				}
				// Only another native int is accepted past this point. The cast below relies on
				// this check.
				if (!a.IsNativeInt())
				{
					throw new ConstantOperationException();
				}
				if (IntPtr.Size == 8)
				{
					return this.AsInt64().Payload.Signed <= ((NativeIntOperand)a).AsInt64().Payload.Signed;
				}
				return this.AsInt32().Value.Signed <= ((NativeIntOperand)a).AsInt32().Value.Signed;
			}

			/// <summary>
			/// Same dispatch as IsLessOrEqualInt, but compares the Unsigned views. As 32-bit
			/// values, for example, -1 reads as 4294967295 and so is not &lt;= 1.
			/// </summary>
			public override bool IsLessOrEqualUInt(IConstantValue a)
			{
				if (a.IsReference())
				{
					a = a.Resolve();
				}
				if (a.IsInt32())
				{
					if (IntPtr.Size == 8)
					{
						return this.AsInt64().Payload.Unsigned <= ((Int32Operand)a).AsInt64().Payload.Unsigned;
					}
					return this.AsInt32().Value.Unsigned <= ((Int32Operand)a).Value.Unsigned;
				}
				if (!a.IsNativeInt())
				{
					throw new ConstantOperationException();
				}
				if (IntPtr.Size == 8)
				{
					return this.AsInt64().Payload.Unsigned <= ((NativeIntOperand)a).AsInt64().Payload.Unsigned;
				}
				return this.AsInt32().Value.Unsigned <= ((NativeIntOperand)a).AsInt32().Value.Unsigned;
			}

			/// <summary>
			/// Strict signed less-than with the same operand handling and width selection as
			/// IsLessOrEqualInt.
			/// </summary>
			public override bool IsLessThanInt(IConstantValue a)
			{
				if (a.IsReference())
				{
					a = a.Resolve();
				}
				if (a.IsInt32())
				{
					if (IntPtr.Size == 8)
					{
						return this.AsInt64().Payload.Signed < ((Int32Operand)a).AsInt64().Payload.Signed;
					}
					return this.AsInt32().Value.Signed < ((Int32Operand)a).Value.Signed;
				}
				if (!a.IsNativeInt())
				{
					throw new ConstantOperationException();
				}
				if (IntPtr.Size == 8)
				{
					return this.AsInt64().Payload.Signed < ((NativeIntOperand)a).AsInt64().Payload.Signed;
				}
				return this.AsInt32().Value.Signed < ((NativeIntOperand)a).AsInt32().Value.Signed;
			}

			/// <summary>
			/// Strict unsigned less-than. The bit patterns are compared as unsigned numbers, so a
			/// negative signed value ranks above every non-negative one.
			/// </summary>
			public override bool IsLessThanUInt(IConstantValue a)
			{
				if (a.IsReference())
				{
					a = a.Resolve();
				}
				if (a.IsInt32())
				{
					if (IntPtr.Size == 8)
					{
						return this.AsInt64().Payload.Unsigned < ((Int32Operand)a).AsInt64().Payload.Unsigned;
					}
					return this.AsInt32().Value.Unsigned < ((Int32Operand)a).Value.Unsigned;
				}
				if (!a.IsNativeInt())
				{
					throw new ConstantOperationException();
				}
				if (IntPtr.Size == 8)
				{
					return this.AsInt64().Payload.Unsigned < ((NativeIntOperand)a).AsInt64().Payload.Unsigned;
				}
				return this.AsInt32().Value.Unsigned < ((NativeIntOperand)a).AsInt32().Value.Unsigned;
			}
		}
		/// <summary>
		/// Root of all constant values. The Is* queries let callers test the kind of value before
		/// casting. IsFloat, IsInt32 and IsNull are fixed type tests, and the rest can be
		/// overridden.
		/// </summary>
		internal abstract class IConstantValue {
			/// <summary>
			/// Set to ConstantState.Numeric by every numeric constructor in this file. The
			/// DoubleValue copy constructor copies it from the source instead.
			/// </summary>
			internal ConstantState State;
			internal virtual bool IsReference() => false;
			internal virtual bool IsAddress() => false;
			internal virtual bool IsNumericValue() => false;
			internal bool IsFloat() => this is DoubleValue;
			internal bool IsInt32() => this is Int32Operand;
			internal virtual bool IsInt64() => false;
			internal virtual bool IsNativeInt() => false;
			internal bool IsNull() => this is NullConstant;
			/// <summary>
			/// The base throws. A value type must override this to be usable as a condition.
			/// </summary>
			internal virtual bool IsTrue() => throw new ConstantOperationException();
			/// <summary>
			/// Identity for non-reference values. The binary operations call it only after
			/// IsReference() returns true.
			/// </summary>
			internal virtual IConstantValue Resolve() => this;
			internal virtual bool EqualsValue(IConstantValue a) => throw new ConstantOperationException();
			internal virtual bool NotEqualsValue(IConstantValue a) => throw new ConstantOperationException();
			/// <summary>
			/// Converts the stored value to a CLR object of the requested type. The base throws;
			/// DoubleValue overrides it below.
			/// </summary>
			internal virtual object ReadAs(Type a) => throw new ConstantOperationException();
			internal virtual void CopyFrom(IConstantValue a) => throw new ConstantOperationException();
			internal virtual void AssignFrom(IConstantValue a) => throw new ConstantOperationException();
			internal virtual void WriteValue(IConstantValue a) => throw new ConstantOperationException();
		}
		/// <summary>
		/// Abstract contract for numeric constants. The Direct, Checked and CheckedUnsigned
		/// families are separate entry points, so each value type decides how they differ.
		/// </summary>
		private abstract class ArgumentBase : IConstantValue {
			public abstract bool IsZero();
public abstract bool IsNonZero();
public abstract IConstantValue ConvertTo(ConstantKind p0);
public abstract Int32Operand AsBoolean();
public abstract Int32Operand AsSByte();
public abstract Int32Operand AsByte();
public abstract Int32Operand AsInt16();
public abstract Int32Operand AsUInt16();
public abstract Int32Operand AsInt32();
public abstract Int32Operand AsUInt32();
public abstract Int64Operand AsInt64();
public abstract Int64Operand AsUInt64();
public abstract Int32Operand AsSByteDirect();
public abstract Int32Operand AsInt16Direct();
public abstract Int32Operand AsInt32Direct();
public abstract Int64Operand AsInt64Direct();
public abstract Int32Operand AsByteDirect();
public abstract Int32Operand AsUInt16Direct();
public abstract Int32Operand AsUInt32Direct();
public abstract Int64Operand AsUInt64Direct();
public abstract Int32Operand AsSByteChecked();
public abstract Int32Operand AsSByteCheckedUnsigned();
public abstract Int32Operand AsInt16Checked();
public abstract Int32Operand AsInt16CheckedUnsigned();
public abstract Int32Operand AsInt32Checked();
public abstract Int32Operand AsInt32CheckedUnsigned();
public abstract Int64Operand AsInt64Checked();
public abstract Int64Operand AsInt64CheckedUnsigned();
public abstract Int32Operand AsByteChecked();
public abstract Int32Operand AsByteCheckedUnsigned();
public abstract Int32Operand AsUInt16Checked();
public abstract Int32Operand AsUInt16CheckedUnsigned();
public abstract Int32Operand AsUInt32Checked();
public abstract Int32Operand AsUInt32CheckedUnsigned();
public abstract Int64Operand AsUInt64Checked();
public abstract Int64Operand AsUInt64CheckedUnsigned();
public abstract DoubleValue AsSingle();
public abstract DoubleValue AsDouble();
public abstract DoubleValue AsDoubleUnsigned();
public abstract NativeIntOperand AsNativeInt();
public abstract NativeIntOperand AsNativeUInt();
public abstract NativeIntOperand AsNativeIntChecked();
public abstract NativeIntOperand AsNativeUIntChecked();
public abstract NativeIntOperand AsNativeIntCheckedUnsigned();
public abstract NativeIntOperand AsNativeUIntCheckedUnsigned();
public abstract IConstantValue Negate();
public abstract IConstantValue Add(IConstantValue p0);
public abstract IConstantValue AddChecked(IConstantValue p0);
public abstract IConstantValue AddCheckedUnsigned(IConstantValue p0);
public abstract IConstantValue Subtract(IConstantValue p0);
public abstract IConstantValue SubtractChecked(IConstantValue p0);
public abstract IConstantValue SubtractCheckedUnsigned(IConstantValue p0);
public abstract IConstantValue Multiply(IConstantValue p0);
public abstract IConstantValue MultiplyChecked(IConstantValue p0);
public abstract IConstantValue MultiplyCheckedUnsigned(IConstantValue p0);
public abstract IConstantValue Divide(IConstantValue p0);
public abstract IConstantValue DivideUnsigned(IConstantValue p0);
public abstract IConstantValue Remainder(IConstantValue p0);
public abstract IConstantValue RemainderUnsigned(IConstantValue p0);
public abstract IConstantValue BitwiseAnd(IConstantValue p0);
public abstract IConstantValue BitwiseOr(IConstantValue p0);
public abstract IConstantValue OnesComplement();
public abstract IConstantValue BitwiseXor(IConstantValue p0);
public abstract ArgumentBase Clone();
public abstract IConstantValue ShiftLeft(IConstantValue p0);
public abstract IConstantValue ShiftRight(IConstantValue p0);
public abstract IConstantValue ShiftRightUnsigned(IConstantValue p0);
public abstract bool IsGreaterOrEqualInt(IConstantValue p0);
public abstract bool IsGreaterOrEqualUInt(IConstantValue p0);
public abstract bool IsGreaterThanInt(IConstantValue p0);
public abstract bool IsGreaterThanUInt(IConstantValue p0);
public abstract bool IsLessOrEqualInt(IConstantValue p0);
public abstract bool IsLessOrEqualUInt(IConstantValue p0);
public abstract bool IsLessThanInt(IConstantValue p0);
public abstract bool IsLessThanUInt(IConstantValue p0);
/// <summary>
/// Marks every ArgumentBase subclass as numeric, while the base class answers false.
/// </summary>
internal override bool IsNumericValue() => true;
			protected ArgumentBase() { }
		}
		private partial class DoubleValue : ArgumentBase {
			/// <summary>
			/// The value is held as a double even for single-precision constants. Kind records
			/// whether it is Single or Double, which matters for ReadAs.
			/// </summary>
			public double Number;
			public ConstantKind Kind;
			/// <summary>
			/// Casts without a type test. A non-DoubleValue argument therefore fails with
			/// InvalidCastException rather than ConstantOperationException.
			/// </summary>
			internal override void CopyFrom(IConstantValue a) {
Number = ((DoubleValue)a).Number;
Kind = ((DoubleValue)a).Kind;
}
/// <summary>
/// Assignment has no extra behaviour here; it copies both Number and Kind.
/// </summary>
internal override void AssignFrom(IConstantValue a) => CopyFrom(a);
			/// <summary>
			/// A plain double defaults to ConstantKind.Double. The float overloads below default to
			/// Single instead.
			/// </summary>
			public DoubleValue(double a) {
State = ConstantState.Numeric;
Kind = ConstantKind.Double;
Number = a;
}
			public DoubleValue(DoubleValue a) {
State = a.State;
Kind = a.Kind;
Number = a.Number;
}
            /// <summary>
            /// Copies State, Kind and Number into a new instance, so changing the clone leaves the
            /// original unchanged.
            /// </summary>
            public override ArgumentBase Clone() => new DoubleValue(this);
			public DoubleValue(double a, ConstantKind b) {
State = ConstantState.Numeric;
Number = a;
Kind = b;
}
			/// <summary>
			/// The float is widened to double on storage. ReadAs narrows it back for Single-kind
			/// values.
			/// </summary>
			public DoubleValue(float a) {
State = ConstantState.Numeric;
Number = a;
Kind = ConstantKind.Single;
}
			public DoubleValue(float a, ConstantKind b) {
State = ConstantState.Numeric;
Number = a;
Kind = b;
}
			/// <summary>
			/// Exact comparison with 0, so both 0.0 and -0.0 count as zero. NaN does not compare
			/// equal to zero, so NaN counts as non-zero.
			/// </summary>
			public override bool IsZero()
			{
				return Number == 0;
			}

			public override bool IsNonZero()
			{
				return !IsZero();
			}

			public override string ToString()
			{
				return Number.ToString();
			}

			/// <summary>
			/// Maps a target kind onto the matching As* method. For integer kinds this uses the
			/// plain, non-checked conversions.
			/// </summary>
			public override IConstantValue ConvertTo(ConstantKind a)
			{
				switch (a)
				{
				    case ConstantKind.Single:
					    return AsSingle();
				    case ConstantKind.Double:
					    return AsDouble();
				    case ConstantKind.Boolean:
					    return AsBoolean();
				    case ConstantKind.SByte:
					    return AsSByte();
				    case ConstantKind.Byte:
					    return AsByte();
				    case ConstantKind.Int16:
					    return AsInt16();
				    case ConstantKind.UInt16:
					    return AsUInt16();
				    case ConstantKind.Int32:
					    return AsInt32();
				    case ConstantKind.UInt32:
					    return AsUInt32();
				    case ConstantKind.Int64:
					    return AsInt64();
				    case ConstantKind.UInt64:
					    return AsUInt64();
				    // Kinds with no mapping, such as native ints, throw a general Exception whose
				    // message is the InvalidConversion error code name.
				    default:
					    throw new Exception(ErrorCode.InvalidConversion.ToString());
				}
			}

			/// <summary>
			/// A null or object target yields the natural CLR type: float for Single-kind values
			/// and double otherwise.
			/// </summary>
			internal override object ReadAs(Type a)
			{
				// A by-ref type such as float& is reduced to its element type, so it converts like
				// float.
				if (a != null && a.IsByRef)
					a = a.GetElementType();
				if (a == typeof(float))
					return (float)Number;
				if (a == typeof(double))
					return Number;
				// Example: a Single-kind value widened from 0.5f, requested as object, is returned
				// as the boxed float 0.5f rather than as a double.
				if ((a == null || a == typeof(object)) && Kind == ConstantKind.Single)
					return (float)Number;
				return Number;
			}

            /// <summary>
            /// Yields 1 for any non-zero value, including NaN, and 0 otherwise. The result has Kind
            /// Int32.
            /// </summary>
            public override Int32Operand AsBoolean() => new Int32Operand(IsNonZero() ? 1 : 0);
			internal override bool IsTrue() => IsNonZero();
            /// <summary>
            /// Narrowing uses C#'s explicit double-to-integer conversion, which truncates toward
            /// zero. The result is stored widened to int with the narrow Kind recorded.
            /// </summary>
            public override Int32Operand AsSByte() { return new Int32Operand((int)unchecked((sbyte)Number), ConstantKind.SByte); }
            public override Int32Operand AsByte() { return new Int32Operand((uint)(byte)Number, ConstantKind.Byte); }
            public override Int32Operand AsInt16() { return new Int32Operand((int)unchecked((short)Number), ConstantKind.Int16); }
            public override Int32Operand AsUInt16() { return new Int32Operand((uint)(ushort)Number, ConstantKind.UInt16); }
            /// <summary>
            /// The unchecked context means an out-of-range double does not raise OverflowException
            /// here.
            /// </summary>
            public override Int32Operand AsInt32() { return new Int32Operand(unchecked((int)Number), ConstantKind.Int32); }
            public override Int32Operand AsUInt32() { return new Int32Operand(unchecked((uint)Number), ConstantKind.UInt32); }
            public override Int64Operand AsInt64() { return new Int64Operand((long)Number, ConstantKind.Int64); }
            public override Int64Operand AsUInt64() { return new Int64Operand((ulong)Number, ConstantKind.UInt64); }
            /// <summary>
            /// For doubles, the Direct conversions are the same as the plain ones.
            /// </summary>
            public override Int32Operand AsSByteDirect() => AsSByte();
            public override Int32Operand AsInt16Direct() => AsInt16();
            public override Int32Operand AsInt32Direct() => AsInt32();
            public override Int64Operand AsInt64Direct() => AsInt64();
            public override Int32Operand AsByteDirect() => AsByte();
            public override Int32Operand AsUInt16Direct() => AsUInt16();
            public override Int32Operand AsUInt32Direct() => AsUInt32();
            public override Int64Operand AsUInt64Direct() => AsUInt64();
            /// <summary>
            /// Throws OverflowException when the truncated value falls outside the target range.
            /// For example, 127.9 becomes 127, while 128.0 and NaN throw.
            /// </summary>
            public override Int32Operand AsSByteChecked() => new Int32Operand((int)checked((sbyte)Number), ConstantKind.SByte);
            /// <summary>
            /// The Unsigned variants here behave exactly like their signed counterparts, because a
            /// double source has no separate unsigned reading.
            /// </summary>
            public override Int32Operand AsSByteCheckedUnsigned() => new Int32Operand((int)checked((sbyte)Number), ConstantKind.SByte);
            public override Int32Operand AsInt16Checked() => new Int32Operand((int)checked((short)Number), ConstantKind.Int16);
            public override Int32Operand AsInt16CheckedUnsigned() => new Int32Operand((int)checked((short)Number), ConstantKind.Int16);
            public override Int32Operand AsInt32Checked() => new Int32Operand(checked((int)Number), ConstantKind.Int32);
		}
		/// <summary>
		/// A single int seen through views of several widths and signednesses. Each view
		/// reinterprets the same bits, so Signed -1 reads as Unsigned 4294967295, ByteValue 255 and
		/// SByteValue -1.
		/// </summary>
		private struct Int32Payload { public int Signed; public uint Unsigned => (uint)Signed; public int Int32Value => Signed; public uint UInt32Value => (uint)Signed; public sbyte SByteValue => (sbyte)Signed; public byte ByteValue => (byte)Signed; public short Int16Value => (short)Signed; public ushort UInt16Value => (ushort)Signed; }
		private partial class Int32Operand : ArgumentBase {
			/// <summary>
			/// Holds the 32-bit value for every narrower kind too. Kind tells which view is
			/// meaningful.
			/// </summary>
			public Int32Payload Value;
			public ConstantKind Kind;
			/// <summary>
			/// Kind defaults from the argument's CLR type: an int argument gives Int32 and a uint
			/// argument gives UInt32.
			/// </summary>
			public Int32Operand(int a) : this(a, ConstantKind.Int32) { }
			public Int32Operand(uint a) : this(a, ConstantKind.UInt32) { }
			/// <summary>
			/// The uint is cast to int so that only the Signed field stores it. The Unsigned view
			/// returns the original bits.
			/// </summary>
			public Int32Operand(uint a, ConstantKind b) : this((int)a, b) { }
			public Int32Operand(int a, ConstantKind b) { State = ConstantState.Numeric; Value.Signed = a; Kind = b; }
			public override bool IsZero() => Value.Signed == 0;
			public override bool IsNonZero() => !IsZero();
			/// <summary>
			/// Rebuilds from the value and Kind through the constructor, so the clone's State is
			/// always Numeric.
			/// </summary>
			public override ArgumentBase Clone() => new Int32Operand(Value.Signed, Kind);
			/// <summary>
			/// The same kind-to-method table as DoubleValue.ConvertTo, including the error for
			/// unmapped kinds.
			/// </summary>
			public override IConstantValue ConvertTo(ConstantKind a) => a switch { ConstantKind.Single => AsSingle(), ConstantKind.Double => AsDouble(), ConstantKind.Boolean => AsBoolean(), ConstantKind.SByte => AsSByte(), ConstantKind.Byte => AsByte(), ConstantKind.Int16 => AsInt16(), ConstantKind.UInt16 => AsUInt16(), ConstantKind.Int32 => AsInt32(), ConstantKind.UInt32 => AsUInt32(), ConstantKind.Int64 => AsInt64(), ConstantKind.UInt64 => AsUInt64(), _ => throw new Exception(ErrorCode.InvalidConversion.ToString()) };
			/// <summary>
			/// The result always has Kind Int32, whatever this operand's Kind is. With a native-int
			/// operand the operation is handed to NativeIntOperand with the sides swapped, which is
			/// valid because OR is commutative.
			/// </summary>
			public override IConstantValue BitwiseOr(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return new Int32Operand(Value.Signed | ((Int32Operand)a).Value.Signed); if (a.IsNativeInt()) return ((NativeIntOperand)a).BitwiseOr(this); throw new ConstantOperationException(); }
			public override IConstantValue OnesComplement() => new Int32Operand(~Value.Signed);
			public override IConstantValue BitwiseXor(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return new Int32Operand(Value.Signed ^ ((Int32Operand)a).Value.Signed); if (a.IsNativeInt()) return ((NativeIntOperand)a).BitwiseXor(this); throw new ConstantOperationException(); }
			/// <summary>
			/// The count is taken as the operand's Int32 value. C# masks an int shift count to its
			/// low five bits, so shifting 1 left by 33 gives 2.
			/// </summary>
			public override IConstantValue ShiftLeft(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32() || a.IsNativeInt()) return new Int32Operand(Value.Signed << ((ArgumentBase)a).AsInt32().Value.Signed); throw new ConstantOperationException(); }
			/// <summary>
			/// An arithmetic shift that copies the sign bit, so -8 &gt;&gt; 1 gives -4.
			/// </summary>
			public override IConstantValue ShiftRight(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32() || a.IsNativeInt()) return new Int32Operand(Value.Signed >> ((ArgumentBase)a).AsInt32().Value.Signed); throw new ConstantOperationException(); }
			/// <summary>
			/// Shifts the Unsigned view, so zeros fill from the left: -8 shifted by 1 gives
			/// 2147483644. The uint result selects the uint constructor, so the result's Kind is
			/// UInt32.
			/// </summary>
			public override IConstantValue ShiftRightUnsigned(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32() || a.IsNativeInt()) return new Int32Operand(Value.Unsigned >> ((ArgumentBase)a).AsInt32().Value.Signed); throw new ConstantOperationException(); }
			/// <summary>
			/// For a native-int operand the comparison is reversed rather than duplicated: this
			/// &gt;= a is evaluated as a &lt;= this on the NativeIntOperand. That way the
			/// native-width logic lives in one place.
			/// </summary>
			public override bool IsGreaterOrEqualInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Signed >= ((Int32Operand)a).Value.Signed; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsLessOrEqualInt(this); throw new ConstantOperationException(); }
			public override bool IsGreaterOrEqualUInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Unsigned >= ((Int32Operand)a).Value.Unsigned; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsLessOrEqualUInt(this); throw new ConstantOperationException(); }
			public override bool IsGreaterThanInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Signed > ((Int32Operand)a).Value.Signed; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsLessThanInt(this); throw new ConstantOperationException(); }
			public override bool IsGreaterThanUInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Unsigned > ((Int32Operand)a).Value.Unsigned; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsLessThanUInt(this); throw new ConstantOperationException(); }
			/// <summary>
			/// Mirrors IsGreaterOrEqualInt: this &lt;= a is answered as a &gt;= this by the
			/// native-int operand's own comparison.
			/// </summary>
			public override bool IsLessOrEqualInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Signed <= ((Int32Operand)a).Value.Signed; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsGreaterOrEqualInt(this); throw new ConstantOperationException(); }
			public override bool IsLessOrEqualUInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Unsigned <= ((Int32Operand)a).Value.Unsigned; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsGreaterOrEqualUInt(this); throw new ConstantOperationException(); }
			public override bool IsLessThanInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Signed < ((Int32Operand)a).Value.Signed; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsGreaterThanInt(this); throw new ConstantOperationException(); }
			/// <summary>
			/// Unsigned strict less-than. For example, 1 &lt; -1 is true here because -1 reads as
			/// 4294967295. A native-int operand is answered by its IsGreaterThanUInt.
			/// </summary>
			public override bool IsLessThanUInt(IConstantValue a) { if (a.IsReference()) a = a.Resolve(); if (a.IsInt32()) return Value.Unsigned < ((Int32Operand)a).Value.Unsigned; if (a.IsNativeInt()) return ((NativeIntOperand)a).IsGreaterThanUInt(this); throw new ConstantOperationException(); }
		}
	}
}
