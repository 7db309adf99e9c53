/*
 * Models typed values as objects for a stack-based evaluator. IValue is the base: conversions,
 * boxing, cloning and reflection field access throw InvalidOperationException unless a subtype
 * overrides them. NumericBase subtypes such as Int32Value, LongValue, DoubleValue, PointerValue
 * and EnumOperand are stored on the stack as themselves. BoolOperand, CharOperand and
 * BoxedPointerValue are turned into one of those forms by ToStackValue when ValueStack.Push adds
 * them. Static methods on Int32Value and LongValue convert both operands, compute, and wrap the
 * result in a new value, and PointerValue's statics choose between them by IntPtr.Size. The shift
 * methods read flags from each value's raw integer.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591
public partial class BoxedValues
{
    private sealed partial class Int32Value : NumericBase
    {
        /// <summary>
        /// The stored 32-bit value: ToInt32 returns it as is and ToUInt64 zero-extends it.
        /// </summary>
        private int intValue;

        public static IValue Add(IValue left, IValue right)
        {
            // In the default unchecked context the sum wraps, so int.MaxValue + 1 gives
            // int.MinValue.
            return new Int32Value(left.ToInt32() + right.ToInt32());
        }

        public static IValue Multiply(IValue left, IValue right)
        {
            return new Int32Value(left.ToInt32() * right.ToInt32());
        }

        public static IValue Divide(IValue left, IValue right)
        {
            // Integer division truncates toward zero, so -7 / 2 gives -3. A zero divisor throws
            // DivideByZeroException.
            return new Int32Value(left.ToInt32() / right.ToInt32());
        }

        public static IValue Modulo(IValue left, IValue right)
        {
            // The result takes the sign of the dividend, so -7 % 2 gives -1 and 7 % -2 gives 1.
            return new Int32Value(left.ToInt32() % right.ToInt32());
        }

        public static IValue Negate(IValue value)
        {
            return new Int32Value(-value.ToInt32());
        }

        public static IValue BitwiseNand(IValue left, IValue right)
        {
            // Returns the complement of the AND. For 6 and 3, 6 & 3 is 2 and ~2 is -3.
            return new Int32Value(~(left.ToInt32() & right.ToInt32()));
        }

        public static IValue ShiftLeft(IValue value, IValue shift)
        {
            // Only the low five bits of the shift count are used, so a shift of 33 moves by 1, the
            // same as the C# shift operator on int.
            return new Int32Value(value.ToInt32() << (shift.ToInt32() & 31));
        }

        /// <summary>
        /// Uses the result codes of DoubleValue.Compare: 1 for equal, 16 for less, 0 otherwise.
        /// </summary>
        public static IValue Compare(IValue left, IValue right)
        {
            int first = left.ToInt32();
            int second = right.ToInt32();
            // Returns 1 when the operands are equal and 16 when the left is smaller. For 3 and 5
            // the result is 16; for 5 and 3 it is 0.
            return new Int32Value(first == second ? 1 : first < second ? 16 : 0);
        }

        public static IValue ShiftRight(IValue value, IValue shift)
        {
            // Mask 4 in the shift operand's raw integer selects a logical shift. For -8 shifted by
            // 1, the unsigned path gives 0x7FFFFFFC, which is 2147483644.
            if ((shift.GetRawInteger() & 4) != 0)
            {
                uint unsignedValue = value.ToUInt32();
                return new Int32Value((int)(unsignedValue >> (shift.ToInt32() & 31)));
            }
            // Without the flag the shift is arithmetic and keeps the sign, so -8 >> 1 gives -4.
            int result = value.ToInt32() >> (shift.ToInt32() & 31);
            return new Int32Value(result);
        }

        public override int ToInt32()
        {
            return intValue;
        }

        public override ulong ToUInt64()
        {
            // The value is cast through uint, so -1 becomes 4294967295 rather than ulong.MaxValue.
            return (uint)intValue;
        }

        public Int32Value(int value)
        {
            intValue = value;
        }
    }

    private sealed partial class BoxedPointerValue : IValue
    {
        /// <summary>
        /// The declared pointer type is kept apart from the box: GetValueType reports it, and Clone
        /// passes it on unchanged.
        /// </summary>
        private Type type;
        private object boxedValue;

        public override unsafe NumericBase ToStackValue()
        {
            nint address;
            if (boxedValue != null)
            {
                // Pointer.Unbox accepts only a System.Reflection.Pointer box and throws
                // ArgumentException for any other object.
                void* ptr = global::System.Reflection.Pointer.Unbox(boxedValue);
                address = new IntPtr(ptr);
            }
            else
            {
                // A null box is taken as the zero address, so the pushed value then reports false
                // from ToBoolean.
                address = IntPtr.Zero;
            }
            // The stack form is PointerValue, which stores the address together with its 32- or
            // 64-bit integer form.
            return new PointerValue(address);
        }

        public override object BoxedValue()
        {
            return boxedValue;
        }

        public override IValue Clone()
        {
            return new BoxedPointerValue(boxedValue, type);
        }

        public override void SetObject(object value)
        {
            // Replaces the box without checking it against the stored type, which stays as it was.
            boxedValue = value;
        }

        public override Type GetValueType()
        {
            return type;
        }

        public BoxedPointerValue(object value, Type type)
        {
            boxedValue = value;
            this.type = type;
        }
    }

    private sealed class BoolOperand : IValue
    {
        // boolean
        private bool boolValue;

        public override NumericBase ToStackValue()
        {
            // A bool is pushed as the integer 1 or 0.
            return new Int32Value(ToInt32());
        }

        public override void SetObject(object value)
        {
            // Convert.ToBoolean maps nonzero numbers to true and parses the strings "True" and
            // "False"; types it cannot convert throw.
            boolValue = Convert.ToBoolean(value);
        }

        public override Type GetValueType()
        {
            return typeof(bool);
        }

        public override IValue Clone()
        {
            return new BoolOperand(boolValue);
        }

        public override int ToInt32()
        {
            if (boolValue)
                return 1;

            return 0;
        }

        public override object BoxedValue()
        {
            return boolValue;
        }

        public BoolOperand(bool value)
        {
            boolValue = value;
        }
    }

    private sealed class CharOperand : IValue
    {
        // char
        private char charValue;

        public override sbyte ToSByte()
        {
            // Unchecked truncation keeps the low byte, so the char with code 233 gives -23.
            return (sbyte)charValue;
        }

        public override int ToInt32()
        {
            // The code point is zero-extended, so char values are never negative here.
            return charValue;
        }

        public override void SetObject(object value)
        {
            // Convert.ToChar throws OverflowException for numbers outside 0 to 65535.
            charValue = Convert.ToChar(value);
        }

        public override ushort ToUInt16()
        {
            return charValue;
        }

        public override object BoxedValue()
        {
            return charValue;
        }

        public override uint ToUInt32()
        {
            return charValue;
        }

        public override short ToInt16()
        {
            // Codes above 32767 wrap, so 0xFFFF gives -1.
            return (short)charValue;
        }

        public override byte ToByte()
        {
            return (byte)charValue;
        }

        public override NumericBase ToStackValue()
        {
            // A char is pushed as its numeric code in an Int32Value.
            return new Int32Value(ToInt32());
        }

        public override IValue Clone()
        {
            return new CharOperand(charValue);
        }

        public CharOperand(char value)
        {
            charValue = value;
        }
    }

    private sealed partial class EnumOperand : NumericBase
    {
        /// <summary>
        /// The integer form that FromEnum builds; all numeric conversions of this type delegate to
        /// it.
        /// </summary>
        private IValue underlying;
        /// <summary>
        /// The original enum, kept for BoxedValue, GetValueType and Clone.
        /// </summary>
        private Enum enumValue;

        public override void SetObject(object value)
        {
            // Null is rejected before the cast, so both fields are always set together.
            if (value == null)
                throw new ArgumentException();

            // A value that is not an Enum throws InvalidCastException here, before underlying is
            // changed.
            enumValue = (Enum)value;

            underlying = FromEnum(enumValue);
        }

        public override object BoxedValue()
        {
            return enumValue;
        }

        public override ulong ToUInt64()
        {
            return underlying.ToUInt64();
        }

        public override short ToInt16()
        {
            return underlying.ToInt16();
        }

        public override ushort ToUInt16()
        {
            return underlying.ToUInt16();
        }

        public override byte ToByte()
        {
            return underlying.ToByte();
        }

        public override nuint ToUIntPtr()
        {
            // On 32-bit processes only the low 32 bits of the enum's value are used.
            if (IntPtr.Size == 4)
                return new UIntPtr(ToUInt32());
            else
                return new UIntPtr(ToUInt64());
        }

        public override long ToInt64()
        {
            return underlying.ToInt64();
        }

        public override sbyte ToSByte()
        {
            return underlying.ToSByte();
        }

        public override double ToDouble()
        {
            return underlying.ToDouble();
        }

        public override int ToInt32()
        {
            return underlying.ToInt32();
        }

        public override nint ToIntPtr()
        {
            if (4 == IntPtr.Size)
                return new IntPtr(ToInt32());
            else
                return new IntPtr(ToInt64());
        }

        private static IValue FromEnum(Enum value)
        {
            // For an enum, GetTypeCode reports the type code of its underlying integer type.
            var enumTypeCode = value.GetTypeCode();
            switch (enumTypeCode)
            {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                {
                    return new Int32Value(Convert.ToInt32(value));
                }
                case TypeCode.Int64:
                {
                    return new LongValue(Convert.ToInt64(value));
                }
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                {
                    // Unsigned values are reinterpreted, so a uint enum value of 0xFFFFFFFF is
                    // stored as -1.
                    return new Int32Value((int)Convert.ToUInt32(value));
                }
                case TypeCode.UInt64:
                {
                    // A ulong above long.MaxValue becomes negative, so ulong.MaxValue is stored as
                    // -1.
                    return new LongValue((long)Convert.ToUInt64(value));
                }
                default:
                    // Any other type code has no integer form here, so the enum is refused.
                    throw new InvalidOperationException();
            }
        }

        public override uint ToUInt32()
        {
            return underlying.ToUInt32();
        }

        public override Type GetValueType()
        {
            return enumValue.GetType();
        }

        public override IValue Clone()
        {
            // The clone rebuilds its own integer form through SetObject and shares no IValue with
            // this one.
            return new EnumOperand(enumValue);
        }

        public override float ToSingle()
        {
            return underlying.ToSingle();
        }

        public EnumOperand(Enum value)
        {
            // Going through SetObject sets both fields and applies its null check.
            SetObject(value);
        }
    }

    private sealed class ValueStack : IEntryList
    {
        /// <summary>
        /// The target size that SetIndex stores and TruncateToCount trims to. GetIndex reports
        /// items.Count instead, so the two can differ until the list is trimmed.
        /// </summary>
        private int count;
        private List<IValue> items;

        public void TruncateToCount()
        {
            // Removing at position count each time drops the tail in order. With 5 items and count
            // 2, three removals leave 2.
            while (items.Count > count)
            {
                items.RemoveAt(count);
            }
        }

        #region Implementation of IEntryList

        /// <inheritdoc />
        public override void SetIndex(int value)
        {
            // With 3 items, SetIndex(2) sets count to 2 and makes the list 5 long. A later
            // TruncateToCount then leaves the first two original items.
            count = value;

            // Appends as many nulls as the new count at the end, so slots that already existed
            // keep their positions and TruncateToCount keeps them.
            for (int index = 0; index < count; index++)
            {
                items.Add(null);
            }
        }

        #endregion

        public IValue Pop()
        {
            // On an empty stack last is -1, and the indexer throws ArgumentOutOfRangeException.
            int last = items.Count - 1;
            IValue value = items[last];
            items.RemoveAt(last);
            return value;
        }

        public IValue SetAt(int index, IValue value)
        {
            if (index < 0)
            {
                // A negative index is offset from Count - 1: with five items, -1 resolves to 3.
                // Zero and above are used as given.
                index = index + (items.Count - 1);
            }
            return items[index] = value;
        }

        public IValue GetAt(int index)
        {
            if (index < 0)
            {
                // Uses the same offset as SetAt, so the two methods address the same slot for a
                // given negative index.
                index = index + (items.Count - 1);
            }
            return items[index];
        }

        public IValue Peek()
        {
            // Reads the top item without removing it; an empty stack throws as in Pop.
            return items[items.Count - 1];
        }

        public void Push(IValue value)
        {
            // The value is stored in stack form. A NumericBase returns itself, so the stack holds
            // the caller's instance and not a copy.
            items.Add(value.ToStackValue());
        }

        public ValueStack()
        {
            items = new List<IValue>();
        }

        /// <inheritdoc />
        public override int GetIndex()
        {
            // Reports the list length, including any slots added by SetIndex that are still
            // waiting to be trimmed.
            return items.Count;
        }
    }

    private sealed partial class PointerValue : NumericBase
    {
        /// <summary>
        /// Holds the address as an Int32Value or a LongValue, matching the process pointer size, so
        /// integer conversions can delegate to it.
        /// </summary>
        private IValue inner;
        /// <summary>
        /// The raw address, returned by ToIntPtr and BoxedValue and used by ToBoolean.
        /// </summary>
        private nint pointer;

        public override int ToInt32()
        {
            return inner.ToInt32();
        }

        public override byte ToByte()
        {
            return inner.ToByte();
        }

        public static IValue Add(IValue left, IValue right)
        {
            // Each static operation here chooses the 64-bit LongValue code or the 32-bit
            // Int32Value code by IntPtr.Size.
            if (IntPtr.Size != 4)
            {
                return LongValue.Add(left, right);
            }
            else
            {
                return Int32Value.Add(left, right);
            }
        }

        public static IValue Subtract(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.Multiply(left, right);
            }
            else
            {
                return Int32Value.Multiply(left, right);
            }
        }

        public override bool ToBoolean()
        {
            // Any nonzero address counts as true.
            return pointer != IntPtr.Zero;
        }

        public override short ToInt16()
        {
            return inner.ToInt16();
        }

        public override double ToDouble()
        {
            return inner.ToDouble();
        }

        public override object BoxedValue()
        {
            return pointer;
        }

        public override sbyte ToSByte()
        {
            return inner.ToSByte();
        }

        public static IValue ShiftRight(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.ShiftRight(left, right);
            }
            else
            {
                return Int32Value.ShiftRight(left, right);
            }
        }

        public static IValue Multiply(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.ShiftLeft(left, right);
            }
            else
            {
                return Int32Value.ShiftLeft(left, right);
            }
        }

        public static IValue Divide(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.Compare(left, right);
            }
            else
            {
                return Int32Value.Compare(left, right);
            }
        }

        public static IValue BitwiseOr(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.BitwiseNand(left, right);
            }
            else
            {
                return Int32Value.BitwiseNand(left, right);
            }
        }

        public override long ToInt64()
        {
            return inner.ToInt64();
        }

        public static IValue BitwiseXor(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.Add(left, right);
            }
            else
            {
                return Int32Value.Add(left, right);
            }
        }

        public override IValue Clone()
        {
            // The clone keeps only the address; SetObject builds a fresh inner value for it.
            return new PointerValue(pointer);
        }

        public static IValue BitwiseAnd(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.Divide(left, right);
            }
            else
            {
                return Int32Value.Divide(left, right);
            }
        }

        private static IValue FromIntPtr(IntPtr value)
        {
            // On a 64-bit process an address such as 0x1_0000_0000 becomes a LongValue and keeps
            // every bit.
            if (IntPtr.Size == 4)
            {
                return new Int32Value(value.ToInt32());
            }
            else
            {
                return new LongValue(value.ToInt64());
            }
        }

        public override ulong ToUInt64()
        {
            return inner.ToUInt64();
        }

        public static IValue Negate(IValue value)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.Negate(value);
            }
            else
            {
                return Int32Value.Negate(value);
            }
        }

        public static IValue ShiftLeft(IValue left, IValue right)
        {
            if (IntPtr.Size != 4)
            {
                return LongValue.Remainder(left, right);
            }
            else
            {
                return Int32Value.Modulo(left, right);
            }
        }

        public override void SetObject(object value)
        {
            // Unboxing needs a boxed nint: a boxed int or long throws InvalidCastException.
            this.pointer = (nint)value;
            // The inner value is rebuilt on every set, so it always matches pointer.
            this.inner = FromIntPtr(pointer);
        }

        public override nint ToIntPtr()
        {
            return pointer;
        }

        public override float ToSingle()
        {
            return inner.ToSingle();
        }

        public override uint ToUInt32()
        {
            return inner.ToUInt32();
        }

        public override ushort ToUInt16()
        {
            return inner.ToUInt16();
        }

        public override nuint ToUIntPtr()
        {
            return inner.ToUIntPtr();
        }

        public PointerValue(nint value)
        {
            SetObject(value);
        }
    }

    private sealed partial class DoubleValue : NumericBase
    {
        private double doubleValue;

        public static IValue Negate(IValue value)
        {
            return new DoubleValue(-value.ToDouble());
        }

        public override sbyte ToSByte()
        {
            return (sbyte)doubleValue;
        }

        public static IValue Remainder(IValue left, IValue right)
        {
            // Double remainder keeps the sign of the dividend, so -5.5 % 2 gives -1.5.
            return new DoubleValue(left.ToDouble() % right.ToDouble());
        }

        public override ushort ToUInt16()
        {
            return (ushort)doubleValue;
        }

        public DoubleValue(double value)
        {
            doubleValue = value;
        }
    }

    /// <summary>
    /// Base of every value. A conversion that a value does not override throws, and the raw
    /// integer carries flags such as bit 4 for unsigned.
    /// </summary>
    private abstract class IValue
    {
        /// <summary>
        /// Flag bits read by the shift operations; mask 4 requests an unsigned right shift.
        /// </summary>
        private int rawInteger;

        public int GetRawInteger()
        {
            return rawInteger;
        }

        public void SetRawInteger(int value)
        {
            rawInteger = value;
        }

        public virtual object GetFieldValue(FieldInfo field)
        {
            // For a value type, the field is read from the boxed copy that BoxedValue returns.
            return field.GetValue(BoxedValue());
        }

        public virtual void SetFieldValue(FieldInfo field, object value)
        {
            // A boxed struct is changed in its box, which is then stored back.
            object target = BoxedValue();
            field.SetValue(target, value);
            // Types that keep the base SetObject throw InvalidOperationException at this step,
            // after the box has already been changed.
            SetObject(target);
        }

        /// <summary>
        /// Each default below throws, so a subtype supports only the conversions it overrides.
        /// </summary>
        public virtual NumericBase ToStackValue() { throw new InvalidOperationException(); }
        public virtual object BoxedValue() { throw new InvalidOperationException(); }
        public virtual IValue Clone() { throw new InvalidOperationException(); }
        public virtual void SetObject(object value) { throw new InvalidOperationException(); }
        public virtual Type GetValueType() { throw new InvalidOperationException(); }
        public virtual object ToObject() { throw new InvalidOperationException(); }
        public virtual void SetValue(object value) { throw new InvalidOperationException(); }
        public virtual object GetValue() { throw new InvalidOperationException(); }
        public virtual Type GetFieldType() { throw new InvalidOperationException(); }
        public virtual bool ToBoolean() { throw new InvalidOperationException(); }
        public virtual char ToChar() { throw new InvalidOperationException(); }
        public virtual sbyte ToSByte() { throw new InvalidOperationException(); }
        public virtual byte ToByte() { throw new InvalidOperationException(); }
        public virtual short ToInt16() { throw new InvalidOperationException(); }
        public virtual ushort ToUInt16() { throw new InvalidOperationException(); }
        public virtual int ToInt32() { throw new InvalidOperationException(); }
        public virtual uint ToUInt32() { throw new InvalidOperationException(); }
        public virtual long ToInt64() { throw new InvalidOperationException(); }
        public virtual ulong ToUInt64() { throw new InvalidOperationException(); }
        public virtual float ToSingle() { throw new InvalidOperationException(); }
        public virtual double ToDouble() { throw new InvalidOperationException(); }
        public virtual nint ToIntPtr() { throw new InvalidOperationException(); }
        public virtual nuint ToUIntPtr() { throw new InvalidOperationException(); }
    }

    /// <summary>
    /// A value in the numeric form that the stack holds, so it goes on the stack as itself.
    /// </summary>
    private abstract class NumericBase : IValue
    {
        public override NumericBase ToStackValue()
        {
            // Returns the same instance, so values of this type are shared and not copied when
            // pushed.
            return this;
        }
    }

    /// <summary>
    /// A value that always counts as true.
    /// </summary>
    private abstract class AlwaysTrueValue : IValue
    {
        public override bool ToBoolean()
        {
            return true;
        }
    }

    private abstract class IEntryList
    {
        /// <summary>
        /// In ValueStack this returns the current item count.
        /// </summary>
        public abstract int GetIndex();

        /// <summary>
        /// In ValueStack this sets the target count; TruncateToCount must then be called to trim
        /// the list.
        /// </summary>
        public abstract void SetIndex(int value);
    }

    private sealed class CacheEntry
    {
        private int highValue;

        public int GetHighValue()
        {
            return highValue;
        }
    }

    private sealed class LongValue : NumericBase
    {
        private long longValue;

        public LongValue(long value)
        {
            longValue = value;
        }

        public override long ToInt64()
        {
            return longValue;
        }

        public override ulong ToUInt64()
        {
            // The bits are reinterpreted, so -1 becomes ulong.MaxValue.
            return (ulong)longValue;
        }

        public static IValue Add(IValue left, IValue right)
        {
            return new LongValue(left.ToInt64() + right.ToInt64());
        }

        public static IValue Multiply(IValue left, IValue right)
        {
            return new LongValue(left.ToInt64() * right.ToInt64());
        }

        public static IValue Divide(IValue left, IValue right)
        {
            // A zero divisor throws DivideByZeroException, and long.MinValue / -1 throws
            // OverflowException.
            return new LongValue(left.ToInt64() / right.ToInt64());
        }

        public static IValue Remainder(IValue left, IValue right)
        {
            return new LongValue(left.ToInt64() % right.ToInt64());
        }

        public static IValue BitwiseNand(IValue left, IValue right)
        {
            return new LongValue(~(left.ToInt64() & right.ToInt64()));
        }

        public static IValue ShiftLeft(IValue value, IValue shift)
        {
            // Only the low six bits of the shift count are used, so a shift of 65 moves by 1.
            return new LongValue(value.ToInt64() << (shift.ToInt32() & 63));
        }

        /// <summary>
        /// Like Int32Value.ShiftRight: unsigned when bit 4 of the shift's raw integer is set.
        /// </summary>
        public static IValue ShiftRight(IValue value, IValue shift)
        {
            if ((shift.GetRawInteger() & 4) != 0)
                return new LongValue((long)(value.ToUInt64() >> (shift.ToInt32() & 63)));
            return new LongValue(value.ToInt64() >> (shift.ToInt32() & 63));
        }

        /// <summary>
        /// Uses the result codes of DoubleValue.Compare: 1 for equal, 16 for less, 0 otherwise.
        /// </summary>
        public static IValue Compare(IValue left, IValue right)
        {
            long first = left.ToInt64();
            long second = right.ToInt64();
            // The result is an Int32Value even though both operands are 64-bit, since the codes
            // fit in an int.
            return new Int32Value(first == second ? 1 : first < second ? 16 : 0);
        }

        public static IValue Negate(IValue value)
        {
            // Negating long.MinValue wraps back to long.MinValue in the default unchecked context.
            return new LongValue(-value.ToInt64());
        }
    }
}
#pragma warning restore 1591
