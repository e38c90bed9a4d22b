// Stand-in for the game's ranking server: a small HTTP server on 127.0.0.1 keeping scores in memory (protocol in RankingController.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class RankingServer : IDisposable
{
	TcpListener mListener;
	Thread mThread;
	// "app/ranking/term key" -> user name -> score
	readonly Dictionary<string, Dictionary<string, int>> mBoards = new Dictionary<string, Dictionary<string, int>>();

	public int Port { get; private set; }
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	public void Start()
	{
		mListener = new TcpListener(IPAddress.Loopback, 0);
		mListener.Start();
		Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
		mThread = new Thread(Loop) { IsBackground = true, Name = "RankingServer" };
		mThread.Start();
	}

	public void Stop()
	{
		var lListener = mListener;
		mListener = null;
		if (lListener != null) lListener.Stop();
	}

	public void Dispose() { Stop(); }

	void Loop()
	{
		var lListener = mListener;
		while (true) {
			TcpClient lClient;
			try { lClient = lListener.AcceptTcpClient(); } catch { return; }
			try { using (lClient) Serve(lClient.GetStream()); } catch { }
		}
	}

	void Serve(NetworkStream iStream)
	{
		iStream.ReadTimeout = 5000;
		var lHead = new List<byte>();
		while (lHead.Count < 4 || lHead[lHead.Count - 1] != '\n' || lHead[lHead.Count - 3] != '\n') {
			int b = iStream.ReadByte();
			if (b < 0) return;
			lHead.Add((byte)b);
		}
		var lLines = Encoding.ASCII.GetString(lHead.ToArray()).Split("\r\n");
		var lReq = lLines[0].Split(' ');
		int lLength = 0;
		foreach (var l in lLines) if (l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) lLength = int.Parse(l.Substring(15).Trim());
		var lBody = new byte[lLength];
		for (int n = 0; n < lLength;) { int r = iStream.Read(lBody, n, lLength - n); if (r <= 0) break; n += r; }
		string lPath = lReq.Length > 1 ? lReq[1] : "";
		int q = lPath.IndexOf('?');
		var lArgs = Parse(q < 0 ? "" : lPath.Substring(q + 1));
		foreach (var kv in Parse(Encoding.UTF8.GetString(lBody))) lArgs[kv.Key] = kv.Value;
		if (q >= 0) lPath = lPath.Substring(0, q);
		string lAnswer = null;
		lock (mBoards) {
			try { lAnswer = Answer(lReq[0], lPath, lArgs); } catch { }
		}
		var lData = Encoding.UTF8.GetBytes(lAnswer ?? "bad request\n");
		var lHeader = "HTTP/1.1 " + (lAnswer == null ? "400 Bad Request" : "200 OK") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + lData.Length + "\r\nConnection: close\r\n\r\n";
		iStream.Write(Encoding.ASCII.GetBytes(lHeader));
		iStream.Write(lData);
	}

	static Dictionary<string, string> Parse(string iText)
	{
		var lArgs = new Dictionary<string, string>();
		foreach (var lPair in iText.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int e = lPair.IndexOf('=');
			string k = e < 0 ? lPair : lPair.Substring(0, e), v = e < 0 ? "" : lPair.Substring(e + 1);
			lArgs[Unescape(k)] = Unescape(v);
		}
		return lArgs;
	}

	static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

	static string Clean(string s) { return s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim(); }

	// Board key of a term (0 total, 1 daily, 2 weekly from Monday) for today.
	static string Term(int iTerm)
	{
		DateTime d = DateTime.Now.Date;
		return iTerm == 0 ? "T" : iTerm == 1 ? "D" + d.ToString("yyyyMMdd") : "W" + d.AddDays(-(((int)d.DayOfWeek + 6) % 7)).ToString("yyyyMMdd");
	}

	string Answer(string iMethod, string iPath, Dictionary<string, string> iArgs)
	{
		string lApp, lRanking, lName;
		if (!iArgs.TryGetValue("app_id", out lApp) || !iArgs.TryGetValue("ranking_id", out lRanking) || lApp == "" || lRanking == "") return null;
		lName = Clean(iArgs.TryGetValue("user_name", out lName) ? lName : "");
		string lBase = lApp + "/" + lRanking + "/";
		if (iMethod == "POST" && iPath == "/ranking/send") {
			int lScore = int.Parse(iArgs["score"]), lType = iArgs.ContainsKey("type") ? int.Parse(iArgs["type"]) : 0;
			if (lName == "") return null;
			for (int t = 0; t < 3; t++) {
				Dictionary<string, int> lBoard;
				string lKey = lBase + Term(t);
				if (!mBoards.TryGetValue(lKey, out lBoard)) mBoards[lKey] = lBoard = new Dictionary<string, int>();
				int lOld;
				lBoard.TryGetValue(lName, out lOld);
				lBoard[lName] = lType == 0 ? lOld + lScore : Math.Max(lOld, lScore);
			}
			return lName + "\n";
		}
		if (iMethod == "GET" && iPath == "/ranking/list") {
			int lTerm = int.Parse(iArgs["term"]), lLimit = int.Parse(iArgs["limit"]);
			if (lTerm < 0 || lTerm > 2) return null;
			Dictionary<string, int> lBoard;
			mBoards.TryGetValue(lBase + Term(lTerm), out lBoard);
			var lRows = (lBoard ?? new Dictionary<string, int>()).OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key, StringComparer.Ordinal).ToList();
			Func<KeyValuePair<string, int>, string> lRow = kv => (1 + lRows.Count(o => o.Value > kv.Value)) + "\t" + kv.Key + "\t" + kv.Value + "\n";
			var lText = new StringBuilder();
			int lOwn = lRows.FindIndex(kv => kv.Key == lName);
			lText.Append(lOwn < 0 ? "0\t\t0\n" : lRow(lRows[lOwn]));
			foreach (var kv in lRows.Take(Math.Max(0, lLimit))) lText.Append(lRow(kv));
			return lText.ToString();
		}
		return null;
	}
}
