/*
 * Keeps the camera at PositionReference and aimed at LookReference. Start places it there
 * directly. Each Update moves it by the remaining offset through its CharacterController, so
 * colliders can block it.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    [SerializeField]
    private CharacterController _cconrol;
    public Transform CameraPivot;
    public Transform PositionReference;
    public Transform LookReference;
    public float TurnSpeed = 180;

    private CharacterController cconrol {
        get {
            if (_cconrol == null) {
                _cconrol = GetComponent<CharacterController>();
            }
            return _cconrol;
        }
    }

    private void Start() {
        transform.position = PositionReference.transform.position;
        transform.LookAt(LookReference.transform.position);
    }

    /// <summary>
    /// Rotates CameraPivot about the parent-space x axis at TurnSpeed degrees per second until at
    /// least 180 degrees have accumulated; the last frame can turn past 180.
    /// </summary>
    System.Collections.IEnumerator TurnCameraPivot() {
        float t = 0f;
        while (t < 180f) {
            float td = Time.deltaTime * TurnSpeed;
            CameraPivot.localRotation = Quaternion.Euler(td, 0f, 0f) * CameraPivot.localRotation;
            t += td;
            yield return null;
        }
    }

    // Update is called once per frame
    private void Update () {
        cconrol.Move(PositionReference.transform.position - transform.position);
        transform.LookAt(LookReference.position);
    }
}
