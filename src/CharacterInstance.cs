/*
 * A plain holder class that carries a single Character reference.
 */
using UnityEngine;

public class CharacterInstance {

	public Character character;

}
