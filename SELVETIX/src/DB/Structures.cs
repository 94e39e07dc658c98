/*
 * Defines three timestamped record types: an analog sample carrying a value and an error byte, and
 * two on/off state records. Each one renders itself as comma-separated, single-quoted fields. Each
 * one also orders by timestamp through IComparable, so collections of them sort chronologically
 * with the standard Sort methods. Comparing against an object of another type returns 0 instead of
 * throwing.
 */
using System;

namespace DB
{
    public class PenData : IComparable
    {
        public DateTime DT;
        public double Value;
        public byte Error;

        public PenData(DateTime DT, double Value, byte Error)
        {
            this.DT = DT;
            this.Value = Value;
            this.Error = Error;
        }

        public override string ToString()
        {
            // DT and Value are formatted with the current culture, so date and decimal separators
            // depend on the machine's locale.
            return "'" + DT + "','" + Value + "','" + Error + "'";
        }

        #region IComparable Members
        // Реализация интерфейса IComparable
        public int CompareTo(object rhs)
        {
            if (rhs is PenData)
            {
                PenData right = (PenData)rhs;
                // Only DT is compared, so two samples with the same time are equal even when Value
                // or Error differ.
                if (DT < right.DT) return -1;
                else if (DT > right.DT) return 1;
                else return 0;
            }
            // A null argument or one of another type fails the is-test and is reported as equal.
            return 0;
        }
        #endregion
    }


    public class SetData : IComparable
    {
        public DateTime DT;
        public bool State;


        public SetData(DateTime DT, bool State)
        {
            this.DT = DT;
            this.State = State;
        }

        public override string ToString()
        {
            // Convert.ToByte maps true to 1 and false to 0, so the state appears as '1' or '0'.
            return "'" + DT + "','" + Convert.ToByte(State) + "'";
        }

        #region IComparable Members
        // Реализация интерфейса IComparable
        public int CompareTo(object rhs)
        {
            if (rhs is SetData)
            {
                SetData right = (SetData)rhs;
                if (DT < right.DT) return -1;
                else if (DT > right.DT) return 1;
                else return 0;
            }
            return 0;
        }
        #endregion
    }

    public class ReleData : IComparable
    {
        public DateTime DT;
        public bool State;


        public ReleData(DateTime DT, bool State)
        {
            this.DT = DT;
            this.State = State;
        }


        public override string ToString()
        {
            return "'" + DT + "','" + Convert.ToByte(State) + "'";
        }

        #region IComparable Members
        // Реализация интерфейса IComparable
        public int CompareTo(object rhs)
        {
            if (rhs is ReleData)
            {
                ReleData right = (ReleData)rhs;
                if (DT < right.DT) return -1;
                else if (DT > right.DT) return 1;
                else return 0;
            }
            return 0;
        }
        #endregion
    }

} //namespace
