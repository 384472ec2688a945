/*
 * Turns device accelerometer samples into steps of the first SlugMove in the scene. Update buffers
 * each frame's acceleration events and pulls or pushes the slug by its share of toMove, and
 * optional indicator objects show the current phase. Start launches one of two coroutines:
 * EvaluateData, which classifies the change in average acceleration once per evaluationInterval,
 * or a timed simulation when randomMovement is set. It also starts a loop that plays HelloAnim at
 * random times. With sendData, each evaluation is also sent as JSON text over UDP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

public struct SitUpDataRecord
{
    public float time;
    public Vector3 acc;
    public SitUpDataRecord(float t, Vector3 a)
    {
        time = t;
        acc = a;
    }
}

public class SitUp : MonoBehaviour
{
    public float pushPullFactor;
    public bool sendData;
    public string ip = "192.168.0.100";
    public int port = 5000;
    IPAddress addr;
    public bool randomMovement;
    public float randSpeed = 0.5f;
    public float randTurn = 0.1f;
    public float speedMultiplier = 1f;
    public float turnMultiplier = 1f;
    public float helloMin = 1f;
    public float helloMax = 15f;
    public string HelloAnim;

    public string dataFile;
    public GameObject PullIndicator;
    public GameObject PushIndicator;

    IPEndPoint endPoint;
    Socket sock;
    SlugMove _move;

    /// <summary>
    /// pulling and pushing are the phase flags that Update reads, and toMove is the amount spread
    /// over one interval. Because pushing starts true, Update pushes by zero until the first
    /// evaluation sets toMove.
    /// </summary>
    bool pulling;
    bool pushing = true;
    float toMove;

    bool evaluationInitialized;
    public float evaluationInterval;
    public float movementThreshold;
    public float sideMoveThreshold;
    private Vector3 LastAvg;
    private Vector3 IntervalDiff;

    public float ForwardUnit;

    bool moving;

    List<SitUpDataRecord> dataRecord = new List<SitUpDataRecord>();

    SlugMove move
    {
        get
        {
            if (_move == null)
            {
                _move = FindObjectOfType<SlugMove>();
            }
            return _move;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (sendData)
        {
            addr = IPAddress.Parse(ip);
            endPoint = new IPEndPoint(addr, port);
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }
        if (randomMovement)
        {
            StartCoroutine(SimulateMovement());
        }
        else
        {
            StartCoroutine(EvaluateData());
        }
        StartCoroutine(SayHello());
    }

    Animator _anim;

    public Animator anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = move.GetComponentInChildren<Animator>();
            }
            return _anim;
        }
    }
    
    float lastPullVal;
    float lastPullSideVal;
    bool lastWasPull;
	/// <summary>
	/// Loops forever, waiting a random time between helloMin and helloMax seconds before each 0.3 s
	/// crossfade.
	/// </summary>
	IEnumerator SayHello() {
		while(true){
			yield return new WaitForSeconds(UnityEngine.Random.Range(helloMin, helloMax));
			anim.CrossFade(HelloAnim, 0.3f);
		}
	}
    
    /// <summary>
    /// After one second, repeatedly starts a step of length 1, pushes for five evaluation
    /// intervals, then pulls for five more. lastPullSideVal is set only in EvaluateData, which does
    /// not run in this mode, so the turn stays 0.
    /// </summary>
    IEnumerator SimulateMovement() {
        yield return new WaitForSeconds(1f);
        while (true)
        {
            Debug.Log("Step");
            move.MoveForward(1f, turnMultiplier * lastPullSideVal);
            toMove = 0.1f;
            pushing = true;
            pulling = false;
            yield return new WaitForSeconds(5 * evaluationInterval);
            pulling = true;
            pushing = false;
            yield return new WaitForSeconds(5 * evaluationInterval);
        }
    }

    /// <summary>
    /// Every evaluationInterval seconds, averages the buffered samples and compares the result with
    /// the previous average. An interval with no samples is skipped. The first interval that has
    /// data only sets the baseline.
    /// </summary>
    IEnumerator EvaluateData()
    {
        while(true)
        {
            yield return new WaitForSeconds(evaluationInterval);
            var dataCount = dataRecord.Count;
            if (dataCount < 1)
            {
                continue;
            }
            Vector3 Avg = Vector3.zero;
            dataRecord.ForEach(i => Avg += i.acc);
            Avg /= dataCount;

            IntervalDiff = Avg - LastAvg;
            LastAvg = Avg;
            if (evaluationInitialized)
            {
                // A movement counts only when y and z change in the same direction, each by more
                // than movementThreshold, while the new average keeps y in [-1, 0] and z in [0.5,
                // 1]. For example, an average of (0, -0.6, 0.5) after (0, -0.4, 0.6) gives a diff
                // of (0, -0.2, -0.1). With a threshold of 0.05 this passes and is handled as a
                // falling y.
                if (Mathf.Sign(IntervalDiff.y) == Mathf.Sign(IntervalDiff.z) && LastAvg.y >= -1f && LastAvg.y <= 0f && LastAvg.z >= 0.5f && LastAvg.z <= 1f && Mathf.Abs(IntervalDiff.y) > movementThreshold && Mathf.Abs(IntervalDiff.z) > movementThreshold)
                {
                    // A falling y starts a push. A step is taken first only if the previous
                    // movement was a pull. The average's absolute y and its x are then stored for
                    // the next step, and toMove becomes the size of the y change.
                    if (IntervalDiff.y < 0f)
                    {
                        if (lastWasPull)
                        {
                            move.MoveForward(ForwardUnit, turnMultiplier * lastPullSideVal);
                            lastWasPull = false;
                        }
                        lastPullVal = Mathf.Abs(LastAvg.y);
                        lastPullSideVal = LastAvg.x;
                        pushing = true;
                        pulling = false;
                        toMove = Mathf.Abs(IntervalDiff.y);
                    }
                    else
                    {
                        // A rising y marks a pull; the step itself is taken by the next qualifying
                        // interval in which y falls.
                        lastWasPull = true;
                        pushing = false;
                        pulling = true;
                        toMove = IntervalDiff.y;
                    }
                }
                else
                {
                    pulling = false;
                    pushing = false;
                }
                if (sendData)
                {
                    var buffer = Encoding.UTF8.GetBytes("{" +
                        "  \"type\":  \"eval\"," +
                        "  \"diff\": [ " + IntervalDiff.x + ", " + IntervalDiff.y + ", " + IntervalDiff.z + " ]," +
                        " \"time\": " + Time.time + "," +
                        " \"dataCount\": " + dataCount + " " +
                        "}\n");
                    sock.SendTo(buffer, endPoint);
                }
                Debug.Log(IntervalDiff);
            }
            else
            {
                evaluationInitialized = true;
            }
            // Clearing after each evaluation means every average covers only the samples from the
            // last interval.
            dataRecord.Clear();
        }
    }

    public void AddDataPoint(SitUpDataRecord data)
    {
        dataRecord.Add(data);
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var acceleration in Input.accelerationEvents)
        {
            SitUpDataRecord record = new SitUpDataRecord(acceleration.deltaTime, acceleration.acceleration);
            dataRecord.Add(record);
        }
            
            
       
        // Scaling by frame time over evaluationInterval makes one interval's worth of frames add
        // up to toMove. With toMove 0.1, an interval of 0.2 s and a 0.02 s frame, each frame
        // passes 0.01.
        if (pulling)
        {
            move.Pull(toMove * (Time.deltaTime/evaluationInterval));
        }
        if (pushing)
        {
            move.Push(toMove * (Time.deltaTime / evaluationInterval));
        }

        if (PullIndicator != null)
        {
            PullIndicator.SetActive(pulling);
        }

        if (PushIndicator != null)
        {
            PushIndicator.SetActive(pushing);
        }
		
    }
}
