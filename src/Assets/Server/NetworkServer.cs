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
    int lastHandeldPackage;
    string lastRecivedPackage = string.Empty;

    // Update is called once per frame
    void Update () {
        DisplayInfo.Print("packages " + packageCount.ToString());
        if (packageCount > lastHandeldPackage)
        {
            slugMovement.state = JsonUtility.FromJson<SlugMovement.SlugState>(lastRecivedPackage);
            lastHandeldPackage = packageCount;
            Debug.Log("Handeld package " + lastHandeldPackage);
        }
    }

    // Use this for initialization
    public void Start()
    {
        EndPoint = new IPEndPoint(IPAddress.Any, port);
        client = new UdpClient(EndPoint);
        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
        Recive();
    }

    public void Recive()
    {
        client.BeginReceive(new System.AsyncCallback(ReceiveData), null);
    }
    void ReceiveData(System.IAsyncResult result)
    {
        try
        {
            var buffer = client.EndReceive(result, ref EndPoint);
            lastRecivedPackage = Encoding.UTF8.GetString(buffer);
            packageCount += 1;
            Recive();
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
