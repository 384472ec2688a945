/*
 * Each frame, serialises the state of a SlugMovement component to JSON and sends it as one UTF-8
 * UDP datagram to the configured address and port, which is the broadcast address by default. The
 * SlugMovement comes from the serialized field or, if that is unset, is looked up lazily on the
 * same GameObject. Start creates the client that every Update uses.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Text;

public class NetworkClient : MonoBehaviour
{
    [SerializeField]
    private SlugMovement _slugMovement;

    public int port = 5000;
    public string ip = "255.255.255.255";

    private IPEndPoint endPoint;
    private Socket sock;
    private UdpClient client;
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
    // Use this for initialization
    void Start()
    {
        client = new UdpClient();
        client.EnableBroadcast = true;
        endPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        Debug.Log(endPoint.Port);
    }
    // Update is called once per frame
    void Update()
    {
        var json = JsonUtility.ToJson(slugMovement.state);
        var buffer = System.Text.Encoding.UTF8.GetBytes(json);
        client.Send(buffer, buffer.Length, endPoint);
    }
}
