// Stand-in for the game's server and CDN: what it keeps in memory (users, presents, codes, the last reports).
namespace GameServer;

public class Present
{
	public int Id, ItemId, Count;
	public string Title = "", Description = "", Date = "";
}

public class Inquiry
{
	public int UserId;
	public string Phone, Os, MailAddress, Text;
}

public class EndingReport
{
	public int UserId, Round;
	public DateTime Time;
}

public class User
{
	public int Id, Id2;
	public string Id3, Password;
	public int Gem;
	/// <summary>The last values the client sent for its saved data (form field name → value; string arrays as string[]).</summary>
	public Dictionary<string, object> Fields = new();
	public List<Present> Presents = new();
	/// <summary>Gacha box: item id → copies left.</summary>
	public Dictionary<int, int> Box;
	public HashSet<int> TotalBonus = new();
	public HashSet<string> Hashes = new();
	public HashSet<string> Receipts = new();
	public int InviteCount;
	public bool Invited;
	public string SerialCode;
	public int BonusDay, BonusRound = 1;
	public DateTime BonusDate;
	public string TransferCode;
	public string DeviceToken, RegistrationId;
	public int PushEnabled;
}

public class State
{
	public readonly Dictionary<int, User> Users = new();
	/// <summary>Serial code → id of the user who used it.</summary>
	public readonly Dictionary<string, int> UsedSerials = new();
	public Inquiry LastInquiry;
	public EndingReport LastEnding;
	public int NextUserId = 100001, NextPresentId = 1;

	public User FindById3(string id3) => Users.Values.FirstOrDefault(u => u.Id3 == id3);
}
