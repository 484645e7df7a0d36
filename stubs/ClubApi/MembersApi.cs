// Stand-in for the club's backend: members, family, devices, settings, friends and notifications.
using System.Text.Json.Nodes;
using Map = System.Action<string, System.Func<ClubApi.Req, Microsoft.AspNetCore.Http.IResult>>;

namespace ClubApi;

public static partial class ClubApiHost
{
    static void MapMembers(Store st, Map get, Map post, Map patch, Map del)
    {
        // Account
        post("v1/members/register", x =>
        {
            var (email, pw) = (x.S("Email")?.Trim(), x.S("Password"));
            if (NewEmail(st, email) is { } e) return e;
            if (pw is not { Length: >= 6 }) return Err(400, "The password needs at least 6 characters.");
            if (!Bo(x.R, "AgreeToTerms")) return Err(400, "You need to accept the membership terms.");
            var m = new Member { Id = st.NewId(), ProfileId = st.NewId(), Email = email, Password = pw, First = x.S("Firstname") ?? "", Last = x.S("Lastname") ?? "", Phone = x.S("CellPhone") ?? "", Reconsent = st.Reconsent };
            st.Members[m.Id] = m;
            st.NewFamily(m);
            var book = x.Seed["orderedBook"]!.DeepClone().AsObject();
            book["PhotoBookId"] = st.NewId();
            foreach (var page in book["Pages"]!.AsArray()) (page!["PhotoBookPageId"], page["PhotobookRefId"]) = (st.NewId(), I(book, "PhotoBookId"));
            st.Books[m.Id] = [book];
            st.Mail(email, $"confirm {x.B}confirm/{st.MailToken(m.Id, "confirm")}");
            return J(st.Details(m));
        });
        post("v1/members/login", x => st.ByEmail(x.S("Email")) is { } m && m.Password == x.S("Password")
            ? J(st.LoginResponse(m)) : Err(401, "Wrong e-mail address or password."));
        post("v1/members/isactivated", x => !st.Members.TryGetValue(x.QI("gbwUserId"), out var m) ? Gone("member")
            : m.Status != 1 ? Err(403, "The e-mail address is not confirmed yet.") : J(st.LoginResponse(m)));
        post("v1/members/RegistrationChangeEmail", x =>
        {
            var (m, ne) = (st.ByEmail(x.Q("currentEmail")), x.Q("newEmail")?.Trim());
            if (m == null || m.Status != 0) return Gone("unconfirmed account");
            if (NewEmail(st, ne) is { } e) return e;
            m.Email = ne;
            st.Mail(ne, $"confirm {x.B}confirm/{st.MailToken(m.Id, "confirm")}");
            return Bool();
        });
        post("v1/members/forgotpassword", x =>
        {
            if (st.ByEmail(x.S("Email")) is not { } m) return Gone("e-mail address");
            st.Mail(m.Email, $"reset password {x.B}reset/{st.MailToken(m.Id, "reset")}");
            return Done("We have sent you an e-mail.");
        });
        get("v1/members/getmemberdetails", x => J(st.Details(x.Me)));
        get("v1/members/isreconsentrequired", x => J(x.Me.Reconsent ? new { isReconsentRequired = true, message = "Our membership terms have changed. Please read and accept them.", reconsentUrl = $"{x.B}reconsent/{st.MailToken(x.Me.Id, "reconsent")}" }
            : new { isReconsentRequired = false, message = "", reconsentUrl = "" }));
        get("v1/getuseractivity", x => { x.Me.LastActivity = DateTime.Now; return Bool(); });
        get("v1/members/singlesignon", x => string.IsNullOrEmpty(x.Q("pageName")) ? Err(400, "pageName is missing.") : J(new
        {
            redirectUrl = $"{x.B}sso/{x.Q("pageName")}?t={x.C.Request.Headers.Authorization.ToString()[7..]}&link={Uri.EscapeDataString(x.Q("link") ?? $"photobook {x.Q("photobookId")}")}"
        }));
        get("v1/members/GetMemberStampcardDetails", x => J(new { numberOfStamps = x.Me.Stamps % 10, numberOfSlots = 10 }));
        post("v1/members/Gamification", x =>
        {
            if (x.Me.GotGamePoints) return Err(409, "You already got points for the game.");
            (x.Me.GotGamePoints, x.Me.Points) = (true, x.Me.Points + 100);
            x.Me.History.Add(History("The poop game", 100, 5));
            return J(new { points = 100 });
        });

        // Family set-up
        patch("v1/members/verifychildren", x => CheckKids(x.R) is { } e ? Err(400, e) : J(true));
        patch("v1/members/completeregister", x =>
        {
            if (x.R is JsonArray { Count: > 0 } && CheckKids(x.R) is { } e) return Err(400, e);
            AddKids(st, x.Fam, x.R as JsonArray ?? new(), x.M);
            if (x.Me.Status == 1) x.Me.Status = 6; // confirmed -> pre-onboarded (the address step is next)
            return J(st.Details(x.Me));
        });
        patch("v1/members/addchildren", x =>
        {
            if (CheckKids(x.R) is { } e) return Err(400, e);
            AddKids(st, x.Fam, (JsonArray)x.R, x.M);
            return J(st.Details(x.Me));
        });
        patch("v1/members/RegisterAdditionalInfo", x =>
        {
            var m = x.Me;
            if (!Bo(x.R, "Skip"))
            {
                if (new[] { "StreetAddress", "PostalCode", "City" }.Any(k => string.IsNullOrWhiteSpace(x.S(k)))) return Err(400, "Street address, postal code and city are needed.");
                (m.Street, m.CoAddress, m.PostalCode, m.City, m.Country) = (x.S("StreetAddress"), x.S("CoAddress") ?? "", x.S("PostalCode"), x.S("City"), x.S("CountryIsoCode") ?? m.Country);
            }
            m.Status = 2;
            return J(st.Details(m));
        });
        post("v1/members/invite", x =>
        {
            var (m, email, phone) = (x.Me, x.S("InviteEmail")?.Trim(), x.S("InvitePhoneNumber"));
            if (st.Partner(m) != null) return Err(409, "You already have a partner in your family.");
            if (string.IsNullOrEmpty(email) && string.IsNullOrWhiteSpace(phone)) return Err(400, "Enter an e-mail address or a phone number.");
            if (Store.Eq(email, m.Email)) return Err(400, "You cannot invite yourself.");
            st.Invites.RemoveAll(i => i.From == m.Id);
            var inv = new Invite { Id = st.NewId(), From = m.Id, Type = string.IsNullOrEmpty(email) ? 2 : 1, To = string.IsNullOrEmpty(email) ? phone : email };
            st.Invites.Add(inv);
            var text = $"{st.Name(m)} invites you to {x.Fam.Name}: {x.B}invite/{inv.Id}";
            if (inv.Type == 1) st.Mail(inv.To, text); else Console.WriteLine($"SMS to {inv.To}: {text}");
            return Done("The invite is sent.");
        });
        post("v1/members/cancelinvite", x => st.Invites.RemoveAll(i => i.Id == x.QI("inviteId") && (i.From == x.Me.Id || i.For(x.Me))) > 0 ? J(st.Details(x.Me)) : Gone("invite"));

        // Devices
        post("v2/members/registerdevice", x =>
        {
            var d = x.R?["DeviceInfo"];
            if (string.IsNullOrEmpty(S(d, "DeviceInfoId"))) return Err(400, "DeviceInfoId is missing.");
            st.Devices[S(d, "DeviceInfoId")] = (x.Me.Id, S(d, "FcmToken"));
            return J(d);
        });
        del("v2/members/unregisterdevice/{id}", x => st.Devices.Remove(x.C.Request.RouteValues["id"]?.ToString() ?? "") ? Bool() : Gone("device"));

        // Settings
        patch("v1/settings/updateaccountdetails", x =>
        {
            var m = x.Me;
            (m.Image, m.First, m.Last) = (st.SaveImage(x.S("Image"), x.M, m.Image), x.Q("firstName") is { Length: > 0 } f ? f : m.First, x.Q("lastName") is { Length: > 0 } l ? l : m.Last);
            return Done();
        });
        post("v1/settings/updatecontactdetails", x =>
        {
            var m = x.Me;
            if (string.IsNullOrWhiteSpace(x.S("Firstname")) || string.IsNullOrWhiteSpace(x.S("Lastname"))) return Err(400, "First and last name are needed.");
            (m.First, m.Last, m.Street, m.CoAddress, m.PostalCode, m.City, m.Phone, m.Country) =
                (x.S("Firstname"), x.S("Lastname"), x.S("StreetAddress1") ?? "", x.S("CoAddress") ?? "", x.S("PostalCode") ?? "", x.S("City") ?? "", x.S("CellPhone") ?? "", x.S("CountryIsoCode") ?? m.Country);
            return Done();
        });
        post("v1/settings/updateemaildetails", x =>
        {
            var ne = x.S("NewEmail")?.Trim();
            if (!Store.Eq(x.S("CurrentEmail"), x.Me.Email)) return Err(400, "The current e-mail address does not match.");
            if (NewEmail(st, ne) is { } e) return e;
            st.Mail(ne, $"confirm new e-mail {x.B}confirm/{st.MailToken(x.Me.Id, ne)}");
            return J(new { message = $"We have sent a link to {ne}.", details = "Your new e-mail address is used once you open it.", status = "Confirm your e-mail" });
        });
        post("v1/settings/changepassword", x =>
        {
            if (x.Me.Password != x.Q("currentPassword")) return Err(400, "The current password is wrong.");
            if (x.Q("newPassword") is not { Length: >= 6 } pw) return Err(400, "The password needs at least 6 characters.");
            x.Me.Password = pw;
            return Done();
        });
        get("v1/settings/getnotificationsettings", x => J(x.Me.NotificationSettings ?? new JsonObject(x.Seed["notificationTypes"]!.AsObject()
            .Select(kv => KeyValuePair.Create(kv.Key, (JsonNode)new JsonObject { ["enabled"] = true, ["title"] = kv.Value!.GetValue<string>() }))) { ["gbwUserId"] = x.Me.Id }));
        post("v1/settings/setnotificationsettings", x => x.R is JsonObject r ? J(x.Me.NotificationSettings = r) : Err(400, "The settings are missing."));
        get("v2/settings/getprivacysettings", x => J(Privacy(x.Fam, x.Seed)));
        get("v1/settings/getallowcommentsandlikes", x => MyFam(x) is { } f ? J(Privacy(f, x.Seed)) : NotYours);
        post("v2/settings/setreadprivacysettings", x =>
        {
            if (MyFam(x) is not { } f) return NotYours;
            if (x.Seed["privacies"]!.AsArray().All(p => I(p, "type") != x.QI("readPrivacy"))) return Err(400, "Unknown privacy setting.");
            f.ReadPrivacy = x.QI("readPrivacy");
            return J(Privacy(f, x.Seed));
        });
        post("v1/settings/setallowcommentsandlikes", x =>
        {
            if (MyFam(x) is not { } f) return NotYours;
            f.AllowComments = bool.TryParse(x.Q("allowCommentsAndLikes"), out var v) && v;
            return J(Privacy(f, x.Seed));
        });
        patch("v1/settings/updatefamilyprofile", x =>
        {
            if (x.Fam.Kids.FirstOrDefault(k => k.ProfileId == x.I("FamilyProfileId")) is not { } k) return Gone("family member");
            if (!string.IsNullOrWhiteSpace(x.S("Name"))) k.Name = x.S("Name");
            if (Dt(x.R, "BirthDate") is var d && d != DateTime.MinValue) k.BirthDate = d;
            k.SkinTone = x.R["SkinTone"]?.GetValue<int>() ?? k.SkinTone;
            k.Image = Bo(x.R, "RemoveProfileImage") ? "" : st.SaveImage(S(x.R["Media"], "Image"), x.M, k.Image);
            if (k.ChildId == 1000 && !Bo(x.R, "IsPregnancy")) k.ChildId = st.NewId(); // the child is born
            return Done();
        });
        post("v1/settings/removefamilyprofile", x => x.Fam.Kids.RemoveAll(k => k.ProfileId == x.QI("familyProfileId")) > 0 ? Bool() : Gone("family member"));
        post("v1/settings/removepregnancy", x => x.Fam.Kids.RemoveAll(k => k.ChildId == 1000) > 0 ? Done() : Err(404, "There is no pregnancy."));
        post("v1/settings/setfamilybackground", x =>
        {
            if (string.IsNullOrEmpty(x.S("Image"))) return Err(400, "The image is missing.");
            x.Fam.Image = st.SaveImage(x.S("Image"), x.M) + "?404=default"; // the app offers removal only for an address with a fallback
            return J(Store.FamilyView(x.Fam));
        });
        del("v1/settings/deletefamilybackground", x => { x.Fam.Image = ""; return Done(); });
        patch("v1/settings/leavefamily", x =>
        {
            if (MyFam(x) is not { } f) return NotYours;
            if (st.Partner(x.Me) is not { } p) return Err(400, "You are the only adult in the family.");
            f.OwnerId = p.Id;
            st.NewFamily(x.Me);
            st.Notify(p.Id, 13, $"{st.Name(x.Me)} left the family", x.Me);
            return Done();
        });
        post("v1/settings/removeuseraccount", x =>
        {
            st.Members.Remove(x.Me.Id);
            st.Posts.RemoveAll(p => p.AuthorId == x.Me.Id);
            return Done();
        });
        post("v1/settings/inactivateuseraccount", x => { x.Me.Inactive = true; return Done(); });

        // Friends
        get("v2/member/getfriends", x => J(x.Me.Friends.Concat(st.FriendRequests.Where(r => r.To == x.Me.Id || r.From == x.Me.Id).Select(r => r.From + r.To - x.Me.Id))
            .Distinct().Where(st.Members.ContainsKey).Select(id => st.Friend(x.Me, st.Members[id]))));
        post("v1/member/searchforfriends", x =>
        {
            var q = (x.Q("searchQuery") ?? "").Trim();
            var hits = st.Members.Values.Where(o => o != x.Me && q.Length > 0 && (st.Name(o).Contains(q, StringComparison.OrdinalIgnoreCase) || Store.Eq(o.Email, q)));
            return J(new { users = hits.Skip(20 * Math.Max(0, x.QI("page") - 1)).Take(20).Select(o => st.Friend(x.Me, o)) });
        });
        post("v1/member/sendfriendrequest", x =>
        {
            var m = x.Me;
            if (!st.Members.TryGetValue(x.QI("gbwUserId"), out var o) || o == m) return Gone("member");
            if (m.Friends.Contains(o.Id)) return Err(409, "You are already friends.");
            if (st.Request(m, o) is { } r) return J(r.Id);
            st.FriendRequests.Add(r = new FriendRequest { Id = st.NewId(), From = m.Id, To = o.Id });
            return J(r.Id);
        });
        post("v1/member/approvefriendrequest", x =>
        {
            var r = st.FriendRequests.FirstOrDefault(r => r.Id == x.QI("friendRequestId") && r.To == x.Me.Id);
            if (r == null || !st.Members.TryGetValue(r.From, out var o)) return Gone("friend request");
            st.FriendRequests.Remove(r);
            (_, _) = (x.Me.Friends.Add(o.Id), o.Friends.Add(x.Me.Id));
            st.Notify(o.Id, 0, $"You and {st.Name(x.Me)} are now friends", x.Me);
            return Bool();
        });
        post("v1/member/denyfriendrequest", x => st.FriendRequests.RemoveAll(r => r.Id == x.QI("friendRequestId") && r.To == x.Me.Id) > 0 ? Bool() : Gone("friend request"));
        post("v1/member/cancelfriendrequest", x => st.FriendRequests.RemoveAll(r => r.Id == x.QI("requestId") && r.From == x.Me.Id) > 0 ? Bool() : Gone("friend request"));
        post("v1/member/removefriend", x =>
        {
            if (!x.Me.Friends.Remove(x.QI("friendGbwUserId"))) return Err(404, "You are not friends.");
            st.Members.GetValueOrDefault(x.QI("friendGbwUserId"))?.Friends.Remove(x.Me.Id);
            return Bool();
        });
        post("v1/member/sendinviterequest", x =>
        {
            if (x.Q("email")?.Contains('@') != true) return Err(400, "Enter a valid e-mail address.");
            st.Mail(x.Q("email"), $"{st.Name(x.Me)} invites you to the club: {x.B}join?from={Uri.EscapeDataString(st.Name(x.Me))}");
            return Done("The invite is sent.");
        });

        // Notifications: friend requests and family invites are listed from their own lists.
        get("v1/notification/getnotifications", x =>
        {
            var m = x.Me;
            object Item(int id, int type, string title, string msg, Member from, DateTime date, bool read = false, int postId = 0) =>
                new { id, notificationType = type, title, message = msg, profileImageUrl = from?.Image ?? "", createDate = date, isRead = read, postId };
            var size = x.QI("pageSize") is > 0 and var s ? s : 100;
            return J(new
            {
                friendRequests = st.FriendRequests.Where(r => r.To == m.Id && st.Members.ContainsKey(r.From))
                    .Select(r => Item(r.Id, 1, $"{st.Name(st.Members[r.From])} wants to be your friend", "Friend request", st.Members[r.From], r.Date)),
                familyInvites = st.Invites.Where(i => i.For(m) && st.Members.ContainsKey(i.From))
                    .Select(i => Item(i.Id, 0, $"{st.Name(st.Members[i.From])} invites you to {st.Fam(st.Members[i.From]).Name}.", "Family invite", st.Members[i.From], i.Date)),
                notifications = st.Notes.Where(n => n.UserId == m.Id).OrderByDescending(n => n.Date).Skip(size * Math.Max(0, x.QI("page") - 1)).Take(size)
                    .Select(n => Item(n.Id, n.Type, n.Title, n.Message, st.Members.GetValueOrDefault(n.From), n.Date, n.Read, n.PostId))
            });
        });
        get("v1/notification/GetNotificationCount", x => J(new { notRead = st.Notes.Count(n => n.UserId == x.Me.Id && !n.Read) + st.FriendRequests.Count(r => r.To == x.Me.Id) + st.Invites.Count(i => i.For(x.Me)) }));
        post("v1/notification/markallnotificationsasread", x => { st.Notes.Where(n => n.UserId == x.Me.Id).ToList().ForEach(n => n.Read = true); return Bool(); });
        post("v1/notification/marknotificationsasread", x =>
        {
            var ids = (x.R as JsonArray)?.Select(i => (int)i).ToList();
            st.Notes.Where(n => n.UserId == x.Me.Id && ids?.Contains(n.Id) != false).ToList().ForEach(n => n.Read = true);
            return Done();
        });
        // Nothing in the app asks to join someone's family, so requests and invites are the same list here.
        foreach (var (kind, key) in new[] { ("invite", "familyInviteId"), ("request", "familyRequestId") })
            foreach (var accept in new[] { true, false })
                post($"v1/notification/{(accept ? "accept" : "deny")}family{kind}", x =>
                {
                    var m = x.Me;
                    var inv = st.Invites.FirstOrDefault(i => i.Id == x.QI(key) && i.For(m));
                    if (inv == null || !st.Members.TryGetValue(inv.From, out var from)) return Gone("family invite");
                    st.Invites.Remove(inv);
                    var f = st.Fam(from);
                    if (accept && x.Fam != f)
                    {
                        f.Kids.AddRange(x.Fam.Kids.Where(k => k.ChildId != 1000 || f.Kids.All(y => y.ChildId != 1000)));
                        m.FamilyId = f.Id;
                    }
                    st.Notify(from.Id, accept ? 5 : 11, $"{st.Name(m)} {(accept ? "joined" : "declined the invite to")} {f.Name}", m);
                    return J(new { familyName = f.Name });
                });
    }

    static IResult NewEmail(Store st, string e) => e?.Contains('@') != true ? Err(400, "Enter a valid e-mail address.")
        : st.ByEmail(e) != null ? Err(409, "This e-mail address is already registered.") : null;
    static Family MyFam(Req x) => x.QI("familyId") == x.Me.FamilyId ? x.Fam : null;

    static object Privacy(Family f, JsonNode seed)
    {
        var all = seed["privacies"]!.AsArray().Select(p => new { type = I(p, "type"), name = S(p, "name"), isReadPrivacy = true, isSelected = I(p, "type") == f.ReadPrivacy }).ToList();
        return new { readPrivacy = all.FirstOrDefault(p => p.isSelected) ?? all[0], allowCommentsAndLikes = f.AllowComments, availableReadPrivacies = all, availableInteractPrivacies = all.Take(0) };
    }

    static string CheckKids(JsonNode list)
    {
        if (list is not JsonArray { Count: > 0 } a) return "Add a pregnancy or a child.";
        foreach (var k in a)
        {
            var d = Dt(k, "BirthDate");
            if (Bo(k, "IsPregnancy")) { if (d < DateTime.Today.AddDays(-30) || d > DateTime.Today.AddDays(300)) return "The due date must be within the next 43 weeks."; }
            else if (d > DateTime.Now.AddDays(1) || d < DateTime.Today.AddYears(-18)) return "The birth date is not valid.";
            else if (string.IsNullOrWhiteSpace(S(k, "ChildName"))) return "Enter the child's name.";
        }
        return null;
    }

    // A pregnancy is the family's child with id 1000 (that is how the app tells it apart); a new one replaces the old.
    static void AddKids(Store st, Family f, JsonArray list, string b)
    {
        foreach (var k in list)
        {
            var preg = Bo(k, "IsPregnancy");
            if (preg) f.Kids.RemoveAll(x => x.ChildId == 1000);
            f.Kids.Add(new Kid { ChildId = preg ? 1000 : st.NewId(), ProfileId = st.NewId(), Name = S(k, "ChildName") ?? "", BirthDate = Dt(k, "BirthDate"), Image = st.SaveImage(S(k, "Image"), b), SkinTone = k["SkinTone"]?.GetValue<int>() });
        }
    }
}
