/*
 * Exposes controller availability and key presses as static C# events. The static field
 * initializer runs initialPlugin the first time the class is used, so the native link through
 * ComWirePlugin starts on first access, except in the editor.
 */
using UnityEngine;

public class HanderJoystickPlugin  {
	private static bool m_isInitialed = initialPlugin();

	public delegate void EventType_Bool(bool b);
    /// <summary>
    /// Raised with true each time a key arrives. No code in this class raises it with false.
    /// </summary>
    static public event EventType_Bool onJoystickEnable; //有没有手柄可用
    public delegate void EventType_Int(int i);
    static public event EventType_Int onJoystickEvent; //手柄的输入


	static bool initialPlugin(){
		if( !Application.isEditor ){//不是在编辑器里面
			ComWirePlugin.Init();
		}
		return true;
	}

    static void OnJoystickEnable()//有手柄可用
    {
        if (onJoystickEnable != null)
        {
            onJoystickEnable(true);
        }
    }
    static private void OnJoystickDisable()//没手柄可用
    {
        if (onJoystickEnable != null)
        {
            onJoystickEnable(false);
        }
    }

    //接收from ComWirePlugin
	static public void OnAndroidJoystickEvent(int iKeyCmd){
		OnJoystickEnable();
		OnJoystickEvent(iKeyCmd);
	}
	//接收from ComWirePlugin
	static void OnJoystickEvent(int iKeyCmd)
    {
        if (onJoystickEvent != null)
        {
            onJoystickEvent(iKeyCmd);
        }
    }

}
