using UnityEngine;

/// <summary>
/// Sample script showing how to spin an object at a constant rate.
/// </summary>

[AddComponentMenu("NGUI/Examples/Spin")]
public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);
	
	Rigidbody mRb;
	Transform mTrans;

	void Start ()
	{
		mTrans = transform;
		mRb = rigidbody;
	}

	void Update ()
	{
		// Without a rigidbody the transform is rotated each frame; with one, rotation goes through
		// physics in FixedUpdate.
		if (mRb == null) ApplyDelta(Time.deltaTime);
	}

	void FixedUpdate ()
	{
		if (mRb != null) ApplyDelta(Time.deltaTime);
	}

	public void ApplyDelta (float delta)
	{
		// This is how much the object should rotate
		delta *= 360f;

		Quaternion deltaRot = Quaternion.Euler(rotationsPerSecond * delta);
		
		if (mRb == null)
		{
			mTrans.rotation = mTrans.rotation * deltaRot;
		}
		else
		{
			mRb.MoveRotation(mRb.rotation * deltaRot);
		}
	}
}
