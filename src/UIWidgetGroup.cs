/*
 * Groups a set of widgets under one component, keeping their original colors and a lookup from
 * widget name to widget. The group can be tinted as a whole, and single widgets can be recolored
 * or shown by name.
 */
using UnityEngine;
using System;
using System.Collections;
using VellaDex;

public class UIWidgetGroup : MonoBehaviour {

	public UIWidget[] widgets;
	private Color[] org_color;

	private bool bStart;
	private Hashtable ht_widget = new Hashtable();

	void Awake()
	{
		SetWidget();
	}

	void OnDestroy()
	{
		for(int i=0; i<widgets.Length; i++ ) widgets[i] = null;
	}

	private void SetWidget()
	{
		// bStart makes repeated calls do nothing once widgets are recorded, as when Get calls this
		// after AddComponent has already run Awake.
		if(bStart) return;

		if(widgets==null || widgets.Length==0)
		{			
			widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
		}
		
		if(widgets!=null && widgets.Length > 0)
		{
			org_color = new Color[widgets.Length];
			for(int i=0; i<widgets.Length; i++)
			{
				org_color[i] = widgets[i].color;

				// Widgets sharing a name keep only the last one in the lookup.
				ht_widget[widgets[i].name] = widgets[i];
			}
			bStart = true;
		}
		else
		{
			Destroy(this);
		}
	}

	public void SetColor(Color color)
	{
		for(int i=0; i<widgets.Length; i++)
		{
			// The tint multiplies the recorded original color, so repeated calls replace rather
			// than compound. Example: original white times gray gives gray.
			widgets[i].color = org_color[i]*color;
		}
	}

	public void SetColor(string widget_name, Color color)
	{
		try
		{
			((UIWidget)ht_widget[widget_name]).color = color;
		}catch( NullReferenceException err)
		{
			Debug.LogWarning("UIWidgetGroup SetColor Warning - can't find "+widget_name+
			                 ", innerException = "+err.InnerException);
		}
	}

	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
	}

	public void SetActive(string widget_name, bool active)
	{
		if(ht_widget.ContainsKey(widget_name))
		{
			((UIWidget)ht_widget[widget_name]).gameObject.SetActive( active );
		}
		else
		{
			Debug.LogWarning("UIWidgetGroup SetActive Warning - can't find "+widget_name);
		}
	}

	public T GetWidget<T>( string widget_name )
	{
		return (T)ht_widget[widget_name];
	}

	/// <summary>
	/// Returns the existing group on the object, or adds one.
	/// </summary>
	public static UIWidgetGroup Get(GameObject go)
	{
		UIWidgetGroup group = go.GetComponent<UIWidgetGroup>();
		
		if(group == null) group = go.AddComponent<UIWidgetGroup>();
		
		group.SetWidget();
		
		return group;
	}
}
