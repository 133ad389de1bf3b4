/*
 * Shows benchmark data on screen: an averaged framerate, a memory and cube summary, the time
 * between the last command sent and its treatment, and buttons that hide or show rotating test
 * cubes in groups of ten. Awake keeps the object across scene loads, and Start deactivates it, so
 * Update and OnGUI run only after something activates it again. SetupNetworkGateway and
 * TearDownNetworkGateway must alternate; between them, the two handlers record send times and
 * durations that DisplayNetworkInfos reads. Update averages the framerate and turns the cubes, and
 * OnGUI draws the labels and, unless only the FPS is shown, the buttons.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.DebugClasses
{
    /// <summary>
    /// Handles display of various bench infos on the screen
    /// </summary>
    public class DebugBenchInfosDisplayer : MonoBehaviour
    {
        public bool DisplayOnlyFps = false;
        public bool ActivateBlobCubeMode
        {
            // There is only a setter. InitializeCubes reads the flag, so it must be set before
            // that method runs to change where the cubes are placed.
            set { _activatedBlobCubeMode = value; }
        }

        private const float ScreenWidth = 1024f;
        private const float ScreenHeight = 768f;
        private const float FpsUpdateInterval = 0.5f;
        private const float InitialSlope = 45f;
        /// <summary>
        /// Cubes are looked up by name, from pCube0 through pCube100.
        /// </summary>
        private const int CubeCount = 101;
        private const string CubeName = "pCube";

        private float _loadingTime;
        private float _initialRotationSpeed = 100f;
        private float _consumedMemory;
        private float _totalReservedMemory;
        private float _totalUnusedReservedMemory;
        private float _fpsAccumulator;
        private int _fpsFrames;
        private float _fpsTimeLeft;
        private float _currentFps;
        private int _maxCubesCount;
        private int _displayedCubesCount;
        private List<GameObject> _cubes = new List<GameObject>();
        private bool _activatedBlobCubeMode;
        private bool _hijacked;
        private int _displayedValue;
        private NetworkGateway _currentNetworkGateway;
        /// <summary>
        /// MinValue acts as a marker. For the send time it means no send is waiting for treatment,
        /// and for the duration it means nothing has been measured yet.
        /// </summary>
        private DateTime _lastCommandSentTime = DateTime.MinValue;
        private TimeSpan _lastCommandTreatmentDuration = TimeSpan.MinValue;

        private void Awake()
        {
            // Don't destroy ourself
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // Awake has already run by now, so the object survives scene loads but stays inactive
            // until it is enabled again.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Setup network gateway to register
        /// </summary>
        /// <param name="networkGateway">The network gateway to register</param>
        public void SetupNetworkGateway(NetworkGateway networkGateway)
        {
            // Registering twice would subscribe the handlers twice, so the caller must call
            // TearDownNetworkGateway before registering a new gateway.
            if (_currentNetworkGateway != null)
            {
                throw new Exception("Should not setup network gateway multiple times. " +
                                    "The previous network gateway have not been removed.");
            }

            _currentNetworkGateway = networkGateway;

            networkGateway.CommandSent += CommandSentHandler;
            networkGateway.CommandTreated += CommandTreatedHandler;
        }

        /// <summary>
        /// Teardown current network gateway registration
        /// </summary>
        public void TearDownNetworkGateway()
        {
            if (_currentNetworkGateway != null)
            {
                _currentNetworkGateway.CommandSent -= CommandSentHandler;
                _currentNetworkGateway.CommandTreated -= CommandTreatedHandler;
                _currentNetworkGateway = null;
            }
            else
            {
                // The call fails when no gateway is registered, so teardown cannot be repeated.
                throw new Exception("Should not teardown network gateway multiple times.");
            }
        }

        private void CommandSentHandler(object sender, GameCommandSentArgs e)
        {
            _lastCommandSentTime = e.ReferenceTime;
        }

        /// <summary>
        /// The duration is measured only while a send is waiting. Resetting the send time means a
        /// second treatment without a new send leaves the last duration unchanged. Only the latest
        /// send time is kept: if a command is treated 120 ms after the most recent send, 120 ms is
        /// recorded even if earlier sends were still waiting.
        /// </summary>
        private void CommandTreatedHandler(object sender, GameCommandSentArgs e)
        {
            if (_lastCommandSentTime > DateTime.MinValue)
            {
                _lastCommandTreatmentDuration = e.ReferenceTime - _lastCommandSentTime;
                _lastCommandSentTime = DateTime.MinValue;
            }
        }

        private void InitializeCubes()
        {
            //Add each cubes to the cubes collection
            for (int i = 0; i < CubeCount; ++i)
            {
                // Names that are not found are skipped, so _cubes may hold fewer than 101 entries,
                // and a list index may not match the number in the cube's name.
                string currentCubeName = CubeName + i;
                GameObject currentCube = GameObject.Find(currentCubeName);
                if (currentCube != null)
                {
                    _cubes.Add(currentCube);
                    Transform currentCubeTransform = currentCube.GetComponent<Transform>();

                    //Make each cube unique : a bit less flat 
                    float currentCubeSlope = InitialSlope + i;
                    // The angle grows with the name index: pCube3 is turned 48 degrees on each
                    // axis.
                    currentCubeTransform.Rotate(currentCubeSlope, currentCubeSlope, currentCubeSlope);

                    if (_activatedBlobCubeMode)
                    {
                        //Make each cube unique : put them on different depths
                        currentCubeTransform.position = new Vector3(0, 0, i * 0.0001f);
                    }
                }
            }
            // All found cubes start visible, so the displayed count begins equal to the maximum.
            _maxCubesCount = _cubes.Count;
            _displayedCubesCount = _cubes.Count;

            if (_activatedBlobCubeMode)
            {
                //Camera
                Camera.main.transform.position = new Vector3(0, 0, 0.11f);
                // This needs at least one cube to have been found; with an empty list, indexing
                // _cubes[0] throws.
                Camera.main.transform.LookAt(_cubes[0].transform);
                //Have a non-zero field of view to give a perspective to the scene (even if values are still negligible)
                Camera.main.fieldOfView = 8;

                _initialRotationSpeed = 10f;

                //Light
                Light l = FindObjectOfType<Light>();
                if (l != null)
                {
                    // Translate moves the light along its own local axes.
                    l.transform.Translate(0, 0, 2.7f);
                }
            }
        }

        private void Update()
        {
            UpdateFramerate();

            //If only the FPS must be displayed, don't rotate the cubes to save cycles
            if (!DisplayOnlyFps)
            {
                RotateCubes();
            }
        }

        private void RotateCubes()
        {
            //Rotate each cube at a slightly different speed
            for (int i = 0; i < _cubes.Count; ++i)
            {
                GameObject currentCube = _cubes[i];
                // The speed is the base plus a fiftieth of the base for each list index. With a
                // base of 100, cube 0 turns at 100 degrees per second and cube 50 at 200.
                // Multiplying by Time.deltaTime makes the rotation independent of the framerate.
                currentCube.transform.Rotate(Vector3.back * Time.deltaTime *
                                             (_initialRotationSpeed + ((_initialRotationSpeed / 50) * i)));
            }
        }

        private void UpdateFramerate()
        {
            _fpsTimeLeft -= Time.deltaTime;
            // Each frame adds its own rate, scaled by timeScale, so the result is an average of
            // per-frame rates rather than frames counted over wall time.
            _fpsAccumulator += Time.timeScale / Time.deltaTime;
            ++_fpsFrames;

            // Interval ended - update GUI text and start new interval
            if (_fpsTimeLeft <= 0.0)
            {
                _currentFps = _fpsAccumulator / _fpsFrames;
                // The remaining time is added to, not reset, so any overshoot carries into the
                // next window: at -0.02, the next window lasts 0.48 seconds.
                _fpsTimeLeft = _fpsTimeLeft + FpsUpdateInterval;
                _fpsAccumulator = 0.0f;
                _fpsFrames = 0;
            }
        }

        private void OnGUI()
        {
            //Display the text that represent the various scene details
            DisplayBenchInfos();
            DisplayNetworkInfos();

            if (!DisplayOnlyFps)
            {
                //Display the interface buttons that allow us to add or substract cubes from the scene
                DisplayCubeButtons();
            }
        }

        private static void ComputeAjustableScreenMatrix()
        {
            // GUI drawing is scaled from a 1024x768 reference: at 2048x1536 every rectangle is
            // drawn twice as large.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity,
                                       new Vector3(Screen.width / ScreenWidth, Screen.height / ScreenHeight, 1.0f));
        }

        /// <summary>
        /// Hijack displayed framerate to display an integer value
        /// </summary>
        /// <param name="value">Value displayed</param>
        public void HijackAndDisplayThisValueInsteadOfFPS(int value)
        {
            // This matters only when DisplayOnlyFps is set. No code in this class sets _hijacked
            // back to false, so once called, the value replaces the FPS for the rest of the
            // object's life.
            _hijacked = true;
            _displayedValue = value;
        }

        private void DisplayBenchInfos()
        {
            //Prepare the text components style
            string textInfos = FormatInfosText();
            var prevStyle = new GUIStyle(GUI.skin.box) { alignment = TextAnchor.UpperLeft };
            if (DisplayOnlyFps)
            {
                prevStyle.fontSize = 24;
            }
            // In FPS-only mode a small box goes in the bottom-right corner; otherwise a larger box
            // sits at the top left.
            Rect textBox = DisplayOnlyFps
                               ? new Rect(Screen.width - 150, Screen.height - 35, 150, 35)
                               : new Rect(0, 0, 250, 100);

            //Display the text infos
            GUI.Label(textBox, textInfos, prevStyle);
        }

        private void DisplayNetworkInfos()
        {
            if (_currentNetworkGateway == null)
            {
                return;
            }

            // The label stays hidden until the first send and treatment pair has been measured.
            if (_lastCommandTreatmentDuration != TimeSpan.MinValue)
            {
                var prevStyle = new GUIStyle(GUI.skin.box) { alignment = TextAnchor.UpperLeft, fontSize = 18 };
                string textInfos = "Last Com : " +
                                   (long)_lastCommandTreatmentDuration.TotalMilliseconds + "ms";
                GUI.Label(new Rect(0, Screen.height - 30, 200, 30), textInfos, prevStyle);
            }
        }

        private string FormatInfosText()
        {
            var textInfos = string.Empty;

            //Both text infos and FPS are displayed
            if (!DisplayOnlyFps)
            {
                textInfos += "Loading time : " + _loadingTime.ToString("F2") + " seconds\n";
                textInfos += "Memory usage : " + _consumedMemory.ToString("F2") + " MB\n";
                textInfos += "Memory (reserved) : " + _totalReservedMemory.ToString("F2") + " MB\n";
                textInfos += "Memory (unused reserved) : " + _totalUnusedReservedMemory.ToString("F2") + " MB\n";
                textInfos += "Framerate : " + _currentFps.ToString("F2") + "\n";
                textInfos += "Cubes count : " + _displayedCubesCount + "\n";
            }
                //Only FPS (or hijacked value) must be displayed
            else
            {
                if (_hijacked)
                {
                    // The hijacked value is shown as a bare number, with no label and no newline.
                    textInfos += _displayedValue;
                }
                else
                {
                    textInfos += "FPS : " + _currentFps.ToString("F2") + "\n";
                }
            }

            return textInfos;
        }

        private void DisplayCubeButtons()
        {
            //Button that allow us to remove cubes from the scene
            if (GUI.Button(new Rect(5, 150, 150, 50), "Less cubes"))
            {
                RemoveCubes();
            }

            //Button that allow us to add cubes from the scene
            if (GUI.Button(new Rect(5, 250, 150, 50), "More cubes"))
            {
                AddCubes();
            }
        }

        private void RemoveCubes()
        {
            if (_displayedCubesCount > 0)
            {
                // This hides up to ten cubes at the top of the visible range. With 101 visible, it
                // hides indices 100 down to 91, leaving 91. With 5 visible, i runs from 4 down to
                // -5, and the negative indices are skipped.
                for (int i = _displayedCubesCount - 1; i >= _displayedCubesCount - 10; --i)
                {
                    if (i >= 0)
                    {
                        _cubes[i].GetComponent<Renderer>().enabled = false;
                    }
                }

                // The count is clamped so it never drops below zero.
                _displayedCubesCount = Math.Max(_displayedCubesCount - 10, 0);
            }
        }

        private void AddCubes()
        {
            if (_displayedCubesCount < _maxCubesCount)
            {
                // This shows up to ten cubes above the visible range. With 95 of 101 visible, it
                // enables indices 95 through 100, and the count stops at 101.
                for (int i = _displayedCubesCount; i < _displayedCubesCount + 10; ++i)
                {
                    if (i < _maxCubesCount)
                    {
                        _cubes[i].GetComponent<Renderer>().enabled = true;
                    }
                }

                _displayedCubesCount = Math.Min(_displayedCubesCount + 10, _maxCubesCount);
            }
        }
    }
}
