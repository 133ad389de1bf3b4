/*
 * Draws a fading ribbon along points sampled from a BezierCurve found on a given object. Callers
 * feed curve positions through AddElement, and each becomes a queued element that ages every frame
 * and is dropped once it is older than TrailLifeTime. Each Update rebuilds a dynamic mesh on a
 * separate host object with two vertices per element, taking width and color from curves over the
 * element's age and its curve position. An optional callback fires once when the queue empties,
 * but only after it has been unlocked.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class BezierCurveTrail : MonoBehaviour
{
	[Header("General Parameters")]
	public GameObject BezierCurveGameObject;
	public Material Material;
	public Camera Camera;
	public int SubDivisions;
	public float TrailLifeTime;

	public enum OrientationMode
	{
		Camera,
		World,
		PositiveX,
		NegativeX,
		PositiveY,
		NegativeY,
		PositiveZ,
		NegativeZ
	}
	[Header("Trail Orientation")]
	public OrientationMode Orientation;
	public Vector3 CustomTrailOrientation = new Vector3(0,0,1);

	[Header("OverLifetime Parameters")]
	public Gradient TrailColorOverLife = new Gradient();
	public AnimationCurve TrailSizeOverLife = new AnimationCurve();

	[Header("OverBezierCurve Parameters")]
	public Gradient TrailColorOverSpline = new Gradient();
	public AnimationCurve TrailSizeOverSpline = new AnimationCurve();


	// Runtime
	private BezierCurve m_BezierCurve;
	private float m_TrailLifeTime;
	private bool m_bInited;

	/// <summary>
	/// Ordered oldest first: elements join at the back with ages at or below zero, so ages never
	/// rise from front to back, and this lets Update drop expired elements from the front alone.
	/// </summary>
	private readonly Queue<TrailElement> m_Elements = new Queue<TrailElement>();
	private bool m_bLockTailCallback = false;
	private float m_LastElementAddedPosition = 0.0f;

	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;
	private GameObject m_TrailHost;

	private UnityAction m_TailArrivedCallback;

	protected internal class TrailElement
	{
		// State variables
		public float Age;
		public float SplinePercent;

		// Constants
		public float LifeTimeReverse;

		public Vector3 Position;

		// Methods
		public TrailElement(Vector3 p_Position,float p_Age,float p_LifeTime,float p_SplinePercent)
		{
			Age = p_Age;
			// Stored as a reciprocal so LifePercent is a multiply. LifePercent is 0 at birth,
			// passes 1 once the element outlives the lifetime, and is below 0 for the staggered
			// ages AddElement assigns.
			LifeTimeReverse = 1.0f/p_LifeTime;
			Position = p_Position;
			SplinePercent = p_SplinePercent;
		}

		public float LifePercent
		{
			get { return Age*LifeTimeReverse; }
		}

		public float Update(float delta)
		{
			Age += delta;
			return Age;
		}
	}

	void Awake()
	{
		InitBezierCurve(BezierCurveGameObject);
		InitializeComponents();
	}

	void OnDestroy()
	{
		if (m_TrailHost != null)
		{
			Destroy(m_TrailHost);
		}

		if (m_MeshRenderer.material != null)
		{
			Destroy(m_MeshRenderer.material);
		}
	}

	void InitBezierCurve(GameObject o)
	{
		BezierCurveGameObject = o;
		if (BezierCurveGameObject.GetComponent<BezierCurve>() != null)
		{
			m_BezierCurve = BezierCurveGameObject.GetComponent<BezierCurve>();
			m_bInited = true;
		}
		else
		{
			Debug.LogError("BezierCurveTrail Not initialized : bad gameobject reference, mission BezierCurve object");
		}
	}

	void InitializeComponents()
	{
		// The mesh lives on its own object that copies this one's layer and tag; OnDestroy removes
		// it.
		m_TrailHost = new GameObject();
		m_TrailHost.layer = gameObject.layer;
		m_TrailHost.tag = gameObject.tag;
		m_TrailHost.name = gameObject.name + "_TRAILRENDERHOST";

		m_MeshFilter = m_TrailHost.AddComponent<MeshFilter>();
		m_MeshRenderer = m_TrailHost.AddComponent<MeshRenderer>();

		m_MeshFilter.sharedMesh = new Mesh();
		m_MeshFilter.sharedMesh.MarkDynamic();

		if (Material != null)
		{
			m_MeshRenderer.material = Material;
		}
	}


	public void Reset()
	{
		m_LastElementAddedPosition = 0.0f;
		m_Elements.Clear();
	}

	public void AddElement(float pBCRelativePosition)
	{
		if (m_Elements.Count != 0)
		{
			// Critical in order to add splitted element (necessary to keep a smooth animation)
			for (int i = 1; i <= SubDivisions; ++i)
			{
				// Example: SubDivisions 4, last position 0.2, new 0.6 gives elements at 0.3, 0.4,
				// 0.5 and 0.6 with ages of -0.25, -0.5, -0.75 and -1 times Time.deltaTime, so
				// later points start younger and the trail spreads smoothly instead of in steps.
				// With SubDivisions 0 nothing is added, but the last position still moves.
				float Tdelta = i/(float) (SubDivisions);
				float LInterpolPosition = Mathf.Lerp(m_LastElementAddedPosition,pBCRelativePosition, Tdelta);

				m_Elements.Enqueue(new TrailElement(
					m_BezierCurve.GetPointAt(LInterpolPosition)
					, -Tdelta*Time.deltaTime
					, TrailLifeTime
					, LInterpolPosition)
					);
			}
			m_LastElementAddedPosition = pBCRelativePosition;
		}
		else
		{
			// The first element has no previous position to interpolate from, so it is added alone
			// at age zero.
			m_Elements.Enqueue(new TrailElement(
				m_BezierCurve.GetPointAt(pBCRelativePosition)
				, 0.0f
				, TrailLifeTime
				, pBCRelativePosition));

			m_LastElementAddedPosition = pBCRelativePosition;
		}
	}

	public void SetTailArrivedCallback(UnityAction callback)
	{
		m_TailArrivedCallback = callback;
		// Setting a callback locks it, so it cannot fire until UnlockTailCallback is called, even
		// if the queue is already empty.
		m_bLockTailCallback = true;
	}

	public void UnlockTailCallback()
	{
		m_bLockTailCallback = false;
	}

	void Update()
	{
		if (m_bInited)
		{
			float Delta = Time.deltaTime;
			int unstackCount = 0;

			foreach (TrailElement e in m_Elements)
			{
				float life = e.Update(Delta);
				// This loop only counts; removal waits until after it because a Queue cannot
				// change while it is being enumerated.
				if (life > TrailLifeTime)
				{
					unstackCount++;
				}
			}

			for (int i = 0; i < unstackCount; ++i)
			{
				m_Elements.Dequeue();
			}

			// The callback runs once and is then cleared, so a new one must be set for the next
			// time the queue empties.
			if (m_Elements.Count == 0 && m_bLockTailCallback == false && m_TailArrivedCallback != null)
			{
				// Should decrease traffic waiting to display card in coverflow
				// using m_Elements.Count == 1 can be buggy

				// Execute the delegate
				m_TailArrivedCallback();

				// reset
				m_TailArrivedCallback = null;
			}


			GenerateTrailMesh();
		}
	}

	void GenerateTrailMesh()
	{
		int m_TotalMeshElementCount = m_Elements.Count;

		// At linit we need 2 elements
		if (m_TotalMeshElementCount >= 2)
		{
			Vector3 trailOrientationToCamera;
			// Each fixed axis mode uses the negated axis, and World negates
			// CustomTrailOrientation; only the default branch uses it unnegated.
			switch (Orientation)
			{
			case OrientationMode.Camera:
				trailOrientationToCamera = Camera.transform.forward;
				break;
			case OrientationMode.World:
				trailOrientationToCamera = -CustomTrailOrientation;
				break;
			case OrientationMode.PositiveX:
				trailOrientationToCamera = new Vector3(-1, 0, 0);
				break;
			case OrientationMode.NegativeX:
				trailOrientationToCamera = new Vector3(1, 0, 0);
				break;
			case OrientationMode.PositiveY:
				trailOrientationToCamera = new Vector3(0, -1, 0);
				break;
			case OrientationMode.NegativeY:
				trailOrientationToCamera = new Vector3(0, 1, 0);
				break;
			case OrientationMode.PositiveZ:
				trailOrientationToCamera = new Vector3(0, 0, -1);
				break;
			case OrientationMode.NegativeZ:
				trailOrientationToCamera = new Vector3(0, 0, 1);
				break;
			default:
				trailOrientationToCamera = CustomTrailOrientation;
				break;
			}

			Vector3 CurrentElementToNext;
			Vector3 Normal;

			Vector3[] vertices = new Vector3[m_TotalMeshElementCount * 2];
			Color32[] colors = new Color32[m_TotalMeshElementCount * 2];
			Vector2[] uv = new Vector2[m_TotalMeshElementCount * 2];
			int[] triangles = new int[m_TotalMeshElementCount * 6];

			TrailElement[] elements = m_Elements.ToArray();

			for (int i = 0; i < m_TotalMeshElementCount - 1; ++i)
			{
				// The direction points from the next, newer element back to this one. Crossing it
				// with the orientation gives a width axis perpendicular to both, and the two edge
				// vertices sit half the size away on either side.
				CurrentElementToNext = Vector3.Normalize((elements[i].Position - elements[i + 1].Position));
				Normal = Vector3.Cross(trailOrientationToCamera, CurrentElementToNext);

				float LLifePrecent = elements[i].LifePercent;
				float LSplinePercent = elements[i].SplinePercent;

				// Width and color each multiply an over-life value by an over-curve value; for
				// example, size 0.5 at this age times 2 at this curve position gives a width of 1.
				float LSizeVal = TrailSizeOverLife.Evaluate(LLifePrecent) * TrailSizeOverSpline.Evaluate(LSplinePercent);
				Color LColor = TrailColorOverLife.Evaluate(LLifePrecent) * TrailColorOverSpline.Evaluate(LSplinePercent);

				// V
				vertices[i * 2] = (elements[i].Position + LSizeVal * Normal * 0.5f);
				vertices[i * 2 + 1] = (elements[i].Position - LSizeVal * Normal * 0.5f);

				// C
				colors[i * 2] = (Color32) LColor;
				colors[i * 2 + 1] = (Color32) LColor;

				uv[i * 2] = new Vector2(0, LLifePrecent);
				uv[i * 2 + 1] = new Vector2(1, LLifePrecent);

				// T (Trips)
				triangles[i * 6 + 0] = i * 2 + 0;
				triangles[i * 6 + 1] = i * 2 + 1;
				triangles[i * 6 + 2] = (i + 1) * 2 + 0;
				triangles[i * 6 + 3] = (i + 1) * 2 + 1;
				triangles[i * 6 + 4] = (i + 1) * 2 + 0;
				triangles[i * 6 + 5] = i * 2 + 1;
			}

			// Specific last element
			int LstIndex = (m_TotalMeshElementCount - 1);
			// The last element has no successor, so it reuses the direction from the previous
			// element to it.
			CurrentElementToNext = Vector3.Normalize((elements[LstIndex - 1].Position - elements[LstIndex].Position));
			Normal = Vector3.Cross(trailOrientationToCamera, CurrentElementToNext);

			float LLifePrecentLast = elements[LstIndex].LifePercent;
			float LSplinePercentLast = elements[LstIndex].SplinePercent;
			float LSizeValLast = TrailSizeOverLife.Evaluate(LLifePrecentLast)*
			                     TrailSizeOverSpline.Evaluate(LSplinePercentLast);
			Color LColorLast = TrailColorOverLife.Evaluate(LLifePrecentLast)*
			                   TrailColorOverSpline.Evaluate(LSplinePercentLast);

			vertices[LstIndex * 2] = (elements[LstIndex].Position + LSizeValLast * Normal * 0.5f);
			vertices[LstIndex * 2 + 1] = (elements[LstIndex].Position - LSizeValLast * Normal * 0.5f);

			colors[LstIndex * 2] = LColorLast;
			colors[LstIndex * 2 + 1] = LColorLast;

			uv[LstIndex * 2] = new Vector2(0, LLifePrecentLast);
			uv[LstIndex * 2 + 1] = new Vector2(1, LLifePrecentLast);

			// Clearing first lets the vertex count differ from the previous frame's without old
			// triangles pointing past the new arrays.
			m_MeshFilter.sharedMesh.Clear();
			m_MeshFilter.sharedMesh.vertices = vertices;
			m_MeshFilter.sharedMesh.colors32 = colors;
			m_MeshFilter.sharedMesh.uv = uv;
			m_MeshFilter.sharedMesh.SetTriangles(triangles, 0);
			m_MeshFilter.sharedMesh.RecalculateNormals();
			m_MeshFilter.sharedMesh.RecalculateBounds();
		}
		else
		{
			// Ensure that the mesh is empty
			m_MeshFilter.sharedMesh.Clear();
		}
	}
}
