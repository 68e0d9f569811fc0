/*
 * Folds operations on 32-bit integer constants. A nested operand type derived from
 * ConstantFolder.ArgumentBase converts its Value to other integer widths, to floating point, to
 * native integers and to enum objects, and combines it with a second operand arithmetically.
 * Conversions come in unchecked, Direct, Checked and CheckedUnsigned forms; the checked forms use
 * C# checked casts, so an out-of-range value raises OverflowException instead of wrapping. Each
 * binary operation first resolves a reference argument, computes locally when that argument is
 * Int32, hands off to NativeIntOperand when it is native-sized, and otherwise throws
 * ConstantOperationException.
 */
using System;

namespace Evaluation
{
    internal partial class ConstantFolder
    {
        private partial class Int32Operand : ConstantFolder.ArgumentBase
        {
            /// <summary>
            /// Normalizes the value to 0 or 1: zero stays 0, and any other value, such as -7 or
            /// 200, becomes 1. The result uses the single-argument constructor, so its kind is
            /// whatever that constructor assigns.
            /// </summary>
            public override ConstantFolder.Int32Operand AsBoolean()
            {
                return new ConstantFolder.Int32Operand(this.IsZero() ? 0 : 1);
            }

            /// <summary>
            /// Any nonzero Value counts as true, as decided by IsNonZero.
            /// </summary>
            internal override bool IsTrue()
            {
                return this.IsNonZero();
            }

            /// <summary>
            /// Reads the SByteValue view of Value, widens it back to int and tags the result SByte,
            /// so the stored int matches the sbyte view.
            /// </summary>
            public override ConstantFolder.Int32Operand AsSByte()
            {
                return new ConstantFolder.Int32Operand((int)this.Value.SByteValue, ConstantFolder.ConstantKind.SByte);
            }

            /// <summary>
            /// Keeps Int32Value unchanged and only sets the kind to Decimal; no decimal number is
            /// computed.
            /// </summary>
            public ConstantFolder.Int32Operand ToDecimal()
            {
                return new ConstantFolder.Int32Operand(this.Value.Int32Value, ConstantFolder.ConstantKind.Decimal);
            }

            /// <summary>
            /// The Byte and UInt16 forms widen through uint, so the stored value is never negative:
            /// a ByteValue of 255 is stored as 255.
            /// </summary>
            public override ConstantFolder.Int32Operand AsByte()
            {
                return new ConstantFolder.Int32Operand((uint)this.Value.ByteValue, ConstantFolder.ConstantKind.Byte);
            }

            public override ConstantFolder.Int32Operand AsInt16()
            {
                return new ConstantFolder.Int32Operand((int)this.Value.Int16Value, ConstantFolder.ConstantKind.Int16);
            }

            public override ConstantFolder.Int32Operand AsUInt16()
            {
                return new ConstantFolder.Int32Operand((uint)this.Value.UInt16Value, ConstantFolder.ConstantKind.UInt16);
            }

            /// <summary>
            /// The Int32 and UInt32 forms copy the matching view unchanged and only set the kind,
            /// with no range check.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt32()
            {
                return new ConstantFolder.Int32Operand(this.Value.Int32Value, ConstantFolder.ConstantKind.Int32);
            }

            public override ConstantFolder.Int32Operand AsUInt32()
            {
                return new ConstantFolder.Int32Operand(this.Value.UInt32Value, ConstantFolder.ConstantKind.UInt32);
            }

            /// <summary>
            /// Sign-extends the signed view, so Int32Value -1 becomes -1L. AsUInt64 below
            /// zero-extends UInt32Value instead.
            /// </summary>
            public override ConstantFolder.Int64Operand AsInt64()
            {
                return new ConstantFolder.Int64Operand((long)this.Value.Int32Value, ConstantFolder.ConstantKind.Int64);
            }

            /// <summary>
            /// Zero-extends UInt32Value, so 4,000,000,000 stays 4,000,000,000 as a ulong.
            /// </summary>
            public override ConstantFolder.Int64Operand AsUInt64()
            {
                return new ConstantFolder.Int64Operand((ulong)this.Value.UInt32Value, ConstantFolder.ConstantKind.UInt64);
            }

            /// <summary>
            /// For an Int32 operand, each Direct conversion delegates to the plain unchecked
            /// conversion of the same width. The AsNativeInt and AsNativeUInt methods below build
            /// on these Direct forms.
            /// </summary>
            public override ConstantFolder.Int32Operand AsSByteDirect()
            {
                return this.AsSByte();
            }

            public override ConstantFolder.Int32Operand AsInt16Direct()
            {
                return this.AsInt16();
            }

            public override ConstantFolder.Int32Operand AsInt32Direct()
            {
                return this.AsInt32();
            }

            public override ConstantFolder.Int64Operand AsInt64Direct()
            {
                return this.AsInt64();
            }

            public override ConstantFolder.Int32Operand AsByteDirect()
            {
                return this.AsByte();
            }

            public override ConstantFolder.Int32Operand AsUInt16Direct()
            {
                return this.AsUInt16();
            }

            public override ConstantFolder.Int32Operand AsUInt32Direct()
            {
                return this.AsUInt32();
            }

            public override ConstantFolder.Int64Operand AsUInt64Direct()
            {
                return this.AsUInt64();
            }

            public override ConstantFolder.Int32Operand AsSByteChecked()
            {
                // Narrows the signed view with a checked cast. Int32Value -5 yields -5, but 200
                // lies outside -128..127, so the cast throws OverflowException before any operand
                // is created.
                return new ConstantFolder.Int32Operand((int)checked((sbyte)this.Value.Int32Value), ConstantFolder.ConstantKind.SByte);
            }

            /// <summary>
            /// The CheckedUnsigned variants range-check the UInt32Value view instead, so an
            /// unsigned source of 200 also throws here, while 100 passes.
            /// </summary>
            public override ConstantFolder.Int32Operand AsSByteCheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((sbyte)this.Value.UInt32Value), ConstantFolder.ConstantKind.SByte);
            }

            public override ConstantFolder.Int32Operand AsInt16Checked()
            {
                // Accepts -32768..32767 from the signed view; 40000 throws OverflowException.
                return new ConstantFolder.Int32Operand((int)checked((short)this.Value.Int32Value), ConstantFolder.ConstantKind.Int16);
            }

            public override ConstantFolder.Int32Operand AsInt16CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((short)this.Value.UInt32Value), ConstantFolder.ConstantKind.Int16);
            }

            /// <summary>
            /// Converting Int32 to Int32 needs no range check, so the Checked form is a plain copy,
            /// identical to AsInt32.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt32Checked()
            {
                return new ConstantFolder.Int32Operand(this.Value.Int32Value, ConstantFolder.ConstantKind.Int32);
            }

            public override ConstantFolder.Int32Operand AsInt32CheckedUnsigned()
            {
                // Converts the unsigned view to Int32: any UInt32Value above 2,147,483,647, such
                // as 3,000,000,000, throws OverflowException.
                return new ConstantFolder.Int32Operand(checked((int)this.Value.UInt32Value), ConstantFolder.ConstantKind.Int32);
            }

            /// <summary>
            /// Widening to Int64 cannot overflow from either view, so both this form and the
            /// CheckedUnsigned form are plain extensions without a checked cast.
            /// </summary>
            public override ConstantFolder.Int64Operand AsInt64Checked()
            {
                return new ConstantFolder.Int64Operand((long)this.Value.Int32Value, ConstantFolder.ConstantKind.Int64);
            }

            public override ConstantFolder.Int64Operand AsInt64CheckedUnsigned()
            {
                return new ConstantFolder.Int64Operand((long)this.Value.UInt32Value, ConstantFolder.ConstantKind.Int64);
            }

            public override ConstantFolder.Int32Operand AsByteChecked()
            {
                // Byte range is 0..255: Int32Value -1 throws and 255 passes. The UInt16 forms
                // below apply the same pattern with the range 0..65535.
                return new ConstantFolder.Int32Operand((int)checked((byte)this.Value.Int32Value), ConstantFolder.ConstantKind.Byte);
            }

            public override ConstantFolder.Int32Operand AsByteCheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((byte)this.Value.UInt32Value), ConstantFolder.ConstantKind.Byte);
            }

            public override ConstantFolder.Int32Operand AsUInt16Checked()
            {
                return new ConstantFolder.Int32Operand((int)checked((ushort)this.Value.Int32Value), ConstantFolder.ConstantKind.UInt16);
            }

            public override ConstantFolder.Int32Operand AsUInt16CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((ushort)this.Value.UInt32Value), ConstantFolder.ConstantKind.UInt16);
            }

            public override ConstantFolder.Int32Operand AsUInt32Checked()
            {
                // A negative Int32Value, such as -1, makes the checked cast to uint throw
                // OverflowException; 0 and above pass unchanged.
                return new ConstantFolder.Int32Operand(checked((uint)this.Value.Int32Value), ConstantFolder.ConstantKind.UInt32);
            }

            /// <summary>
            /// An unsigned source always fits UInt32, so this is a plain copy.
            /// </summary>
            public override ConstantFolder.Int32Operand AsUInt32CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand(this.Value.UInt32Value, ConstantFolder.ConstantKind.UInt32);
            }

            public override ConstantFolder.Int64Operand AsUInt64Checked()
            {
                // A negative signed value cannot become a ulong: -1 throws OverflowException. The
                // unsigned variant below only zero-extends and never throws.
                return new ConstantFolder.Int64Operand(checked((ulong)this.Value.Int32Value), ConstantFolder.ConstantKind.UInt64);
            }

            public override ConstantFolder.Int64Operand AsUInt64CheckedUnsigned()
            {
                return new ConstantFolder.Int64Operand((ulong)this.Value.UInt32Value, ConstantFolder.ConstantKind.UInt64);
            }

            public override ConstantFolder.DoubleValue AsSingle()
            {
                // Converting to float can round: 16,777,217 becomes 16,777,216, because float
                // holds 24 significant bits. AsDouble below is exact for every int.
                return new ConstantFolder.DoubleValue((float)this.Value.Int32Value);
            }

            public override ConstantFolder.DoubleValue AsDouble()
            {
                return new ConstantFolder.DoubleValue((double)this.Value.Int32Value);
            }

            public override ConstantFolder.DoubleValue AsDoubleUnsigned()
            {
                // Uses the unsigned view, so a UInt32Value of 4,000,000,000 gives 4.0e9 rather
                // than a negative double.
                return new ConstantFolder.DoubleValue((double)this.Value.UInt32Value);
            }

            public override ConstantFolder.NativeIntOperand AsNativeInt()
            {
                // Chooses the path by IntPtr.Size of the running process. Size 8 reads the Payload
                // of the Int64 Direct conversion; otherwise the Int32 Direct value is widened to
                // long. Both branches sign-extend, so -1 gives -1 either way.
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsInt64Direct().Payload.Int64Value);
                }
                return new ConstantFolder.NativeIntOperand((long)this.AsInt32Direct().Value.Int32Value);
            }

            public override ConstantFolder.NativeIntOperand AsNativeUInt()
            {
                // The unsigned counterpart zero-extends UInt32Value in both branches, through
                // either the UInt64 or the UInt32 Direct conversion.
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsUInt64Direct().Payload.UInt64Value);
                }
                return new ConstantFolder.NativeIntOperand((ulong)this.AsUInt32Direct().Value.UInt32Value);
            }

            public override ConstantFolder.NativeIntOperand AsNativeIntChecked()
            {
                // Branches the same way as AsNativeInt, but through the Checked conversions. From
                // a 32-bit signed source, neither branch can overflow.
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsInt64Checked().Payload.Int64Value);
                }
                return new ConstantFolder.NativeIntOperand((long)this.AsInt32Checked().Value.Int32Value);
            }

            public override ConstantFolder.NativeIntOperand AsNativeUIntChecked()
            {
                // On either width, a negative Int32Value makes AsUInt64Checked or AsUInt32Checked
                // throw OverflowException: -1 fails, while 7 yields 7.
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsUInt64Checked().Payload.UInt64Value);
                }
                return new ConstantFolder.NativeIntOperand((ulong)this.AsUInt32Checked().Value.UInt32Value);
            }

            public override ConstantFolder.NativeIntOperand AsNativeIntCheckedUnsigned()
            {
                // The result depends on IntPtr.Size. The 8-byte branch widens to Int64 and accepts
                // any UInt32Value, but the other branch's AsInt32CheckedUnsigned throws for values
                // above 2,147,483,647.
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsInt64CheckedUnsigned().Payload.Int64Value);
                }
                return new ConstantFolder.NativeIntOperand((long)this.AsInt32CheckedUnsigned().Value.Int32Value);
            }

            public override ConstantFolder.NativeIntOperand AsNativeUIntCheckedUnsigned()
            {
                // Both branches zero-extend UInt32Value, so neither can overflow.
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsUInt64CheckedUnsigned().Payload.UInt64Value);
                }
                return new ConstantFolder.NativeIntOperand((ulong)this.AsUInt32CheckedUnsigned().Value.UInt32Value);
            }

            public override ConstantFolder.IConstantValue Negate()
            {
                // The kind decides how to negate. Signed kinds, plus NativeInt and Decimal, negate
                // Int32Value directly; every other kind takes the unsigned route below.
                switch (this.Kind)
                {
                    case ConstantFolder.ConstantKind.SByte:
                    case ConstantFolder.ConstantKind.Int16:
                    case ConstantFolder.ConstantKind.Int32:
                    case ConstantFolder.ConstantKind.NativeInt:
                    case ConstantFolder.ConstantKind.Decimal:
                        return new ConstantFolder.Int32Operand(-this.Value.Int32Value);
                }
                // Widens UInt32Value to 64 bits, negates it there and truncates to int. 5 gives
                // -5; 4,000,000,000 gives -4,000,000,000, whose low 32 bits read as 294,967,296.
                return new ConstantFolder.Int32Operand((int)(-(long)(ulong)this.Value.UInt32Value));
            }

            public override ConstantFolder.IConstantValue Add(ConstantFolder.IConstantValue a)
            {
                // Only the argument is resolved, so the IsInt32 and IsNativeInt tests see its
                // underlying value. Any other kind throws ConstantOperationException. Every binary
                // operation below follows this same three-way shape.
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // In an unchecked context the sum wraps, so int.MaxValue + 1 gives
                    // int.MinValue.
                    return new ConstantFolder.Int32Operand(this.Value.Int32Value + ((ConstantFolder.Int32Operand)a).Value.Int32Value);
                }
                if (a.IsNativeInt())
                {
                    // The NativeIntOperand performs the addition, with this passed as its
                    // argument.
                    return ((ConstantFolder.NativeIntOperand)a).Add(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue AddChecked(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Checked addition throws OverflowException instead of wrapping, so
                    // int.MaxValue + 1 fails.
                    return new ConstantFolder.Int32Operand(checked(this.Value.Int32Value + ((ConstantFolder.Int32Operand)a).Value.Int32Value));
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).AddChecked(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue AddCheckedUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Adds the unsigned views with checked uint arithmetic: 4,000,000,000 +
                    // 500,000,000 exceeds 4,294,967,295 and throws. A valid sum goes through the
                    // uint constructor.
                    return new ConstantFolder.Int32Operand(checked(this.Value.UInt32Value + ((ConstantFolder.Int32Operand)a).Value.UInt32Value));
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).AddCheckedUnsigned(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Subtract(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    return new ConstantFolder.Int32Operand(this.Value.Int32Value - ((ConstantFolder.Int32Operand)a).Value.Int32Value);
                }
                if (a.IsNativeInt())
                {
                    // Because this is the left operand, the NativeIntOperand is called through its
                    // Reverse-named method rather than Subtract. Divide and Remainder route the
                    // same way.
                    return ((ConstantFolder.NativeIntOperand)a).ReverseSubtract(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue SubtractChecked(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    return new ConstantFolder.Int32Operand(checked(this.Value.Int32Value - ((ConstantFolder.Int32Operand)a).Value.Int32Value));
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).ReverseSubtractChecked(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue SubtractCheckedUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Unsigned checked subtraction throws when the right side is larger: 3 - 5
                    // throws OverflowException instead of giving 4,294,967,294.
                    return new ConstantFolder.Int32Operand(checked(this.Value.UInt32Value - ((ConstantFolder.Int32Operand)a).Value.UInt32Value));
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).ReverseSubtractCheckedUnsigned(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Multiply(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Unchecked multiplication keeps only the low 32 bits, so 65,536 * 65,536,
                    // which is 2^32, folds to 0.
                    return new ConstantFolder.Int32Operand(this.Value.Int32Value * ((ConstantFolder.Int32Operand)a).Value.Int32Value);
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).Multiply(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue MultiplyChecked(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // The same product, 65,536 * 65,536, throws OverflowException here.
                    return new ConstantFolder.Int32Operand(checked(this.Value.Int32Value * ((ConstantFolder.Int32Operand)a).Value.Int32Value));
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).MultiplyChecked(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue MultiplyCheckedUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Multiplies the unsigned views with checked uint arithmetic, so any product
                    // above 4,294,967,295 throws.
                    return new ConstantFolder.Int32Operand(checked(this.Value.UInt32Value * ((ConstantFolder.Int32Operand)a).Value.UInt32Value));
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).MultiplyCheckedUnsigned(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Divide(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Signed division truncates toward zero, so -7 / 2 gives -3. A zero divisor
                    // throws DivideByZeroException, and int.MinValue / -1 can raise an
                    // ArithmeticException.
                    return new ConstantFolder.Int32Operand(this.Value.Int32Value / ((ConstantFolder.Int32Operand)a).Value.Int32Value);
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).ReverseDivide(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue DivideUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Divides UInt32Value by UInt32Value, so 7 / 2 gives 3. The uint quotient goes
                    // through the uint constructor, and a zero divisor throws
                    // DivideByZeroException.
                    return new ConstantFolder.Int32Operand(this.Value.UInt32Value / ((ConstantFolder.Int32Operand)a).Value.UInt32Value);
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).ReverseDivideUnsigned(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Remainder(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // The remainder takes the sign of the dividend: -7 % 2 gives -1, and 7 % -2
                    // gives 1. A zero divisor throws DivideByZeroException.
                    return new ConstantFolder.Int32Operand(this.Value.Int32Value % ((ConstantFolder.Int32Operand)a).Value.Int32Value);
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).ReverseRemainder(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue RemainderUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Takes the unsigned remainder of the UInt32 views; for example, 7 % 3 gives
                    // 1.
                    return new ConstantFolder.Int32Operand(this.Value.UInt32Value % ((ConstantFolder.Int32Operand)a).Value.UInt32Value);
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).ReverseRemainderUnsigned(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue BitwiseAnd(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt32())
                {
                    // Applies AND to the signed views. The native route passes this as the
                    // argument, and operand order does not matter for AND.
                    return new ConstantFolder.Int32Operand(this.Value.Int32Value & ((ConstantFolder.Int32Operand)a).Value.Int32Value);
                }
                if (a.IsNativeInt())
                {
                    return ((ConstantFolder.NativeIntOperand)a).BitwiseAnd(this);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            internal object ToEnum(Type enumType)
            {
                // Builds a boxed value of enumType from the view of Value that matches the enum's
                // underlying type. Enum.GetUnderlyingType throws ArgumentException when enumType
                // is not an enum.
                switch (Type.GetTypeCode(Enum.GetUnderlyingType(enumType)))
                {
                    case TypeCode.SByte:
                        return Enum.ToObject(enumType, this.Value.SByteValue);
                    case TypeCode.Byte:
                        return Enum.ToObject(enumType, this.Value.ByteValue);
                    case TypeCode.Int16:
                        return Enum.ToObject(enumType, this.Value.Int16Value);
                    case TypeCode.UInt16:
                        return Enum.ToObject(enumType, this.Value.UInt16Value);
                    case TypeCode.Int32:
                        return Enum.ToObject(enumType, this.Value.Int32Value);
                    case TypeCode.UInt32:
                        return Enum.ToObject(enumType, this.Value.UInt32Value);
                    case TypeCode.Int64:
                        // 64-bit underlying types widen: Int64 sign-extends Int32Value, so -1
                        // becomes -1L, while UInt64 below zero-extends UInt32Value.
                        return Enum.ToObject(enumType, (long)this.Value.Int32Value);
                    case TypeCode.UInt64:
                        return Enum.ToObject(enumType, (ulong)this.Value.UInt32Value);
                    case TypeCode.Char:
                        // A Char underlying type receives Int32Value cast to ushort, keeping its
                        // low 16 bits, so 65 stays 65.
                        return Enum.ToObject(enumType, (ushort)this.Value.Int32Value);
                }
                // Any other type code falls back to Int32Value.
                return Enum.ToObject(enumType, this.Value.Int32Value);
            }
        }
    }
}
