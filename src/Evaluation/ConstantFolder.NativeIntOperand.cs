/*
 * Folds constant integer arithmetic for 64-bit and pointer-sized operands. Int64Operand keeps a
 * 64-bit pattern in an Int64Payload and reads it signed or unsigned depending on the operation.
 * NativeIntOperand wraps an inner Int64Operand or Int32Operand, chosen by IntPtr.Size, so
 * native-int arithmetic runs at the running process's pointer width. Its binary operations resolve
 * reference operands, bring the right operand to the inner width through Arg, delegate to the
 * inner operand and rewrap the result through Wrap. A NativeIntOperand can also act as an address:
 * WriteValue and AssignFrom store a value at the location its inner value holds.
 */
using System;

namespace Evaluation {
    internal partial class ConstantFolder {
        /// <summary>
        /// One 64-bit field read through several views: Unsigned and UInt64Value reinterpret the
        /// same bits, so -1 reads as 18446744073709551615. Low keeps only the lower 32 bits, so
        /// 0x1_0000_0007 reads as 7.
        /// </summary>
        private struct Int64Payload { public long Signed; public ulong Unsigned => (ulong)Signed; public int Low => (int)Signed; public long Int64Value => Signed; public ulong UInt64Value => (ulong)Signed; }
        partial class Int64Operand : ArgumentBase
        {
            /// <summary>
            /// Each of these comparisons first resolves a reference operand to its value, then
            /// accepts only another Int64Operand and throws ConstantOperationException for any
            /// other kind. The unsigned forms compare the Unsigned view, so -1 counts as greater
            /// than 1 here, while IsLessThanInt treats it as smaller.
            /// </summary>
            public override bool IsLessOrEqualUInt(IConstantValue a) { if(a.IsReference()) a = a.Resolve(); if(a.IsInt64()) return Payload.Unsigned<=((Int64Operand)a).Payload.Unsigned; throw new ConstantOperationException(); }
            public override bool IsLessThanInt(IConstantValue a) { if(a.IsReference()) a = a.Resolve(); if(a.IsInt64()) return Payload.Signed<((Int64Operand)a).Payload.Signed; throw new ConstantOperationException(); }
            public override bool IsLessThanUInt(IConstantValue a) { if(a.IsReference()) a = a.Resolve(); if(a.IsInt64()) return Payload.Unsigned<((Int64Operand)a).Payload.Unsigned; throw new ConstantOperationException(); }
            /// <summary>
            /// Payload holds the raw bits for both signed and unsigned kinds; Kind records which
            /// interpretation the value carries.
            /// </summary>
            public Int64Payload Payload;
            public ConstantKind Kind;
            public Int64Operand(long a):this(a, ConstantKind.Int64){}
            /// <summary>
            /// A ulong is stored by bit pattern: 18446744073709551615 becomes Signed = -1 with Kind
            /// UInt64, so its magnitude is only seen through the Unsigned view.
            /// </summary>
            public Int64Operand(ulong a):this(a, ConstantKind.UInt64){}
            public Int64Operand(ulong a, ConstantKind b):this((long)a, b){}
            /// <summary>
            /// Every constructor ends here, which marks the operand as numeric.
            /// </summary>
            public Int64Operand(long a, ConstantKind b){State=ConstantState.Numeric; Payload.Signed=a; Kind=b;}
            public override bool IsZero()=>Payload.Signed==0;
            public override bool IsNonZero()=>!IsZero();
            public override ArgumentBase Clone()=>new Int64Operand(Payload.Signed, Kind);
            /// <summary>
            /// Targets outside the listed kinds, native ints included, throw an exception whose
            /// message is the InvalidConversion error code name.
            /// </summary>
            public override IConstantValue ConvertTo(ConstantKind a)=>a switch { ConstantKind.Single=>AsSingle(), ConstantKind.Double=>AsDouble(), ConstantKind.Boolean=>AsBoolean(), ConstantKind.SByte=>AsSByte(), ConstantKind.Byte=>AsByte(), ConstantKind.Int16=>AsInt16(), ConstantKind.UInt16=>AsUInt16(), ConstantKind.Int32=>AsInt32(), ConstantKind.UInt32=>AsUInt32(), ConstantKind.Int64=>AsInt64(), ConstantKind.UInt64=>AsUInt64(), _=>throw new Exception(ErrorCode.InvalidConversion.ToString()) };
            /// <summary>
            /// Any nonzero pattern, negative ones included, becomes 1.
            /// </summary>
            public override Int32Operand AsBoolean()=>new Int32Operand(IsZero() ? 0 : 1);
            /// <summary>
            /// Unchecked narrowing keeps only the low bits, so 300 becomes 44 and 255 becomes -1.
            /// The result is widened back to int and stored in an Int32Operand tagged SByte.
            /// </summary>
            public override Int32Operand AsSByte()=>new Int32Operand((int)(sbyte)Payload.Signed, ConstantKind.SByte);
            /// <summary>
            /// Byte and UInt16 truncate the same way but zero-extend, so -1 becomes 255 here and
            /// 65535 for UInt16.
            /// </summary>
            public override Int32Operand AsByte()=>new Int32Operand((uint)(byte)Payload.Signed, ConstantKind.Byte);
            public override Int32Operand AsInt16()=>new Int32Operand((int)(short)Payload.Signed, ConstantKind.Int16);
            public override Int32Operand AsUInt16()=>new Int32Operand((uint)(ushort)Payload.Signed, ConstantKind.UInt16);
            public override Int32Operand AsInt32()=>new Int32Operand((int)Payload.Signed, ConstantKind.Int32);
            /// <summary>
            /// Only the low 32 bits survive, so 0x1_0000_0002 becomes 2.
            /// </summary>
            public override Int32Operand AsUInt32()=>new Int32Operand((uint)Payload.Unsigned, ConstantKind.UInt32);
            /// <summary>
            /// The 64-bit conversions keep every bit and change only Kind.
            /// </summary>
            public override Int64Operand AsInt64()=>new Int64Operand(Payload.Signed, ConstantKind.Int64);
            public override Int64Operand AsUInt64()=>new Int64Operand(Payload.Unsigned, ConstantKind.UInt64);
            /// <summary>
            /// For this type the Direct forms are plain aliases of the unchecked conversions above.
            /// </summary>
            public override Int32Operand AsSByteDirect()=>AsSByte();
            public override Int32Operand AsInt16Direct()=>AsInt16();
            public override Int32Operand AsInt32Direct()=>AsInt32();
            public override Int64Operand AsInt64Direct()=>AsInt64();
            public override Int32Operand AsByteDirect()=>AsByte();
            public override Int32Operand AsUInt16Direct()=>AsUInt16();
            public override Int32Operand AsUInt32Direct()=>AsUInt32();
            public override Int64Operand AsUInt64Direct()=>AsUInt64();
            /// <summary>
            /// The checked cast throws OverflowException outside -128..127, for example for 200.
            /// </summary>
            public override Int32Operand AsSByteChecked()=>new Int32Operand((int)checked((sbyte)Payload.Signed), ConstantKind.SByte);
            /// <summary>
            /// The bits are read as unsigned before the checked cast, so -1 becomes
            /// 18446744073709551615 and throws, while 100 passes.
            /// </summary>
            public override Int32Operand AsSByteCheckedUnsigned()=>new Int32Operand((int)checked((sbyte)Payload.Unsigned), ConstantKind.SByte);
        }
        partial class NativeIntOperand : ArgumentBase
        {
            /// <summary>
            /// Holds an Int64Operand when IntPtr.Size is 8 and an Int32Operand otherwise. Several
            /// methods below cast Inner to the type matching IntPtr.Size, so an Inner of the other
            /// width makes those casts throw InvalidCastException.
            /// </summary>
            public ArgumentBase Inner;
            /// <summary>
            /// Set to NativeInt or NativeUInt by the constructors without a kind argument. ReadAs
            /// without a target type uses it to choose between IntPtr and UIntPtr.
            /// </summary>
            public ConstantKind Kind;
            /// <summary>
            /// From another native int this takes that operand's Inner object itself, not a clone,
            /// together with its Kind, so both operands then refer to one inner object. From any
            /// other value it falls back to WriteValue, which stores through this operand's address
            /// instead of changing the operand.
            /// </summary>
            internal override void CopyFrom(IConstantValue a)
            {
                if(a.IsNativeInt())
                {
                    Inner = ((NativeIntOperand)a).Inner;
                    Kind = ((NativeIntOperand)a).Kind;
                }else
                    WriteValue(a);
            }
            /// <summary>
            /// Treats this operand's inner value as a memory address and writes the value of a at
            /// that address. The operand's own Inner and Kind are left as they are.
            /// </summary>
            internal override unsafe void WriteValue(IConstantValue a)
            {
                if(a.IsNativeInt())
                {
                    // A native-int source is copied as a full pointer-width integer: 8 bytes from
                    // its Int64Operand when IntPtr.Size is 8, otherwise 4 bytes from its
                    // Int32Operand.
                    if(IntPtr.Size==8)
                    {nint ptr=new IntPtr(((Int64Operand)Inner).Payload.Signed);*(long*)ptr = ((Int64Operand)((NativeIntOperand)a).Inner).Payload.Signed;}
                    else
                    {nint ptr=new IntPtr(((Int32Operand)Inner).Value.Signed);*(int*)ptr= ((Int32Operand)((NativeIntOperand)a).Inner).Value.Signed;}
                }else
                {
                    // Other values are boxed through their own ReadAs with no target type, and the
                    // boxed runtime type decides how many bytes are written.
                    object p = a.ReadAs(null);
                    // A null result writes nothing, and no address is computed.
                    if(p==null)
                        return;
                    nint ptr;
                    if(IntPtr.Size==8)
                        ptr=new IntPtr(((Int64Operand)Inner).Payload.Signed);
                    else
                        ptr=new IntPtr(((Int32Operand)Inner).Value.Signed);
                    // The address is taken from the signed inner value, as in GetAddress, before
                    // the type dispatch.
                    Type pt=p.GetType();
                    // Strings are skipped without writing. uint, ulong and nuint are stored by bit
                    // pattern through the signed type of the same width; for example, uint
                    // 4294967295 is written as int -1, which gives the same four bytes. Any type
                    // not listed throws ConstantOperationException.
                    if(pt==typeof(string))
                    ;
                    else if(pt==typeof(byte))
                        *(byte*)ptr=(byte)p;
                    else if(pt==typeof(sbyte))
                        *(sbyte*)ptr=(sbyte)p;
                    else if(pt==typeof(short))
                        *(short*)ptr=(short)p;
                    else if(pt==typeof(ushort))
                        *(ushort*)ptr=(ushort)p;
                    else if(pt==typeof(int))
                        *(int*)ptr=(int)p;
                    else if(pt==typeof(uint))
                        *(int*)ptr=(int)(uint)p;
                    else if(pt==typeof(long))
                        *(long*)ptr=(long)p;
                    else if(pt==typeof(ulong))
                        *(long*)ptr=(long)(ulong)p;
                    else if(pt==typeof(float))
                        *(float*)ptr=(float)p;
                    else if(pt==typeof(double))
                        *(double*)ptr=(double)p;
                    else if(pt==typeof(bool))
                        *(bool*)ptr=(bool)p;
                    else if(pt==typeof(nint))
                        *(nint*)ptr=(nint)p;
                    else if(pt==typeof(nuint))
                        *(nint*)ptr=(nint)(nuint)p;
                    else if(pt==typeof(char))
                        *(char*)ptr=(char)p;
                    else throw new ConstantOperationException();
                }
            }
            /// <summary>
            /// Assignment therefore always stores through the address. CopyFrom differs, because it
            /// replaces Inner and Kind when the source is a native int.
            /// </summary>
            internal override void AssignFrom(IConstantValue a)=>WriteValue(a);
            /// <summary>
            /// Stores the pointer value at the current process width, with State and Kind
            /// NativeInt.
            /// </summary>
            public NativeIntOperand(IntPtr a):base()
            {
                State=ConstantState.NativeInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(a.ToInt64());
                    Kind=ConstantKind.NativeInt;
                }else
                {
                    Inner = new Int32Operand(a.ToInt32());
                    Kind=ConstantKind.NativeInt;
                }
            }
            /// <summary>
            /// The value goes in through the unsigned constructors of the inner operand, but State
            /// and Kind are still NativeInt, unlike the ulong constructors further down.
            /// </summary>
            public NativeIntOperand(UIntPtr a):base()
            {
                State=ConstantState.NativeInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(a.ToUInt64());
                    Kind=ConstantKind.NativeInt;
                }else
                {
                    Inner = new Int32Operand(a.ToUInt32());
                    Kind=ConstantKind.NativeInt;
                }
            }
            /// <summary>
            /// Yields zero at the process width. Clone starts from this constructor and then
            /// overwrites Inner, Kind and State.
            /// </summary>
            public NativeIntOperand():base()
            {
                State=ConstantState.NativeInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(0);
                    Kind=ConstantKind.NativeInt;
                }else
                {
                    Inner = new Int32Operand(0);
                    Kind=ConstantKind.NativeInt;
                }
            }
            /// <summary>
            /// Inner is copied through its own Clone, so the copy does not share the inner object
            /// the way CopyFrom does.
            /// </summary>
            public override ArgumentBase Clone()=>new NativeIntOperand(){Inner=Inner.Clone(), Kind=Kind, State=State};
            /// <summary>
            /// On a 32-bit process the long is cut to its low 32 bits, so 0x1_0000_0005 is stored
            /// as 5.
            /// </summary>
            public NativeIntOperand(long a):base()
            {
                State=ConstantState.NativeInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(a);
                    Kind=ConstantKind.NativeInt;
                }else
                {
                    Inner = new Int32Operand((int)a);
                    Kind=ConstantKind.NativeInt;
                }
            }
            /// <summary>
            /// Truncates the same way, but the caller chooses Kind while State stays NativeInt.
            /// </summary>
            public NativeIntOperand(long a, ConstantKind b):base()
            {
                State=ConstantState.NativeInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(a);
                    Kind=b;
                }else
                {
                    Inner = new Int32Operand((int)a);
                    Kind=b;
                }
            }
            /// <summary>
            /// These constructors set State to NativeUInt. On 32-bit they keep only the low 32
            /// bits, so 4294967297 becomes 1.
            /// </summary>
            public NativeIntOperand(ulong a):base()
            {
                State=ConstantState.NativeUInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(a);
                    Kind=ConstantKind.NativeUInt;
                }else
                {
                    Inner = new Int32Operand((uint)a);
                    Kind=ConstantKind.NativeUInt;
                }
            }
            /// <summary>
            /// Kind comes from the caller while State is NativeUInt.
            /// </summary>
            public NativeIntOperand(ulong a, ConstantKind b):base()
            {
                State=ConstantState.NativeUInt;
                if(IntPtr.Size==8)
                {
                    Inner = new Int64Operand(a);
                    Kind=b;
                }else
                {
                    Inner = new Int32Operand((uint)a);
                    Kind=b;
                }
            }
            /// <summary>
            /// The zero tests look only at the inner value and ignore Kind.
            /// </summary>
            public override bool IsZero()=>Inner.IsZero();
            public override bool IsNonZero()=>!IsZero();
            /// <summary>
            /// A native int counts as true exactly when it is nonzero.
            /// </summary>
            internal override bool IsTrue()=>IsNonZero();
            internal override bool IsNativeInt()=>true;
            public override IConstantValue ConvertTo(ConstantKind a)
            {
                switch(a)
                {
                // Both native kinds return this same object without changing Kind, so asking a
                // NativeInt operand for NativeUInt still gives Kind NativeInt.
                case ConstantKind.NativeInt: return this;
                case ConstantKind.NativeUInt: return this;
                case ConstantKind.Single: return AsSingle();
                case ConstantKind.Double: return AsDouble();
                case ConstantKind.Boolean: return AsBoolean();
                case ConstantKind.SByte: return AsSByte();
                case ConstantKind.Byte: return AsByte();
                case ConstantKind.Int16: return AsInt16();
                case ConstantKind.UInt16: return AsUInt16();
                case ConstantKind.Int32: return AsInt32();
                case ConstantKind.UInt32: return AsUInt32();
                case ConstantKind.Int64: return AsInt64();
                case ConstantKind.UInt64: return AsUInt64();
                // A Reference target gets an independent copy rather than this object.
                case ConstantKind.Reference: return Clone();
                // Any other kind throws with the UnsupportedConversion error code name.
                default: throw new Exception(ErrorCode.UnsupportedConversion.ToString());
                }
            }
            /// <summary>
            /// Always reads the signed view, so a NativeUInt whose high bit is set becomes a
            /// negative IntPtr with the same bits.
            /// </summary>
            internal nint GetAddress()
            {
                if(IntPtr.Size==8)return new IntPtr(((Int64Operand)Inner).Payload.Signed);
                return new IntPtr(((Int32Operand)Inner).Value.Signed);
            }
            internal override object ReadAs(System.Type a)
            {
                // A by-ref target type is unwrapped to its element type, so a ref nint target is
                // handled as nint.
                if(a!=null && a.IsByRef)a=a.GetElementType();
                if(a==typeof(nint))
                {
                    if(IntPtr.Size==8)return new IntPtr(((Int64Operand)Inner).Payload.Signed);
                    return new IntPtr(((Int32Operand)Inner).Value.Signed);
                }else if(a==typeof(nuint))
                {
                    if(IntPtr.Size==8)return new UIntPtr(((Int64Operand)Inner).Payload.Unsigned);
                    return new UIntPtr(((Int32Operand)Inner).Value.Unsigned);
                }else if(a==null || a==typeof(object))
                {
                    // With no target type or object, Kind decides the box: NativeInt gives IntPtr,
                    // and any other Kind, including one passed to the two-argument constructors,
                    // gives UIntPtr.
                    if(IntPtr.Size==8)
                    {
                        if(Kind==ConstantKind.NativeInt) return new IntPtr(((Int64Operand)Inner).Payload.Signed);
                        return new UIntPtr(((Int64Operand)Inner).Payload.Unsigned);
                    }else{
                        if(Kind==ConstantKind.NativeInt) return new IntPtr(((Int32Operand)Inner).Value.Signed);
                        return new UIntPtr(((Int32Operand)Inner).Value.Unsigned);
                    }
                }
                // Any other target type, such as int or long, throws ConstantOperationException.
                throw new ConstantOperationException();
            }
            /// <summary>
            /// Conversions delegate to the inner operand and follow its narrowing rules, so on
            /// 64-bit AsSByte of 300 gives 44, as Int64Operand.AsSByte does.
            /// </summary>
            public override Int32Operand AsBoolean()=>Inner.AsBoolean();
            public override Int32Operand AsSByte()=>Inner.AsSByte();
            public override Int32Operand AsByte()=>Inner.AsByte();
            public override Int32Operand AsInt16()=>Inner.AsInt16();
            public override Int32Operand AsUInt16()=>Inner.AsUInt16();
            public override Int32Operand AsInt32()=>Inner.AsInt32();
            public override Int32Operand AsUInt32()=>Inner.AsUInt32();
            public override Int64Operand AsInt64()=>Inner.AsInt64();
            public override Int64Operand AsUInt64()=>Inner.AsUInt64();
            /// <summary>
            /// The Direct forms alias the unchecked conversions, which already go through Inner.
            /// </summary>
            public override Int32Operand AsSByteDirect()=>AsSByte();
            public override Int32Operand AsInt16Direct()=>AsInt16();
            public override Int32Operand AsInt32Direct()=>AsInt32();
            public override Int64Operand AsInt64Direct()=>AsInt64();
            public override Int32Operand AsByteDirect()=>AsByte();
            public override Int32Operand AsUInt16Direct()=>AsUInt16();
            public override Int32Operand AsUInt32Direct()=>AsUInt32();
            public override Int64Operand AsUInt64Direct()=>AsUInt64();
            /// <summary>
            /// Checked forms take their overflow checks from Inner; the Unsigned variants read the
            /// inner bits as unsigned first.
            /// </summary>
            public override Int32Operand AsSByteChecked()=>Inner.AsSByteChecked();
            public override Int32Operand AsSByteCheckedUnsigned()=>Inner.AsSByteCheckedUnsigned();
            public override Int32Operand AsInt16Checked()=>Inner.AsInt16Checked();
            public override Int32Operand AsInt16CheckedUnsigned()=>Inner.AsInt16CheckedUnsigned();
            public override Int32Operand AsInt32Checked()=>Inner.AsInt32Checked();
            public override Int32Operand AsInt32CheckedUnsigned()=>Inner.AsInt32CheckedUnsigned();
            public override Int64Operand AsInt64Checked()=>Inner.AsInt64Checked();
            public override Int64Operand AsInt64CheckedUnsigned()=>Inner.AsInt64CheckedUnsigned();
            public override Int32Operand AsByteChecked()=>Inner.AsByteChecked();
            public override Int32Operand AsByteCheckedUnsigned()=>Inner.AsByteCheckedUnsigned();
            public override Int32Operand AsUInt16Checked()=>Inner.AsUInt16Checked();
            public override Int32Operand AsUInt16CheckedUnsigned()=>Inner.AsUInt16CheckedUnsigned();
            public override Int32Operand AsUInt32Checked()=>Inner.AsUInt32Checked();
            public override Int32Operand AsUInt32CheckedUnsigned()=>Inner.AsUInt32CheckedUnsigned();
            public override Int64Operand AsUInt64Checked()=>Inner.AsUInt64Checked();
            public override Int64Operand AsUInt64CheckedUnsigned()=>Inner.AsUInt64CheckedUnsigned();
            /// <summary>
            /// Floating-point conversions also come from Inner; AsDoubleUnsigned chooses the
            /// unsigned reading.
            /// </summary>
            public override DoubleValue AsSingle()=>Inner.AsSingle();
            public override DoubleValue AsDouble()=>Inner.AsDouble();
            public override DoubleValue AsDoubleUnsigned()=>Inner.AsDoubleUnsigned();
            /// <summary>
            /// Builds a fresh operand through the long constructor, so the result has Kind and
            /// State NativeInt whatever Kind this operand had. AsNativeUInt goes through the ulong
            /// constructor and yields NativeUInt.
            /// </summary>
            public override NativeIntOperand AsNativeInt(){if(IntPtr.Size==8) return new NativeIntOperand(AsInt64Direct().Payload.Signed);return new NativeIntOperand((long)AsInt32Direct().Value.Signed);}
            public override NativeIntOperand AsNativeUInt(){if(IntPtr.Size==8) return new NativeIntOperand(AsUInt64Direct().Payload.Unsigned);return new NativeIntOperand((ulong)AsUInt32Direct().Value.Unsigned);}
            /// <summary>
            /// The checked native conversions check the range at the current width, using the
            /// 64-bit checked conversion on 64-bit and the 32-bit one otherwise, then rewrap.
            /// </summary>
            public override NativeIntOperand AsNativeIntChecked(){if(IntPtr.Size==8) return new NativeIntOperand(AsInt64Checked().Payload.Signed);return new NativeIntOperand((long)AsInt32Checked().Value.Signed);}
            public override NativeIntOperand AsNativeUIntChecked(){if(IntPtr.Size==8) return new NativeIntOperand(AsUInt64Checked().Payload.Unsigned);return new NativeIntOperand((ulong)AsUInt32Checked().Value.Unsigned);}
            public override NativeIntOperand AsNativeIntCheckedUnsigned(){if(IntPtr.Size==8) return new NativeIntOperand(AsInt64CheckedUnsigned().Payload.Signed);return new NativeIntOperand((long)AsInt32CheckedUnsigned().Value.Signed);}
            public override NativeIntOperand AsNativeUIntCheckedUnsigned(){if(IntPtr.Size==8) return new NativeIntOperand(AsUInt64CheckedUnsigned().Payload.Unsigned);return new NativeIntOperand((ulong)AsUInt32CheckedUnsigned().Value.Unsigned);}
            /// <summary>
            /// Negates the signed reading, so a NativeUInt is negated as signed, and the result
            /// always has Kind NativeInt; 5 gives -5.
            /// </summary>
            public override IConstantValue Negate(){if(IntPtr.Size==8) return new NativeIntOperand(-((Int64Operand)Inner).Payload.Signed);return new NativeIntOperand((long)(-((Int32Operand)Inner).Value.Signed));}
            /// <summary>
            /// Resolves a reference operand, then accepts only an Int32 or native-int right
            /// operand; anything else throws ConstantOperationException. On 64-bit both sides widen
            /// to Int64 before adding, so 2147483647 plus 1 gives 2147483648. On 32-bit the sum is
            /// computed on int values. The result has Kind NativeInt.
            /// </summary>
            public override IConstantValue Add(IConstantValue a){if(a.IsReference()) a = a.Resolve(); if(a.IsInt32()) {if(IntPtr.Size==8) return new NativeIntOperand(AsInt64().Payload.Signed+((Int32Operand)a).AsInt64().Payload.Signed);return new NativeIntOperand((long)(AsInt32().Value.Signed+((Int32Operand)a).Value.Signed));}if(a.IsNativeInt()) {if(IntPtr.Size==8) return new NativeIntOperand(AsInt64().Payload.Signed+((NativeIntOperand)a).AsInt64().Payload.Signed);return new NativeIntOperand((long)(AsInt32().Value.Signed+((NativeIntOperand)a).AsInt32().Value.Signed));}else throw new ConstantOperationException();}
            /// <summary>
            /// Prepares the right operand: it resolves references, rejects values that are neither
            /// Int32 nor native int, and converts the value to the inner width so Inner's operation
            /// sees operands of one type. On 64-bit an Int32 3 becomes an Int64 3.
            /// </summary>
            private static ArgumentBase Arg(IConstantValue a){if(a.IsReference()) a = a.Resolve(); if(!a.IsInt32() && !a.IsNativeInt()) throw new ConstantOperationException(); if(IntPtr.Size==8) return ((ArgumentBase)a).AsInt64(); return ((ArgumentBase)a).AsInt32();}
            /// <summary>
            /// Expects the inner result to be an Int64Operand on 64-bit or an Int32Operand on
            /// 32-bit. The wrapped result always has Kind NativeInt, so DivideUnsigned on a
            /// NativeUInt also yields NativeInt.
            /// </summary>
            private static NativeIntOperand Wrap(IConstantValue a){if(IntPtr.Size==8) return new NativeIntOperand(((Int64Operand)a).Payload.Signed); return new NativeIntOperand((long)((Int32Operand)a).Value.Signed);}
            /// <summary>
            /// Each arithmetic, bitwise and shift operation computes Inner op Arg(a) at the process
            /// width and rewraps it. Checked and unsigned behaviour comes from Inner's method of
            /// the same name.
            /// </summary>
            public override IConstantValue AddChecked(IConstantValue a)=>Wrap(Inner.AddChecked(Arg(a)));
            public override IConstantValue AddCheckedUnsigned(IConstantValue a)=>Wrap(Inner.AddCheckedUnsigned(Arg(a)));
            public override IConstantValue Subtract(IConstantValue a)=>Wrap(Inner.Subtract(Arg(a)));
            public override IConstantValue SubtractChecked(IConstantValue a)=>Wrap(Inner.SubtractChecked(Arg(a)));
            public override IConstantValue SubtractCheckedUnsigned(IConstantValue a)=>Wrap(Inner.SubtractCheckedUnsigned(Arg(a)));
            public override IConstantValue Multiply(IConstantValue a)=>Wrap(Inner.Multiply(Arg(a)));
            public override IConstantValue MultiplyChecked(IConstantValue a)=>Wrap(Inner.MultiplyChecked(Arg(a)));
            public override IConstantValue MultiplyCheckedUnsigned(IConstantValue a)=>Wrap(Inner.MultiplyCheckedUnsigned(Arg(a)));
            public override IConstantValue Divide(IConstantValue a)=>Wrap(Inner.Divide(Arg(a)));
            public override IConstantValue DivideUnsigned(IConstantValue a)=>Wrap(Inner.DivideUnsigned(Arg(a)));
            public override IConstantValue Remainder(IConstantValue a)=>Wrap(Inner.Remainder(Arg(a)));
            public override IConstantValue RemainderUnsigned(IConstantValue a)=>Wrap(Inner.RemainderUnsigned(Arg(a)));
            public override IConstantValue BitwiseAnd(IConstantValue a)=>Wrap(Inner.BitwiseAnd(Arg(a)));
            public override IConstantValue BitwiseOr(IConstantValue a)=>Wrap(Inner.BitwiseOr(Arg(a)));
            public override IConstantValue OnesComplement()=>Wrap(Inner.OnesComplement());
            public override IConstantValue BitwiseXor(IConstantValue a)=>Wrap(Inner.BitwiseXor(Arg(a)));
            public override IConstantValue ShiftLeft(IConstantValue a)=>Wrap(Inner.ShiftLeft(Arg(a)));
            public override IConstantValue ShiftRight(IConstantValue a)=>Wrap(Inner.ShiftRight(Arg(a)));
            public override IConstantValue ShiftRightUnsigned(IConstantValue a)=>Wrap(Inner.ShiftRightUnsigned(Arg(a)));
            /// <summary>
            /// Comparisons pass Inner's result straight back without wrapping.
            /// </summary>
            public override bool IsGreaterOrEqualInt(IConstantValue a)=>Inner.IsGreaterOrEqualInt(Arg(a));
            public override bool IsGreaterOrEqualUInt(IConstantValue a)=>Inner.IsGreaterOrEqualUInt(Arg(a));
            public override bool IsGreaterThanInt(IConstantValue a)=>Inner.IsGreaterThanInt(Arg(a));
            public override bool IsGreaterThanUInt(IConstantValue a)=>Inner.IsGreaterThanUInt(Arg(a));
            /// <summary>
            /// The reverse forms put a on the left. With this operand 3 and a 10, ReverseSubtract
            /// computes 10 - 3 = 7 and ReverseDivide computes 10 / 3.
            /// </summary>
            public IConstantValue ReverseSubtract(IConstantValue a)=>Wrap(Arg(a).Subtract(Inner));
            public IConstantValue ReverseSubtractChecked(IConstantValue a)=>Wrap(Arg(a).SubtractChecked(Inner));
            public IConstantValue ReverseSubtractCheckedUnsigned(IConstantValue a)=>Wrap(Arg(a).SubtractCheckedUnsigned(Inner));
            public IConstantValue ReverseDivide(IConstantValue a)=>Wrap(Arg(a).Divide(Inner));
            public IConstantValue ReverseDivideUnsigned(IConstantValue a)=>Wrap(Arg(a).DivideUnsigned(Inner));
            public IConstantValue ReverseRemainder(IConstantValue a)=>Wrap(Arg(a).Remainder(Inner));
            public IConstantValue ReverseRemainderUnsigned(IConstantValue a)=>Wrap(Arg(a).RemainderUnsigned(Inner));
        }
    }
}
