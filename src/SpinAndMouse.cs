using UnityEngine;

/// <summary>
/// This script makes the game object it's attached to spin in the specified direction
/// while respecting the rigidbody physics.
/// </summary>

[AddComponentMenu("NGUI/Examples/SpinAndMouse")]
public class SpinAndMouse : MonoBehaviour
{
	/// <summary>
	/// When set, target takes the drag rotation and the reset. Spinning always turns this object.
	/// </summary>
	public Transform target;
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);
	public float speed_mouse = 1.0f;
	public bool mSpin = true;

	Rigidbody mRb;
	Transform mTrans;

	void Start ()
	{
		mTrans = transform;
		mRb = rigidbody;
	}
	/// <summary>
	/// Adjust the object's rotation every Update if it has no rigidbody attached.
	/// </summary>

	void Update ()
	{
		// With no rigidbody it spins here. With a rigidbody, FixedUpdate spins it through
		// MoveRotation so physics sees the motion.
		if (mSpin && mRb == null) ApplyDelta(Time.deltaTime);
	}

	/// <summary>
	/// Adjust the object's rotation every FixedUpdate if it has a rigidbody attached.
	/// </summary>

	void FixedUpdate ()
	{  
		if (mSpin && mRb != null) ApplyDelta(Time.deltaTime);
	}
	void OnDisable()
	{
		if(target!=null)
		{
			target.localRotation = Quaternion.identity;
			
		}
		else if(mTrans!=null)
		{
			mTrans.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Apply the specified delta time.
	/// </summary>

	public void ApplyDelta (float delta)
	{
		// rotationsPerSecond is in turns. A y value of 0.1 over one second gives 36 degrees.
		delta *= 360f;
		Quaternion rot = Quaternion.Euler(rotationsPerSecond * delta);

		if (mRb == null)
		{
			mTrans.rotation = mTrans.rotation * rot;
		}
		else
		{
			mRb.MoveRotation(mRb.rotation * rot);
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		// A drag cancels the pending click, so releasing after rotating does not click.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;	
		if(target!=null)
		{
			// Rotates about the parent's y axis at -0.5 degrees per pixel. A 20 pixel drag right
			// at speed 1 gives -10 degrees.
			target.localRotation = Quaternion.Euler(0.0f, -0.5f * delta.x*speed_mouse, 0.0f) * target.localRotation;
		}
		else
		{
			mTrans.localRotation = Quaternion.Euler(0.0f, -0.5f * delta.x*speed_mouse, 0.0f) * mTrans.localRotation;
		}
	}
	void OnPress(bool pressed)
	{
		// Spinning pauses while pressed and resumes on release.
		if (pressed) {	mSpin = false;	}
		else {	mSpin = true;		}
	}
}
