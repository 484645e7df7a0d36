// Stand-in for the club's backend: the in-memory state (members, families, posts ...) and how it is shown to the app.
using System.Text.Json.Nodes;

namespace ClubApi;

public class Member
{
    public int Id, ProfileId, FamilyId, Status, Points, Codes, Stamps;
    public string Email, Password, First, Last, Phone = "", Image = "", Street = "", CoAddress = "", PostalCode = "", City = "", Country = "se";
    public bool Inactive, GotGamePoints, Reconsent;
    public DateTime LastActivity;
    public JsonObject NotificationSettings;
    public HashSet<int> Friends = new(), Hidden = new();
    public List<int> Cart = new();
    public List<object> History = new();
}
public class Family { public int Id, OwnerId, ReadPrivacy = 2; public string Name, Image = ""; public bool AllowComments = true; public List<Kid> Kids = new(); public List<Checklist> Checklists; }
public class Kid { public int ChildId, ProfileId; public string Name = "", Image = ""; public DateTime BirthDate; public int? SkinTone; }
public class Invite { public int Id, From, Type; public string To; public DateTime Date = DateTime.Now; public bool For(Member m) => Store.Eq(To, m.Email) || (m.Phone.Length > 0 && Store.Eq(To, m.Phone)); }
public class FriendRequest { public int Id, From, To; public DateTime Date = DateTime.Now; }
public class Note { public int Id, UserId, Type, PostId, From; public string Title, Message = ""; public DateTime Date = DateTime.Now; public bool Read; }
public class Post { public int Id, AuthorId, FamilyId, MilestoneId; public string Text = "", Subject = ""; public DateTime Created = Store.Now(), Date = DateTime.Now; public List<(string Id, string Url)> Media = new(); public List<int> Tags = new(); public HashSet<int> Likes = new(); public List<Comment> Comments = new(); }
public class Comment { public int Id, AuthorId; public string Text; public DateTime Created = DateTime.Now; }
public class Checklist { public int Id, TemplateId; public string Title, Description = "", ImageUrl = ""; public bool UserModified; public List<CheckItem> Items = new(); }
public class CheckItem { public int Id; public string Title, ChangedBy = ""; public DateTime Created = DateTime.Now; public bool Done; }
public class Measure { public int MeasureId, ChildId; public double Weight, Height; public DateTime Date; }

public class Store(string seedText)
{
    public readonly SemaphoreSlim Gate = new(1, 1);
    public readonly List<string> Mails = new();
    public readonly Dictionary<int, Member> Members = new();
    public readonly Dictionary<int, Family> Families = new();
    public readonly Dictionary<string, (int User, DateTime Exp)> Tokens = new();
    public readonly Dictionary<string, (int User, string What)> MailTokens = new();
    public readonly List<Invite> Invites = new();
    public readonly List<FriendRequest> FriendRequests = new();
    public readonly List<Note> Notes = new();
    public readonly List<Post> Posts = new();
    public readonly Dictionary<(int User, int Item), int> Votes = new();
    public readonly List<Measure> Measures = new();
    public readonly Dictionary<int, List<JsonObject>> Books = new();
    public readonly Dictionary<string, byte[]> Media = new();
    public readonly Dictionary<string, MemoryStream> Uploads = new();
    public readonly Dictionary<string, (int User, string Token)> Devices = new();
    public readonly HashSet<string> UsedCodes = new();
    public readonly DateTime Started = Now();
    // What the backend status answers: maintenance (1 blocks, 2 tells once per message id), the lowest app version allowed and the latest,
    // the app's modules and functions (bits); whether new members must accept changed terms. Set at start from the settings.
    public int ServiceModeType, ServiceMessageId, ModulesAndFunctions = 127;
    public string ServiceMessage = "", MinAppVersion = "1.0.0", LatestAppVersion = "4.1.0";
    public bool Reconsent;
    // The https address (with a slash) that media and file addresses use.
    public string MediaBase;
    readonly Dictionary<string, JsonNode> seeds = new();
    int next = 100;

    public static DateTime Now() => new(DateTime.Now.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond);
    public int NewId() => ++next;
    public JsonNode Seed(string b) => seeds.TryGetValue(b, out var s) ? s : seeds[b] = JsonNode.Parse(seedText.Replace("{base}media/", MediaBase + "media/").Replace("{base}", b), null, new() { CommentHandling = System.Text.Json.JsonCommentHandling.Skip });
    public void Mail(string to, string text)
    {
        lock (Mails) Mails.Add($"MAIL to {to}: {text}");
        Console.WriteLine($"MAIL to {to}: {text}");
    }
    public string MailToken(int user, string what) { var t = Guid.NewGuid().ToString("N"); MailTokens[t] = (user, what); return t; }
    public Member ByEmail(string email) => Members.Values.FirstOrDefault(m => Eq(m.Email, email));
    public Family Fam(Member m) => Families[m.FamilyId];
    public Member Partner(Member m) => Members.Values.FirstOrDefault(x => x != m && x.FamilyId == m.FamilyId);
    public string Name(Member m) => $"{m.First} {m.Last}".Trim();
    public FriendRequest Request(Member a, Member b) => FriendRequests.FirstOrDefault(r => r.From + r.To == a.Id + b.Id && (r.From == a.Id || r.To == a.Id));
    public void Notify(int user, int type, string title, Member from, int postId = 0, string message = "") =>
        Notes.Add(new Note { Id = NewId(), UserId = user, Type = type, Title = title, Message = message, From = from.Id, PostId = postId });
    public static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    public Family NewFamily(Member m)
    {
        var f = new Family { Id = NewId(), OwnerId = m.Id, Name = $"The {m.Last} family" };
        Families[m.FamilyId = f.Id] = f;
        return f;
    }

    // Keeps a base64 image and gives its address; no image keeps the old address.
    public string SaveImage(string base64, string b, string old = "")
    {
        if (string.IsNullOrEmpty(base64) || base64.StartsWith("http")) return string.IsNullOrEmpty(base64) ? old : base64;
        var data = Convert.FromBase64String(base64[(base64.IndexOf(',') + 1)..]);
        var name = $"m{NewId()}.{(data is [0x89, (byte)'P', ..] ? "png" : "jpg")}";
        Media[name] = data;
        return $"{b}media/{name}";
    }

    public object LoginResponse(Member m)
    {
        // Short-lived, as the app expects: it renews a login that ends within 20 hours, and only that loads the member on a cold start.
        var (token, exp) = (Guid.NewGuid().ToString("N"), DateTime.Now.AddHours(12));
        Tokens[token] = (m.Id, exp);
        m.LastActivity = DateTime.Now;
        return new { userDetails = Details(m), authentication = new { logintoken = token, logintokenExpiration = exp.ToString("yyyy-MM-ddTHH:mm:ss") } };
    }

    public object Details(Member m)
    {
        var (f, partner) = (Fam(m), Partner(m));
        var parents = Members.Values.Where(x => x.FamilyId == f.Id).Select(x => new { id = x.ProfileId, title = x.First, profileImageUrl = x.Image });
        return new
        {
            gbwUserId = m.Id, email = m.Email, firstname = m.First, lastname = m.Last, profileImageUrl = m.Image, bdpUserStatus = m.Status, isAccountInactivated = m.Inactive,
            membershipNumber = $"{m.Id:D8}", countryIsoCode = m.Country, familyMemberProfileId = m.ProfileId, pregnancyDueDate = f.Kids.FirstOrDefault(k => k.ChildId == 1000)?.BirthDate,
            children = f.Kids.Select(k => new { childId = k.ChildId, familyMemberProfileId = k.ProfileId, childName = KidName(k), birthDate = k.BirthDate, profileImageUrl = k.Image, birthdayVerified = true, skinTone = k.SkinTone }),
            familyDetails = FamilyView(f),
            coParentDetails = partner == null ? null : new { firstname = partner.First, profileImageUrl = partner.Image },
            familyInviteDetails = Invites.Where(i => i.From == m.Id).Select(i => new { id = i.Id, inviteType = i.Type, toEmail = i.To })
                .Concat(Invites.Where(i => i.For(m) && Members.ContainsKey(i.From)).Select(i => new { id = i.Id, inviteType = 3, toEmail = Members[i.From].Email })),
            addressForm = new { firstname = m.First, lastname = m.Last, email = m.Email, streetAddress1 = m.Street, coAddress = m.CoAddress, postalCode = m.PostalCode, city = m.City, cellPhone = m.Phone, countryIsoCode = m.Country },
            tags = parents.Concat(f.Kids.Select(k => new { id = k.ProfileId, title = KidName(k), profileImageUrl = k.Image }))
        };
    }

    public static string KidName(Kid k) => k.ChildId == 1000 ? "Bump" : k.Name;

    public static object FamilyView(Family f) => new { familyId = f.Id, familyName = f.Name, familyImageUrl = f.Image, ownerGbwUserId = f.OwnerId };

    public object Friend(Member me, Member o) => Request(me, o) is var r ? new
    {
        gbwUserId = o.Id, fullName = Name(o), email = o.Email, profileImageUrl = o.Image, familyImageUrl = Fam(o).Image, totalPoints = o.Points,
        isFriend = me.Friends.Contains(o.Id), hasPendingFriendRequest = r != null, friendRequestId = r?.Id ?? 0, requestCreatedByCurrentUser = r?.From == me.Id
    } : null;
}
