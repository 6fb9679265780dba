using UnityEngine;
using System;
using System.Net;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Security.Cryptography;

public class WebSocketServer : MonoBehaviour
{
	
	TcpListener server = null;
	NetworkStream stream = null;
	Thread oThread;
	
	public static string ByteArrayToString(byte[] ba)
	{
		StringBuilder hex = new StringBuilder(ba.Length * 2);
		foreach (byte b in ba)
			hex.AppendFormat("{0:x2}", b);
		return hex.ToString();
	}
	
	private List<byte[]> decodeWebsocketFrame(byte[] bytes)
	{
		List<byte[]> results = new List<byte[]>();
		int ix = 0;
		// Each frame is read as a 2-byte header, an extended length when the header gives 126 or
		// 127, and a 4-byte mask. Decoding stops once 6 or fewer bytes remain.
		while (ix + 6 < bytes.Length) {
			// Removes the mask bit. For example, 0x85 gives 5 payload bytes. 126 and 127 are
			// followed by a 2- or 8-byte big-endian length. A negative result or an overrun ends
			// decoding.
			int length = bytes [ix + 1] - 0x80;
			int head = length == 126 ? 4 : length == 127 ? 10 : 2;
			if (head > 2) {
				length = 0;
				for (int k = ix + 2; k < Math.Min(ix + head, bytes.Length); k++) length = length << 8 | bytes [k];
			}
			if (length < 0 || length > bytes.Length - (ix + head + 4)) {
				break;
			}
			byte[] mask = new byte[] { bytes [ix + head], bytes [ix + head + 1], bytes [ix + head + 2], bytes [ix + head + 3] };
			byte[] decoded = new byte[length];
			for (int i = 0; i < length; i++) {
				int j = ix + head + 4 + i;
				// The masking key repeats every 4 bytes.
				decoded [i] = (byte) (bytes [j] ^ mask [i % 4]);
			}

			ix = ix + head + 4 + length;
			results.Add(decoded);
		}
		return results;
	}
	
	private void Server() {
		try {
			server = new TcpListener(IPAddress.Parse("127.0.0.1"), 1337);
			server.Start();
			Debug.Log("Start server: 127.0.0.1:1337");
			
			// Only one client is served at a time. The next accept waits until handleClient
			// returns.
			while (true) {
				try {
					handleClient();
				} catch (System.IO.IOException e) {
					// A client lost while reading or writing ends only its own connection.
					Debug.Log("Exception: " + e);
					stream.Close();
				}
			}
		} catch (Exception e) {
			Debug.Log("Exception: " + e);
		}
	}
	
	private void sendData(byte[] data) {
		byte[] dataframe = new byte[2 + data.Length];
		dataframe[0] = (byte) 0x82;
		// The length has to fit in the single length byte. A server's frames carry no mask.
		dataframe[1] = (byte) data.Length;
		for(int i = 0; i < data.Length; i++) {
			dataframe[2 + i] = data[i];
		}
		
		stream.Write(dataframe, 0 , dataframe.Length);
	}
	
	private void handleClient() {
		TcpClient client = server.AcceptTcpClient();
		
		Debug.Log("Client connected: ");
		stream = client.GetStream();
		
		while (true) {
			// Busy-waits for data or for the client to hang up, and leaves when OnApplicationQuit
			// requests an abort.
			while (!stream.DataAvailable && !client.Client.Poll(0, SelectMode.SelectRead)) {
				if(Thread.CurrentThread.ThreadState == System.Threading.ThreadState.AbortRequested) {
					Debug.Log("End Thread!");
					client.Close();
					return;
				}
			}
			
			// One read takes whatever is buffered, so it may contain several frames.
			byte[] bytes = new byte[client.Available];
			
			stream.Read(bytes, 0, bytes.Length);
			Debug.Log("bytes["+bytes.Length+"]="+ByteArrayToString(bytes));
			String data = Encoding.UTF8.GetString(bytes);
			
			// 0x88 is a close frame. Nothing to read means the client hung up.
			if (bytes.Length == 0 || bytes[0] == 0x88) {
				Debug.Log("End Client loop");
				break;
			} else if(new Regex("^GET").IsMatch(data)) {
				Byte[] response = Encoding.UTF8.GetBytes("HTTP/1.1 101 Switching Protocols" + Environment.NewLine
				                                         + "Connection: Upgrade" + Environment.NewLine
				                                         + "Upgrade: websocket" + Environment.NewLine
				                                         + "Sec-WebSocket-Accept: " + Convert.ToBase64String(
					SHA1.Create().ComputeHash(
						Encoding.UTF8.GetBytes(
							new Regex("Sec-WebSocket-Key: (.*)").Match(data).Groups[1].Value.Trim() + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11"
						)
					)
				) + Environment.NewLine
				                                         + Environment.NewLine);
				
				stream.Write(response, 0, response.Length);
				Debug.Log("GET: "+data);
			} else if(bytes[0] == 0x81 || bytes[0] == 0x82) {
				List<byte[]> msgs = decodeWebsocketFrame(bytes);
				Debug.Log("Messages: " + msgs.Count);
				foreach (byte[] msg in msgs) {
					Debug.Log("Message: " + ByteArrayToString(msg));
				}
				sendData(new byte[]{1,2,3,4});
			}
		}
		
		stream.Close();
		client.Close();
		
	}
	
	void Start () {
		oThread = new Thread( new ThreadStart(Server));
		oThread.Start();
	}
	
	void OnApplicationQuit() {
		server.Stop();
		oThread.Abort();
	}
}
