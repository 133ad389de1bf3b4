/*
 * Fades the renderer's material _Cutoff value from visStartValue to visEndValue over duration
 * seconds, beginning startFade seconds after Awake. Start turns that delay into an absolute time,
 * and Update interpolates each frame, then writes the end value once.
 */
using UnityEngine;

public class MakeVisible : MonoBehaviour {

	public float visStartValue = 1;
	public float visEndValue;
	public float duration = 1;
	public float startFade;
	
	float visFadeValue;
	float startTime;
	
	void Awake()
	{
		   
        startTime = Time.time;
    }
        		
	
	
	void Start () 
	{
        startFade += startTime;
    }
	// Update is called once per frame
	void Update () 
	{
		if(Time.time >= startFade && Time.time < (startFade + duration))
		{
		    visFadeValue  =  Mathf.Lerp(visStartValue , visEndValue, (Time.time - startFade)/duration);  
			transform.GetComponent<Renderer>().material.SetFloat("_Cutoff", visFadeValue);
		}
		
		if(Time.time > (startFade + duration) && visStartValue != visEndValue)
		{
			transform.GetComponent<Renderer>().material.SetFloat("_Cutoff", visEndValue);
			visStartValue = visEndValue;
		}	
	}
}
