using System;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Utility
{
    /// <summary>
    /// A date wrapper that compares and does arithmetic by raw ticks only.
    /// </summary>
    public class CustomDateTime : IComparable
    {
        private DateTime _base;
        
        public CustomDateTime(long ticks)
        {
            _base = new DateTime(ticks);
        }

        public CustomDateTime(DateTime dt)
        {
            _base = dt;
        }

        public CustomDateTime(int y, int m, int d)
        {
            _base = new DateTime(y, m, d);
        }

        /// <summary>
        /// A new instance is returned on each read.
        /// </summary>
        public static CustomDateTime MinValue
        {
            get { return new CustomDateTime(1, 1, 1); }
        }

        public long Ticks
        {
            get { return _base.Ticks; }
        }

        /// <summary>
        /// Compares this instance to a specified object and returns an integer that indicates whether the value of this
        /// instance is less than, equal to, or greater than the value of the specified object.
        /// </summary>
        /// <param name="obj">An object to compare</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has these meanings: 
        /// Value              -- Description
        /// Less than zero     -- This instance is earlier in time than value.
        /// Zero               -- This instance is the same as value
        /// Greater than zero  -- This instance is later in time than value
        /// </returns>
        /// <exception cref="ArgumentException">obj is not a CustomDateTime</exception>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // Null sorts before every instance.
                return 1;
            }

            CustomDateTime other = obj as CustomDateTime;
            if (other != null)
            {
                if (Ticks > other.Ticks)
                {
                    return 1;
                }
                if (Ticks < other.Ticks)
                {
                    return -1;
                }
                return 0;
            }
            else
            {
                throw new ArgumentException("Object is not a CustomDateTime");
            }
        }

        /// <summary>
        /// Is DateTime euqal
        /// </summary>
        public override bool Equals(object obj)
        {
            // Comparing with an object that is not a CustomDateTime throws here instead of
            // returning false.
            return CompareTo(obj) == 0;
        }

        public override string ToString()
        {
            return _base.ToString();
        }


        public override int GetHashCode()
        {
            // The hash comes from the formatted string, which can drop sub-second ticks, so equal
            // values still hash the same.
            return ToString().GetHashCode();
        }

        public static CustomDateTime operator +(CustomDateTime dt, CustomTimeSpan ts)
        {
            return new CustomDateTime(dt.Ticks + ts.Ticks);
        }

        public static CustomDateTime operator -(CustomDateTime dt, CustomTimeSpan ts)
        {
            return new CustomDateTime(dt.Ticks - ts.Ticks);
        }

        public static CustomTimeSpan operator -(CustomDateTime dt1, CustomDateTime dt2)
        {
            // The result is negative when dt1 is earlier than dt2.
            return CustomTimeSpan.FromTicks(dt1.Ticks - dt2.Ticks);
        }

        /// <summary>
        /// if dt1 is after dt2 return true
        /// </summary>
        public static bool operator >(CustomDateTime dt1, CustomDateTime dt2)
        {
            // Both operands must be non-null; unlike == and !=, these operators do not check for
            // null.
            return dt1.Ticks > dt2.Ticks;
        }

        /// <summary>
        /// if dt1 is before dt2 return true
        /// </summary>
        public static bool operator <(CustomDateTime dt1, CustomDateTime dt2)
        {
            return dt1.Ticks < dt2.Ticks;
        }

        public static bool operator ==(CustomDateTime dt1, CustomDateTime dt2)
        {
            // Handles two nulls; the casts to object below keep these operators from calling
            // themselves.
            if (ReferenceEquals(dt1, dt2))
            {
                return true;
            }

            if ((object)dt1 == null || (object)dt2 == null)
            {
                return false;
            }

            return dt1.Ticks == dt2.Ticks;
        }

        public static bool operator !=(CustomDateTime dt1, CustomDateTime dt2)
        {
            if (ReferenceEquals(dt1, dt2))
            {
                return false;
            }

            if ((object)dt1 == null || (object)dt2 == null)
            {
                return true;
            }

            return dt1.Ticks != dt2.Ticks;
        }
    }
}
