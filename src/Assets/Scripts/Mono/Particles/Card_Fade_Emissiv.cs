/*
 * Plays a discard effect on a card. Play saves each child renderer's shader, emissive color and
 * alpha, switches them to a fade shader, and spawns a particle prefab at the card's transform.
 * While discarding, each frame lerps the alpha of "_Color" and the value of "_EmissiveMultiplier"
 * over their own delay and duration, then snaps both to their end values. Two seconds after both
 * windows have ended, the saved state is written back. The three saved arrays are indexed in the
 * same order as cardChildren.
 */
using UnityEngine;
using System.Collections.Generic;

public class Card_Fade_Emissiv : MonoBehaviour
{
    #region PUBLIC_MEMBERS
    /// <summary>
    /// Alpha goes from visStartValue to visEndValue over durationFade seconds, starting startFade
    /// seconds after Play.
    /// </summary>
    public float visStartValue = 1;
    public float durationFade = 1;
    public float visEndValue;
    public float startFade;

    /// <summary>
    /// emissivColor is written to "_Emission" at Play. The multiplier goes from emissivStartValue
    /// to emissivEndValue over durationEmissiv seconds, starting startEmissiv seconds after Play.
    /// </summary>
    public Color emissivColor = new Color(1, 1, 1);
    public float emissivStartValue;
    public float durationEmissiv = 1;
    public float emissivEndValue = 1;
    public float startEmissiv;

    /// <summary>
    /// Instantiated at the card's position and rotation on every Play. It is not parented or kept
    /// afterwards.
    /// </summary>
    public GameObject particleDiscard;
    #endregion

    #region PRIVATE_MEMBERS
    /// <summary>
    /// visFadeValue and visEmissivValue hold the last lerped values, shared by all renderers, and
    /// the clamp checks in Update compare against them.
    /// </summary>
    private float visFadeValue;
    private float visEmissivValue;
    private float startTimeFade;
    private float startTimeEm;
    private Color fadeColor;
    private Shader fadeShader;
    private float emmValue;
    private List<Renderer> cardChildren;
    /// <summary>
    /// Parallel arrays sized to cardChildren; slot i belongs to cardChildren[i].
    /// </summary>
    private Shader[] cardChildrenOriginShaders;
    private Color[] cardChildrenOriginEmColor;
    private float[] cardChildrenOriginAlpha;
    /// <summary>
    /// isDiscarding gates the animation. isReset is raised for a single frame to trigger the
    /// restore.
    /// </summary>
    private bool isDiscarding;
    private bool isReset;
    #endregion

    #region MONOBEHAVIOUR_METHODS
    void Awake()
    {
    }

    void Start()
    {

    }
    #endregion

    #region PRIVATE_METHODS
    private void Initialize()
    {
        fadeShader = Shader.Find("RBD/Alpha/Diffuse_Normal_Spec_Emissiv");
        // Absolute start times for both windows, counted from this Play.
        startTimeFade = Time.time + startFade;
        startTimeEm = Time.time + startEmissiv;
        int aux = 0;

        // Excludes the card's own renderer and particle renderers; inactive children are not
        // included.
        cardChildren = getChildren(transform);
        int cardChildrenCount = cardChildren.Count;
        cardChildrenOriginShaders = new Shader[cardChildrenCount];
        cardChildrenOriginEmColor = new Color[cardChildrenCount];
        cardChildrenOriginAlpha = new float[cardChildrenCount];

        GameObject go = Instantiate(particleDiscard, transform.position, transform.rotation) as GameObject;

        foreach (Renderer rend in cardChildren)
        {
            cardChildrenOriginShaders[aux] = rend.material.shader;
            // Materials without "_Emissiv" leave their slot at the default color, and the restore
            // checks the property again before writing it.
            if (rend.material.HasProperty("_Emissiv"))
            {
                cardChildrenOriginEmColor[aux] = rend.material.GetColor("_Emissiv");
            }
            // Alpha is saved before the shader swap, so the restore brings back the value the card
            // had before the effect.
            Color visibilityColor = rend.material.GetColor("_Color");
            cardChildrenOriginAlpha[aux] = visibilityColor.a;

            if (rend.material.shader != fadeShader)
            {
                rend.material.shader = fadeShader;
            }

            rend.material.SetColor("_Emission", emissivColor);
            aux++;
        }

        // Set only after every renderer's state has been saved, so Update never animates unsaved
        // materials.
        isDiscarding = true;

        // The particle plays only if the spawned root object itself has a ParticleSystem.
        if (go.GetComponent<ParticleSystem>())
        {
            ParticleSystem particle = go.GetComponent<ParticleSystem>();
            particle.Play();
        }
    }

    private void Update()
    {
        if (isDiscarding)
        {
            foreach (Renderer rend in cardChildren)
            {
                // fade
                if ((Time.time >= startTimeFade) && (Time.time < (startTimeFade + durationFade)))
                {
                    // Example: start 1, end 0, startFade 0, durationFade 1. At 0.25 s after Play
                    // the alpha is 0.75.
                    visFadeValue = Mathf.Lerp(visStartValue, visEndValue,
                                   ((Time.time - startTimeFade) / durationFade));

                    fadeColor = rend.material.GetColor("_Color");
                    fadeColor.a = visFadeValue;

                    rend.material.SetColor("_Color", fadeColor);
                }

                // emissiv
                if ((Time.time >= startTimeEm) && (Time.time < (startTimeEm + durationEmissiv)))
                {
                    // Example: start 0, end 1, durationEmissiv 2. One second into the window the
                    // multiplier is 0.5.
                    visEmissivValue = Mathf.Lerp(emissivStartValue, emissivEndValue,
                                      ((Time.time - startTimeEm) / durationEmissiv));

                    emmValue = rend.material.GetFloat("_EmissiveMultiplier");
                    emmValue = visEmissivValue;

                    rend.material.SetFloat("_EmissiveMultiplier", emmValue);
                }

                //clamp fade
                if ((Time.time > (startTimeFade + durationFade)) && (visFadeValue != visEndValue))
                {
                    fadeColor = rend.material.GetColor("_Color");
                    fadeColor.a = visEndValue;
                    rend.material.SetColor("_Color", fadeColor);
                }

                // clamp emissiv
                if ((Time.time > (startTimeEm + durationEmissiv)) && (visEmissivValue != emissivEndValue))
                {
                    rend.material.SetFloat("_EmissiveMultiplier", (emissivEndValue));
                }

                // over, discard finished
                if (Time.time > startTimeFade + durationFade + 2.0f && Time.time > startTimeEm + durationEmissiv + 2.0f)
                {
                    isDiscarding = false;
                    isReset = true;
                }
            }
        }

        // Runs in the same frame the discard ends, and only once.
        if (isReset)
        {
            CardDiscardingReset();
            isReset = false;
        }
    }

    /// <summary>
    /// Relies on cardChildren being unchanged since Initialize, because index order links each
    /// renderer to its saved values. The shader is restored first, so HasProperty checks the
    /// original shader.
    /// </summary>
    private void CardDiscardingReset()
    {
        int aux = 0;

        foreach (Renderer rend in cardChildren)
        {
            rend.material.shader = cardChildrenOriginShaders[aux];

            if (rend.material.HasProperty("_Emissiv"))
            {
                rend.material.SetColor("_Emissiv", cardChildrenOriginEmColor[aux]);
            }
            Color visibilityColor = rend.material.GetColor("_Color");
            visibilityColor.a = cardChildrenOriginAlpha[aux];

            rend.material.SetColor("_Color", visibilityColor);

            aux++;
        }
    }

    private List<Renderer> getChildren(Transform daddy)
    {
        var allRenderer = daddy.gameObject.GetComponentsInChildren<Renderer>();
        var parentRenderer = daddy.GetComponent<Renderer>();
        var result = new List<Renderer>();
        foreach (var child in allRenderer)
        {
            if (child == parentRenderer)
                continue;
            if (child.GetComponent<ParticleSystem>() != null)
                continue;

            result.Add(child);
        }

        return result;
    }
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// Play should not be called again before the restore has run, because Initialize would then
    /// save the faded shader and alpha as the originals.
    /// </summary>
    public void Play()
    {
        Initialize();
    }
    #endregion
}
