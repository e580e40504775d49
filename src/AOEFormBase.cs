/*
 * Base component for ground-area effect shapes that draw a skinned mesh and run for a fixed time.
 * CreateForm loads the prefab for the profile's shape and calls Init. Init places and turns the
 * object, then calls the overridable ComposeMeshes, so subclasses must set their size fields
 * before calling base.Init. Play stamps the start time, and Update compares elapsed time with the
 * duration; Finish then stops, raises OnFinished and destroys the object if autoDestruct is set.
 * The static helpers build triangle-strip outlines (open or closed lines, circles, sectors) that
 * subclasses add as border submeshes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(SkinnedMeshRenderer))]
[RequireComponent(typeof(Animation))]
public class AOEFormBase : MonoBehaviour
{
	/// <summary>
	/// CreateForm indexes this with (int)profile.aoeType, so the numeric values of aoeType must
	/// match these positions.
	/// </summary>
	public static string[] PREFAB_NAMES = new string[]{
		"FXs/AOE/AOESector",
		"FXs/AOE/AOERectangle",
		"FXs/AOE/AOECircle",
		"FXs/AOE/AOERing",
        "FXs/AOE/AOECross"
	};

	public const float MAX_ARC_ANGLE	= (float)(Math.PI/36.0f);	
	public const float MAX_ARC_LENGTH	= 2.0f;						
	public const float BORDER_WIDTH		= 0.03f;

	public bool		adaptiveBorder 	= true;
	public float	borderWidth 	= 0.5f;
	public bool		drawGizmo 		= true;
	public Material[] materials 	= new Material[0];
	public bool		autoDestruct	= true;

	protected float _duration = 0.0f;
	protected float _radius = 0.0f;
	/// <summary>
	/// NaN means not playing: Update skips all timing until Play stores a real time.
	/// </summary>
	protected float _startTime = float.NaN;
	protected Vector3 _pivot = Vector3.zero;
	protected Vector3 _direction = Vector3.forward;
	protected Transform _transform;
	protected SkinnedMeshRenderer _renderer;
	protected Animation _animation;

	/// <summary>
	/// With adaptiveBorder on, the border scales with the shape: a radius of 10 gives 10 × 0.03 =
	/// 0.3. Otherwise the fixed borderWidth is used.
	/// </summary>
	protected float actualBorderWidth {
		get { return adaptiveBorder ? _radius * BORDER_WIDTH : borderWidth; }
	}

	/// <summary>
	/// Caches the required components, which Init and every ComposeMeshes use, so Init must not run
	/// before Awake.
	/// </summary>
	protected virtual void Awake ()
	{
		_transform = transform;
		_renderer  = renderer as SkinnedMeshRenderer;
		_animation = animation;
	}

	public event System.Action OnFinished;

	/// <summary>
	/// Stores the placement and turns the object to face direction with world up. Then it builds
	/// the mesh, reading size fields that subclass overrides set first. It does not start the
	/// timer.
	/// </summary>
	public virtual void Init (Vector3 pivot, Vector3 direction, float duration, ActorFormProfile profile)
	{
		_pivot		= pivot;
		_direction 	= direction;
		_duration 	= duration;

		_transform.position = _pivot;
		Quaternion quat = _transform.rotation;
		quat.SetLookRotation(direction, Vector3.up);
		_transform.rotation = quat;

		ComposeMeshes();
	}

	protected virtual void ComposeMeshes ()
	{
	}

	public virtual void Play ()
	{
		_startTime = Time.time;
	}

	public virtual void Stop ()
	{
		_startTime = float.NaN;
	}

	protected virtual void Finish ()
	{
		// Stop comes first so that _startTime becomes NaN and later Updates cannot call Finish
		// again. Listeners are told before the optional destroy.
		Stop();
		
		LangUtils.InvokeEvent(OnFinished);
		
		if (autoDestruct)
		{
			Release();
		}
	}

	protected virtual void Release()
	{
		Destroy(gameObject);
	}

	protected virtual void Update ()
	{
		if (float.IsNaN(_startTime)) { return; }
		
		var t = Time.time - _startTime;
		
		// Finishes on the first Update where elapsed time reaches _duration. A zero duration
		// finishes on the first Update after Play.
		if (t >= _duration)
		{
			Finish();
		}
	}
	
	/// <summary>
	/// Same as the full overload, with flipTexture false.
	/// </summary>
	public static SubMeshData CreateFlatLine (Vector3[] points, bool autoConnect, bool smoothTextureAngles, float width, int boneIndex)
	{
		return CreateFlatLine(points, autoConnect, false, smoothTextureAngles, width, boneIndex);
	}
	
	/// <summary>
	/// Builds a flat ribbon along points, offset by width on each side in the XZ plane. Vertices
	/// come in left/right pairs forming a triangle strip, each weighted fully to boneIndex. With
	/// autoConnect, neighbours wrap around and the strip closes back to its first pair.
	/// </summary>
	public static SubMeshData CreateFlatLine (Vector3[] points, bool autoConnect, bool flipTexture, bool smoothTextureAngles, float width, int boneIndex)
	{
		var data = new SubMeshData();
		
		var vertices = new List<Vector3>(points.Length * 6);
		
		for (int lastIndex = points.Length - 1, i = 0; i <= lastIndex; ++i)
		{
			var point		= points[i];
			var prevIndex	= (points.Length + i - 1) % points.Length;
			var nextIndex	= (i + 1) % points.Length;
			var prevPoint	= points[prevIndex];
			var nextPoint	= points[nextIndex];
		
			if (!autoConnect)
			{
				// An open line gives each end a phantom neighbour reflected through itself, so the
				// end normal is perpendicular to its single segment.
				if (i == 0)
				{
					prevPoint = point + (point - nextPoint);
				}
				
				if (i == lastIndex)
				{
					nextPoint = point + (point - prevPoint);
				}
			}
		
			var dirForward		= point - prevPoint;
			var dirBackward		= point - nextPoint;
			// Each normal is perpendicular to one adjacent segment on the ground plane, and their
			// normalized sum bisects the corner.
			var normalBackward 	= Vector3.Cross(prevPoint - point, Vector3.up).normalized;
			var normalForward 	= Vector3.Cross(point - nextPoint, Vector3.up).normalized;
			var normal 			= (normalBackward + normalForward).normalized;
			var dot 			= Vector3.Dot(normalBackward, normal);
			// Miter: dividing by the cosine between a segment normal and the bisector keeps both
			// edges at width from their segments. A straight run gives dot 1 and no change. A
			// right-angle corner gives dot ≈ 0.707, so a width of 0.5 becomes about 0.71.
			var finalWidth 		= width / dot;
			var widthOffset 	= normal * finalWidth;
			
			// Straight points, or any point when smoothing is off, emit one pair. Smoothed bent
			// corners emit three pairs with the mitered pair in the middle.
			if (smoothTextureAngles == false || 
				(VisualUtils.AlmostEqual(normal, normalBackward) && VisualUtils.AlmostEqual(normal, normalForward)))
			{
				vertices.Add(point + widthOffset);
				vertices.Add(point - widthOffset);
			}
			else
			{
				var p1 = point - normal * finalWidth;
				var p2 = point + normal * finalWidth;
	
				var p3 = point - normalBackward * width;
				var p4 = point + normalBackward * width;
				
				var p5 = point - normalForward * width;
				var p6 = point + normalForward * width;
			
				var backwardOutline = p1 - p3;
				var forwardOutline = p2 - p4;
			
				var vec = Vector3.zero;
				var vec2 = Vector3.zero;

				var alignBw = false;
				var alignFw = false;

				if (Vector3.Dot(backwardOutline, dirForward) > 0)
				{
					vec = -dirForward.normalized * backwardOutline.magnitude;
					vec2 = p5 - p1;
					alignBw = true;
				}
				else if (Vector3.Dot(forwardOutline, dirForward) > 0)
				{
					vec = -dirForward.normalized * forwardOutline.magnitude;
					vec2 = p6 - p2;
					alignFw = true;
				}
				else
				{
					Debug.Break();
				}
				
				vertices.Add(p4 + vec);
				vertices.Add(p3 + vec);

				if (alignBw)
				{
					vertices.Add(p2);
					vertices.Add(p1);
					vertices.Add(p6 + vec2);
					vertices.Add(p5 + vec2);
				}

				if (alignFw)
				{
					vertices.Add(p2);
					vertices.Add(p1);
					vertices.Add(p6 + vec2);
					vertices.Add(p5 + vec2);
				}
			}
		}
		
		// Indices are just 0..n-1 because vertices are already in strip order. A closed line
		// repeats indices 0 and 1 to close the loop.
		var triangles = new int[vertices.Count + (autoConnect ? 2 : 0)];
		
		for (int i = 0; i < vertices.Count; ++i)
		{
			triangles[i] = i;
		}

		if (autoConnect)
		{
			triangles[vertices.Count]		= 0;
			triangles[vertices.Count + 1]	= 1;
		}
		
		data.vertices = vertices.ToArray();
		data.useTriStrip = true;
		data.uvs = new Vector2[vertices.Count];
		data.weights = new BoneWeight[vertices.Count];
		data.colors = new Color[vertices.Count];
		
		var weight = VisualUtils.SingleBoneWeight(boneIndex);
		
		for (int i = 0; i < vertices.Count; ++i)
		{
			data.weights[i] = weight;
			data.colors[i]	= Color.white;
		}
		
		// U runs along the strip and V across it; flipTexture swaps the sides. Each step adds the
		// average edge length divided by the full strip width 2 × width. With width 0.5, a 3-unit
		// segment advances U by 3.
		var segRange = vertices.Count / 2 - 1;
		
		data.uvs[0] = new Vector2 (0, flipTexture ? 1 : 0);
		data.uvs[1] = new Vector2 (0, flipTexture ? 0 : 1);
		
		var currentU = 0.0f;
		
		for (int i = 1; i <= segRange; ++i)
		{
			var leftLen = (vertices[i * 2] - vertices[i * 2 - 2]).magnitude;
			var rightLen = (vertices[i * 2 + 1] - vertices[i * 2 - 1]).magnitude;
			var avgLen = (leftLen + rightLen) * 0.5f;
			currentU = currentU + avgLen / (2 * width);
			
			data.uvs[i * 2] = new Vector2(currentU, flipTexture ? 1 : 0);
			data.uvs[i * 2 + 1] = new Vector2(currentU, flipTexture ? 0 : 1);
		}
		
		data.triangles = triangles;
		
		return data;
	}
	
	/// <summary>
	/// Point number index on a circle in the XZ plane, with angle measured from +X toward +Z. Index
	/// nSides lands back on index 0.
	/// </summary>
	static Vector3 GetCirclePoint (int nSides, int index, float radius, Vector3 center)
	{
		var unit = (float)(Math.PI * 2 / nSides * index);
		var dir = new Vector3(Mathf.Cos(unit), 0, Mathf.Sin(unit));
		return center + dir * radius;
	}
	
	public static SubMeshData CreateCircledLine (Vector3 center, float radius, float width, bool flipTexture, bool smoothTextureAngles, int boneIndex)
	{
		// About one side per two units of circumference: radius 3 gives ceil(9.42) = 10 sides and
		// 11 points. The last point repeats the first, but the line is built open.
		var nSides = Mathf.CeilToInt(radius * 2 * (float)Math.PI * 0.5f);
		
		var points = new Vector3[nSides + 1];
		
		for (int i = 0; i <= nSides; ++i)
		{
			points[i] = GetCirclePoint(nSides, i, radius, center);
		}
		
		return CreateFlatLine(points, false, flipTexture, smoothTextureAngles, width, boneIndex);
	}

	/// <summary>
	/// Pie-slice outline centred on +Z: a point 0.05 left of centre, arc points from -halfAngle to
	/// +halfAngle, then a point 0.05 right of centre. Radius 4 with halfAngle π/4 gives ceil(3.14)
	/// = 4 sides, 5 arc points and 7 points in all.
	/// </summary>
	public static SubMeshData CreateSectorLine (Vector3 center, float radius, float halfAngle, float width, bool smoothTextureAngles, int boneIndex)
	{
		var angle		= halfAngle * 2;
		var nSides		= Mathf.CeilToInt(radius * angle * 0.5f);
		var nSegments	= nSides + 1;
		var halfSide	= new Vector3(0.05f, 0, 0);
		var points		= new Vector3[nSegments + 2];
		var step		= angle / nSides;

		points[0] = center - halfSide;
		for (int i = 0; i < nSegments; ++i)
		{
			var unit = -halfAngle + step * i;
			points[i + 1] = center + new Vector3(Mathf.Sin(unit), 0, Mathf.Cos(unit)) * radius;
		}
		points[nSegments + 1] = center + halfSide;

		return CreateFlatLine(points, false, smoothTextureAngles, width, boneIndex);
	}

    /// <summary>
    /// The 2D direction maps x to x and y to z on the ground. The returned form is built but not
    /// playing; Play must be called for the timer to run.
    /// </summary>
    public static AOEFormBase CreateForm(ActorFormProfile profile, Vector3 position, Vector2 direction, float duration)
    {
        var prefab	= AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.dungeonPath + AOEFormBase.PREFAB_NAMES[(int)profile.aoeType]);
        var form	= prefab.GetComponent<AOEFormBase>();
        form.Init(position, new Vector3(direction.x, 0, direction.y), duration, profile);
        return form;
    }
}
