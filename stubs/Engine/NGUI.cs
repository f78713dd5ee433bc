// NGUI replacement (the UI library is not here): the members the game's scripts call, and no more.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public Color color = new Color(1f, 1f, 1f, 1f);
}

public class UITable : MonoBehaviour
{
}

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);
	public OnScrollBarChange onChange;
	float mScroll;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			if (mScroll == value)
				return;
			mScroll = value;
			if (onChange != null)
				onChange(this);
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);
	public OnStateChange onStateChange;
	bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value)
				return;
			mChecked = value;
			if (onStateChange != null)
				onStateChange(value);
		}
	}
}

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
	}

	public class MouseOrTouch
	{
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	// The touch whose event is being sent; NGUI sets it for the time of the event.
	public static MouseOrTouch currentTouch;
}
