/*
 * Wraps a string id that is read from and written to JSON under the $id key. == and != compare the
 * wrapped strings, while Equals and GetHashCode stay reference-based, so two MongoIDs can be ==
 * yet not Equals.
 */
using System;

[Serializable]
public class MongoID : IJSONEncodable
{
    public string _id;
    
	public MongoID ()
	{
	}

	public MongoID (string _id)
	{
		this._id = _id;
	}

    public override string ToString()
    {
        return _id;   
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    
    public void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("$id", ref _id);
    }
    
    public string ConvertToJSON()
    {
        return "{\"$id\":\"" + _id + "\"}";
    }
    
    public static bool operator ==(MongoID a, MongoID b)
    {
        if(object.ReferenceEquals(a,b))
        {
            return true;
        }
        
        // Casting to object makes these null checks use reference comparison instead of calling
        // this operator recursively.
        if((object)a == null || (object)b == null)
        {
            return false;
        }
        
        return a._id == b._id;
    }
    
    public static bool operator !=(MongoID a, MongoID b)
    {
        return ! (a == b);
    }
}
