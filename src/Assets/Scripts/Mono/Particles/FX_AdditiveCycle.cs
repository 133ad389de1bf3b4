/*
 * Pulses the "_AlphaMultiply" float on this object's renderer between a start value and an end
 * value along a sine wave. Play writes the start value and enables the component; Stop and Toggle
 * only change enabled, and Update runs only while the component is enabled.
 */
using UnityEngine;

public class FX_AdditiveCycle : MonoBehaviour {
    #region SERIALIZE_FIELDS
    [SerializeField]
    private float _additiveEndValue;
    [SerializeField]
    private float _speedGlow = 1f;
    [SerializeField]
    private float _additiveStartValue = 0.8f;
    #endregion
    #region PRIVATE_FIELDS
    private string _additive = "_AlphaMultiply";
    private float _visibilityValue;
    #endregion

    #region PROPERTIES
    public float SpeedGlow
    {
        get {
            return _speedGlow;
        }
    }

    public float AddStartValue
    {
        get {
            return _additiveStartValue;
        }
    }

    public float AddEndValue
    {
        get {
            return _additiveEndValue;
        }
    }
    #endregion

    #region PRIVATE_METHODS
    private void Initialize()
    {
        SetMaterialAdd(GetComponent<Renderer>(), _additive, AddStartValue);
    }

    void Update()
    {
        //speed up alpha animation, change from 0-1 to 0.8-1
        float newAdd = ((Mathf.Sin(Time.time * SpeedGlow) + 1f) * 0.5f);
        // The sine is first mapped to 0..1. With start 0.8 and end 0 (the default), a mapped value
        // of 0.5 gives 0.4.
        _visibilityValue = AddStartValue + (AddEndValue - AddStartValue) * newAdd;

        //aplly the new value
        SetMaterialAdd(GetComponent<Renderer>(), _additive, _visibilityValue);
    }

    private void SetMaterialAdd(Renderer rend, string namedConf, float alpha)
    {
        // Uses the renderer's own material instance; the renderer is looked up again on every
        // call.
        rend.material.SetFloat(namedConf, alpha);
    }
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// The phase comes from Time.time, so the first Update after Play jumps from the start value to
    /// the current point of the wave.
    /// </summary>
    public void Play()
    {
        Initialize();

        this.enabled = true;
    }

    public void Stop()
    {
        this.enabled = false;
    }

    public void Toggle()
    {
        if (!this.enabled)
        {
            this.enabled = true;
        }
        else
        {
            this.enabled = false;
        }
    }
    #endregion
}
