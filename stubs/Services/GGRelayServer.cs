// Stand-in for the game's relay server: rooms by name on 127.0.0.1; a frame from one member goes to the others, and each member is told how many others are in its room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public static class GGRelayServer
{
	static readonly Dictionary<string, List<BinaryWriter>> rooms = new Dictionary<string, List<BinaryWriter>>();

	public static int Start(int port) {
		TcpListener l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		port = ((IPEndPoint)l.LocalEndpoint).Port;
		Debug.Log("relay: listening on 127.0.0.1:" + port);
		new Thread(() => {
			while(true) {
				TcpClient c = l.AcceptTcpClient();
				new Thread(() => Serve(c)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return port;
	}

	static void Serve(TcpClient c) {
		BinaryReader r = new BinaryReader(c.GetStream());
		BinaryWriter w = new BinaryWriter(c.GetStream());
		List<BinaryWriter> room = null;
		string name = null;
		try {
			byte[] f = r.ReadBytes(r.ReadInt32());
			name = new BinaryReader(new MemoryStream(f, 1, f.Length - 1)).ReadString();
			lock(rooms) {
				if(!rooms.TryGetValue(name, out room)) rooms[name] = room = new List<BinaryWriter>();
				room.Add(w);
				Counts(room, name);
			}
			while(true) {
				f = r.ReadBytes(r.ReadInt32());
				lock(rooms) foreach(BinaryWriter o in room) if(o != w) Put(o, f);
			}
		}
		catch(Exception) {}
		if(room != null) lock(rooms) {
			room.Remove(w);
			Counts(room, name);
		}
		c.Close();
	}

	static void Counts(List<BinaryWriter> room, string name) {
		Debug.Log("relay: room " + name + " has " + room.Count + " member(s)");
		foreach(BinaryWriter o in room) {
			byte[] f = new byte[5];
			f[0] = (byte)'C';
			BitConverter.GetBytes(room.Count - 1).CopyTo(f, 1);
			Put(o, f);
		}
	}

	static void Put(BinaryWriter o, byte[] f) {
		try {
			o.Write(f.Length);
			o.Write(f);
		}
		catch(Exception) {}
	}
}
