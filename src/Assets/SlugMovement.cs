/*
 * Moves a chain of bones along a recorded path of ground points. SlugMovement keeps a BonePath
 * ring of poses and a BoneChain giving each bone a fractional coordinate along that path, where
 * whole numbers are recorded points and the head holds the largest. Escalate pushes the head's
 * coordinate forward, raycasting new ground points as it passes the newest one and dropping slime
 * at each, while Contract pulls the bones toward one-unit spacing; after either, every bone is
 * posed by interpolating the path. TestMovement maps keys to these calls and orbits a camera with
 * the mouse. SlugMovement.Start must run before Escalate, Contract or state.
 */
using UnityEngine;

[System.Serializable]
public struct BonePosition{
	[SerializeField]
	Vector3 p;//position
	[SerializeField]
	Quaternion r;//rotation
	public BonePosition(Vector3 position, Quaternion rotation){
		p = position;
		r = rotation;
	}
	
	public Vector3 position{
		get{
			return p;
		}
		set{
			p = value;
		}
	}
	
	public Quaternion rotation{
		get{
			return r;
		}
		set{
			r = value;
		}
	}
	
	/// <summary>
	/// Position blends linearly and rotation with Quaternion.Lerp; At only passes t from 0 up to 1.
	/// </summary>
	public static BonePosition Lerp(BonePosition a, BonePosition b, float t){
		return new BonePosition(Vector3.Lerp(a.p,b.p,t), Quaternion.Lerp(a.r, b.r, t));
	}

	public void ApplyTo(Transform transform){
		transform.position = p;
		transform.rotation = r;
	}
}

[System.Serializable]
public class BonePath{
	public int length;//points added so far
	/// <summary>
	/// Ring buffer: point n lives in slot n % 12, so past 12 points the oldest are overwritten and
	/// callers must keep coordinates within the last 12.
	/// </summary>
	[SerializeField]
	public BonePosition[] positions = new BonePosition[12];
	
	public void Add(BonePosition bonePosition){
		positions[length++ % positions.Length] = bonePosition;
	}
	
	/// <summary>
	/// Takes an absolute point number and wraps it, so point 13 reads slot 1.
	/// </summary>
	public BonePosition this[int i]{
		get{
			return positions[i % positions.Length];
		}
		set{
			positions[i % positions.Length] = value;
		}
	}
	
	public BonePosition tip{
		get{
			return positions[(length - 1) % positions.Length];
		}
	}
	
	public bool AboveTip(float t){
		return t >= length - 1;
	}
	
	/// <summary>
	/// Points at or past the newest return the tip; otherwise the two points around t are blended,
	/// e.g. t = 2.25 with length 5 blends points 2 and 3 by 0.25.
	/// </summary>
	public BonePosition At(float t){
		if(AboveTip(t))
			return tip;
		int i = Mathf.FloorToInt(t);
		return BonePosition.Lerp(this[i], this[i + 1], t - i);
	}
}

[System.Serializable]
public class MovementInterpolation{
	public float start;
	public float end;
	public float duration;
	public float currentTime;
	
	/// <summary>
	/// For the first duration seconds the rate ramps from start to end, then over another duration
	/// falls to 0; the result is that rate times the frame's share of duration, e.g. start 0, end
	/// 2, duration 1, currentTime 0.5 gives 1 × deltaTime.
	/// </summary>
	public float Update(float deltaTime){
		if(currentTime > duration){
			float t = Mathf.Lerp(end, 0, Mathf.Clamp01((currentTime - duration) / duration));
			currentTime += Time.deltaTime;
			return t * (Time.deltaTime / duration);
		}else{
			float t = Mathf.Lerp(start, end, Mathf.Clamp01(currentTime / duration));
			currentTime += Time.deltaTime;
			return t * (Time.deltaTime / duration);
		}
	}
}

[System.Serializable]
public class BoneChain{
	public GameObject[] bones;
	public float[] pathPositions;
	public Vector3[] scaleBackup;
	public float[] boneDistBackup;
	/// <summary>
	/// Records starting scales and neighbour distances and gives bone i coordinate Length-1-i, so
	/// with 5 bones the head sits at 4 and the tail at 0.
	/// </summary>
	public BoneChain(GameObject[] bones){
		this.bones = bones;
		scaleBackup = new Vector3[bones.Length];
		for(int i = 0; i != this.bones.Length; i++)
			scaleBackup[i] = this.bones[i].transform.localScale;
		boneDistBackup = new float[bones.Length - 1];
		for(int i = 1; i != this.bones.Length; i++)
			boneDistBackup[i - 1] = Vector3.Distance(this.bones[i].transform.position, this.bones[i - 1].transform.position);
		
		pathPositions = new float[bones.Length];
		for(int i = 0; i != this.bones.Length; i++){
			pathPositions[i] = this.bones.Length - i - 1;
		}
	}
	
	public GameObject tip{
		get{
			return bones[0];
		}
	}
	
	public float tipPathPosition{
		get{
			return pathPositions[0];
		}
	}
	
	public void MoveTip(float delta){
		pathPositions[0] += delta;
	}
	
	/// <summary>
	/// The head stays put; each other bone moves at most delta toward i units behind it, closing
	/// the body up to even spacing.
	/// </summary>
	public void RelaxPositions(float delta){
		for(int i = 1; i != pathPositions.Length; i++)
			pathPositions[i] = Mathf.MoveTowards(pathPositions[i], tipPathPosition - i, delta);
	}
	
	/// <summary>
	/// Runs from the tail forward, moving each bone at most delta toward one unit ahead of the bone
	/// behind it, so the head draws back; the tail itself never moves.
	/// </summary>
	public void ForwardRelaxPositions(float delta){
		for(int i = pathPositions.Length - 2; i >= 0; i--)
			pathPositions[i] = Mathf.MoveTowards(pathPositions[i], pathPositions[i + 1] + 1, delta);
	}
	
	public void ApplyBonesToPath(BonePath path){
		for(int i = 0; i != bones.Length; i++){
			path.At(pathPositions[i]).ApplyTo(bones[i].transform);
		}
	}
}

public class GroundingPoint{
	public Transform transform;
	public Vector3 originalLocalPosition;
	public GroundingPoint(GameObject gameObject){
		transform = gameObject.transform;
		originalLocalPosition = gameObject.transform.localPosition;
	}
	
	/// <summary>
	/// Casts along the parent's right axis from the rest position shifted back by upCorrection,
	/// snapping to the hit or else to the rest position.
	/// </summary>
	public void Align(float upCorrection){
		Vector3 originalOffsetPosition = transform.parent.TransformPoint(originalLocalPosition);
		Ray ray = new Ray(originalOffsetPosition + -upCorrection * transform.parent.right, transform.parent.right);
		RaycastHit hit;
		Physics.Raycast(ray, out hit);
		if(hit.collider != null)
			transform.position = hit.point;
		else
			transform.position = originalOffsetPosition;
	}
}

public class TestMovement : MonoBehaviour {
	
	[SerializeField]
	private SlugMovement _slugMove;
	public bool allowKeyboardMovement;
	public SlugMovement slugMove {
		get {
			if(_slugMove == null)
				_slugMove = GetComponent<SlugMovement>();
			return _slugMove;
		}
	}
	
	public float moveDist = 1f;
	
	public Transform CameraPivot;
	
	public Transform CameraReference;
	
	public float xSensitfity = .2f;
	
	private float xRot;
	
	public float maxYRot = 60f;
	
	public float minYRot = 0;
	
	public float ySensifity = .2f;
	
	private float yRot;
	
	public float minDist = -3f;
	public float maxDist = -15f;
	
	public float scrollSensitifity = 1f;
	
	private float dist;
	
	private Vector3 lastMousePosition;
	
	/// <summary>
	/// Seeds distance, angles and mouse position from the scene so the first LateUpdate doesn't
	/// jump.
	/// </summary>
	void Start () {
		dist = CameraReference.localPosition.z;
		Debug.Log("DIST IS " + dist);
		Vector3 rot = CameraPivot.localRotation.eulerAngles;
		xRot = rot.y;
		yRot = rot.x;
		
		lastMousePosition = Input.mousePosition;
	}
	
	void Update () {
		if(allowKeyboardMovement){
			if(Input.GetKey(KeyCode.W)){
				slugMove.Contract(Time.deltaTime, true);
			}
			
			// S stretches the head forward; A or D held with it adds 6 degrees of steering per
			// second, spent at the next new path point.
			if(Input.GetKey(KeyCode.S)){
				if(Input.GetKey(KeyCode.A))
					slugMove.CurrentSteer += 6 * Time.deltaTime;
				else if(Input.GetKey(KeyCode.D))
					slugMove.CurrentSteer -= 6 * Time.deltaTime;
				slugMove.Escalate(Time.deltaTime);
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Space)){
			slugMove.animator.SetTrigger("Greet");
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}
	
	void LateUpdate () {
		Vector3 mouseDelta = Input.mousePosition - lastMousePosition;
		lastMousePosition = Input.mousePosition;
		// Min and Max let minDist and maxDist come in either order; the defaults keep the distance
		// in [-15, -3].
		dist = Mathf.Clamp(dist + scrollSensitifity * Input.mouseScrollDelta.y, Mathf.Min(minDist, maxDist), Mathf.Max(minDist, maxDist));
		CameraReference.localPosition = dist * Vector3.forward;
		// Yaw accumulates freely while pitch is clamped to minYRot..maxYRot.
		if(Input.GetMouseButton(0)){
			xRot += xSensitfity * mouseDelta.x;
			yRot = Mathf.Clamp(yRot + ySensifity * mouseDelta.y, minYRot, maxYRot);
			CameraPivot.localRotation = Quaternion.Euler(yRot, xRot, 0);
		}
	}
}

public class SlugMovement : MonoBehaviour {
	
	/// <summary>
	/// Holds the path and coordinate array by reference, so later movement changes a taken snapshot
	/// unless it is copied.
	/// </summary>
	[System.Serializable]
	public struct SlugState {
		public BonePath path;
		public float[] pathPositions;
		public SlimeManager.SlimeData lastSlime;
	}
	
	public GameObject[] bones;//head first
	public float upCorrection;
	public float CurrentSteer;//degrees that the head turns at its next new point
	
	private BoneChain chain;
	private BonePath path = new BonePath();
	private Vector3 upVec = Vector3.up;
	
	private Animator _animator;
	public Animator animator {
		get {
			if(_animator == null)
				_animator = GetComponentInChildren<Animator>();
			return _animator;
		}
	}
	
	public SlugState state {
		get {
			SlugState s;
			s.path = path;
			s.pathPositions = chain.pathPositions;
			s.lastSlime = SlimeManager.Instance.lastSlime;
			return s;
		}
		// Replaces the path and coordinates, reposes the bones at once and puts the slime pool
		// back to the saved last slime.
		set {
			path = value.path;
			chain.pathPositions = value.pathPositions;
			chain.ApplyBonesToPath(path);
			SlimeManager.Instance.lastSlime = value.lastSlime;
		}
	}
	
	void Start () {
		chain = new BoneChain(bones);
		for(int i = bones.Length - 1; i >= 0; i--)
			path.Add(new BonePosition(bones[i].transform.position, bones[i].transform.rotation));
	}
	
	/// <summary>
	/// Stretch the head forward along the ground while the body holds,
	/// no further ahead of the tail than the path remembers.
	/// </summary>
	public void Escalate(float delta){
		// The head may not pass the tail's coordinate plus 12 minus 2, keeping every bone within
		// the points the ring keeps; tail at 3 gives a limit of 13.
		chain.MoveTip(Mathf.Min(delta, chain.pathPositions[bones.Length - 1] + path.positions.Length - 2 - chain.tipPathPosition));
		// Adds ground points until the newest is at or beyond the head, so At always has the
		// points it interpolates.
		while(chain.tipPathPosition > path.length - 1)
			AddPathPoint();
		chain.ApplyBonesToPath(path);
	}
	
	/// <summary>
	/// Draw the stretched body together: behind the held head, or the head back toward the body.
	/// </summary>
	public void Contract(float delta, bool holdHead){
		if(holdHead)
			chain.RelaxPositions(delta);
		else
			chain.ForwardRelaxPositions(delta);
		chain.ApplyBonesToPath(path);
	}
	
	/// <summary>
	/// Repeats the last step rotated by CurrentSteer about up and casts down from upCorrection
	/// above it; a hit lands the point on the surface and up follows its normal, otherwise the
	/// unsnapped point is kept. Needs at least two path points.
	/// </summary>
	void AddPathPoint(){
		BonePosition next = path.tip;
		Quaternion steer = Quaternion.AngleAxis(CurrentSteer, upVec);
		Ray down = new Ray(next.position + upCorrection * upVec + steer * (next.position - path[path.length - 2].position), -upVec);
		RaycastHit hit;
		Physics.Raycast(down, out hit);
		if(hit.collider != null){
			next.position = hit.point;
			upVec = hit.normal;
		}
		next.rotation = steer * next.rotation;
		path.Add(next);
		CurrentSteer = 0;
		SlimeManager.Instance.SlimeAt(next.position, upVec);
	}
}
