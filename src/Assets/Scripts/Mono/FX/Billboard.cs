/*
 * Turns its object toward a camera every frame, falling back to the main camera, and can spin it
 * half a turn about Y to face away.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{

	[SerializeField]
	private Camera _watchedCamera;

	[SerializeField]
	private bool _reverseRotationY;

	void Start () 
	{
		if (_watchedCamera == null)
		{
			_watchedCamera = Camera.main;
		}
	}
		
	void Update () 
	{
		if (_watchedCamera == null)
		{
			Debug.LogErrorFormat(gameObject, "The billboard {0} has no watched camera!", name);
			enabled = false;
			return;
		}

		transform.LookAt(_watchedCamera.transform.position);
		if (_reverseRotationY)
		{
			transform.Rotate(0.0f, 180.0f, 0.0f);
		}
	}
}
