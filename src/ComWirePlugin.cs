/*
 * Sets up the native phone-to-controller link and relays its key input to the game. Init creates a
 * persistent, disabled GameObject carrying this component and then asks a Java class to start. Key
 * codes come back as text through onComWireOnKey and are forwarded to HanderJoystickPlugin.
 */
using UnityEngine;


//控制手机连接手柄的接口封装
public class ComWirePlugin : MonoBehaviour
{
    private static ComWirePlugin sComWire;

    static string nativeJavaClassName = "com.UnityComWirePlugin.UnityComWireWrapper";

    private void Init_Obj()
    {
        // Keeps the receiver alive across scene loads. Disabling the component stops Unity from
        // running Start and Update on it.
        DontDestroyOnLoad(this);
        this.enabled = false;
    }

    //初始化各种资源,只会被调用一次
    public static void Init()
    {
        // Stops a second call from creating another GameObject or calling the Java init again.
        if (sComWire)
            return;

        GameObject go = new GameObject("ComWirePlugin#");

        sComWire = go.AddComponent<ComWirePlugin>();
        sComWire.Init_Obj();
		_init ();
        Debug.Log("* ComWire init");
    }

    // Use this for initialization
    void Start()
    {

    }
    //每帧调用一次
    void Update()
    {

    }


    /// <summary>
    /// Takes a key code written as decimal text. int.Parse throws if the text is not a number, so
    /// nothing is forwarded in that case.
    /// </summary>
    public void onComWireOnKey(string message)
    {
        HanderJoystickPlugin.OnAndroidJoystickEvent( int.Parse( message ) );
    }

    static void _init()
    {
        // Attaches the calling thread to the JVM before the Java class is used.
        AndroidJNI.AttachCurrentThread();
        using (AndroidJavaClass jc = new AndroidJavaClass(nativeJavaClassName))
        {
            jc.CallStatic("init");
        }
    }
}
