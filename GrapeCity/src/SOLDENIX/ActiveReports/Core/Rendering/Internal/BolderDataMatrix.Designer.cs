namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;

    abstract class State
    {
        private readonly State previous;
        public abstract void appendTo(BinaryShiftBuilder bitsb, byte[] text);

        protected State(State previous)
        {
            this.previous = previous;
        }

        public State Previous
        {
            get
            {
                return previous;
            }
        }

        public State add(int newModeValue, int newModeBitLength)
        {
            return new SimpleState(this, newModeValue, newModeBitLength);
        }

        public State addBinaryShift(int start, int byteCount)
        {
            return new BinaryShiftState(this, start, byteCount);
        }

        public static State EMPTY = new SimpleState(null, 0, 0);

    }

    sealed class SimpleState : State
    {
        private readonly short mValue;
        private readonly short bitLength;

        public SimpleState(State previous, int _value, int bitLength) : base(previous){
        this.mValue = (short)_value;
        this.bitLength = (short)bitLength;
    }

    public override void appendTo(BinaryShiftBuilder bitsb, byte[] text)
    {
        bitsb.appendBits(mValue, bitLength);
    }

    public override String ToString()
    {
        int value = (mValue & ((1 << bitLength) - 1));
        value |= 1 << bitLength;
        return '<' + BinaryStringConverter.ToBinaryString(value | (1 << bitLength)).Substring(1) + '>';
    }
}
}
