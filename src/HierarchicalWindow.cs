/*
 * A Window that is shown by activating its GameObject and calling the Refresh hook, and hidden by
 * deactivating it.
 */
using UnityEngine;

public class HierarchicalWindow : Window
{
	private HierarchicalWindow currentChild;
	
	private string path;
	public virtual void Show ()
	{
		gameObject.SetActive(true);
		Refresh();
	}

	public virtual void Hide ()
	{
		gameObject.SetActive(false);
	}

	public virtual void Refresh ()
	{
	}
}
