/*
 * Non-generic MonoBehaviour base exposing RefreshDefinitions for every definition manager.
 */
using UnityEngine;

public abstract class BaseDefinitionManager : MonoBehaviour
{
	public abstract void RefreshDefinitions();
}
