/*
 * An immutable duration stored as 100-nanosecond ticks, 10,000 per millisecond. Its day, hour,
 * minute and second components come from integer division wrapped by modulo. Instances come only
 * from the static factories, since the constructor is private.
 */
using System;

namespace Belvevik.Kotr.Utility
{
    public class CustomTimeSpan
    {
    	// Define 1 ms in terms ticks
		const long _ticksInMillisecond = 1000 * 10; // 1 millisecond = 10,000 ticks

		public const  long MILLISECONDS_IN_DAY    = 1000 * 60 * 60 * 24;
		public const  long MILLISECONDS_IN_HOUR   = 1000 * 60 * 60;
		public const  long MILLISECONDS_IN_MINUTE = 1000 * 60;
		public const  long MILLISECONDS_IN_SECOND = 1000;

    	private CustomTimeSpan (long ticks)
		{
			_tickSpan = ticks;
		}
		
		long _tickSpan;

		public long Days
		{
			get
			{
				// For example, 90,061,000 ms gives 1 day, and the properties below give 1 hour, 1
				// minute and 1 second.
				return _tickSpan / _ticksInMillisecond / MILLISECONDS_IN_DAY;
			}
		}
		public long Hours
		{
			get
			{
				return _tickSpan / _ticksInMillisecond / MILLISECONDS_IN_HOUR % 24;
			}
		}
		public long Minutes
		{
			get
			{
				return _tickSpan / _ticksInMillisecond / MILLISECONDS_IN_MINUTE % 60;
			}
		}
		public long Seconds
		{
			get
			{
				return _tickSpan / _ticksInMillisecond / MILLISECONDS_IN_SECOND % 60;
			}
		}
		public long TotalMilliseconds
		{
			get
			{
				return _tickSpan / _ticksInMillisecond;
			}
		}
		public long Ticks
		{
			get
			{
				return _tickSpan;
			}
		}

		public override string ToString ( )
		{
			string s = "";
			// Days and hours appear only when positive, but minutes and seconds always do. So 61
			// seconds prints "1m 1s" and one hour prints "1h 0m 0s".
			if (Days > 0)
				s += Days + "d ";
			if (Hours > 0)
				s += Hours + "h ";

            s += Minutes + "m ";
			s += Seconds + "s";

			return s.TrimEnd( );
		}

		/*
		 * static creation
		 */

		public static CustomTimeSpan FromTicks (long ticks)
		{
			return new CustomTimeSpan(ticks);
		}

		public static CustomTimeSpan FromMilliseconds (long msecs)
		{
			return new CustomTimeSpan( msecs * _ticksInMillisecond );
		}

		public static CustomTimeSpan FromSeconds (long secs)
		{
			return FromMilliseconds( secs * CustomTimeSpan.MILLISECONDS_IN_SECOND );
		}
    }
}
