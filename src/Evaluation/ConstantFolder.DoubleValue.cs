/*
 * Folds constant arithmetic, comparisons and conversions over double-precision operands, and
 * supplies a reference operand that reads and writes one slot of a call frame. Every binary
 * DoubleValue operation follows the same path: if the operand reports IsReference, it is replaced
 * by what Resolve returns. The resolved value must then report IsFloat, or
 * ConstantOperationException is thrown, and the two Number fields are combined into a new
 * DoubleValue. Conversions to integer kinds use checked casts, so out-of-range or NaN values raise
 * OverflowException, and native-int conversions choose a 64-bit or 32-bit path from IntPtr.Size.
 * ElementReference binds an index to a CallFrame: Store writes owner.Values[Index], Resolve reads
 * it back, and equality is delegated to the stored value.
 */
namespace Evaluation
{
    internal partial class ConstantFolder
    {
        private partial class DoubleValue : ArgumentBase
        {
            /// <summary>
            /// Returns a new DoubleValue holding the sum and leaves this instance unchanged, so
            /// folded constants behave as immutable values.
            /// </summary>
            public override IConstantValue Add(IConstantValue a)
            {
                IConstantValue value = a;
                // A reference such as an ElementReference holds no number itself, so it is swapped
                // for the value in its slot before the type test and the cast below.
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                // Only float operands are accepted, which keeps the cast to DoubleValue below from
                // meeting an integer operand; mixed int/double folding is refused with
                // ConstantOperationException.
                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                // Worked example: 1.5 plus a reference whose slot holds 2.25 resolves to 2.25 and
                // yields a DoubleValue of 3.75.
                return new DoubleValue(Number + ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Floating-point addition is not affected by a checked context, so this computes the
            /// same value as Add; an overflow gives positive or negative infinity instead of
            /// throwing.
            /// </summary>
            public override IConstantValue AddChecked(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number + ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Doubles carry no sign convention to switch on, so the unsigned form uses the same
            /// resolve, type test and sum as Add.
            /// </summary>
            public override IConstantValue AddCheckedUnsigned(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number + ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Resolves and type-checks the operand as Add does, then returns this value minus the
            /// operand, e.g. 5.0 - 7.5 gives -2.5.
            /// </summary>
            public override IConstantValue Subtract(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number - ((DoubleValue) value).Number);
            }

            /// <summary>
            /// As with AddChecked, the checked name has no effect on floating subtraction; a result
            /// that is too large becomes infinity.
            /// </summary>
            public override IConstantValue SubtractChecked(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number - ((DoubleValue) value).Number);
            }

            public override IConstantValue SubtractCheckedUnsigned(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number - ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Resolves and type-checks as Add does, then returns the product, e.g. 2.5 * -4.0
            /// gives -10.0.
            /// </summary>
            public override IConstantValue Multiply(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                if (value.IsFloat() == true) 
                {
                    return new DoubleValue(Number * ((DoubleValue) value).Number);
                }

                throw new ConstantOperationException();
            }

            /// <summary>
            /// Same product as Multiply; floating multiplication that overflows gives infinity
            /// instead of throwing.
            /// </summary>
            public override IConstantValue MultiplyChecked(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number * ((DoubleValue) value).Number);
            }

            public override IConstantValue MultiplyCheckedUnsigned(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number * ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Floating division never throws on a zero divisor: 1.0 / 0.0 gives positive infinity
            /// and 0.0 / 0.0 gives NaN, and either is folded as an ordinary constant.
            /// </summary>
            public override IConstantValue Divide(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number / ((DoubleValue) value).Number);
            }

            /// <summary>
            /// The unsigned form divides the same two doubles as Divide.
            /// </summary>
            public override IConstantValue DivideUnsigned(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number / ((DoubleValue) value).Number);
            }

            /// <summary>
            /// The C# % on doubles keeps the sign of the dividend: 7.5 % 2.0 gives 1.5, -7.5 % 2.0
            /// gives -1.5, and any value % 0.0 gives NaN.
            /// </summary>
            public override IConstantValue Remainder(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number % ((DoubleValue) value).Number);
            }

            public override IConstantValue RemainderUnsigned(IConstantValue a)
            {
                IConstantValue value = a;
                if (value.IsReference() == true) 
                {
                    value = value.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return new DoubleValue(Number % ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Floating values take no bitwise or shift operations here; each of these members
            /// throws ConstantOperationException without looking at its operand.
            /// </summary>
            public override IConstantValue BitwiseAnd(IConstantValue a) 
            {
                throw new ConstantOperationException();
            }

            public override IConstantValue BitwiseOr(IConstantValue a) 
            {
                throw new ConstantOperationException();
            }

            public override IConstantValue OnesComplement() 
            {
                throw new ConstantOperationException();
            }

            public override IConstantValue BitwiseXor(IConstantValue a) 
            {
                throw new ConstantOperationException();
            }

            public override IConstantValue ShiftLeft(IConstantValue a) 
            {
                throw new ConstantOperationException();
            }

            public override IConstantValue ShiftRight(IConstantValue a) 
            {
                throw new ConstantOperationException();
            }

            public override IConstantValue ShiftRightUnsigned(IConstantValue a) 
            {
                throw new ConstantOperationException();
            }

            /// <summary>
            /// Negating 0.0 gives -0.0, which still compares equal to 0.0 in EqualsValue.
            /// </summary>
            public override IConstantValue Negate()
            {
                // For the Single kind the negated value is rounded through float before it is
                // wrapped, so it stays within single precision.
                if (Kind == ConstantFolder.ConstantKind.Single)
                {
                    return new DoubleValue((float) (-Number));
                }

                return new DoubleValue(-Number);
            }

            /// <summary>
            /// A checked double-to-int cast truncates toward zero and then range-checks: 3.9 gives
            /// 3, -3.9 gives -3, and 3e9 or NaN throws OverflowException.
            /// </summary>
            public override ConstantFolder.Int32Operand AsInt32CheckedUnsigned()
            {
                return new ConstantFolder.Int32Operand(checked((int) this.Number), ConstantFolder.ConstantKind.Int32);
            }

            /// <summary>
            /// Truncates toward zero into long; values beyond the long range, infinities and NaN
            /// throw OverflowException.
            /// </summary>
            public override ConstantFolder.Int64Operand AsInt64Checked()
            {
                return new ConstantFolder.Int64Operand(checked((long) this.Number), ConstantFolder.ConstantKind.Int64);
            }

            /// <summary>
            /// This unsigned-named variant performs the same signed checked cast to long as
            /// AsInt64Checked.
            /// </summary>
            public override ConstantFolder.Int64Operand AsInt64CheckedUnsigned() 
            {
                return new ConstantFolder.Int64Operand(checked((long) this.Number), ConstantFolder.ConstantKind.Int64);
            }

            /// <summary>
            /// Truncation comes before the range test, so 255.7 gives 255 and -0.9 gives 0, while
            /// 256.0 throws. The byte is then widened to int and tagged with the Byte kind.
            /// </summary>
            public override ConstantFolder.Int32Operand AsByteChecked() 
            {
                return new ConstantFolder.Int32Operand((int) checked((byte) this.Number), ConstantFolder.ConstantKind.Byte);
            }

            public override ConstantFolder.Int32Operand AsByteCheckedUnsigned() 
            {
                return new ConstantFolder.Int32Operand((int) checked((byte) this.Number), ConstantFolder.ConstantKind.Byte);
            }

            /// <summary>
            /// Accepts values that truncate into 0..65535, e.g. 65535.9 gives 65535, and stores the
            /// result widened to int under the UInt16 kind.
            /// </summary>
            public override ConstantFolder.Int32Operand AsUInt16Checked() 
            {
                return new ConstantFolder.Int32Operand((int) checked((ushort) this.Number), ConstantFolder.ConstantKind.UInt16);
            }

            public override ConstantFolder.Int32Operand AsUInt16CheckedUnsigned() 
            {
                return new ConstantFolder.Int32Operand((int) checked((ushort) this.Number), ConstantFolder.ConstantKind.UInt16);
            }

            /// <summary>
            /// Negative values below -1 throw because they truncate outside the uint range; -0.5
            /// truncates to 0 and passes.
            /// </summary>
            public override ConstantFolder.Int32Operand AsUInt32Checked() 
            {
                return new ConstantFolder.Int32Operand(checked((uint) this.Number), ConstantFolder.ConstantKind.UInt32);
            }

            public override ConstantFolder.Int32Operand AsUInt32CheckedUnsigned() 
            {
                return new ConstantFolder.Int32Operand(checked((uint) this.Number), ConstantFolder.ConstantKind.UInt32);
            }

            /// <summary>
            /// Checked cast to ulong: 1.8e19 fits, while 2e19 and any value at or below -1.0 throw
            /// OverflowException.
            /// </summary>
            public override ConstantFolder.Int64Operand AsUInt64Checked() 
            {
                return new ConstantFolder.Int64Operand(checked((ulong) this.Number), ConstantFolder.ConstantKind.UInt64);
            }

            public override ConstantFolder.Int64Operand AsUInt64CheckedUnsigned() 
            {
                return new ConstantFolder.Int64Operand(checked((ulong) this.Number), ConstantFolder.ConstantKind.UInt64);
            }

            /// <summary>
            /// Rounds to float precision but keeps the value in the double field, e.g. 0.1 becomes
            /// 0.100000001490116119384765625, tagged as Single.
            /// </summary>
            public override DoubleValue AsSingle()
            {
                return new ConstantFolder.DoubleValue((float) this.Number, ConstantFolder.ConstantKind.Single);
            }

            public override DoubleValue AsDouble()
            {
                return new ConstantFolder.DoubleValue(this.Number, ConstantFolder.ConstantKind.Double);
            }

            /// <summary>
            /// Unlike AsDouble, no kind argument is passed; the one-argument constructor is used as
            /// is.
            /// </summary>
            public override DoubleValue AsDoubleUnsigned()
            {
                return new ConstantFolder.DoubleValue(this.Number);
            }

            /// <summary>
            /// A DoubleValue is already a value, so resolving it returns the same instance;
            /// EqualsValue relies on this when it calls Resolve on a non-reference operand.
            /// </summary>
            internal override IConstantValue Resolve() {
                return this;
            }

            public override NativeIntOperand AsNativeInt()
            {
                // With 8-byte pointers the 64-bit conversion is used; otherwise the 32-bit result
                // is widened to long, so the NativeIntOperand is always built from a 64-bit
                // number.
                if (System.IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(AsInt64Direct().Payload.Signed);
                }

                return new ConstantFolder.NativeIntOperand((long) AsInt32Direct().Value.Signed);
            }

            public override NativeIntOperand AsNativeUInt()
            {
                // Same split as AsNativeInt, but it reads the unsigned payloads and widens the
                // 32-bit result to ulong.
                if (System.IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(AsUInt64Direct().Payload.Unsigned);
                }

                return new ConstantFolder.NativeIntOperand((ulong) AsUInt32Direct().Value.Unsigned);
            }

            public override NativeIntOperand AsNativeIntChecked()
            {
                // On the 64-bit path AsInt64Checked throws OverflowException before any
                // NativeIntOperand is created if the value does not fit a long.
                if (System.IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(AsInt64Checked().Payload.Signed);
                }

                return new ConstantFolder.NativeIntOperand((long) AsInt32Checked().Value.Signed);
            }

            public override NativeIntOperand AsNativeUIntChecked()
            {
                if (System.IntPtr.Size == 8)
                {
                    return new ConstantFolder.NativeIntOperand(AsUInt64Checked().Payload.Unsigned);
                }

                return new ConstantFolder.NativeIntOperand((ulong) AsUInt32Checked().Value.Unsigned);
            }

            public override NativeIntOperand AsNativeIntCheckedUnsigned()
            {
                if (System.IntPtr.Size == 8)
                {
                    // Goes through AsInt64CheckedUnsigned, which performs the same signed checked
                    // long cast as AsInt64Checked.
                    return new ConstantFolder.NativeIntOperand(AsInt64CheckedUnsigned().Payload.Signed);
                }

                return new ConstantFolder.NativeIntOperand((long) AsInt32CheckedUnsigned().Value.Signed);
            }

            public override NativeIntOperand AsNativeUIntCheckedUnsigned()
            {
                if (System.IntPtr.Size == 8)
                {
                    // With 8-byte pointers the checked ulong conversion applies, so negative
                    // values of -1.0 or less throw.
                    return new ConstantFolder.NativeIntOperand(AsUInt64CheckedUnsigned().Payload.Unsigned);
                }

                return new ConstantFolder.NativeIntOperand((ulong) AsUInt32CheckedUnsigned().Value.Unsigned);
            }

            internal override bool EqualsValue(IConstantValue a)
            {
                // A null constant never equals a number, so this returns false before any
                // resolution.
                if (a.IsNull() == true) 
                {
                    return false;
                }

                // When the operand is a reference, the comparison is handed to that reference with
                // this as the argument. The reference resolves its own slot and compares the
                // stored value back against this DoubleValue.
                if (a.IsReference() == true) 
                {
                    return ((ReferenceOperand) a).EqualsValue(this);
                }

                IConstantValue value = a.Resolve();

                // A non-float operand yields false here instead of the exception that the ordering
                // comparisons throw.
                if (value.IsFloat() == false) 
                {
                    return false;
                }

                // Plain double equality: NaN never equals anything, itself included, and 0.0
                // equals -0.0.
                return this.Number == ((DoubleValue) value).Number;
            }

            internal override bool NotEqualsValue(IConstantValue a)
            {
                if (a.IsNull() == true) 
                {
                    // A null operand gives false here as well, so against null both EqualsValue
                    // and NotEqualsValue report false.
                    return false;
                }

                if (a.IsReference() == true) 
                {
                    return ((ReferenceOperand) a).NotEqualsValue(this);
                }

                IConstantValue value = a.Resolve();

                if (value.IsFloat() == false) 
                {
                    // A non-float operand also gives false rather than true.
                    return false;
                }

                // Written as the negation of ==, so NaN compared with any value gives true.
                return !(this.Number == ((DoubleValue) value).Number);
            }

            /// <summary>
            /// Ordering comparisons resolve a reference operand, throw on a non-float, then compare
            /// the two Number fields. The Int and UInt forms are identical because doubles carry no
            /// signedness, and any comparison involving NaN is false, e.g. NaN &gt;= 1.0.
            /// </summary>
            public override bool IsGreaterOrEqualInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number >= ((DoubleValue) value).Number;
            }

            public override bool IsGreaterOrEqualUInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number >= ((DoubleValue) value).Number;
            }

            /// <summary>
            /// Strict comparison: 2.0 &gt; 2.0 is false, while 2.0 &gt;= 2.0 above is true.
            /// </summary>
            public override bool IsGreaterThanInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number > ((DoubleValue) value).Number;
            }

            public override bool IsGreaterThanUInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number > ((DoubleValue) value).Number;
            }

            /// <summary>
            /// As with the other orderings, -0.0 &lt;= 0.0 and 0.0 &lt;= -0.0 are both true, since
            /// the two zeros compare equal.
            /// </summary>
            public override bool IsLessOrEqualInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number <= ((DoubleValue) value).Number;
            }

            public override bool IsLessOrEqualUInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number <= ((DoubleValue) value).Number;
            }

            /// <summary>
            /// Infinities order normally: negative infinity &lt; 1.0 is true, but NaN &lt; 1.0 is
            /// false.
            /// </summary>
            public override bool IsLessThanInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number < ((DoubleValue) value).Number;
            }

            public override bool IsLessThanUInt(IConstantValue a)
            {
                IConstantValue value = a;
                if (a.IsReference() == true) 
                {
                    value = a.Resolve();
                }

                if (value.IsFloat() == false) 
                {
                    throw new ConstantOperationException();
                }

                return Number < ((DoubleValue) value).Number;
            }
        }

        /// <summary>
        /// Carries only the message passed to its constructor.
        /// </summary>
        private class InvalidOperandException : System.Exception
        {
            public InvalidOperandException(string a) : base(a) { }
        }

        /// <summary>
        /// Every operation this file refuses, such as bitwise operations on floats or mixed-type
        /// arithmetic, throws this exception without a message.
        /// </summary>
        private class ConstantOperationException : System.Exception
        {
            public ConstantOperationException() { }
            public ConstantOperationException(string a) : base(a) { }
        }

        /// <summary>
        /// Pairs an opcode tag with an optional detail object.
        /// </summary>
        internal class InstructionEntry
        {
            internal ConstantFolder.OpCode Tag;
            internal System.Object Detail;

            public override string ToString() {
                // Tag and Detail are joined with the character 'H', e.g. tag Nop with detail 5
                // prints "NopH5"; with no detail only the tag is printed.
                if (Detail != null) return Tag.ToString() + 'H'  + Detail;
                return Tag.ToString();
            }

            public InstructionEntry()
            {
                // A new entry starts as Nop with a null Detail.
                Tag = ConstantFolder.OpCode.Nop;
            }
        }

        /// <summary>
        /// Base for operands that stand for a storage location rather than a value. IsReference
        /// returning true is what makes the DoubleValue operations call Resolve before their float
        /// test, and subclasses supply Store and GetAddress.
        /// </summary>
        internal abstract class ReferenceOperand : IConstantValue
        {
            internal abstract nint GetAddress();

            internal abstract void Store(IConstantValue p0);

            internal override bool IsReference() {
                return true;
            }

            internal override bool IsAddress() {
                return true;
            }
        }

        internal partial class ElementReference : ReferenceOperand
        {
            /// <summary>
            /// The frame whose Values array holds the referenced slot; CopyFrom can retarget it
            /// together with Index.
            /// </summary>
            private ConstantFolder.CallFrame owner;
            /// <summary>
            /// One index selects both the value in owner.Values and its descriptor in
            /// owner.Body.Locals, so the two arrays must line up.
            /// </summary>
            internal int Index;

            /// <summary>
            /// The arguments come as index first and frame second; the state is set to Reference
            /// when the object is built.
            /// </summary>
            public ElementReference(int a, ConstantFolder.CallFrame b)
            {
                this.owner = b;
                this.Index = a;
                this.State = ConstantFolder.ConstantState.Reference;
            }

            internal override void CopyFrom(IConstantValue a) {
                // Copying from another ElementReference does not copy a value. It retargets this
                // reference to the same frame and slot, so both then alias one location.
                if (a is ElementReference) {
                    this.owner = ((ElementReference) a).owner;
                    this.Index = ((ElementReference) a).Index;
                }
                else {
                    // For any other source, the slot's descriptor is looked up so its flags can
                    // decide what gets stored.
                    ConstantFolder.ElementInfo element = this.owner.Body.Locals[this.Index];
                    // If the source is a reference and the slot's flags share any bit with the
                    // mask 226, the referenced value is stored instead of the reference. Otherwise
                    // the source object itself is stored, even when it is a reference.
                    if (a is ReferenceOperand && ((byte) element.Flags & 226) > 0) {
                        this.Store(a.Resolve());
                    }
                    else {
                        this.Store(a);
                    }
                }
            }

            /// <summary>
            /// Unlike CopyFrom, this always stores the given object into the slot, with no
            /// retargeting and no flag test.
            /// </summary>
            internal override void AssignFrom(IConstantValue a) {
                this.Store(a);
            }

            /// <summary>
            /// Overwrites the frame's slot, so every ElementReference pointing at the same frame
            /// and index sees the new value.
            /// </summary>
            internal override void Store(IConstantValue a) {
                this.owner.Values[this.Index] = a;
            }
            /// <summary>
            /// An element slot has no address here, so asking for one throws
            /// ConstantOperationException.
            /// </summary>
            internal override nint GetAddress() { throw new ConstantOperationException(); }
            /// <summary>
            /// Returns whatever the slot holds, which can itself be a reference or null; callers
            /// such as the DoubleValue operations resolve only one level.
            /// </summary>
            internal override IConstantValue Resolve() { return this.owner.Values[this.Index]; }
            /// <summary>
            /// Both equality checks call into the stored value, so the slot must hold a value
            /// before they are used.
            /// </summary>
            internal override bool EqualsValue(IConstantValue a) { return this.Resolve().EqualsValue(a); }
            internal override bool NotEqualsValue(IConstantValue a) { return this.Resolve().NotEqualsValue(a); }

            internal override System.Object ReadAs(System.Type a) {
                // An empty slot reads as null for any requested type, without consulting a stored
                // value.
                if (this.owner.Values[Index] == null)
                    return null;
                return this.Resolve().ReadAs(a);
            }
        }
        /// <summary>
        /// Single marks a value rounded to float precision but kept in a double, as AsSingle and
        /// Negate do.
        /// </summary>
        internal enum ConstantKind { Boolean, SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, NativeInt, NativeUInt, Single, Double, Decimal, Reference }
        /// <summary>
        /// ElementReference sets its state to Reference in its constructor.
        /// </summary>
        internal enum ConstantState { Numeric, NativeInt, NativeUInt, Reference }
        internal enum ErrorCode { InvalidConversion, UnsupportedConversion }
        internal enum OpCode { Nop }
        /// <summary>
        /// Values holds the current contents of the frame's slots and is indexed by
        /// ElementReference.Index, in parallel with Body.Locals.
        /// </summary>
        internal class CallFrame { internal FrameBody Body; internal IConstantValue[] Values; }
        internal class FrameBody { internal ElementInfo[] Locals; }
        internal class ElementInfo { internal byte Flags; }
        /// <summary>
        /// Equal only to operands that themselves report IsNull.
        /// </summary>
        private class NullConstant : IConstantValue { internal override bool EqualsValue(IConstantValue a) { return a.IsNull(); } }
    }
}
