// The ServerBox stand-in: the HTTP side. Listens on 127.0.0.1 only and routes the box's URLs
// (…/api_v3/wss/exec/user/sessions/<session>/service<call>, the reaction and export paths) to Box.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ServerBox
{
	public sealed class BoxHttp
	{
		private const string Exec = "/api_v3/wss/exec/user/sessions/";
		private const string Page = "/api_v3/page/user/sessions/";
		private const string Reaction = "/api_v3/wss/reaction";
		private const string Resource = "/api/private/resource/";
		private readonly Box box;
		private HttpListener listener;

		public BoxHttp(Box box)
		{
			this.box = box;
		}

		public int Port { get; private set; }

		public bool Running { get { return listener != null; } }

		/// <summary>Starts listening; port 0 takes a free port (the same one again after a stop).</summary>
		public int Start(int port)
		{
			if (port == 0)
			{
				port = Port;
			}
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Start();
			Port = port;
			var current = listener;
			// Own threads, not the thread pool: the box answers even while its caller blocks pool threads.
			new Thread(() => Loop(current)) { IsBackground = true }.Start();
			return port;
		}

		/// <summary>Takes the box offline: the port closes and every session ends.</summary>
		public void Stop()
		{
			var current = listener;
			listener = null;
			current?.Close();
			box.DropSessions();
		}

		private void Loop(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext c;
				try { c = l.GetContext(); } catch (Exception) { return; }
				new Thread(() => Answer(c)) { IsBackground = true }.Start();
			}
		}

		private static Dictionary<string, string> Query(string query)
		{
			var q = new Dictionary<string, string>();
			foreach (var part in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = part.IndexOf('=');
				q[WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
			}
			return q;
		}

		private void Answer(HttpListenerContext c)
		{
			int status = 200;
			string body;
			try
			{
				string raw = c.Request.RawUrl;
				int qm = raw.IndexOf('?');
				string path = qm < 0 ? raw : raw.Substring(0, qm);
				string query = qm < 0 ? "" : raw.Substring(qm + 1);
				string form = c.Request.HasEntityBody ? new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd() : "";
				if (path == Reaction)
				{
					// The session path follows the ClusterPath value: …$M/user/sessions/<s>/serviceapp/actors
					string cluster = Query(query).GetValueOrDefault("ClusterPath") ?? "";
					int at = cluster.IndexOf("/user/sessions/");
					body = at < 0 ? null : Call(cluster.Substring(at + "/user/sessions/".Length), "", form, ref status);
				}
				else if (path == Resource)
				{
					// A map file (ServerBoxApi.GetPicUrlForPathAndKey, GetPdfUrlForMapKey): bytes, not JSON.
					byte[] file = box.Map(Query(query).GetValueOrDefault("key"));
					c.Response.StatusCode = file == null ? 404 : 200;
					c.Response.ContentType = query.EndsWith(".pdf") ? "application/pdf" : "image/jpeg";
					c.Response.ContentLength64 = file == null ? 0 : file.Length;
					c.Response.OutputStream.Write(file ?? new byte[0], 0, file == null ? 0 : file.Length);
					c.Response.Close();
					return;
				}
				else if (path.StartsWith(Exec) || path.StartsWith(Page))
				{
					body = Call(path.Substring(path.StartsWith(Exec) ? Exec.Length : Page.Length), query, form, ref status);
				}
				else
				{
					body = null;
				}
				if (body == null && status == 200)
				{
					status = 404;
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("ServerBox: " + ex.Message);
				status = 500;
				body = null;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
			try
			{
				c.Response.StatusCode = status;
				c.Response.ContentType = "application/json; charset=utf-8";
				c.Response.ContentLength64 = bytes.Length;
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
			catch (Exception)
			{
				// Stopped (or the caller gone) while answering: the answer is dropped, as a box taken offline drops it.
			}
		}

		/// <summary>rest is "<session>/service<call>"; the call's own query is in query (or in rest for the reaction path).</summary>
		private string Call(string rest, string query, string form, ref int status)
		{
			int slash = rest.IndexOf('/');
			if (slash < 0 || !rest.Substring(slash + 1).StartsWith("service"))
			{
				return null;
			}
			string session = rest.Substring(0, slash);
			string call = rest.Substring(slash + 1 + "service".Length);
			var q = Query(query);
			foreach (var f in Query(form))
			{
				q.TryAdd(f.Key, f.Value);
			}
			if (call == "login")
			{
				return box.Login(q.GetValueOrDefault("login"), q.GetValueOrDefault("password"));
			}
			if (!box.HasSession(session))
			{
				status = 401;
				return "";
			}
			string[] parts = call.Split('/');
			switch (parts[0])
			{
				case "logout": box.Logout(session); return "{}";
				case "register": return box.Register(q);
				case ".a": return box.Poll(q.TryGetValue("lid", out string lid) && int.TryParse(lid, out int l) ? l : 0);
				case ".ebenen": return box.Levels();
				case "overview": return box.Overview(q);
				case "revoverview": return box.RevisionOverview(q);
				case "history": return box.History(q);
				case "revhistory": return box.RevisionHistory();
				case "object": return parts.Length > 1 && int.TryParse(parts[1], out int id) ? box.Details(id) : null;
				case "object-note": return box.Notes(q);
				case "object-note-send": return box.SendNote(q);
				case "170": return parts.Length > 1 && new[] { "start", "stop", "continue" }.Contains(parts[1]) ? box.RevisionControl(parts[1]) : null;
				case "revision" when form.StartsWith("message="):
					// The message is the JSON as the app writes it, not form-encoded.
					status = box.Command(form.Substring("message=".Length)) ? 200 : 400;
					return "{}";
				case "revision": return box.Revision(q);
				case "resource" when parts.Length > 1 && parts[1] == "fbf-key": return box.FbfKey(int.Parse(q.GetValueOrDefault("key") ?? "0"));
				case "resource" when parts.Length > 1 && parts[1] == "fat-key": return box.FatKey(int.Parse(q.GetValueOrDefault("key") ?? "0"));
				case "app" when parts.Length > 1 && parts[1] == "actors": return box.FbfActors();
				case "1.3.4" when call.Contains("/expo/"): return box.Export(false, q);
				case "expo": return box.Export(true);
				default: return null;
			}
		}
	}
}
