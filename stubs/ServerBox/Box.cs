// The ServerBox stand-in: the box's state and the operations on it. The state is the data file
// (box.json) held in memory; every answer is built from it and every call that changes a box
// changes it, so the next read shows the change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerBox
{
	public sealed class Box
	{
		private readonly JObject s;
		private readonly HashSet<string> sessions = new HashSet<string>();
		private int attemptsLeft;

		public Box(string dataFile)
		{
			s = JObject.Parse(File.ReadAllText(dataFile));
			attemptsLeft = (int)s["loginAttempts"];
		}

		private static string Now { get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); } }

		private static string Sha1(string text)
		{
			return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		private int Next(string counter)
		{
			int id = (int)s[counter];
			s[counter] = id + 1;
			return id;
		}

		private JArray A(string path) { return (JArray)s.SelectToken(path); }

		private static int I(Dictionary<string, string> q, string key)
		{
			return q.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
		}

		public bool HasSession(string session)
		{
			lock (s) { return sessions.Contains(session); }
		}

		/// <summary>Login: user and SHA-1 of the password. Answer: a flat map of strings.</summary>
		public string Login(string user, string passwordHash)
		{
			lock (s)
			{
				var answer = new JObject();
				if (attemptsLeft <= 0)
				{
					answer["AUTH-LOGIN-RESULT"] = "banned";
					answer["AUTH-LOGIN-NTFCNT"] = s["banSeconds"].ToString();
					return answer.ToString(Formatting.None);
				}
				if (user != (string)s["user"] || passwordHash != Sha1((string)s["password"]))
				{
					attemptsLeft--;
					answer["AUTH-LOGIN-RESULT"] = "loginInvalid";
					answer["AUTH-LOGIN-NTFCNT"] = attemptsLeft.ToString();
					return answer.ToString(Formatting.None);
				}
				attemptsLeft = (int)s["loginAttempts"];
				string session = Guid.NewGuid().ToString("N");
				sessions.Add(session);
				answer["session"] = session;
				answer["AUTH-LOGIN-RESULT"] = "loginOk";
				// Nested values travel as JSON text: the answer is a map of strings.
				foreach (var p in (JObject)s["login"])
				{
					answer[p.Key] = p.Value.Type == JTokenType.String ? p.Value : p.Value.ToString(Formatting.None);
				}
				return answer.ToString(Formatting.None);
			}
		}

		public void Logout(string session)
		{
			lock (s) { sessions.Remove(session); }
		}

		/// <summary>Takes the box offline: every session ends.</summary>
		public void DropSessions()
		{
			lock (s) { sessions.Clear(); }
		}

		public string Register(Dictionary<string, string> q)
		{
			lock (s)
			{
				var tokens = A("pushTokens");
				q.TryGetValue("key", out string key);
				foreach (var t in tokens.Where(t => (string)t["key"] == key).ToList())
				{
					t.Remove();
				}
				if (q.ContainsKey("unregister"))
				{
					return "{}";
				}
				tokens.Add(new JObject { ["key"] = key, ["uuid"] = q.GetValueOrDefault("uuid"), ["deviceId"] = q.GetValueOrDefault("deviceId"), ["platform"] = q.GetValueOrDefault("platform") });
				return (bool)s["pushNotifications"] ? "{\"registered\":true}" : "{\"error\":\"box-push-notifications-disabled\"}";
			}
		}

		private JObject Envelope(string name, JToken value)
		{
			return new JObject { [name] = value, ["ServerConnection"] = 1 };
		}

		public string Levels()
		{
			lock (s) { return Envelope("levelHeader", s["levels"]).ToString(Formatting.None); }
		}

		/// <summary>The poll: events above the last known id, the ids still present, the revision state.</summary>
		public string Poll(int lid)
		{
			lock (s)
			{
				var events = A("events");
				var news = new JArray(events.Where(e => (int)e["id"] > lid).Select(e => e.DeepClone()));
				if (news.Count == 0)
				{
					news.Add(new JObject { ["id"] = 0 });
				}
				var check = new JObject
				{
					["isNewEvent"] = news,
					["presentEvents"] = new JArray(events.Select(e => (int)e["id"])),
					["revisionState"] = new JObject { ["revisionState"] = (int)s["revision"]["mode"] == 1 ? 1 : 0 }
				};
				var answer = Envelope("isNewEventAndPresentCheck", check);
				answer["irasBasicBox"] = new JObject { ["ConfigVersion"] = s["login"]["CONFIGCYCLE"], ["BoxIdentifier"] = s["login"]["identifier"] };
				return answer.ToString(Formatting.None);
			}
		}

		/// <summary>Pages of a list ordered by orderID: the entries after offset, or the end marker.</summary>
		private static JArray Page(JArray list, int offset, int count)
		{
			var page = new JArray(list.Where(e => (int)e["orderID"] > offset).OrderBy(e => (int)e["orderID"]).Take(count).Select(e => e.DeepClone()));
			if (page.Count == 0)
			{
				page.Add(new JObject { ["orderID"] = 0 });
			}
			return page;
		}

		public string Overview(Dictionary<string, string> q)
		{
			lock (s) { return Envelope("overview", Page(A("overview"), I(q, "offset"), q.ContainsKey("count") ? I(q, "count") : 30)).ToString(Formatting.None); }
		}

		public string RevisionOverview(Dictionary<string, string> q)
		{
			lock (s) { return Envelope("overviewForRevision", Page(A("revision.overview"), I(q, "offset"), q.ContainsKey("count") ? I(q, "count") : int.MaxValue)).ToString(Formatting.None); }
		}

		/// <summary>History, newest first; a page starts below the id given as offset (0: from the newest); only the entries the request's filter lets through.</summary>
		public string History(Dictionary<string, string> q)
		{
			lock (s)
			{
				int offset = I(q, "offset");
				JObject filter = Filter(q);
				var page = A("history").Where(h => (offset == 0 || (int)h["id"] < offset) && Passes(h, filter)).OrderByDescending(h => (int)h["id"]).Take(Math.Max(I(q, "count"), 1));
				return Envelope("history", new JArray(page.Select(h => h.DeepClone()))).ToString(Formatting.None);
			}
		}

		/// <summary>The request's filter: base64 of the app's ExportFilter JSON (null: none). The app puts it in the query unescaped, so a '+' arrives as a space.</summary>
		private static JObject Filter(Dictionary<string, string> q)
		{
			return q != null && q.TryGetValue("filter", out string f) && f.Length > 0
				? JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(f.Replace(' ', '+')))) : null;
		}

		/// <summary>
		/// TimeArea: From/To as RFC 1123 text (empty: open). Levels: when given, an entry passes only when
		/// the row of its level (Id = ebene) has its direction on (InComing for incoming, OutGoing for outgoing; 0 is off).
		/// </summary>
		private static bool Passes(JToken h, JObject filter)
		{
			if (filter == null)
			{
				return true;
			}
			DateTime at = DateTime.Parse((string)h["dateTime"], CultureInfo.InvariantCulture);
			string from = (string)filter["TimeArea"]?["From"], to = (string)filter["TimeArea"]?["To"];
			if (!string.IsNullOrEmpty(from) && at < DateTime.ParseExact(from, "r", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal)
				|| !string.IsNullOrEmpty(to) && at > DateTime.ParseExact(to, "r", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal))
			{
				return false;
			}
			var levels = filter["Levels"] as JArray;
			string direction = (string)h["isOutGoing"] == "1" ? "OutGoing" : "InComing";
			return levels == null || levels.Count == 0
				|| levels.Any(l => l["Id"].ToString() == h["ebene"]?.ToString() && (int)l[direction] != 0);
		}

		/// <summary>Details of a current event, or else of a history entry, by id; the app reads the object text only from four text lines (the panel's).</summary>
		public string Details(int id)
		{
			lock (s)
			{
				JToken e = A("events").FirstOrDefault(x => (int)x["id"] == id);
				JToken h = A("history").FirstOrDefault(x => (int)x["id"] == id);
				if (e == null && h == null)
				{
					return null;
				}
				string date = (string)(e ?? h)["dateTime"] ?? Now;
				var d = new JObject
				{
					["eventCodeName"] = (e ?? h)["eventCodeName"],
					["date"] = date.Split(' ')[0],
					["time"] = date.Split(' ').Last(),
					["systemText"] = h?["systemText"] ?? "",
					["eventCode"] = e != null ? e["eventcode"] : h["eventCode"],
					["bmzNr"] = ((e ?? h)[e != null ? "bmz" : "bmzNr"]).ToString(),
					["gruppe"] = (e ?? h)["gruppe"].ToString(),
					["melder"] = (e ?? h)["melder"].ToString(),
					["typ"] = (e ?? h)["typ"],
					["freeText"] = "",
					["text"] = new JArray((string)(e ?? h)["text"], "", "", ""),
					["camLink"] = "",
					["mapKey"] = (string)(e ?? h)["mapKey"] ?? "",
					["pathName"] = ""
				};
				return Envelope("detailsForEvent", d).ToString(Formatting.None);
			}
		}

		/// <summary>A map file by its resource key, "<mapKey>.pdf" or "<mapKey>.jpg" (null: none).</summary>
		public byte[] Map(string key)
		{
			lock (s)
			{
				int dot = key == null ? -1 : key.LastIndexOf('.');
				string data = dot < 0 ? null : (string)s["maps"]?[key.Substring(0, dot)]?[key.Substring(dot + 1)];
				return data == null ? null : Convert.FromBase64String(data);
			}
		}

		private void AddHistory(JToken e, string outgoing)
		{
			var h = new JObject
			{
				["id"] = Next("nextHistoryId"), ["isOutGoing"] = outgoing, ["dateTime"] = Now, ["eventCode"] = e["eventcode"],
				["bmzNr"] = e["bmz"], ["gruppe"] = e["gruppe"], ["eventCodeName"] = e["eventCodeName"], ["text"] = e["text"],
				["melder"] = e["melder"], ["typ"] = e["typ"], ["systemText"] = "", ["ebene"] = e["ebene"]
			};
			A("history").Add(h);
			// While a revision runs, the box records what happens in it.
			if ((int)s["revision"]["mode"] == 1)
			{
				var r = (JObject)h.DeepClone();
				r["isNote"] = 0;
				r["mapKey"] = "";
				r["pathName"] = "";
				r["setedFlags"] = new JArray(new int[10]);
				A("revision.items").Add(r);
			}
		}

		/// <summary>A new event arrives at the panel.</summary>
		public int NewEvent(int level, int bmz, long group, int detector, string text)
		{
			lock (s)
			{
				var d = s["eventDefaults"];
				var e = new JObject
				{
					["id"] = Next("nextEventId"), ["name"] = $"{bmz}/{group}/{detector}", ["ebene"] = level.ToString(), ["text"] = text,
					["bmz"] = bmz, ["gruppe"] = group, ["melder"] = detector, ["typ"] = d["typ"], ["eventcode"] = d["eventcode"],
					["notificate"] = d["notificate"], ["eventCodeName"] = d["eventCodeName"], ["dateTime"] = Now
				};
				A("events").Add(e);
				AddHistory(e, "0");
				return (int)e["id"];
			}
		}

		/// <summary>An event goes (is cleared at the panel).</summary>
		public bool Clear(int id)
		{
			lock (s)
			{
				var e = A("events").FirstOrDefault(x => (int)x["id"] == id);
				if (e == null)
				{
					return false;
				}
				e.Remove();
				AddHistory(e, "1");
				return true;
			}
		}

		public string Notes(Dictionary<string, string> q)
		{
			lock (s)
			{
				var notes = A("notes").Where(n => (int)n["bmz"] == I(q, "bmz") && (long)n["gruppe"] == I(q, "gruppe") && (int)n["melder"] == I(q, "melder"));
				return Envelope("ObjectNote", new JObject { ["GetNotes"] = new JArray(notes.Select(n => n.DeepClone())) }).ToString(Formatting.None);
			}
		}

		public string SendNote(Dictionary<string, string> q)
		{
			lock (s)
			{
				string text = Encoding.UTF8.GetString(Convert.FromBase64String(q.GetValueOrDefault("note") ?? ""));
				var flags = new JArray((q.GetValueOrDefault("flags") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
				JToken note = A("notes").FirstOrDefault(n => q.ContainsKey("id") && (int)n["id"] == I(q, "id"));
				if (note == null)
				{
					note = new JObject { ["id"] = Next("nextNoteId"), ["bmz"] = I(q, "bmz"), ["gruppe"] = I(q, "gruppe"), ["melder"] = I(q, "melder") };
					A("notes").Add(note);
				}
				note["text"] = text;
				note["Flags"] = flags;
				note["user"] = Encoding.UTF8.GetString(Convert.FromBase64String(q.GetValueOrDefault("user") ?? ""));
				foreach (var o in A("revision.overview").Where(o => (int)o["bmz"] == I(q, "bmz") && (long)o["gruppe"] == I(q, "gruppe") && (int)o["melder"] == I(q, "melder")))
				{
					o["Notes"] = text != "";
					o["Flags"] = flags.DeepClone();
				}
				return Envelope("ObjectNote", new JObject { ["GetNotes"] = new JArray(note.DeepClone()) }).ToString(Formatting.None);
			}
		}

		/// <summary>Revision start, stop, continue. Modes: 0 none, 1 running, 2 finished.</summary>
		public string RevisionControl(string action)
		{
			lock (s)
			{
				var r = s["revision"];
				var runs = A("revision.history");
				if (action == "start")
				{
					r["id"] = (int)r["id"] + 1;
					r["items"] = new JArray();
					runs.Add(new JObject { ["revisionID"] = r["id"].ToString(), ["start"] = new JObject { ["dateTime"] = Now, ["userID"] = s["user"] }, ["state"] = "running", ["name"] = "Revision " + r["id"] });
				}
				var run = runs.LastOrDefault();
				if (run == null)
				{
					return "{\"error\":\"no revision\"}";
				}
				r["mode"] = action == "stop" ? 2 : 1;
				run["state"] = action == "stop" ? "finished" : "running";
				if (action == "stop")
				{
					run["stop"] = new JObject { ["dateTime"] = Now, ["userID"] = s["user"] };
				}
				return new JObject { ["revisionState"] = new JObject { ["RevisionMode"] = r["mode"] }, ["ServerConnection"] = 1 }.ToString(Formatting.None);
			}
		}

		/// <summary>Revision items from start (and up to end) in ascending order.</summary>
		public string Revision(Dictionary<string, string> q)
		{
			lock (s)
			{
				var r = s["revision"];
				int start = I(q, "start");
				int end = q.ContainsKey("end") ? I(q, "end") : int.MaxValue;
				var items = A("revision.items").Where(i => (int)i["id"] >= start && (int)i["id"] <= end).OrderBy(i => (int)i["id"]).Take(Math.Max(I(q, "count"), 1));
				var data = new JObject { ["revModeVersion"] = r["modeVersion"], ["revItems"] = new JArray(items.Select(i => i.DeepClone())), ["revTestMode"] = r["testMode"].DeepClone() };
				var answer = Envelope("revision", data);
				answer["revisionState"] = new JObject { ["RevisionMode"] = r["mode"] };
				return answer.ToString(Formatting.None);
			}
		}

		public string RevisionHistory()
		{
			lock (s) { return Envelope("revisionHistory", A("revision.history").DeepClone()).ToString(Formatting.None); }
		}

		/// <summary>A command posted as message={"name","value","param"}: operations and test mode.</summary>
		public bool Command(string json)
		{
			lock (s)
			{
				JObject c;
				try { c = JObject.Parse(json); } catch (JsonException) { return false; }
				var p = c["param"] as JObject ?? new JObject();
				A("operations").Add(new JObject { ["time"] = Now, ["name"] = c["name"], ["value"] = c["value"], ["param"] = p });
				string name = (string)c["name"];
				// While a revision runs, an operation is one of its items too.
				if ((int)s["revision"]["mode"] == 1)
				{
					A("revision.items").Add(new JObject
					{
						["id"] = Next("nextHistoryId"), ["isOutGoing"] = "0", ["dateTime"] = Now, ["eventCode"] = 0, ["bmzNr"] = 0, ["gruppe"] = 0,
						["melder"] = 0, ["eventCodeName"] = name, ["text"] = (string)c["value"], ["typ"] = 0, ["systemText"] = "", ["isNote"] = 0,
						["mapKey"] = "", ["pathName"] = "", ["setedFlags"] = new JArray(new int[10])
					});
				}
				if (name == "SendBedienung" && (string)c["value"] == "3")
				{
					// Panel reset (BEF_ZENTRALE_RUECKSETZEN): every event goes.
					foreach (var e in A("events").ToList())
					{
						Clear((int)e["id"]);
					}
				}
				else if (name == "SendBedienung" && (string)c["value"] == "4")
				{
					s["fat"]["buzzer"] = false;
				}
				else if (name == "TestMeldung" || name == "StopMeldung")
				{
					int Hex(string k) { return Convert.ToInt32((string)p[k] ?? "0", 16); }
					foreach (var o in A("revision.overview").Where(o => (int)o["bmz"] == Hex("bmz") && (long)o["gruppe"] == Hex("gruppe") && (int)o["melder"] == Hex("melder")))
					{
						o["boTestModeAktiv"] = name == "TestMeldung";
						o["boInTestModeGeschaltetErwarteBestaetigung"] = false;
					}
				}
				return true;
			}
		}

		/// <summary>An FBF key press toggles the LED and the button the key belongs to (the box's
		/// LED and BUTTON ids are numbered apart).</summary>
		public string FbfKey(int key)
		{
			lock (s)
			{
				var id = s["fbf"]["keys"][key.ToString()];
				if (id == null)
				{
					return null;
				}
				foreach (var x in A("fbf.LED").Where(x => (int)x["id"] == ((int?)id["LED"] ?? 0)))
				{
					x["LedOn"] = 1 - (int)x["LedOn"];
				}
				foreach (var x in A("fbf.BUTTON").Where(x => (int)x["id"] == ((int?)id["BUTTON"] ?? 0)))
				{
					x["Pressed"] = 1 - (int)x["Pressed"];
				}
				return "{\"ServerConnection\":1}";
			}
		}

		public string FbfActors()
		{
			lock (s) { return new JObject { ["LED"] = s["fbf"]["LED"].DeepClone(), ["BUTTON"] = s["fbf"]["BUTTON"].DeepClone() }.ToString(Formatting.None); }
		}

		/// <summary>A FAT key press: the buzzer key silences, the transmission key toggles.</summary>
		public string FatKey(int key)
		{
			lock (s)
			{
				string what = (string)s["fat"]["keys"][key.ToString()];
				if (what == null)
				{
					return null;
				}
				s["fat"][what] = what == "buzzer" ? false : !(bool)s["fat"][what];
				return "{\"ServerConnection\":1}";
			}
		}

		/// <summary>Export of the history (only the entries the request's filter lets through) or of the revision items as CSV lines.</summary>
		public string Export(bool revision, Dictionary<string, string> q = null)
		{
			lock (s)
			{
				var sb = new StringBuilder("id;dateTime;isOutGoing;bmz;gruppe;melder;eventCodeName;text\n");
				JObject filter = revision ? null : Filter(q);
				foreach (var h in A(revision ? "revision.items" : "history").Where(h => Passes(h, filter)))
				{
					sb.Append($"{h["id"]};{h["dateTime"]};{h["isOutGoing"]};{h["bmzNr"]};{h["gruppe"]};{h["melder"]};{h["eventCodeName"]};{h["text"]}\n");
				}
				return sb.ToString();
			}
		}

		/// <summary>The box's state without the login data, for the `state` command.</summary>
		public string State()
		{
			lock (s)
			{
				var view = (JObject)s.DeepClone();
				view.Remove("password");
				view["sessions"] = sessions.Count;
				return view.ToString(Formatting.Indented);
			}
		}
	}
}
