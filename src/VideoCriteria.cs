/*
 * Met when videoAvailable matches VideoInventory.HasVideos(); Call does nothing.
 */
using UnityEngine;

public class VideoCriteria : IJSONEntity, ICriteria {
	public bool videoAvailable = false;

	public void Call () {
		
	}
	
	public bool IsMet () {
		return videoAvailable == VideoInventory.HasVideos();
	}
	
	public void PopulateFromJSON( JSONWrapper json ) {
		json.Get( "videoAvailable", ref videoAvailable );
	}
}
