/*
 * A Collectable subtype that adds nothing and inherits all its behaviour unchanged.
 */
using UnityEngine;

public class Crystal : Collectable
{

}
