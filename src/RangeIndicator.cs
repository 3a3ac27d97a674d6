/*
 * Declares a MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

public class RangeIndicator : MonoBehaviour
{
}
