/*
 * Animates a slug body as a chain of bone objects crawling over colliders. A step starts with
 * Move, MoveForward, or the first Escalate after a Contract. It ray-casts a new head target,
 * shifts every bone's current pose into the next target slot and resets the per-bone blends. Pull,
 * Push, Contract and Escalate then raise those blends, and MoveLine places each bone between its
 * slot pair, so each bone slides toward where its predecessor stood. AdjustStretch then thickens
 * middle bones that are compressed.
 */
using UnityEngine;
using System.Linq;

public class SlugMove : MonoBehaviour {

    public GameObject[] bonesLeft;

    public GameObject[] bones;

    public GameObject[] bonesRight;

    public GameObject slime;
    public int SlimeEmitterBone;

    /// <summary>
    /// Slot 0 is the head's next target, and slot i+1 holds bone i's position from when the step
    /// began. Bone i therefore blends from slot i+1 to slot i, which is why the array is one longer
    /// than bones.
    /// </summary>
    Vector3[] boneAim;

    Vector3[] scaleBackup;

    float[] boneDistBackup;

    public AnimationCurve strechFactor;

    Quaternion[] boneAimQ;
    float slimeTime;

    public float upCorrection;

	public float pushMultiplier = 4f;

    float inMove;

    public bool moving
    {
        get
        {
            return (inMove >= 1);
        }
    }

    Vector3 upVec;
    Vector3 sideVec;
    Vector3 frontVec;

    public float speed;
    public float stepSpeed;

    public GameObject sideIndicator;
    public GameObject upIndicator;

    public float turnAngle;

    Quaternion upRot;
    Quaternion sideRot;

    Vector3 originalForward;
    Vector3 originalUp;
    Vector3 originalNorm;
    Vector3 originalSide;

    Vector3 displaceL;
    Vector3 displaceR;

    /// <summary>
    /// Per-bone blend from the previous pose (0) to the target (1), reset to 0 at every step.
    /// </summary>
    public float[] currentLerp;
    public float currentContractedness;
    float lastContractedness;
    float remainingContractedness;

    public AnimationCurve PushCurve;
    private bool inContract;

    public float SlimeEmission = 4f;

    void OnDrawGizmos()
    {
        Vector3 from;
        for (int i = 0; i != bones.Length; i++)
        {
            from = bones[i].transform.position;
            Gizmos.color = Color.red;
            Gizmos.DrawLine(from, from + bones[i].transform.forward);
            Gizmos.color = Color.green;
            Gizmos.DrawLine(from, from + bones[i].transform.up);
        }

        Gizmos.color = Color.green;
        from = bones[0].transform.position;
        Gizmos.DrawLine(from, from + upVec);
        Gizmos.DrawSphere(from + upVec, 0.2f);

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(from, from + stepSpeed * frontVec);
        Gizmos.DrawSphere(from + stepSpeed * frontVec, 0.2f);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(from, from + sideVec);
        Gizmos.DrawSphere(from + sideVec, 0.2f);
    }

    /// <summary>
    /// Builds a rotation that first turns mainDirectionFrom onto mainDirectionTo. It then spins
    /// about mainDirectionTo so that the rotated aligning direction, with its component along that
    /// axis removed, matches the same projection of aligningDirectionTo.
    /// </summary>
    public static Quaternion alignToWorld(Vector3 mainDirectionFrom, Vector3 mainDirectionTo, Vector3 aligningDirectionFrom, Vector3 aligningDirectionTo)
    {

        //rotate your local space towards the world space, so that mainDirectionFrom points to mainDirectionTo.
        Quaternion mainRotation = Quaternion.FromToRotation(mainDirectionFrom, mainDirectionTo);
        aligningDirectionFrom = mainRotation * aligningDirectionFrom;

        //remove the component along the up vector
        Vector3 fromPerp = aligningDirectionFrom - Vector3.Project(aligningDirectionFrom, mainDirectionTo);
        Vector3 toPerp = aligningDirectionTo - Vector3.Project(aligningDirectionTo, mainDirectionTo);
        //calculate the rotation between the two planes.
        Quaternion fromAlignRotation = Quaternion.FromToRotation(fromPerp, toPerp);

        return fromAlignRotation * mainRotation;
    }
    /// <summary>
    /// Drops every bone in b straight down onto the collider below and stores the hit points as
    /// targets. It rotates bones using the ground normal and the direction of the chain, optionally
    /// spawns a slime object at each bone, and sizes currentLerp. It also backs up scale and
    /// spacing for AdjustStretch, which needs bones to have at least three entries.
    /// </summary>
    void InitAlign(GameObject[] b, Vector3[] bAim)
    {
        Vector3[] Up = new Vector3[b.Length];
        scaleBackup = new Vector3[bones.Length - 3];
        boneDistBackup = new float[bones.Length - 3];
        // Index i-2 covers bones 2 through Length-2, each paired with the bone after it; with 8
        // bones that gives five entries.
        for (int i = 2; i < bones.Length - 1; i++)
        {
            scaleBackup[i - 2] = bones[i].transform.localScale;
            boneDistBackup[i - 2] = Vector3.Distance(bones[i].transform.position, bones[i + 1].transform.position);
        }
        for (int i = 0; i != b.Length; i++)
        {
            Vector3 from = b[i].transform.position;
            Ray down = new Ray(from, Vector3.down);
            RaycastHit hit;
            Physics.Raycast(down, out hit);

            bAim[i] = hit.point;
            Up[i] = hit.normal;
           
        }
        inMove = 1;
		for (int i = 0; i != b.Length; i++)
        {
            b[i].transform.position = bAim[i];
        }
        for (int i = 0; i != b.Length; i++)
        {
            Vector3 dir;
            if (i == 0)
            {
                dir = b[1].transform.position - b[0].transform.position;
            }
            else
            {
                dir = b[i].transform.position - b[i - 1].transform.position;
            }
            dir.Normalize();
            Quaternion rot = alignToWorld(b[i].transform.up, -Up[i], b[i].transform.forward, dir);
            b[0].transform.rotation = rot;
            if (slime)
            {
                GameObject.Instantiate(slime, b[i].transform.position + 0.01f * Up[i], rot * Quaternion.Euler(0, 0, 90));
            }
        }
        currentLerp = new float[bones.Length];
    }

    /// <summary>
    /// Lerps each bone's position and rotation from slot i+1 to slot i by currentLerp[i]. At 0.5,
    /// bone 2 sits halfway between its own start and bone 1's start.
    /// </summary>
    void MoveLine(GameObject[] b, Vector3[] bAim, Quaternion[] bAimQ)
    {
        for(int i = 0; i != b.Length; i++)
        {
            GameObject target = b[i];
			target.transform.position = Vector3.Lerp(bAim[i+1], bAim[i], currentLerp[i]);
			target.transform.rotation = Quaternion.Lerp(bAimQ[i+1], bAimQ[i], currentLerp[i]);
        }
    }

    // Use this for initialization
    void Start () {
        upVec = Vector3.up;
        upVec.Normalize();
        sideVec = Vector3.left;
        sideVec.Normalize();

        originalForward = bones[0].transform.forward;
        originalUp = bones[0].transform.up;

        frontVec = Vector3.Cross(upVec, sideVec);

        Vector3 from = bones[0].transform.position;
        Ray down = new Ray(from, Vector3.down);
        RaycastHit hit;
        Physics.Raycast(down, out hit);

        upVec = hit.normal;
        boneAim = new Vector3[bones.Length + 1];
        boneAimQ = new Quaternion[bones.Length + 1];

        InitAlign(bones, boneAim);
        // Takes thirty steps, each turning randomly or going straight and each finished by Pull(1)
        // before the next begins.
        for (int i = 0; i != 30; i++)
        {
            Move(UnityEngine.Random.value > .5f, UnityEngine.Random.value > .5f);
            Pull(1);
        }

    }

    /// <summary>
    /// Computes the head's next target and rotation for one step. A forward ray that hits a surface
    /// within stepSpeed moves the target there and adopts that surface's normal as up at once. For
    /// example, with stepSpeed 1 and a wall 0.4 away, 0.6 of the step remains. The rest of the step
    /// is then probed along frontVec and dropped onto the surface. The new normal is returned
    /// through newUpVec for the caller to store.
    /// </summary>
    void FindNextPos(GameObject[] b, Vector3[] bAim, Quaternion[] bAimQ, out Vector3 newUpVec)
    {
        newUpVec = upVec;
        float remainingStepspeed = stepSpeed;
        Ray front = new Ray(b[0].transform.position, frontVec);
        RaycastHit hitFront;
        Physics.Raycast(front, out hitFront);
        float fDist = Vector3.Distance(b[0].transform.position, hitFront.point);
        if (hitFront.collider && fDist <= remainingStepspeed)
        {
            bAim[0] = hitFront.point;
            upVec = hitFront.normal;
            frontVec = Vector3.Cross(upVec, sideVec);

            remainingStepspeed -= (Vector3.Distance(b[0].transform.position, hitFront.point));
        }
        // The probe starts upCorrection above the target along up and is cast along -up. If it
        // hits nothing, bAim[0] and newUpVec keep their earlier values.
        Vector3 nextPos = bAim[0] + upCorrection * upVec + frontVec * remainingStepspeed;
        Ray down = new Ray(nextPos, -upVec);
        RaycastHit hit;
        Physics.Raycast(down, out hit);
        if (hit.collider != null)
        {
            bAim[0] = hit.point;
            newUpVec = hit.normal;
            frontVec = Vector3.Cross(upVec, sideVec);
        }
        // The head rotation turns the reference up onto -upVec, then spins about that axis so the
        // reference forward lines up with -frontVec on the surface, the same construction as
        // alignToWorld.
        Vector3 fromVector = originalUp;
        Vector3 toVector = -upVec;

        Vector3 oldForward = originalForward;
        Vector3 newForward = -frontVec;
        newForward.Normalize();
        // Rotate to align newNormal with oldNormal
        Quaternion gimbalCorrection = Quaternion.FromToRotation(fromVector, toVector);
        //now rotate old forward to align with new forward
        oldForward = gimbalCorrection * oldForward;
        //find a forward vector on the surface
        Vector3 projOriginalFV = oldForward - Vector3.Project(oldForward, toVector);
        Vector3 projNewFV = newForward - Vector3.Project(newForward, toVector);

        //rotate the first forward vector to match the second one
        Quaternion SurfaceAlignment = Quaternion.FromToRotation(projOriginalFV, projNewFV);

        bAimQ[0] = SurfaceAlignment * gimbalCorrection;

        // Shifting every current pose one slot back makes each bone's target the pose its
        // predecessor had at the start. A step begun mid-blend therefore starts from those partial
        // poses.
        for (int i = 0; i != b.Length; i++)
        {
            bAim[i + 1] = b[i].transform.position;
            bAimQ[i + 1] = b[i].transform.rotation;
            currentLerp[i] = 0f;
        }
    }

    /// <summary>
    /// Turns the side axis by turnAngle about up for each held direction, so holding both cancels
    /// out. It then recomputes forward and starts a step of stepSpeed.
    /// </summary>
    public void Move(bool left, bool right)
    {
        if (left)
        {
            sideVec = Quaternion.AngleAxis(-turnAngle, upVec) * sideVec;
        }

        if (right)
        {
            sideVec = Quaternion.AngleAxis(+turnAngle, upVec) * sideVec;
        }
        frontVec = Vector3.Cross(upVec, sideVec);
        Vector3 newUp;
        FindNextPos(bones, boneAim, boneAimQ, out newUp);
        upVec = newUp;

        inMove = 0;
    }

    /// <summary>
    /// Move completely forward. Can be used for the main locomotion,
    /// without affecting "rotational" forward momentum.
    /// </summary>
    public void MoveForward(float dist, float rot)
    {
        // Works like Move, but with any turn in degrees and a step length that is also stored as
        // stepSpeed, which later steps and Contract's cap then use.
        sideVec = Quaternion.AngleAxis(rot, upVec) * sideVec;
        frontVec = Vector3.Cross(upVec, sideVec);

        stepSpeed = dist;

        Vector3 newUp;
        FindNextPos(bones, boneAim, boneAimQ, out newUp);
        upVec = newUp;

        inMove = 0;
    }

    /// <summary>
    /// Update joint positions by interpolating from the last to the current new position
    /// by deltaTime.
    /// </summary>
    public void Pull(float delta)
    {
        // Advances every blend by delta, capped at 1, so repeated calls finish the step. A slime
        // object is dropped at SlimeEmitterBone each time the accumulated delta reaches
        // SlimeEmission, which is every 4 units with the default.
        for (int i = 0; i != currentLerp.Length; i++)
        {
            currentLerp[i] = Mathf.Min(currentLerp[i] + delta, 1f);
        }
        MoveLine(bones, boneAim, boneAimQ);

        slimeTime += delta;
        if (slime != null && slimeTime >= SlimeEmission)
        {
            GameObject.Instantiate(slime, bones[SlimeEmitterBone].transform.position + 0.01f * upVec, bones[SlimeEmitterBone].transform.rotation * Quaternion.Euler(0, 0, 90));
            slimeTime = 0;
        }
        AdjustStretch();
    }

    /// <summary>
    /// Move the parts that are behind
    /// </summary>
    public void Push(float delta)
    {
        // Sets each blend to the lower of its value plus delta and PushCurve at the bone's
        // fraction i/(n-1) along the chain. With 5 bones, bone 2 is capped at PushCurve(0.5). A
        // blend above its cap is lowered to it.
        for (int i = 0; i < currentLerp.Length; i++)
        {
            currentLerp[i] = Mathf.Min(
                currentLerp[i] + delta,
                PushCurve.Evaluate(i / (float)(currentLerp.Length - 1))
            );
        }
        MoveLine(bones, boneAim, boneAimQ);
        AdjustStretch();
    }
    
    /// <summary>
    /// Retract the body to make a leap later.
    /// </summary>
    /// <param name="delta"></param>
    public void Contract(float delta)
    {
        // Accumulates delta into currentContractedness, capped at stepSpeed, and sets every blend
        // to that amount capped by PushCurve as in Push. No step is taken here. inContract tells
        // the next Escalate to take it.
        inContract = true;
        currentContractedness += delta;
        currentContractedness = Mathf.Min(stepSpeed, currentContractedness);
        for (int i = 0; i < currentLerp.Length; i++)
        {
            currentLerp[i] = Mathf.Min(
                currentContractedness,
                PushCurve.Evaluate(i / (float)(currentLerp.Length - 1))
            );
        }
        MoveLine(bones, boneAim, boneAimQ);
        AdjustStretch();
    }

    /// <summary>
    /// The first call after a Contract steps forward by the contracted amount with no turn, which
    /// also makes that amount the new stepSpeed, and remembers it. Each call then subtracts delta
    /// and sets every blend to the fraction used. For example, after contracting 0.5, two calls of
    /// 0.1 leave 0.3, so every blend is (0.5-0.3)/0.5 = 0.4.
    /// </summary>
    public void Escalate(float delta)
    {
        if (inContract)
        {
            MoveForward(currentContractedness, 0f);
            remainingContractedness = lastContractedness = currentContractedness;
            currentContractedness = 0;
            inContract = false;
        }

        if (remainingContractedness <= 0f || lastContractedness <= 0f) return;

        remainingContractedness -= delta;
        var totalProgress = (lastContractedness - remainingContractedness) / lastContractedness;

        Debug.Log(totalProgress);
        for (int i = 0; i != currentLerp.Length; i++)
        {
            currentLerp[i] = totalProgress;
        }

        MoveLine(bones, boneAim, boneAimQ);
        AdjustStretch();
    }

    /// <summary>
    /// For each backed-up bone that now sits closer to the next bone than at startup, multiplies
    /// the stored y scale by one plus the fraction of spacing lost, weighted by strechFactor along
    /// the range. Bones that are not compressed keep whatever scale they have.
    /// </summary>
    void AdjustStretch()
    {
        for (int i = 0; i != scaleBackup.Length; i++)
        {
            var curDist = Vector3.Distance(bones[i + 2].transform.position, bones[i + 3].transform.position);
            if (curDist < boneDistBackup[i])
            {
                // With an original spacing of 1 and a current one of 0.8, the loss is 1 -
                // 1/(1/0.8) = 0.2. A curve value of 0.5 makes the factor 0.1, so the y scale
                // becomes 1.1 times the backup.
                float factor = (1f - (1f / (boneDistBackup[i] / curDist))) * strechFactor.Evaluate(i / (float)(scaleBackup.Length - 1));
                Vector3 adjusted = scaleBackup[i];
                adjusted.y = adjusted.y * (1f + factor);
                bones[i + 2].transform.localScale = adjusted;
            }
        }
    }
}
