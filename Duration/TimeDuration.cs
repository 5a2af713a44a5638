/*
 * Wraps a TimeSpan with a null flag as a SQL Server user-defined type. Parse, the TimeSpan setter
 * and the implicit conversion from TimeSpan create non-null values, while the default struct is
 * null. Write and Read use a fixed 9-byte form: a flag byte, then eight big-endian bytes of offset
 * ticks, so that byte comparison follows duration order.
 */
using System;
using System.IO;
using Microsoft.SqlServer.Server;
using System.Data.SqlTypes;

[Serializable]
[SqlUserDefinedType(Format.UserDefined, MaxByteSize = 9, IsFixedLength = true, IsByteOrdered=true)]
public struct TimeDuration : INullable, IBinarySerialize
{
	public override string ToString()
	{
		string str = "null";
		if (notNull)
		{
			str = timeSpan.ToString();
		}
		return str;
	}
	public bool IsNull { get  { return !notNull; } }

	public static TimeDuration Null
	{
		get
		{ return new  TimeDuration(); }
	}
	public static TimeDuration Parse(SqlString s)
	{
		TimeDuration u; 
		
		// A null input or the text "null" gives a null value.
		if (!s.IsNull && !(s.Value.ToLower().Equals("null")))
		{
			u =  new TimeDuration(); 
			u.notNull = true; 
			if( ! TimeSpan.TryParse(s.Value, out u.timeSpan ))
			{
				throw new ApplicationException("Impropertly formated TimeSpan");
			}

			return u; 
		}
		return Null;
	}
	///implicit casting methods
	
	public static implicit operator TimeDuration(TimeSpan timeSpan)
	{
		return new TimeDuration() { timeSpan = timeSpan, notNull = true };
	}
	
	/// <summary>
	/// A null value converts to the default zero TimeSpan, because timeSpan is never set for it.
	/// </summary>
	public static implicit operator TimeSpan (TimeDuration timeDuration)
	{
		return timeDuration.timeSpan;
		
	}
	
	
	public TimeSpan TimeSpan {
		get { return timeSpan; }
		set 
		{
			notNull = true;
			timeSpan = value; 
		}
	}
	bool notNull;	// Is TimeSpan Null
	TimeSpan timeSpan; // Memberize the value.

	public void Read (BinaryReader r)
	{
		byte b = r.ReadByte();
		notNull = b != 0;
		if(notNull)
		{
			long ticks = 0;
			ulong val = 0;
			for (int i = 7; i >= 0; i--)
			{
				ulong v = r.ReadByte();
				val += v << (i*8);
			} 
			// Undoes the offset from Write. A value with its top bit set came from non-negative
			// ticks, so 2^63 + 5 gives 5. Otherwise 2^63 - 2 plus long.MinValue gives -2.
			if(val > ulong.MaxValue/2)
			{
				ticks = (long)val-long.MaxValue-1;
			}
			else
			{
				ticks = (long)val;
				ticks += long.MinValue;
			}
			
			timeSpan = new TimeSpan(ticks);
		}
	}
	public void Write (BinaryWriter w)
	{
		if(notNull)
		{
			w.Write((byte)1);
			long ticks = timeSpan.Ticks;
			ulong val = 0;
			// Ticks are shifted into unsigned space so that negative spans encode below positive
			// ones. For example, 5 ticks becomes 2^63 + 5, and -2 ticks becomes 2^63 - 2.
			if(ticks>=0)
			{
				val = (ulong)ticks;
				val += ulong.MaxValue/2 + 1;
			}
			else
			{
				val = (ulong) (ticks - long.MinValue);
				
			}
			// The most significant byte is written first, which byte ordering needs.
			for (int i = 7; i >= 0; i--)
			{
				w.Write((byte)((val >> (i*8)) & 0xFF));
			} 
		}
		else
		//write 9 null bytes
		{
			// All-zero bytes sort below every non-null value, whose flag byte is 1.
			for( int i = 0; i <9; i++)
			{
				w.Write((byte)0);
			}
		}
	}
}
