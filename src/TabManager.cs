/*
 * Makes the tabs in its list act as one group: a press on any tab enables that tab and disables
 * every other one. Input handlers are attached while the manager is enabled and removed when it is
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabManager : MonoBehaviour
{
	public List<TabItem> tabs;

	private TabItem selectedTab;

	void OnEnable()
	{
		tabs.ForEach(obj => obj.inputElement.inputAction += HandleinputAction);
	}

	void OnDisable()
	{
		tabs.ForEach(obj => obj.inputElement.inputAction -= HandleinputAction);
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
        // While the hint arrow points at an input, presses on any other element are ignored.
        if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
        {
            return;
        }
		if (action == InputElement.InputAction.DOWN)
		{
			// If no tab owns the element, Find returns null and every tab ends up disabled.
			SelectTab(tabs.Find(obj => obj.inputElement == element));
		}
	}

	protected virtual void SelectTab(TabItem tabItem)
	{
		selectedTab = tabItem;

		tabs.ForEach(delegate(TabItem obj)
		{
			if(obj == selectedTab)
			{
				obj.Enable();
			}
			else
			{
				obj.Disable();
			}
		});
	}

}
