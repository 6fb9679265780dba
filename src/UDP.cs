using UnityEngine;
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;

public class UDP : MonoBehaviour
{
	// prefs
	public string IP = "203.0.113.13";
	public int port = 8000;
	public IPEndPoint remoteEndPoint;
	public UdpClient client;
	
	// call it
	void Start()
	{
		remoteEndPoint = new IPEndPoint(IPAddress.Parse(IP), port); // endpoint where server is listening
		client = new UdpClient();
		// A single greeting datagram goes out at startup. Send errors are printed rather than
		// thrown, so Start still completes.
		sendString("yoaaa");
	}
	// Update is called once per frame
	void Update()
	{
	}
	// The socket goes with the component.
	void OnDestroy()
	{
		if (client != null) client.Close();
	}
	// sendData
	private void sendString(string message)
	{
		try
		{
			byte[] data = Encoding.UTF8.GetBytes(message);
			client.Send(data, data.Length, remoteEndPoint);
		}
		catch (Exception err)
		{
			print(err.ToString());
		}
	}
}
