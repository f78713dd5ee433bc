/*
 * On a checkbox, raises the depth of every child widget (inactive ones included) by plus while
 * checked, and restores the recorded depths when unchecked. Without a checkbox the component
 * removes itself.
 */
using UnityEngine;

public class UIChangeWidgetDepth : MonoBehaviour {
	
	private int[] org;
	private UIWidget[] widgets;

	public int plus = 1;
	
	void Awake () {
		UICheckbox checkbox = gameObject.GetComponent<UICheckbox>();
		if(checkbox!=null)
		{
			// Removing first keeps the handler from being added twice.
			checkbox.onStateChange -= OnCheckBoxStateChange;
			checkbox.onStateChange += OnCheckBoxStateChange;	
			
			widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
			org = new int[widgets.Length];
			for(int i=0; i<widgets.Length; i++)
			{
				org[i] = widgets[i].depth;	
			}
		}
		else
		{
			GameObject.Destroy(this);	
		}
	}
	void OnDestroy()
	{
		if(widgets==null) return;
		for(int i=0; i<widgets.Length; i++) widgets[i] = null;
		widgets = null;
	}
	
	void OnCheckBoxStateChange( bool state)
	{
		if(state==true)
		{
			for(int i=0; i<widgets.Length; i++)
				widgets[i].depth = org[i] + plus;
		}
		else
		{
			for(int i=0; i<widgets.Length; i++)
				widgets[i].depth = org[i];
		}
	}
}
