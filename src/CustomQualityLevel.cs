/*
 * Wraps an integer rating in a struct that outside code obtains from four preset levels, since the
 * constructor is private. All equality and ordering operators compare only the rating, so LOW (5)
 * < MED (10) < HIGH (15) < VERY_HIGH (20). A default-constructed level has rating 0 and sorts
 * below LOW.
 */
using UnityEngine;

public struct CustomQualityLevel 
{
	public static CustomQualityLevel LOW = new CustomQualityLevel(5);
	public static CustomQualityLevel MED = new CustomQualityLevel(10);
	public static CustomQualityLevel HIGH = new CustomQualityLevel(15);
	public static CustomQualityLevel VERY_HIGH = new CustomQualityLevel(20);

	private int rating;

	private CustomQualityLevel(int rating)
	{
		this.rating = rating;
	}

	/// <summary>
	/// Defers to ValueType equality, which compares the struct's fields; with rating as the only
	/// field, this agrees with ==.
	/// </summary>
	public override bool Equals(object obj) {
		return base.Equals (obj);
	}

	public override int GetHashCode() {
		return base.GetHashCode ();
	}

	public static bool operator ==(CustomQualityLevel a, CustomQualityLevel b)
	{
		return a.rating == b.rating;
	}
	
	public static bool operator !=(CustomQualityLevel a, CustomQualityLevel b)
	{
		return a.rating != b.rating;
	}

	public static bool operator >(CustomQualityLevel a, CustomQualityLevel b)
	{
		return a.rating > b.rating;
	}
	
	public static bool operator >=(CustomQualityLevel a, CustomQualityLevel b)
	{
		return a.rating >= b.rating;
	}
	
	public static bool operator <(CustomQualityLevel a, CustomQualityLevel b)
	{
		return a.rating < b.rating;
	}
	
	public static bool operator <=(CustomQualityLevel a, CustomQualityLevel b)
	{
		return a.rating <= b.rating;
	}
}
