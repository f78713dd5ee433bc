/*
 * Shows only a moving window of a table's child objects as its scroll bar moves. Start subscribes
 * OnChangeScrollBar to the bar and disables the component, so Update never runs but the scroll
 * callback still fires. Each callback refills the child cache if its size no longer matches the
 * limit, turns the scroll value into an index, and activates ShowObject children around it while
 * hiding the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragTableObjManager : MonoBehaviour {

	[Header("要操作的Table")]
	public UITable ContainTable;

	[Header("接收捲動訊息的ScrollBar")]
	public UIScrollBar ContainDragPanelScrollBar;

	public int ControlLimit;
	private Transform m_transTable;

	public int ShowObject = 1;
	private List<Transform> m_arrCacheTrans = new List<Transform>();
	private int m_nLastIndex = -1;
	
	void Start () 
	{
		if( null != ContainTable )
		{
			m_transTable = ContainTable.transform;
		}

		ContainDragPanelScrollBar.onChange += new UIScrollBar.OnScrollBarChange(OnChangeScrollBar);
		enabled = false;
	}
	
	void Update () 
	{
	
	}

	public void SetControlLimit( int limit )
	{
		ControlLimit = limit;
	}

	void OnChangeScrollBar( UIScrollBar scroll )
	{
		// A limit of zero or less means every child of the table is cached.
		int nControlLimit = ControlLimit > 0 ? ControlLimit : m_transTable.childCount;
		if( null != ContainTable && m_arrCacheTrans.Count != nControlLimit )
		{
			m_arrCacheTrans.Clear();
			foreach(Transform tranObj in m_transTable)
			{
				if( nControlLimit > 0 )
				{
					m_arrCacheTrans.Add(tranObj);
					nControlLimit -= 1;
				}
				else
				{
					break;
				}
			}
		}

		// Example: 10 cached children, ShowObject 3, scrollValue 0.5 gives index 5, iHalf 1, iMin
		// min(7, 4) = 4, iMax 7, so children 4 to 6 stay active.
		int nScrollIndex = Mathf.RoundToInt( scroll.scrollValue * m_arrCacheTrans.Count );
		// m_nLastIndex starts at -1, so the first callback always applies a window.
		if( nScrollIndex != m_nLastIndex )
		{
			m_nLastIndex = nScrollIndex;
			int iHalf = Mathf.CeilToInt(0.5f * (ShowObject-1));
			int iMin = Mathf.Min( m_arrCacheTrans.Count - ShowObject , Mathf.Max( 0, nScrollIndex - iHalf ) );
			int iMax = iMin + ShowObject;

			for( int i = 0 ; i < m_arrCacheTrans.Count ; i++ )
			{
				m_arrCacheTrans[i].gameObject.SetActive( i >= iMin && i < iMax );
			}
		}
	}
}
