/*
 * Runs the example's scene through Play and checks its own scripts from outside: the UDP greeting
 * on start, the WebSocket server over real loopback sockets, the hint text, the generated ground
 * tile, mouse look, and the navigation query's log lines. Stream, Write, Handshake and Read are
 * small socket helpers for the WebSocket test, and reads on its streams time out after five
 * seconds.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The scene's own scripts, on the example's scene.
public class SceneTests
{
	[Fact]
	public void UdpGreetsThisMachineOnStart ()
	{
		// The listener binds loopback port 8000 before Play starts the scene, so it is already
		// waiting when the greeting is sent on start.
		using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8000)))
		using (new Play())
		{
			listener.Client.ReceiveTimeout = 5000;
			IPEndPoint from = null;
			Assert.Equal("yoaaa", Encoding.UTF8.GetString(listener.Receive(ref from)));
		}
	}

	[Fact]
	public void WebSocketServerShakesHandsAnswersFramesAndStopsOnQuit ()
	{
		// answer is a final binary frame with payload 1, 2, 3, 4; hi is a final text frame with a
		// 2-byte payload masked by key 1, 2, 3, 4, each byte XORed with its key byte.
		byte[] answer = { 0x82, 4, 1, 2, 3, 4 }, hi = { 0x81, 0x82, 1, 2, 3, 4, 'H' ^ 1, 'i' ^ 2 };
		using (Play play = new Play())
		{
			play.WaitFor("Start server");
			using (TcpClient client = new TcpClient("127.0.0.1", 1337))
			{
				NetworkStream stream = Stream(client);
				Write(stream, Encoding.UTF8.GetBytes("GET / HTTP/1.1\r\nUpgrade: websocket\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\n\r\n"));
				// The handshake reply is read up to its blank line and must carry the accept value
				// for the key that was sent.
				Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=", Handshake(stream));
				// Two masked frames in one read: "Hi" and "Yo".
				Write(stream, new byte[] { 0x81, 0x82, 1, 2, 3, 4, 'H' ^ 1, 'i' ^ 2, 0x82, 0x82, 5, 6, 7, 8, 'Y' ^ 5, 'o' ^ 6 });
				// Two frames arriving in one read get a single answer; the log counts two messages
				// and shows each unmasked payload as hex, so "A" appears as 41.
				Assert.Equal(answer, Read(stream, 6));
				Assert.Contains("Messages: 2", play.Log);
				Assert.Contains("Message: 4869", play.Log);
				Assert.Contains("Message: 596f", play.Log);
				// 126 bytes "A" take the 2-byte extended length; the mask is zero.
				byte[] frame = new byte[8 + 126];
				frame[0] = 0x81;
				// The mask bit plus 126 means the length follows in the next two bytes, here 0 and
				// 126; bytes 4 to 7 are the zero mask, and the payload starts at byte 8.
				frame[1] = 0x80 + 126;
				frame[3] = 126;
				for (int i = 8; i < frame.Length; i++) frame[i] = (byte)'A';
				Write(stream, frame);
				Assert.Equal(answer, Read(stream, 6));
				Assert.Contains("Message: " + new string('A', 126).Replace("A", "41"), play.Log);
				// The next client sends "Hi" and resets while it waits.
				using (TcpClient next = new TcpClient("127.0.0.1", 1337))
				{
					// A zero linger makes the close send a reset instead of a normal shutdown.
					next.LingerState = new LingerOption(true, 0);
					Write(next.GetStream(), hi);
				}
				// A masked close frame with no payload ends the first client's loop.
				Write(stream, new byte[] { 0x88, 0x80, 0, 0, 0, 0 });
				play.WaitFor("End Client loop");
			}
			// Neither it nor a client that hangs up without a close frame stops the server.
			play.WaitFor("Client connected", 2);
			using (new TcpClient("127.0.0.1", 1337)) play.WaitFor("Client connected", 3);
			using (TcpClient client = new TcpClient("127.0.0.1", 1337))
			{
				NetworkStream stream = Stream(client);
				Write(stream, hi);
				Assert.Equal(answer, Read(stream, 6));
			}
		}
		// Disposing Play quits the scene, after which the port refuses connections.
		Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 1337));
	}

	static NetworkStream Stream (TcpClient client)
	{
		NetworkStream stream = client.GetStream();
		stream.ReadTimeout = 5000;
		return stream;
	}

	static void Write (NetworkStream stream, byte[] bytes)
	{
		stream.Write(bytes, 0, bytes.Length);
	}

	// The answer ends with an empty line.
	static string Handshake (NetworkStream stream)
	{
		string answer = "";
		while (!answer.EndsWith(System.Environment.NewLine + System.Environment.NewLine)) answer += (char)stream.ReadByte();
		return answer;
	}

	static byte[] Read (NetworkStream stream, int count)
	{
		byte[] bytes = new byte[count];
		// A read may return fewer bytes than asked for, so this loops until count bytes have
		// arrived.
		for (int read = 0; read < count; ) read += stream.Read(bytes, read, count - read);
		return bytes;
	}

	[Fact]
	public void HintShowsTheControls ()
	{
		using (new Play())
			Assert.Equal("\nArrow Keys: Move\nLeft Shift: Sneak\nZ: Use Switch\nX: Attract Attention", Play.Get<GUIText>("/Hint").text);
	}

	[Fact]
	public void MeshPlaneBuildsAOneUnitTile ()
	{
		using (new Play())
		{
			GameObject block = GameObject.Find("/Ground/Block");
			Assert.NotNull(block.GetComponent(typeof(MeshRenderer)));
			Mesh mesh = Play.Get<MeshFilter>("/Ground/Block").mesh;
			// The tile is a unit quad in the XZ plane, made of two triangles split along the
			// diagonal from vertex 0 to vertex 2, and each UV equals its vertex's x and z.
			Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0) }, mesh.vertices);
			Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.triangles);
			Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) }, mesh.uv);
		}
	}

	[Fact]
	public void PlayerLooksAroundOnlyWhileTheCursorIsLocked ()
	{
		using (Play play = new Play())
		{
			Transform player = GameObject.Find("/Player").transform;
			Input.axes["Mouse X"] = 2;
			Input.axes["Mouse Y"] = -1;
			// Mouse movement is ignored while the cursor is free; once it is locked, three frames
			// give pitch 15 from Mouse Y -1 and yaw 30 from Mouse X 2, which is 5 degrees per axis
			// unit per frame.
			play.Step(3);
			Assert.Equal(Vector3.zero, player.eulerAngles);
			Screen.lockCursor = true;
			play.Step(3);
			Assert.Equal(15, player.eulerAngles.x, 3);
			Assert.Equal(30, player.eulerAngles.y, 3);
		}
	}

	[Fact]
	public void NavigationQueryFindsTheNavMesh ()
	{
		using (Play play = new Play())
		{
			Assert.Contains("Cellsize: 0.2", play.Log);
			Assert.Contains("list1.Count: 1", play.Log);
			Assert.Contains("list2.Count: 1", play.Log);
			Assert.Contains("GraphName: NavMesh", play.Log);
			Assert.Contains("Path cuont: 1", play.Log);
		}
	}

	[Fact]
	public void GoalOffTheNavMeshIsLoggedAndTheLoopGoesOn ()
	{
		// The goal is moved before the first frame, so the query that runs on start finds it off
		// the mesh.
		using (Play play = new Play(() => GameObject.Find("/Goal").transform.position = new Vector3(500, 0, 500)))
		{
			Assert.Contains("list1.Count: 0", play.Log);
			// The failure is logged as an exception instead of stopping the frame.
			Assert.Contains("ArgumentOutOfRangeException", play.Log);
			Assert.DoesNotContain("GraphName", play.Log);
			// The behaviours after MyAI still started, and the next frames run.
			Assert.NotNull(Play.Get<GUIText>("/Hint").text);
			Assert.True(play.Step(2));
		}
	}
}
