// Stand-in for the game's online client (GGNetwork): joins a room of the relay stand-in (GGRelayServer) on 127.0.0.1 over TCP; hands the game one received message per frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public interface GGNetworkDeserializer
{
	void Deserialize(int type, GGNetwork net);
}

public class GGNetwork
{
	public static int port = int.Parse(Environment.GetEnvironmentVariable("GG_RELAY_PORT") ?? "7777");
	static GGNetwork instance_;
	static Pump pump;

	public static GGNetwork instance {
		get {
			if(instance_ == null) instance_ = new GGNetwork();
			if(pump == null) {
				pump = new GameObject("GGNetwork").AddComponent<Pump>();
				UnityEngine.Object.DontDestroyOnLoad(pump);
			}
			return instance_;
		}
	}

	class Pump : MonoBehaviour
	{
		void Update() {
			if(instance_.onMessageReceived != null && instance_.HasData()) instance_.onMessageReceived(instance_);
		}
	}

	public event Action<GGNetwork> onMessageReceived;

	TcpClient client;
	string room;
	volatile bool joined;
	volatile int others;
	int polledFrame = -1;
	readonly Queue<byte[]> queue = new Queue<byte[]>();
	MemoryStream outMsg;
	BinaryWriter w;
	BinaryReader r;

	public bool isConnected { get { return joined; } }

	public int ConnectedPlayers() { return others; }

	public void JoinRoom(string roomName) {
		StopServer();
		lock(queue) queue.Clear();
		room = roomName;
		Debug.Log("GGNetwork: join room " + room + " at 127.0.0.1:" + port);
		TcpClient c;
		try { c = new TcpClient("127.0.0.1", port); }
		catch(SocketException e) { Debug.Log("GGNetwork: relay not reachable: " + e.Message); return; }
		client = c;
		Begin('J');
		w.Write(room);
		Flush();
		new Thread(() => Receive(c)) { IsBackground = true }.Start();
	}

	void Receive(TcpClient c) {
		BinaryReader cr = new BinaryReader(c.GetStream());
		try {
			while(true) {
				byte[] f = cr.ReadBytes(cr.ReadInt32());
				if(c != client) break;
				if(f[0] == 'C') {
					others = BitConverter.ToInt32(f, 1);
					joined = true;
				}
				else lock(queue) queue.Enqueue(f);
			}
		}
		catch(Exception) {}
		if(c == client) {
			joined = false;
			others = 0;
		}
	}

	public void StopServer() {
		if(client == null) return;
		Debug.Log("GGNetwork: leave room " + room);
		TcpClient c = client;
		client = null;
		joined = false;
		others = 0;
		c.Close();
	}

	void Begin(char kind) {
		outMsg = new MemoryStream();
		w = new BinaryWriter(outMsg);
		w.Write((byte)kind);
	}

	void Flush() {
		if(client == null) return;
		byte[] f = outMsg.ToArray();
		try {
			BinaryWriter s = new BinaryWriter(client.GetStream());
			s.Write(f.Length);
			s.Write(f);
		}
		catch(Exception) { joined = false; }
	}

	public void BeginMessage(int type) {
		Begin('D');
		w.Write(type);
	}

	public void EndMessage() { Flush(); }

	public void Send(int type, bool reliable) {
		BeginMessage(type);
		Flush();
	}

	public void Write(int v) { w.Write(v); }
	public void Write(float v) { w.Write(v); }
	public void Write(bool v) { w.Write(v); }
	public void Write(string v) { w.Write(v); }
	public void Write(Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }

	public bool HasData() {
		lock(queue) return queue.Count > 0 && polledFrame != Time.frameCount;
	}

	public void PollMessage(GGNetworkDeserializer deserializer) {
		byte[] f;
		lock(queue) f = queue.Dequeue();
		polledFrame = Time.frameCount;
		r = new BinaryReader(new MemoryStream(f, 1, f.Length - 1));
		deserializer.Deserialize(r.ReadInt32(), this);
	}

	public int ReadInt() { return r.ReadInt32(); }
	public float ReadFloat() { return r.ReadSingle(); }
	public bool ReadBool() { return r.ReadBoolean(); }
	public string ReadString() { return r.ReadString(); }
	public Vector3 ReadVector3() { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
}
