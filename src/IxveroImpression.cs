/*
 * Tracks its definition once a matching one is found, then destroys itself.
 */
using UnityEngine;

public class IxveroImpression : IxveRoBehaviour {
	protected override void OnGotValidDefinition ()
	{
		base.OnGotValidDefinition ();
		Ixvero.Track(definition);
		Destroy(this);
	}
}
