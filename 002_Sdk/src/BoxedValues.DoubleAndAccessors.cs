using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class BoxedValues
{
    private sealed partial class DoubleValue : NumericBase
    {
        /// <summary>
        /// Converts the double to a 64-bit integer LongValue. Bit 4 of the operand's raw integer
        /// selects unsigned range handling. Bit 2 of the result's raw integer marks a value outside
        /// the target range, so the result's flags are only ever 0 or 2.
        /// </summary>
        public static IValue Truncate(IValue value)
        {
            double number = value.ToDouble();
            ulong result = (ulong)(long)number;
            int flags = 0;
            // The unsigned marker is read from the incoming value, not from the result.
            if ((value.GetRawInteger() & 4) != 0)
            {
                // The unsigned range is the open interval (-1, 2^64), so -1.0 and 2^64 are both
                // flagged.
                if (!(number > -1d && number < 1.8446744073709552e+19))
                    flags |= 2;
                // Values at or above 2^63 do not fit a long, so 2^63 is subtracted before the cast
                // and added back as an unsigned offset. For example, 1e19 becomes
                // 776627963145224192 + 9223372036854775808 = 10000000000000000000.
                if (number >= 9.223372036854776e+18)
                    result = (ulong)(long)(number - 9.223372036854776e+18) + 9223372036854775808ul;
            }
            else if (!(number > -9.223372036854778e+18 && number < 9.223372036854776e+18))
            {
                flags |= 2;
            }
            IValue truncated = new LongValue((long)result);
            truncated.SetRawInteger(flags);
            return truncated;
        }

        public static IValue Copy(IValue value)
        {
            return new DoubleValue(value.ToDouble());
        }

        public override char ToChar()
        {
            // Going through ushort keeps the low 16 bits as the UTF-16 code unit.
            return (char)(ushort)doubleValue;
        }

        public override short ToInt16()
        {
            return (short)doubleValue;
        }

        public override double ToDouble()
        {
            return doubleValue;
        }

        public override uint ToUInt32()
        {
            return (uint)doubleValue;
        }

        public override long ToInt64()
        {
            return (long)doubleValue;
        }

        /// <summary>
        /// In a 32-bit process the value is narrowed to uint before widening, so the pointer never
        /// holds more than 32 bits.
        /// </summary>
        public override nuint ToUIntPtr()
        {
            ulong result;
            if (IntPtr.Size == 4)
                result = (uint)doubleValue;
            else
                result = (ulong)doubleValue;
            return new UIntPtr(result);
        }

        public override void SetValue(object value)
        {
            // Unboxing needs a boxed double exactly; a boxed int or float raises
            // InvalidCastException.
            doubleValue = (double)value;
        }

        public static IValue Divide(IValue left, IValue right)
        {
            return new DoubleValue(left.ToDouble() / right.ToDouble());
        }

        public override bool ToBoolean()
        {
            // Zero of either sign gives false, and any other value gives true.
            return Convert.ToBoolean(doubleValue);
        }

        public override object ToObject()
        {
            return doubleValue;
        }

        public override int ToInt32()
        {
            return (int)doubleValue;
        }

        public override ulong ToUInt64()
        {
            return (ulong)doubleValue;
        }

        public override IValue Clone()
        {
            return new DoubleValue(doubleValue);
        }

        public override float ToSingle()
        {
            return (float)doubleValue;
        }

        /// <summary>
        /// The same 64 bits are read as signed unless bit 4 of the raw integer is set. For example,
        /// bits 0xFFFFFFFFFFFFFFFF give -1.0 when signed and 1.8446744073709552e19 when unsigned.
        /// </summary>
        public static IValue FromInteger(IValue value)
        {
            ulong bits = value.ToUInt64();
            double number;
            if ((value.GetRawInteger() & 4) == 0)
                number = (long)bits;
            else
                number = bits;
            return new DoubleValue(number);
        }

        public static IValue Multiply(IValue left, IValue right)
        {
            return new DoubleValue(left.ToDouble() * right.ToDouble());
        }

        public override byte ToByte()
        {
            return (byte)doubleValue;
        }

        public static IValue Add(IValue left, IValue right)
        {
            return new DoubleValue(left.ToDouble() + right.ToDouble());
        }

        public override nint ToIntPtr()
        {
            long result;
            if (IntPtr.Size == 4)
                result = (int)doubleValue;
            else
                result = (long)doubleValue;
            return new IntPtr(result);
        }

        /// <summary>
        /// Encodes the ordering as an Int32Value: 1 for equal, 16 for left less than right, and 0
        /// otherwise. The last case also covers greater-than and any NaN operand, because both the
        /// equality and less-than tests fail when either value is NaN.
        /// </summary>
        public static IValue Compare(IValue left, IValue right)
        {
            double first = left.ToDouble();
            double second = right.ToDouble();
            int flags;
            if (first == second)
                flags = 1;
            else if (first < second)
                flags = 16;
            else
                flags = 0;
            return new Int32Value(flags);
        }
    }

    private sealed partial class PointerAccessor : AlwaysTrueValue
    {
        /// <summary>
        /// Decides how ToObject and SetValue lay out data at the address.
        /// </summary>
        private Type valueType;
        /// <summary>
        /// An unmanaged location that this accessor reads and writes directly and does not free.
        /// </summary>
        private nint address;

        public PointerAccessor(nint address, Type valueType)
        {
            this.address = address;
            this.valueType = valueType;
        }

        /// <summary>
        /// Value types are marshaled as a whole structure from the address. Other types are
        /// dispatched on their TypeCode, and unsupported codes throw ArgumentException.
        /// </summary>
        public override object ToObject()
        {
            if (valueType.IsValueType)
                return Marshal.PtrToStructure(address, valueType);
            switch (Type.GetTypeCode(valueType))
            {
                case TypeCode.Char:
                    return (char)(ushort)Marshal.ReadInt16(address);
                case TypeCode.SByte:
                    return (sbyte)Marshal.ReadByte(address);
                case TypeCode.Byte:
                    return Marshal.ReadByte(address);
                case TypeCode.Int16:
                    return Marshal.ReadInt16(address);
                case TypeCode.UInt16:
                    return (ushort)Marshal.ReadInt16(address);
                case TypeCode.Int32:
                    return Marshal.ReadInt32(address);
                case TypeCode.UInt32:
                    return (uint)Marshal.ReadInt32(address);
                case TypeCode.Int64:
                    return Marshal.ReadInt64(address);
                case TypeCode.UInt64:
                    return (ulong)Marshal.ReadInt64(address);
                case TypeCode.Single:
                    // The raw 32 bits are reinterpreted as an IEEE single, not converted
                    // numerically.
                    return BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(address)), 0);
                case TypeCode.Double:
                    return BitConverter.ToDouble(BitConverter.GetBytes(Marshal.ReadInt64(address)), 0);
                default:
                    throw new ArgumentException();
            }
        }

        public override int ToInt32()
        {
            // The typed getters ignore valueType and read exactly the width of their own return
            // type.
            return Marshal.ReadInt32(address);
        }

        public override ulong ToUInt64()
        {
            return (ulong)Marshal.ReadInt64(address);
        }

        public override byte ToByte()
        {
            return Marshal.ReadByte(address);
        }

        public override char ToChar()
        {
            return (char)Marshal.ReadInt16(address);
        }

        /// <summary>
        /// On a 32-bit process only 4 bytes are read and zero-extended through uint. Otherwise 8
        /// bytes are read.
        /// </summary>
        public override nuint ToUIntPtr()
        {
            long result;
            if (IntPtr.Size != 4)
                result = Marshal.ReadInt64(address);
            else
                result = (uint)Marshal.ReadInt32(address);
            return new UIntPtr((ulong)result);
        }

        public override short ToInt16()
        {
            return Marshal.ReadInt16(address);
        }

        public override double ToDouble()
        {
            return BitConverter.ToDouble(BitConverter.GetBytes(Marshal.ReadInt64(address)), 0);
        }

        public override ushort ToUInt16()
        {
            return (ushort)Marshal.ReadInt16(address);
        }

        public override uint ToUInt32()
        {
            return (uint)Marshal.ReadInt32(address);
        }

        public override long ToInt64()
        {
            return Marshal.ReadInt64(address);
        }

        /// <summary>
        /// Null is rejected before any write. Value types are written as a structure; other values
        /// are dispatched on the runtime type of the argument, not on valueType.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value == null)
                throw new ArgumentException();
            if (valueType.IsValueType)
            {
                // Passing false means any old contents at the address are not released before the
                // new structure is written.
                Marshal.StructureToPtr(value, address, false);
                return;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Char:
                    Marshal.WriteInt16(address, Convert.ToChar(value));
                    return;
                case TypeCode.SByte:
                    Marshal.WriteByte(address, (byte)Convert.ToSByte(value));
                    return;
                case TypeCode.Byte:
                    Marshal.WriteByte(address, Convert.ToByte(value));
                    return;
                case TypeCode.Int16:
                    Marshal.WriteInt16(address, Convert.ToInt16(value));
                    return;
                case TypeCode.UInt16:
                    Marshal.WriteInt16(address, (short)Convert.ToUInt16(value));
                    return;
                case TypeCode.Int32:
                    Marshal.WriteInt32(address, Convert.ToInt32(value));
                    return;
                case TypeCode.UInt32:
                    // Unsigned values are stored through the signed writer of the same width, so
                    // the bit pattern is kept unchanged.
                    Marshal.WriteInt32(address, (int)Convert.ToUInt32(value));
                    return;
                case TypeCode.Int64:
                    Marshal.WriteInt64(address, Convert.ToInt64(value));
                    return;
                case TypeCode.UInt64:
                    Marshal.WriteInt64(address, (long)Convert.ToUInt64(value));
                    return;
                case TypeCode.Single:
                    // Stores the IEEE bit pattern of the float rather than a numeric conversion.
                    Marshal.WriteInt32(address, BitConverter.ToInt32(BitConverter.GetBytes(Convert.ToSingle(value)), 0));
                    return;
                case TypeCode.Double:
                    Marshal.WriteInt64(address, BitConverter.ToInt64(BitConverter.GetBytes(Convert.ToDouble(value)), 0));
                    return;
                default:
                    throw new ArgumentException();
            }
        }

        public override IValue Clone()
        {
            // The clone shares the same address, so writes through either accessor are visible to
            // both.
            return new PointerAccessor(address, valueType);
        }

        public override sbyte ToSByte()
        {
            return (sbyte)Marshal.ReadByte(address);
        }

        public override float ToSingle()
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(address)), 0);
        }

        public override nint ToIntPtr()
        {
            // Unlike ToUIntPtr, the 32-bit read here is sign-extended into the long.
            long result;
            if (IntPtr.Size == 4)
                result = Marshal.ReadInt32(address);
            else
                result = Marshal.ReadInt64(address);
            return new IntPtr(result);
        }
    }

    /// <summary>
    /// A view of one field on a target boxed value; reads and writes go through the target's
    /// SetFieldValue and GetFieldValue.
    /// </summary>
    private sealed class FieldAccessor : AlwaysTrueValue
    {
        private IValue target;
        private FieldInfo field;

        public override void SetValue(object value)
        {
            target.SetFieldValue(field, value);
        }

        public override object GetValue()
        {
            return target.GetFieldValue(field);
        }

        public override IValue Clone()
        {
            // The clone refers to the same target object and field, not to a copy of the target.
            return new FieldAccessor(field, target);
        }

        public override Type GetFieldType()
        {
            // Reports the field's declared type from reflection, whatever value is currently
            // stored.
            return field.FieldType;
        }

        public FieldAccessor(FieldInfo field, IValue target)
        {
            this.field = field;
            this.target = target;
        }
    }

    private sealed partial class EntryList : IEntryList
    {
        /// <summary>
        /// Holds positions into entries. Popping removes only the position, and the entry itself
        /// stays in the list.
        /// </summary>
        private Stack<int> indexStack;
        private List<CacheEntry> entries;

        public int Depth()
        {
            return indexStack.Count;
        }

        public EntryList()
        {
            entries = new List<CacheEntry>();
            indexStack = new Stack<int>();
        }

        /// <summary>
        /// Peek and Pop throw InvalidOperationException when no index has been pushed.
        /// </summary>
        public CacheEntry Top()
        {
            return entries[indexStack.Peek()];
        }

        public CacheEntry Pop()
        {
            return entries[indexStack.Pop()];
        }

        /// <summary>
        /// Always returns 0, regardless of what SetIndex has pushed.
        /// </summary>
        public override int GetIndex()
        {
            return 0;
        }

        /// <summary>
        /// Pushes every index whose high value equals the argument, in ascending order, without
        /// clearing earlier pushes. For example, with high values [5, 3, 5], SetIndex(5) pushes 0
        /// then 2, so Top returns entries[2] and Depth grows by 2.
        /// </summary>
        public override void SetIndex(int value)
        {
            for (int index = 0; index < entries.Count; index++)
            {
                if (entries[index].GetHighValue() == value)
                    indexStack.Push(index);
            }
        }
    }
}
