/*
 * Destroys its GameObject on Awake unless the running platform appears in the platforms list set
 * in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemoveIfNotPlatform : MonoBehaviour
{
    [SerializeField]
    public List<RuntimePlatform> platforms;
    void Awake()
    {
        Debug.Log(Application.platform);
        if (!platforms.Contains(Application.platform))
        {
            Destroy(gameObject);
        }
    }
}
