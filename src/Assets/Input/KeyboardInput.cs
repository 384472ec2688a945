/*
 * Drives the first SlugMove found in the scene from the keyboard. Pressing the forward key starts
 * a step, turning if left or right is held at that moment. While the step runs, holding the pull
 * key advances it by frame time, and otherwise holding forward pushes. Escape quits, and the sound
 * key crossfades the child Animator to the SoundAnim state.
 */
using UnityEngine;
using System.Net.Sockets;

public class KeyboardInput : MonoBehaviour
{

    public KeyCode ForwardKey = KeyCode.W;
    public KeyCode LeftKey = KeyCode.A;
    public KeyCode RightKey = KeyCode.D;
    public KeyCode PullKey = KeyCode.S;
    public KeyCode SoundKey = KeyCode.Space;
    public string SoundAnim = "idle";
    private Animator _anim;

    public float Speed = 4f;
    private SlugMove move;

    public Animator anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = GetComponentInChildren<Animator>();
            }
            return _anim;
        }
    }

    // Use this for initialization
    void Start()
    {
        move = FindObjectOfType<SlugMove>();
    }

    // Update is called once per frame
    void Update()
    {


            if (Input.GetKeyDown(ForwardKey))
            {
                move.Move(Input.GetKey(LeftKey), Input.GetKey(RightKey));
            }

            // Pull wins over push when both keys are held, because push sits in the else branch.
            if (Input.GetKey(PullKey))
            {
                move.Pull(Time.deltaTime);
            }
            else if (Input.GetKey(ForwardKey))
            {
                move.Push(Time.deltaTime);
            }

        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (Input.GetKeyDown(SoundKey))
        {
            anim.CrossFade(SoundAnim, 0.3f);
        }
    }
}
