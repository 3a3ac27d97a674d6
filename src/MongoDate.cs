/*
 * Represents a time as whole seconds since the Unix epoch plus a microsecond field, stored in JSON
 * under the sec and usec keys. The DateTime conversions, comparisons, + and - and the formatting
 * methods use sec only. usec is carried only by PopulateFromJSON, ConvertToJSON and AddSeconds.
 */
using UnityEngine;
using System;

[Serializable]
public class MongoDate : IJSONEncodable {

	public MongoDate()
	{
	}
	public MongoDate(int sec)
	{
		this.sec = sec;
	}

	[JSONAttribute]
	public int sec
	{get; private set;}

	[JSONAttribute]
	public int usec
	{get; private set;}

public void PopulateFromJSON(JSONWrapper json)
{
		sec = json.GetInt("sec", sec);
		// A missing key keeps the current value, and a negative value is clamped to 0.
		if(sec < 0)
		{
			sec = 0;
		}
		usec = json.GetInt("usec", usec);
	}

	public string GetLocalTime()
	{
		// The converted DateTime has unspecified kind, which ToLocalTime treats as UTC before
		// shifting to local time.
		DateTime dt = this;
		return dt.ToLocalTime() .ToString("HH:mm");
	}

	public string GetLocalNiceTime()
	{
		DateTime dt = this;
		return dt.ToLocalTime() .ToString("dddd d MMMM HH:mm");
	}

	public string Pretty()
	{
		return ((DateTime)this).ToString();
	}

    public override string ToString()
    {
        return string.Format("[MongoDate sec:{0}]", sec);
    }

	#region IJSONEncodable implementation

	public string ConvertToJSON ()
	{
		return "{\"sec\":" + sec + ",\"usec\":" + usec + "}";
	}

    public MongoDate AddSeconds(float b)
    {
        // Rounds to the nearest int with ties going to even, so 2.5 becomes 2 and 3.5 becomes 4.
        return AddSeconds(Mathf.RoundToInt(b));
    }

    public MongoDate AddSeconds(double b)
    {
        return AddSeconds((float)b);
    }

    public MongoDate AddSeconds(int b)
    {
        // Returns a new instance and leaves this one unchanged.
        return new MongoDate { sec = sec + b, usec = usec};
    }
	#endregion

	[Obsolete("Double check you need Now rather than NowUTC")]
    public static MongoDate Now
    {
        get
        {
            DateTime epoch = new DateTime(1970, 1, 1);

            // Uses local wall-clock time, so the result differs from NowUTC by the local UTC
            // offset.
            return new MongoDate { sec = (int)(DateTime.Now - epoch).TotalSeconds };
        }
    }

    public static MongoDate NowUTC
    {
		get{
			DateTime epoch = new DateTime(1970, 1, 1);
			
			return new MongoDate { sec = (int)(DateTime.UtcNow - epoch).TotalSeconds };
		}
	}


	public static bool operator >(MongoDate a, MongoDate b)
	{
		// Returns false when either side is null.
		if(a == null || b == null)
		{
			return false;
		}
		
		return a.sec > b.sec;
	}
	
	public static bool operator >=(MongoDate a, MongoDate b)
	{
		// The same object, including two nulls, counts as >=.
		if(object.ReferenceEquals(a,b))
		{
			return true;
		}
		
		if(a == null || b == null) 
		{ 
			return false;
		}
		
		return a.sec >= b.sec;
	}
	
	public static bool operator <(MongoDate a, MongoDate b)
	{
		// < and <= are negations of >= and >, so when exactly one side is null, both < and <=
		// return true.
		return !(a >= b);
	}

	public static bool operator <=(MongoDate a, MongoDate b)
	{
		return !(a > b);
	}
	
	public static MongoDate operator -(MongoDate a, MongoDate b)
	{
		// Only seconds are combined, and the result's usec is 0.
		return new MongoDate { sec = a.sec - b.sec };
	}

	public static MongoDate operator +(MongoDate a, MongoDate b)
	{
		return new MongoDate { sec = a.sec + b.sec };
	}
	
	public static implicit operator DateTime(MongoDate mongoDate)
	{
		DateTime d = new DateTime(1970,1,1);
		// For example, sec 90 gives 00:01:30 on the epoch day.
		d = d.AddSeconds(mongoDate.sec);
		
		return d;
	}
	
	public static implicit operator MongoDate(DateTime dateTime)
	{
		// TotalSeconds is truncated toward zero, and the DateTime's Kind is ignored, so a local
		// time is stored as though it were UTC.
		return new MongoDate { sec = (int)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds };
	}
}
