// Stand-in for the club's backend: the story feed, posts, comments, likes, hiding, reports and votes.
using System.Text.Json.Nodes;
using Map = System.Action<string, System.Func<ClubApi.Req, Microsoft.AspNetCore.Http.IResult>>;

namespace ClubApi;

public static partial class ClubApiHost
{
    static void MapStory(Store st, Map get, Map post, Map patch, Map del)
    {
        // The feed: posts of the family and of friends (when their family shares with friends) and the seed's content, newest first.
        // Paging: filterFromDate is the oldest item shown, so the next page is older than it.
        get("v1/storyfeed", x =>
        {
            var types = x.C.Request.Query["snackableTypes"].Where(t => !string.IsNullOrEmpty(t)).ToList();
            var tags = x.C.Request.Query["tags"].Select(t => int.TryParse(t, out var i) ? i : 0).Where(i => i != 0).ToList();
            DateTime? from = DateTime.TryParse(x.Q("filterFromDate"), out var f) ? f : null, to = DateTime.TryParse(x.Q("filterToDate"), out var t) ? t : null;
            var items = Visible(st, x.Me).Where(p => tags.Count == 0 || p.Tags.Any(tags.Contains)).Select(p => (Date: p.Created, Type: "userpost", Item: PostView(st, x.Me, p)))
                .Concat(x.Seed["feed"]!.AsArray().Where(s => tags.Count == 0).Select(s => (Date: st.Started.AddHours(-I(s, "hoursAgo")), Type: S(s, "storyType"), Item: (object)SeedView(st, x.Me, s))))
                .Where(i => (types.Count == 0 || types.Contains(i.Type)) && (from == null || i.Date < from) && (to == null || i.Date >= to))
                .OrderByDescending(i => i.Date).Take(x.QI("itemsPerPage") is > 0 and var n ? n : 10);
            return J(new { storyItems = items.Select(i => i.Item), filterPostTypes = x.Seed["filters"] });
        });
        get("v1/storypost", x => Find(st, x, "postId") is { } p ? J(PostView(st, x.Me, p)) : Gone("post"));
        get("v1/UserProfile", x =>
        {
            var m = x.Me;
            if (!st.Members.TryGetValue(x.QI("UserId"), out var u)) return Gone("member");
            var r = st.Request(m, u);
            return J(new
            {
                userId = u.Id, firstName = u.First, displayName = st.Name(u), profileImageUrl = u.Image, familyPictureUri = st.Fam(u).Image, isFriend = m.Friends.Contains(u.Id),
                isFamily = u.FamilyId == m.FamilyId, isFriendRequestSent = r?.From == m.Id, isFriendRequestReceived = r?.To == m.Id, friendRequestId = r?.Id,
                userPosts = Visible(st, m).Where(p => p.AuthorId == u.Id).OrderByDescending(p => p.Created).Take(x.QI("PageSize") is > 0 and var n ? n : 20).Select(p => PostView(st, m, p))
            });
        });

        // Comments and likes
        get("v1/getcomments", x => Find(st, x, "postId") is { } p
            ? J(p.Comments.Select(c => new { storyId = c.Id, storyType = "comment", createDate = c.Created, author = Author(st, c.AuthorId), parentPostId = p.Id, text = c.Text })) : Gone("post"));
        post("v1/addcomment", x =>
        {
            if (Find(st, x, "parentPostId") is not { } p) return Gone("post");
            if (!Interact(st, x.Me, p)) return Err(403, "Comments are turned off for this post.");
            if (string.IsNullOrWhiteSpace(x.S("Comment"))) return Err(400, "Write a comment.");
            p.Comments.Add(new Comment { Id = st.NewId(), AuthorId = x.Me.Id, Text = x.S("Comment") });
            if (p.AuthorId != x.Me.Id) st.Notify(p.AuthorId, 3, $"{st.Name(x.Me)} commented on your post", x.Me, p.Id, x.S("Comment"));
            return Bool();
        });
        patch("v1/updatecomment", x =>
        {
            if (Find(st, x, "parentPostId")?.Comments.FirstOrDefault(c => c.Id == x.QI("commentPostId")) is not { } c) return Gone("comment");
            if (c.AuthorId != x.Me.Id) return Err(403, "You can only change your own comments.");
            if (string.IsNullOrWhiteSpace(x.S("Comment"))) return Err(400, "Write a comment.");
            c.Text = x.S("Comment");
            return J(new { text = c.Text });
        });
        del("v1/removecomment", x =>
        {
            var p = Find(st, x, "parentPostId");
            if (p?.Comments.FirstOrDefault(c => c.Id == x.QI("commentPostId")) is not { } c) return Gone("comment");
            if (c.AuthorId != x.Me.Id && p.AuthorId != x.Me.Id) return Err(403, "You can only remove your own comments.");
            p.Comments.Remove(c);
            return Bool();
        });
        get("v1/getlikes", x => Find(st, x, "postId") is { } p
            ? J(p.Likes.Where(st.Members.ContainsKey).Select(id => st.Members[id]).Select(u => new { firstname = u.First, lastname = u.Last, gbwUserId = u.Id, profileImageUrl = u.Image, isFriend = x.Me.Friends.Contains(u.Id) }))
            : Gone("post"));
        post("v1/like", x =>
        {
            if (Find(st, x, "postId") is not { } p) return Gone("post");
            if (!Interact(st, x.Me, p)) return Err(403, "Likes are turned off for this post.");
            if (p.Likes.Add(x.Me.Id) && p.AuthorId != x.Me.Id) st.Notify(p.AuthorId, 2, $"{st.Name(x.Me)} likes your post", x.Me, p.Id);
            return Done();
        });
        del("v1/unlike", x => Find(st, x, "postId") is not { } p ? Gone("post") : p.Likes.Remove(x.Me.Id) ? Done() : Err(404, "You have not liked this post."));
        del("v1/unhidepost", x => x.Me.Hidden.Remove(x.QI("hidePostId")) ? J(new { id = x.QI("hidePostId") }) : Err(404, "The post is not hidden."));
        post("v1/hidepost", x =>
        {
            if (Find(st, x, "postId") is not { } p) return Gone("post");
            if (p.FamilyId == x.Me.FamilyId) return Err(400, "You cannot hide your family's posts.");
            x.Me.Hidden.Add(p.Id);
            return J(new { id = p.Id });
        });
        del("v1/removepost", x =>
        {
            if (Find(st, x, "postId") is not { } p) return Gone("post");
            if (p.AuthorId != x.Me.Id) return Err(403, "You can only remove your own posts.");
            st.Posts.Remove(p);
            return Done();
        });
        foreach (var key in new[] { "postId", "commentPostId" })
            post(key == "postId" ? "v1/reportpost" : "v1/ReportComment", x =>
            {
                if (!Visible(st, x.Me).Any(p => p.Id == x.QI(key) || p.Comments.Any(c => c.Id == x.QI(key)))) return Gone("post");
                Console.WriteLine($"REPORT {key}={x.QI(key)} by {x.Me.Email}: {x.Q("reasonForReporting")} - {x.Q("descriptionOfReason")}");
                return Done("Thank you for your report.");
            });
        post("v1/addvote", x =>
        {
            var s = x.Seed["feed"]!.AsArray().FirstOrDefault(s => I(s, "storyId") == x.QI("snackableId") && s["options"] != null);
            if (s == null) return Gone("question");
            if (s["options"]!.AsArray().All(o => I(o, "id") != x.QI("optionSelected"))) return Err(400, "Unknown answer.");
            if (!st.Votes.TryAdd((x.Me.Id, x.QI("snackableId")), x.QI("optionSelected"))) return Err(409, "You have already answered.");
            return J(SeedView(st, x.Me, s));
        });

        // Writing posts
        post("v1/addpost", x =>
        {
            if (x.I("FamilyId") != 0 && x.I("FamilyId") != x.Me.FamilyId) return NotYours;
            var p = new Post { Id = st.NewId(), AuthorId = x.Me.Id, FamilyId = x.Me.FamilyId };
            if (EditPost(st, x, p) is { } e) return e;
            st.Posts.Add(p);
            return Done();
        });
        patch("v1/updatepost", x => Find(st, x, "postId") is not { } p ? Gone("post")
            : p.AuthorId != x.Me.Id ? Err(403, "You can only change your own posts.") : EditPost(st, x, p) ?? Done());
    }

    // Media with Status 1 are removed, new ones come as base64; tags must be members of the family.
    static IResult EditPost(Store st, Req x, Post p)
    {
        var medias = (x.R?["StoryPostMedias"] as JsonArray ?? new()).ToList();
        var media = p.Media.Where(m => !medias.Any(n => I(n, "Status") == 1 && S(n, "MediaFileId") == m.Id))
            .Concat(medias.Where(n => I(n, "Status") != 1 && S(n, "Image") is { Length: > 0 }).Select(n => (Id: st.NewId().ToString(), Url: st.SaveImage(S(n, "Image"), x.M)))).ToList();
        if (string.IsNullOrWhiteSpace(x.S("Text")) && media.Count == 0 && x.I("MilestoneId") == 0) return Err(400, "Write something or add a photo.");
        var ids = st.Members.Values.Where(m => m.FamilyId == p.FamilyId).Select(m => m.ProfileId).Concat(x.Fam.Kids.Select(k => k.ProfileId)).ToList();
        (p.Text, p.Subject, p.Media, p.MilestoneId) = (x.S("Text") ?? "", x.S("Subject") ?? "", media, x.I("MilestoneId"));
        p.Tags = (x.R?["TagUsers"] as JsonArray ?? new()).Select(t => (int)t!).Where(ids.Contains).ToList();
        if (Dt(x.R, "Date") is var d && d != DateTime.MinValue) p.Date = d;
        return null;
    }

    static IEnumerable<Post> Visible(Store st, Member m) => st.Posts.Where(p => !m.Hidden.Contains(p.Id) && (p.FamilyId == m.FamilyId
        || (st.Families.TryGetValue(p.FamilyId, out var f) && f.ReadPrivacy == 2 && st.Members.Values.Any(o => o.FamilyId == p.FamilyId && m.Friends.Contains(o.Id)))));
    static Post Find(Store st, Req x, string key) => Visible(st, x.Me).FirstOrDefault(p => p.Id == x.QI(key));
    static bool Interact(Store st, Member m, Post p) => p.FamilyId == m.FamilyId || st.Families.GetValueOrDefault(p.FamilyId)?.AllowComments != false;
    static object Author(Store st, int id) => st.Members.TryGetValue(id, out var a)
        ? new { id, firstname = a.First, lastname = a.Last, imageUrl = a.Image } : new { id, firstname = "Former member", lastname = "", imageUrl = "" };

    static object PostView(Store st, Member me, Post p)
    {
        var f = st.Families.GetValueOrDefault(p.FamilyId);
        string Name(int id) => st.Members.Values.FirstOrDefault(m => m.ProfileId == id)?.First ?? (f?.Kids.FirstOrDefault(k => k.ProfileId == id) is { } k ? Store.KidName(k) : "");
        return new
        {
            cursorId = $"p{p.Id}", storyType = "userpost", storyId = p.Id, postId = p.Id, createDate = p.Created, date = p.Date, published = p.Created.ToString("yyyy-MM-dd HH:mm"),
            title = p.Subject, text = p.Text, author = Author(st, p.AuthorId), likes = p.Likes.Count, likedByMe = p.Likes.Contains(me.Id), comments = p.Comments.Count,
            allowedToCommentLike = f?.AllowComments ?? true, mileStone = p.MilestoneId > 0 ? new { title = p.Subject } : null,
            mediaList = p.Media.Select(m => new { mediaType = 0, mediaFileId = m.Id, mediaUrl = m.Url, mediaOriginalUrl = m.Url, mediaThumbnailUrl = m.Url, isPublished = true }),
            tags = p.Tags.Select(t => new { familyMemberProfileId = t, name = Name(t) })
        };
    }

    // A seed item as the app gets it; once answered, with the vote statistics (yourAnswer is the option's place in the list, shares are fractions).
    static JsonObject SeedView(Store st, Member me, JsonNode s)
    {
        var (o, id) = (s.DeepClone().AsObject(), I(s, "storyId"));
        var when = st.Started.AddHours(-I(s, "hoursAgo"));
        (o["cursorId"], o["createDate"], o["published"]) = ($"s{id}", when, when.ToString("yyyy-MM-dd"));
        if (!st.Votes.TryGetValue((me.Id, id), out var mine)) return o;
        var votes = st.Votes.Where(v => v.Key.Item == id).Select(v => v.Value).ToList();
        o["answered"] = true;
        o["statistics"] = new JsonObject
        {
            ["yourAnswer"] = s["options"]!.AsArray().ToList().FindIndex(x => I(x, "id") == mine), ["yourAnswerText"] = S(s["options"]!.AsArray().First(x => I(x, "id") == mine), "text"), ["answerText"] = S(s, "answerText") ?? "",
            ["options"] = new JsonArray(s["options"]!.AsArray().Select(x => (JsonNode)new JsonObject
            {
                ["id"] = I(x, "id"), ["text"] = S(x, "text"), ["isAnswered"] = true, ["isYourAnswer"] = I(x, "id") == mine, ["vote_percentage"] = (double)votes.Count(v => v == I(x, "id")) / votes.Count
            }).ToArray())
        };
        return o;
    }
}
