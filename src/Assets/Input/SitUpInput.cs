/*
 * Turns accelerometer samples into Contract and Escalate calls on a SlugMovement component. Update
 * buffers acceleration events. A coroutine averages them every evaluationInterval, tests the
 * change against the same window and thresholds as SitUp, and sets a signed target. Update then
 * blends from the previous target to the new one over one interval, passing each frame's share to
 * Contract when the value is negative or Escalate when it is positive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
public class SitUpInput : MonoBehaviour
{

    [SerializeField]
    private SlugMovement _slugMovement;
    public float pushMultiplier = 1;
    public float pullMultiplier = 1;
    public float turnMultiplier = 1;

    private bool pulling;
    private bool pushing = true;

    private float lastMove;
    private float toMove;

    private bool evaluationInitialized;
    public float evaluationInterval;
    public float movementThreshold;
    public float sideMoveThreshold;
    private Vector3 LastAvg;
    private Vector3 IntervalDiff;

    private bool moving;
    private bool lastWasPull;
    private float lastPullVal;
    private float lastPullSideVal;
    List<SitUpDataRecord> dataRecord = new List<SitUpDataRecord>();
    private SlugMovement slugMovement
    {
        get
        {
            if (_slugMovement == null)
            {
                _slugMovement = GetComponent<SlugMovement>();
            }
            return _slugMovement;
        }
    }
    private IEnumerator EvaluateData()
    {
        while (true)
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
                float newValue = 0f;
                // A qualifying interval gives a signed target. A falling y yields a negative value
                // scaled by pushMultiplier, and a rising y a positive one scaled by
                // pullMultiplier. Every other interval yields zero.
                if (Mathf.Sign(IntervalDiff.y) == Mathf.Sign(IntervalDiff.z) && LastAvg.y >= -1f && LastAvg.y <= 0f && LastAvg.z >= 0.5f && LastAvg.z <= 1f && Mathf.Abs(IntervalDiff.y) > movementThreshold && Mathf.Abs(IntervalDiff.z) > movementThreshold)
                {
                    if (IntervalDiff.y < 0f)
                    {
                        lastPullVal = Mathf.Abs(LastAvg.y);
                        lastPullSideVal = LastAvg.x;
                        pushing = true;
                        pulling = false;
                        // The sideways average changes CurrentSteer only beyond sideMoveThreshold.
                        // For example, with turnMultiplier 10 and x 0.3 over a threshold of 0.2,
                        // the steer grows by 3.
                        if (Mathf.Abs(lastPullSideVal) > sideMoveThreshold)
                        {
                            slugMovement.CurrentSteer += turnMultiplier * lastPullSideVal;
                        }
                        newValue = pushMultiplier * IntervalDiff.y;
                    }
                    else
                    {
                        lastWasPull = true;
                        pushing = false;
                        pulling = true;
                        newValue = pullMultiplier * IntervalDiff.y;
                    }
                }
                else
                {
                    pulling = false;
                    pushing = false;
                    newValue = 0f;
                }

                // The old target becomes the start of the blend and the timer restarts, so Update
                // eases from the previous value to the new one across the next interval.
                lastMove = toMove;
                toMove = newValue;
                interpolationTime = 0;
            }
            else
            {
                evaluationInitialized = true;
            }
            dataRecord.Clear();
        }
    }

    public void AddDataPoint(SitUpDataRecord data)
    {
        dataRecord.Add(data);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(EvaluateData());
    }

    // Update is called once per frame
    float interpolationTime;
    void Update()
    {
        foreach (var acceleration in Input.accelerationEvents)
        {
            SitUpDataRecord record = new SitUpDataRecord(acceleration.deltaTime, acceleration.acceleration);
            dataRecord.Add(record);
        }
        // The blend reaches toMove once interpolationTime equals evaluationInterval and then holds
        // there. With lastMove 0, toMove -0.2 and half an interval gone, currentVal is -0.1.
        var currentVal = Mathf.Lerp(lastMove, toMove, Mathf.Clamp01(interpolationTime / evaluationInterval));

        interpolationTime += Time.deltaTime;
        // A negative value contracts by its magnitude and a positive one escalates, each scaled by
        // the frame's share of the interval; exactly zero does nothing.
        if (currentVal < 0)
        {
            slugMovement.Contract(-currentVal * (Time.deltaTime / evaluationInterval), true);
        }
        else if(currentVal > 0) 
        {
            slugMovement.Escalate(currentVal * (Time.deltaTime / evaluationInterval));
        }

    }
}
