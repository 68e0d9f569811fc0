/*
 * Folds constant arithmetic, bitwise, shift, comparison and conversion steps for a 64-bit integer
 * operand, producing new operand objects instead of changing this one. Each binary operation first
 * resolves a reference operand to its target, then accepts only another Int64 operand, except the
 * shifts, which also take any numeric shift count. Any other partner makes the operation throw
 * ConstantOperationException so the caller can give up on folding. Conversions read the same
 * Payload either as Signed or as Unsigned, and the "Checked" forms throw OverflowException when
 * the value does not fit the target type. Native-size conversions pick 32 or 64 bits from the
 * running process's pointer size.
 */
using System;

namespace Evaluation {
    internal partial class ConstantFolder {
        private partial class Int64Operand : ConstantFolder.ArgumentBase
        {
            /// <summary>
            /// Narrows through a checked short cast, so a Signed value outside -32768..32767 throws
            /// OverflowException; for example 40000 throws, while -5 becomes an Int32Operand
            /// holding -5 tagged as Int16.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt16Checked()
            {
                return new ConstantFolder.Int32Operand((int)checked((short)this.Payload.Signed), ConstantFolder.ConstantKind.Int16);
            }

            /// <summary>
            /// Reads the payload as unsigned before narrowing, so any value above 32767 throws; a
            /// payload whose Unsigned view is huge fails here even when its Signed view would be
            /// small.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt16CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((short)this.Payload.Unsigned), ConstantFolder.ConstantKind.Int16);
            }

            /// <summary>
            /// Throws OverflowException when Signed lies outside int range, for example 3000000000.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt32Checked()
            {
                return new ConstantFolder.Int32Operand(checked((int)this.Payload.Signed), ConstantFolder.ConstantKind.Int32);
            }

            /// <summary>
            /// Throws OverflowException when the unsigned view exceeds int.MaxValue.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt32CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand(checked((int)this.Payload.Unsigned), ConstantFolder.ConstantKind.Int32);
            }

            /// <summary>
            /// A long always fits, so no range check is needed; this just copies the signed value
            /// with the Int64 tag.
            /// </summary>
            public override ConstantFolder.Int64Operand AsInt64Checked()
            {
                return new ConstantFolder.Int64Operand(this.Payload.Signed, ConstantFolder.ConstantKind.Int64);
            }

            /// <summary>
            /// Throws OverflowException when Unsigned exceeds long.MaxValue, so values from 2^63
            /// upward cannot be retagged as Int64 here.
            /// </summary>
            public override ConstantFolder.Int64Operand AsInt64CheckedUnsigned()
            {
                return new ConstantFolder.Int64Operand(checked((long)this.Payload.Unsigned), ConstantFolder.ConstantKind.Int64);
            }

            /// <summary>
            /// The checked byte cast throws for anything outside 0..255, including every negative
            /// Signed value such as -1.
            /// </summary>
            public override ConstantFolder.Int32Operand AsByteChecked()
            {
                return new ConstantFolder.Int32Operand((int)checked((byte)this.Payload.Signed), ConstantFolder.ConstantKind.Byte);
            }

            public override ConstantFolder.Int32Operand AsByteCheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((byte)this.Payload.Unsigned), ConstantFolder.ConstantKind.Byte);
            }

            /// <summary>
            /// Negative Signed values throw because ushort has no negatives; 65535 is the largest
            /// value accepted.
            /// </summary>
            public override ConstantFolder.Int32Operand AsUInt16Checked()
            {
                return new ConstantFolder.Int32Operand((int)checked((ushort)this.Payload.Signed), ConstantFolder.ConstantKind.UInt16);
            }

            public override ConstantFolder.Int32Operand AsUInt16CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand((int)checked((ushort)this.Payload.Unsigned), ConstantFolder.ConstantKind.UInt16);
            }

            /// <summary>
            /// The checked uint cast rejects negatives and values above 4294967295, and the result
            /// keeps the UInt32 tag.
            /// </summary>
            public override ConstantFolder.Int32Operand AsUInt32Checked()
            {
                return new ConstantFolder.Int32Operand(checked((uint)this.Payload.Signed), ConstantFolder.ConstantKind.UInt32);
            }

            public override ConstantFolder.Int32Operand AsUInt32CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand(checked((uint)this.Payload.Unsigned), ConstantFolder.ConstantKind.UInt32);
            }

            /// <summary>
            /// Rejects any negative Signed value; for example -1 throws instead of turning into
            /// 18446744073709551615.
            /// </summary>
            public override ConstantFolder.Int64Operand AsUInt64Checked()
            {
                return new ConstantFolder.Int64Operand(checked((ulong)this.Payload.Signed), ConstantFolder.ConstantKind.UInt64);
            }

            /// <summary>
            /// No range check is needed because the unsigned view already fits ulong; only the tag
            /// changes to UInt64.
            /// </summary>
            public override ConstantFolder.Int64Operand AsUInt64CheckedUnsigned()
            {
                return new ConstantFolder.Int64Operand(this.Payload.Unsigned, ConstantFolder.ConstantKind.UInt64);
            }

            /// <summary>
            /// The value is rounded to float before being stored as a double, so precision is
            /// limited to float; for example 16777217 becomes 16777216.
            /// </summary>
            public override ConstantFolder.DoubleValue AsSingle()
            {
                return new ConstantFolder.DoubleValue((float)this.Payload.Signed);
            }

            /// <summary>
            /// Values beyond 2^53 in magnitude may round to the nearest representable double.
            /// </summary>
            public override ConstantFolder.DoubleValue AsDouble()
            {
                return new ConstantFolder.DoubleValue((double)this.Payload.Signed);
            }

            /// <summary>
            /// Uses the unsigned view, so a payload read as signed -1 here converts as
            /// 18446744073709551615 rather than -1.
            /// </summary>
            public override ConstantFolder.DoubleValue AsDoubleUnsigned()
            {
                return new ConstantFolder.DoubleValue((double)this.Payload.Unsigned);
            }

            /// <summary>
            /// The native width follows the process running the folder: IntPtr.Size of 8 keeps all
            /// 64 bits, otherwise the value is first converted to 32 bits and then widened back to
            /// long for storage.
            /// </summary>
            public override ConstantFolder.NativeIntOperand AsNativeInt()
            {
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsInt64Direct().Payload.Signed);
                }
                return new ConstantFolder.NativeIntOperand((long)this.AsInt32Direct().Value.Signed);
            }

            /// <summary>
            /// Same width choice as AsNativeInt, but goes through the unsigned 64-bit or 32-bit
            /// conversion and stores the result as ulong.
            /// </summary>
            public override ConstantFolder.NativeIntOperand AsNativeUInt()
            {
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsUInt64Direct().Payload.Unsigned);
                }
                return new ConstantFolder.NativeIntOperand((ulong)this.AsUInt32Direct().Value.Unsigned);
            }

            /// <summary>
            /// On a 64-bit process the checked 64-bit conversion cannot fail; on a 32-bit process
            /// AsInt32Checked throws for values outside int range, so the same constant can fold on
            /// one host and throw on the other.
            /// </summary>
            public override ConstantFolder.NativeIntOperand AsNativeIntChecked()
            {
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsInt64Checked().Payload.Signed);
                }
                return new ConstantFolder.NativeIntOperand((long)this.AsInt32Checked().Value.Signed);
            }

            /// <summary>
            /// Negative Signed values throw on both widths; on a 32-bit process values above
            /// uint.MaxValue also throw.
            /// </summary>
            public override ConstantFolder.NativeIntOperand AsNativeUIntChecked()
            {
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsUInt64Checked().Payload.Unsigned);
                }
                return new ConstantFolder.NativeIntOperand((ulong)this.AsUInt32Checked().Value.Unsigned);
            }

            /// <summary>
            /// Tests the unsigned view against the signed target, so on a 64-bit process any
            /// Unsigned value of 2^63 or more throws, and on a 32-bit process anything above
            /// int.MaxValue throws.
            /// </summary>
            public override ConstantFolder.NativeIntOperand AsNativeIntCheckedUnsigned()
            {
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.AsInt64CheckedUnsigned().Payload.Signed);
                }
                return new ConstantFolder.NativeIntOperand((long)this.AsInt32CheckedUnsigned().Value.Signed);
            }

            /// <summary>
            /// On a 64-bit process every unsigned value fits, so the payload is used without a
            /// check; the 32-bit path throws OverflowException when Unsigned exceeds 4294967295.
            /// </summary>
            public override ConstantFolder.NativeIntOperand AsNativeUIntCheckedUnsigned()
            {
                if (IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(this.Payload.Unsigned);
                }
                return new ConstantFolder.NativeIntOperand((ulong)checked((uint)this.Payload.Unsigned));
            }

            /// <summary>
            /// Built with the one-argument constructor, so the result takes whatever kind that
            /// constructor assigns, not this operand's kind; negating long.MinValue gives
            /// long.MinValue again unless the build enables checked arithmetic.
            /// </summary>
            public override ConstantFolder.IConstantValue Negate()
            {
                return new ConstantFolder.Int64Operand(-this.Payload.Signed);
            }

            /// <summary>
            /// Resolving first lets a reference to an Int64 constant take part; a 32-bit operand is
            /// not widened here and causes ConstantOperationException instead.
            /// </summary>
            public override ConstantFolder.IConstantValue Add(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Unchecked addition wraps around: long.MaxValue + 1 yields long.MinValue.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed + ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue AddChecked(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // The checked context turns signed overflow into OverflowException, for
                    // example long.MaxValue + 1 throws.
                    return new ConstantFolder.Int64Operand(checked(this.Payload.Signed + ((ConstantFolder.Int64Operand)a).Payload.Signed));
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue AddCheckedUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Both operands are added as ulong, so overflow past 18446744073709551615
                    // throws, while adding two values whose Signed views are negative may still
                    // throw even if their signed sum would fit.
                    return new ConstantFolder.Int64Operand(checked(this.Payload.Unsigned + ((ConstantFolder.Int64Operand)a).Payload.Unsigned));
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Subtract(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Wraps on overflow the same way as Add, for example long.MinValue - 1 yields
                    // long.MaxValue.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed - ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue SubtractChecked(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return new ConstantFolder.Int64Operand(checked(this.Payload.Signed - ((ConstantFolder.Int64Operand)a).Payload.Signed));
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue SubtractCheckedUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Unsigned subtraction throws whenever the right operand is larger, for
                    // example 1 - 2 throws OverflowException instead of giving -1.
                    return new ConstantFolder.Int64Operand(checked(this.Payload.Unsigned - ((ConstantFolder.Int64Operand)a).Payload.Unsigned));
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Multiply(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Keeps only the low 64 bits of the product, so overflow wraps silently.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed * ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue MultiplyChecked(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Signed overflow throws, for example 2^32 * 2^32.
                    return new ConstantFolder.Int64Operand(checked(this.Payload.Signed * ((ConstantFolder.Int64Operand)a).Payload.Signed));
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue MultiplyCheckedUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Throws whenever the unsigned product passes 18446744073709551615.
                    return new ConstantFolder.Int64Operand(checked(this.Payload.Unsigned * ((ConstantFolder.Int64Operand)a).Payload.Unsigned));
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Divide(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Integer division truncates toward zero (-7 / 2 is -3); a zero divisor throws
                    // DivideByZeroException rather than ConstantOperationException, and
                    // long.MinValue / -1 throws OverflowException.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed / ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue DivideUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Divides the unsigned views, so a payload of all ones (signed -1) divided by
                    // 2 gives 9223372036854775807 rather than 0; a zero divisor throws
                    // DivideByZeroException.
                    return new ConstantFolder.Int64Operand(this.Payload.Unsigned / ((ConstantFolder.Int64Operand)a).Payload.Unsigned);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue Remainder(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // The result takes the sign of the dividend: -7 % 2 is -1 and 7 % -2 is 1; a
                    // zero divisor throws DivideByZeroException.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed % ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue RemainderUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Works on the unsigned views, so the sign of the dividend plays no part; a
                    // zero divisor throws DivideByZeroException.
                    return new ConstantFolder.Int64Operand(this.Payload.Unsigned % ((ConstantFolder.Int64Operand)a).Payload.Unsigned);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue BitwiseAnd(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // Bitwise results do not depend on whether the bits are read as signed or
                    // unsigned, so only the signed view is needed.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed & ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue BitwiseOr(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Signed | ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            public override ConstantFolder.IConstantValue OnesComplement()
            {
                // Flips every bit, so 0 becomes -1 and 5 becomes -6.
                return new ConstantFolder.Int64Operand(~this.Payload.Signed);
            }

            public override ConstantFolder.IConstantValue BitwiseXor(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Signed ^ ((ConstantFolder.Int64Operand)a).Payload.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// For a long, C# uses only the low 6 bits of the shift count, so a count of 64 leaves
            /// the value unchanged and 65 shifts by 1.
            /// </summary>
            public override ConstantFolder.IConstantValue ShiftLeft(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    // An Int64 shift count uses its Low part as the count.
                    return new ConstantFolder.Int64Operand(this.Payload.Signed << ((ConstantFolder.Int64Operand)a).Payload.Low);
                }
                // A shift count of any other numeric kind is converted through AsInt32 before
                // shifting; the IsNumericValue test guards the ArgumentBase cast.
                if (a.IsNumericValue())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Signed << ((ConstantFolder.ArgumentBase)a).AsInt32().Value.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// An arithmetic shift that copies the sign bit in from the left, so -8 &gt;&gt; 1 is
            /// -4; counts are masked to 6 bits as in ShiftLeft.
            /// </summary>
            public override ConstantFolder.IConstantValue ShiftRight(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Signed >> ((ConstantFolder.Int64Operand)a).Payload.Low);
                }
                if (a.IsNumericValue())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Signed >> ((ConstantFolder.ArgumentBase)a).AsInt32().Value.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Shifting the unsigned view fills with zeros from the left, so a payload of all ones
            /// shifted by 60 becomes 15; the count is masked to 6 bits.
            /// </summary>
            public override ConstantFolder.IConstantValue ShiftRightUnsigned(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Unsigned >> ((ConstantFolder.Int64Operand)a).Payload.Low);
                }
                if (a.IsNumericValue())
                {
                    return new ConstantFolder.Int64Operand(this.Payload.Unsigned >> ((ConstantFolder.ArgumentBase)a).AsInt32().Value.Signed);
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Only the Int64 kind prints the signed view; every other kind prints the unsigned
            /// view, so a payload of all ones shows as -1 under Int64 and as 18446744073709551615
            /// under UInt64.
            /// </summary>
            public override string ToString()
            {
                if (this.Kind == ConstantFolder.ConstantKind.Int64)
                {
                    return this.Payload.Signed.ToString();
                }
                return this.Payload.Unsigned.ToString();
            }

            /// <summary>
            /// An Int64 operand is already a value, so resolving it yields itself; the binary
            /// methods rely on this when they resolve a partner that might be a reference.
            /// </summary>
            internal override ConstantFolder.IConstantValue Resolve()
            {
                return this;
            }

            /// <summary>
            /// The binary operations test this flag on their partner before casting it to
            /// Int64Operand, so returning true is what lets two Int64 operands combine.
            /// </summary>
            internal override bool IsInt64()
            {
                return true;
            }

            /// <summary>
            /// Null and reference partners handle the comparison themselves with this operand as
            /// argument; any other partner is resolved and compared by signed value, and a
            /// non-Int64 partner returns false rather than throwing.
            /// </summary>
            internal override bool EqualsValue(ConstantFolder.IConstantValue a)
            {
                if (a.IsNull())
                {
                    return ((ConstantFolder.NullConstant)a).EqualsValue(this);
                }
                if (a.IsReference())
                {
                    return ((ConstantFolder.ReferenceOperand)a).EqualsValue(this);
                }
                ConstantFolder.IConstantValue b = a.Resolve();
                return b.IsInt64() && this.Payload.Signed == ((ConstantFolder.Int64Operand)b).Payload.Signed;
            }

            /// <summary>
            /// A null partner always gives false, and a resolved partner that is not Int64 also
            /// gives false, so for such partners this method is not the negation of EqualsValue and
            /// callers should not derive one from the other.
            /// </summary>
            internal override bool NotEqualsValue(ConstantFolder.IConstantValue a)
            {
                if (a.IsNull())
                {
                    return false;
                }
                if (a.IsReference())
                {
                    return ((ConstantFolder.ReferenceOperand)a).NotEqualsValue(this);
                }
                ConstantFolder.IConstantValue b = a.Resolve();
                return b.IsInt64() && this.Payload.Unsigned != ((ConstantFolder.Int64Operand)b).Payload.Unsigned;
            }

            /// <summary>
            /// Signed comparison; a non-Int64 partner throws ConstantOperationException instead of
            /// returning false, unlike the equality methods.
            /// </summary>
            public override bool IsGreaterOrEqualInt(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return this.Payload.Signed >= ((ConstantFolder.Int64Operand)a).Payload.Signed;
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Compares the unsigned views, so a value whose unsigned view is 18446744073709551615
            /// counts as greater than or equal to 1.
            /// </summary>
            public override bool IsGreaterOrEqualUInt(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return this.Payload.Unsigned >= ((ConstantFolder.Int64Operand)a).Payload.Unsigned;
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Strict signed comparison, for example -1 &gt; -2 is true; non-Int64 partners throw.
            /// </summary>
            public override bool IsGreaterThanInt(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return this.Payload.Signed > ((ConstantFolder.Int64Operand)a).Payload.Signed;
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Strict comparison of the unsigned views; non-Int64 partners throw
            /// ConstantOperationException.
            /// </summary>
            public override bool IsGreaterThanUInt(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return this.Payload.Unsigned > ((ConstantFolder.Int64Operand)a).Payload.Unsigned;
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Signed comparison mirroring IsGreaterOrEqualInt with the operator reversed;
            /// non-Int64 partners throw.
            /// </summary>
            public override bool IsLessOrEqualInt(ConstantFolder.IConstantValue a)
            {
                if (a.IsReference())
                {
                    a = a.Resolve();
                }
                if (a.IsInt64())
                {
                    return this.Payload.Signed <= ((ConstantFolder.Int64Operand)a).Payload.Signed;
                }
                throw new ConstantFolder.ConstantOperationException();
            }

            /// <summary>
            /// Returns the partner as ArgumentBase directly when possible, otherwise resolves a
            /// reference and tries again; it returns null, without throwing, when neither gives an
            /// ArgumentBase.
            /// </summary>
            private static ConstantFolder.ArgumentBase TryGetConstantBase(ConstantFolder.IConstantValue a)
            {
                ConstantFolder.ArgumentBase argumentBase = a as ConstantFolder.ArgumentBase;
                if (argumentBase == null && a.IsReference())
                {
                    argumentBase = (a.Resolve() as ConstantFolder.ArgumentBase);
                }
                return argumentBase;
            }
        }
    }
}
