// Stand-in for the game's server: what it stores (users' saved values, diamonds and max scores, mail, notices,
// log counts, statistics uploads, crash reports), kept in memory and in one JSON file, and the answers to the
// client's packets (shared/notes/net.md 4b), each computed from what was stored or sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
	public class Store
	{
		public const string timeFormat = "yyyy-MM-dd HH:mm:ss";

		public class DataValue
		{
			public string Value;
			public int Access;
		}

		public class User
		{
			public Dictionary<string, DataValue> data = new Dictionary<string, DataValue>();
			public int diamonds;
			public int? maxScore;
			// Receiver id, then content type: when this user last sent mail of that type to that receiver.
			public Dictionary<string, Dictionary<string, string>> mailSent = new Dictionary<string, Dictionary<string, string>>();
		}

		public class Mail
		{
			public string Name;
			public string ContentType;
			public int Status;
			public string RecvDate;
			public string ReceiverType;
			public string ReceiverId;
			public string SenderType;
			public string SenderId;
			public string MailValue;
		}

		public class Notice
		{
			public int Seq;
			public string Id;
			public string Time;
			public string Subject;
			public string Content;
		}

		public class Data
		{
			public Dictionary<string, User> users = new Dictionary<string, User>();
			public List<Mail> mails = new List<Mail>();
			public List<Notice> notices = new List<Notice>();
			public List<JsonObject> logCounts = new List<JsonObject>();
			public List<JsonObject> statistics = new List<JsonObject>();
			public List<Dictionary<string, string>> reports = new List<Dictionary<string, string>>();
		}

		// Mail status values of the client (Mail.MailStatus).
		private const int mailSended = 1, mailContentReceived = 3, mailDeleted = 4;
		// DataAccessLevel.PublicFriends: values at this level or above are shown to friends.
		private const int publicFriends = 10;

		private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static readonly JsonSerializerOptions sReplyOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private Data mData;

		public string path { get; private set; }
		public Data data { get { return mData; } }

		public Store(string path)
		{
			this.path = Path.GetFullPath(path);
			mData = File.Exists(this.path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(this.path), sOptions) : new Data();
		}

		public void Save()
		{
			File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(mData, sOptions));
			File.Move(path + ".tmp", path, true);
		}

		//--------------------------------------
		#region Requests

		// The reply to the form field "Packet": a JSON array of entries (or one entry, as EventStatistic posts it),
		// each answered with {Type: request + 1, PacketId, Result, ...}. Null when the text is no JSON.
		public string Answer(string packet)
		{
			JsonNode root;
			try
			{
				root = JsonNode.Parse(packet);
			}
			catch(JsonException)
			{
				return null;
			}
			JsonArray entries = root as JsonArray ?? new JsonArray(root);
			JsonArray replies = new JsonArray();
			foreach(JsonObject entry in entries.OfType<JsonObject>())
			{
				int type = Int(entry, "Type");
				JsonObject reply = new JsonObject { ["Type"] = type + 1, ["PacketId"] = Int(entry, "PacketId"), ["Result"] = "OK" };
				string userId = Text(entry, "UserId");
				string error = userId == "" ? "NoUserId" : Answer(type, UserOf(userId), userId, entry, reply);
				if(error != null)
				{
					reply["Result"] = error;
				}
				replies.Add(reply);
			}
			Save();
			return replies.ToJsonString(sReplyOptions);
		}

		// Fills the reply to one entry; the error text, or null when it succeeded.
		private string Answer(int type, User user, string userId, JsonObject rq, JsonObject rs)
		{
			switch(type)
			{
			case 11: return SelfData(user, rq, rs);
			case 13: return UploadSelfData(user, rq);
			case 31: return FriendData(user, rq, rs);
			case 61: return NoticeList(rq, rs);
			case 63: return NoticeNewCount(rq, rs);
			case 65: return NoticeContent(rq, rs);
			case 71: return MailList(userId, rs);
			case 73: return MailCount(userId, rs);
			case 75: return MailStatus(userId, rq, rs);
			case 77: return SendMail(user, userId, rq, rs);
			case 101:
			case 103:
			case 105: return Statistics(userId, rq);
			case 501: return LogCount(userId, rq);
			case 601: return WorldRank(user, rq, rs);
			case 603: return DiamondCount(user, rq, rs);
			default: return "UnknownType";
			}
		}

		// A crash report as ErrorManager posts it (Type, Version, Time, Text), kept.
		public string Report(Dictionary<string, string> form)
		{
			if(!form.ContainsKey("Text"))
			{
				return null;
			}
			mData.reports.Add(form);
			Save();
			return "OK";
		}

		#endregion

		//--------------------------------------
		#region Saved values (11, 13, 31)

		private string SelfData(User user, JsonObject rq, JsonObject rs)
		{
			rs["Datas"] = new JsonArray(new JsonObject { ["Datas"] = Values(user, Text(rq, "Keys"), 0) });
			return null;
		}

		private string UploadSelfData(User user, JsonObject rq)
		{
			JsonObject datas = rq["Datas"] as JsonObject;
			if(datas == null || datas.Count == 0)
			{
				return "NoDatas";
			}
			foreach(KeyValuePair<string, JsonNode> pair in datas)
			{
				JsonObject item = pair.Value as JsonObject ?? new JsonObject();
				user.data[pair.Key] = new DataValue { Value = Text(item, "Value"), Access = Int(item, "Access") };
			}
			return null;
		}

		// Each friend asked for: the values they show to friends, and when this user last sent them mail of each type.
		private string FriendData(User user, JsonObject rq, JsonObject rs)
		{
			JsonArray list = new JsonArray();
			foreach(string friendId in Split(Text(rq, "Friends")))
			{
				User friend;
				mData.users.TryGetValue(friendId, out friend);
				Dictionary<string, string> sent;
				user.mailSent.TryGetValue(friendId, out sent);
				JsonArray infos = new JsonArray();
				foreach(KeyValuePair<string, string> info in sent ?? new Dictionary<string, string>())
				{
					infos.Add(new JsonObject { ["ContentType"] = info.Key, ["SendDate"] = info.Value });
				}
				list.Add(new JsonObject { ["UserId"] = friendId, ["Datas"] = Values(friend, Text(rq, "Keys"), publicFriends), ["MailSendInfos"] = infos });
			}
			rs["Datas"] = list;
			return null;
		}

		// The user's values of the comma-separated keys (all when empty) at the access level or above.
		private static JsonObject Values(User user, string keys, int access)
		{
			JsonObject values = new JsonObject();
			string[] wanted = Split(keys);
			foreach(KeyValuePair<string, DataValue> pair in user != null ? user.data : new Dictionary<string, DataValue>())
			{
				if((wanted.Length == 0 || wanted.Contains(pair.Key)) && pair.Value.Access >= access)
				{
					values[pair.Key] = new JsonObject { ["Value"] = pair.Value.Value };
				}
			}
			return values;
		}

		#endregion

		//--------------------------------------
		#region Notices (61, 63, 65), from the data file

		// Count notices, newest first, from sequence NoticeSeq down (0: from the newest).
		private string NoticeList(JsonObject rq, JsonObject rs)
		{
			int from = Int(rq, "NoticeSeq");
			int count = Int(rq, "Count");
			IEnumerable<Notice> notices = mData.notices.Where(n => from <= 0 || n.Seq <= from).OrderByDescending(n => n.Seq);
			JsonArray list = new JsonArray();
			foreach(Notice notice in count > 0 ? notices.Take(count) : notices)
			{
				list.Add(new JsonObject { ["Seq"] = notice.Seq, ["Id"] = notice.Id, ["Time"] = notice.Time, ["Subject"] = notice.Subject });
			}
			rs["List"] = list;
			return null;
		}

		private string NoticeNewCount(JsonObject rq, JsonObject rs)
		{
			DateTime baseTime;
			if(!DateTime.TryParse(Text(rq, "BaseTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out baseTime))
			{
				return "BadBaseTime";
			}
			rs["Count"] = mData.notices.Count(n => DateTime.Parse(n.Time, CultureInfo.InvariantCulture) > baseTime);
			return null;
		}

		private string NoticeContent(JsonObject rq, JsonObject rs)
		{
			Notice notice = mData.notices.Find(n => n.Id == Text(rq, "NoticeId"));
			if(notice == null)
			{
				return "NoNotice";
			}
			rs["Id"] = notice.Id;
			rs["Content"] = notice.Content;
			return null;
		}

		#endregion

		//--------------------------------------
		#region Mail (71, 73, 75, 77)

		private string MailList(string userId, JsonObject rs)
		{
			JsonArray list = new JsonArray();
			foreach(Mail mail in MailsOf(userId))
			{
				list.Add(JsonSerializer.SerializeToNode(mail, sOptions));
			}
			rs["Datas"] = list;
			return null;
		}

		// The mail whose content is not received yet.
		private string MailCount(string userId, JsonObject rs)
		{
			rs["Count"] = MailsOf(userId).Count(m => m.Status != mailContentReceived);
			return null;
		}

		// The receiver marks a mail received, its content received (once) or deleted.
		private string MailStatus(string userId, JsonObject rq, JsonObject rs)
		{
			string name = Text(rq, "Name");
			int status = Int(rq, "Status");
			Mail mail = MailsOf(userId).FirstOrDefault(m => m.Name == name);
			if(mail == null)
			{
				return "NoMail";
			}
			if(status <= mail.Status && status != mailDeleted || status > mailDeleted)
			{
				return "BadStatus";
			}
			mail.Status = status;
			if(status == mailDeleted)
			{
				mData.mails.Remove(mail);
			}
			rs["Name"] = name;
			rs["Status"] = status;
			return null;
		}

		private string SendMail(User user, string userId, JsonObject rq, JsonObject rs)
		{
			string name = Text(rq, "Name");
			string receiverType = Text(rq, "ReceiverType");
			string receiverId = receiverType == "System" ? "" : Text(rq, "ReceiverId");
			if(name == "" || mData.mails.Exists(m => m.Name == name))
			{
				return "BadName";
			}
			if(receiverType != "System" && (receiverType != "User" || receiverId == ""))
			{
				return "NoReceiver";
			}
			string now = DateTime.UtcNow.ToString(timeFormat, CultureInfo.InvariantCulture);
			mData.mails.Add(new Mail
			{
				Name = name, ContentType = Text(rq, "ContentType"), Status = mailSended, RecvDate = now,
				ReceiverType = receiverType, ReceiverId = receiverId, SenderType = "User", SenderId = userId, MailValue = Text(rq, "MailValue"),
			});
			if(!user.mailSent.ContainsKey(receiverId))
			{
				user.mailSent[receiverId] = new Dictionary<string, string>();
			}
			user.mailSent[receiverId][Text(rq, "ContentType")] = now;
			rs["Name"] = name;
			return null;
		}

		private IEnumerable<Mail> MailsOf(string userId)
		{
			return mData.mails.Where(m => m.ReceiverType != "System" && m.ReceiverId == userId && m.Status != mailDeleted);
		}

		#endregion

		//--------------------------------------
		#region Counts, statistics, rank and diamonds (101-105, 501, 601, 603)

		// A statistics upload (purchase, item purchase, item use) with its signature; a resend is kept once.
		private string Statistics(string userId, JsonObject rq)
		{
			if(!(rq["StatisticsData"] is JsonObject))
			{
				return "NoStatisticsData";
			}
			if(!mData.statistics.Exists(s => Text(s, "UserId") == userId && Text(s, "Sig") == Text(rq, "Sig") && Text(s, "TimeStamp") == Text(rq, "TimeStamp")))
			{
				mData.statistics.Add(Pick(rq, "Type", "UserId", "StatisticsData", "Sig", "TimeStamp"));
			}
			return null;
		}

		// A log count; a resend (same LogId) is kept once.
		private string LogCount(string userId, JsonObject rq)
		{
			if(Text(rq, "LogId") == "")
			{
				return "NoLogId";
			}
			if(!mData.logCounts.Exists(l => Text(l, "LogId") == Text(rq, "LogId")))
			{
				mData.logCounts.Add(Pick(rq, "UserId", "LogId", "CountType", "ActionType", "ActionData", "Count", "TotalCount"));
			}
			return null;
		}

		// Keeps the user's best score; the rank is one more than the users with a better one.
		private string WorldRank(User user, JsonObject rq, JsonObject rs)
		{
			user.maxScore = Math.Max(user.maxScore ?? 0, Int(rq, "MaxScore"));
			rs["MaxScore"] = user.maxScore;
			rs["Rank"] = 1 + mData.users.Values.Count(u => u.maxScore > user.maxScore);
			rs["Count"] = mData.users.Values.Count(u => u.maxScore != null);
			return null;
		}

		// Adds DiffCount to the user's diamonds; a spend of more than are left is refused (ResultDiff 0).
		private string DiamondCount(User user, JsonObject rq, JsonObject rs)
		{
			int diff = Int(rq, "DiffCount");
			bool enough = user.diamonds + diff >= 0;
			if(enough)
			{
				user.diamonds += diff;
			}
			rs["ResultDiff"] = enough ? diff : 0;
			rs["LeftCount"] = user.diamonds;
			return null;
		}

		#endregion

		//--------------------------------------
		#region Helpers

		private User UserOf(string userId)
		{
			User user;
			if(!mData.users.TryGetValue(userId, out user))
			{
				user = mData.users[userId] = new User();
			}
			return user;
		}

		private static JsonObject Pick(JsonObject rq, params string[] keys)
		{
			JsonObject picked = new JsonObject();
			foreach(string key in keys)
			{
				picked[key] = rq[key]?.DeepClone();
			}
			return picked;
		}

		private static string Text(JsonObject o, string key)
		{
			return o[key]?.ToString() ?? "";
		}

		private static int Int(JsonObject o, string key)
		{
			double value;
			return double.TryParse(Text(o, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : 0;
		}

		private static string[] Split(string list)
		{
			return list.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		}

		#endregion
	}
}
