/*
 * Receives UDP datagrams on the given port and applies the newest one as JSON to a SlugMovement's
 * state. Asynchronous callbacks store the latest text and increment a counter. Update applies a
 * datagram only when the counter has moved, so of several datagrams arriving between two frames
 * only the last is used. Start arms the first receive.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Text;

public class NetworkServer : MonoBehaviour {

    public SlugMovement slugMovement;
    public int port;

    UdpClient client;
    IPEndPoint EndPoint;
    int packageCount;
    int lastHandledPackage;
    string lastReceivedPackage = string.Empty;

    // Update is called once per frame
    void Update () {
        DisplayInfo.Print("packages " + packageCount.ToString());
        if (packageCount > lastHandledPackage)
        {
            slugMovement.state = JsonUtility.FromJson<SlugMovement.SlugState>(lastReceivedPackage);
            lastHandledPackage = packageCount;
            Debug.Log("Handeld package " + lastHandledPackage);
        }
    }

    // Use this for initialization
    public void Start()
    {
        EndPoint = new IPEndPoint(IPAddress.Any, port);
        client = new UdpClient(EndPoint);
        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
        Receive();
    }

    public void Receive()
    {
        client.BeginReceive(new System.AsyncCallback(ReceiveData), null);
    }
    /// <summary>
    /// Each completed receive arms the next one. Once OnDestroy closes the client, the
    /// ObjectDisposedException that follows ends the chain.
    /// </summary>
    void ReceiveData(System.IAsyncResult result)
    {
        try
        {
            var buffer = client.EndReceive(result, ref EndPoint);
            lastReceivedPackage = Encoding.UTF8.GetString(buffer);
            packageCount += 1;
            Receive();
        }
        catch (System.ObjectDisposedException)
        {
            // the socket was closed at destroy
        }
    }

    void OnDestroy()
    {
        client.Close();
    }
}
