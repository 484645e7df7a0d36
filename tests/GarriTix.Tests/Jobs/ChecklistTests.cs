/*
 * Checklist jobs driven through the app's commands: ticking, adding and removing tasks, creating a
 * checklist of one's own, and renaming, deleting and resetting lists. Each test opens the
 * checklists through OpenChecklists, then checks both the view model and the family's checklists
 * in the backend store, so a change must reach the store and not only the screen.
 */
using GarriTix.Tests.App;
using GarriTix.ViewModels.Checklists;
using Xunit;

namespace GarriTix.Tests.Jobs;

[Collection("App")]
public class ChecklistTests
{
    static AppSession OpenChecklists()
    {
        var app = AppSession.StartLoggedIn();
        app.Tab("HamburgerMenu");
        app.Do("do ChecklistsTapCommand");
        app.Do("do MoveOnCommand"); // the intro, first time only
        return app;
    }

    [Fact]
    public void J15_TickAddAndRemoveTasksOfAChecklist()
    {
        using var app = OpenChecklists();
        app.Do("do OpenChecklistCommand CheckLists[0]");
        var vm = app.Vm<ChecklistTasksViewModel>();
        // The item is found by its title, since the test does not fix its position in the list.
        var index = vm.ChecklistItems.ToList().FindIndex(i => i.Title == "Baby clothes");
        app.Do($"do ChecklistItemSelectCommand ChecklistItems[{index}]");
        // Ticking one of the four tasks gives 1 of 4.
        Assert.Equal("1 of 4 tasks completed", vm.ChecklistTaskDoneStatus);
        // list is the store's own object, so later asserts see the backend's state after each
        // command.
        var list = app.Store.Families[app.Member.FamilyId].Checklists[0];
        Assert.True(list.Items.Single(i => i.Title == "Baby clothes").Done);

        app.Do("type Add New Item Slippers");
        app.Do("key Enter");
        // A new task is put at the top of the list.
        Assert.Equal("Slippers", vm.ChecklistItems[0].Title);
        app.Do("do DeleteCommand ChecklistItems[0]");
        app.Do("answer Remove");
        // Removing Slippers and confirming with Remove leaves the four original tasks.
        Assert.Equal(4, vm.ChecklistItems.Count);
        Assert.DoesNotContain(list.Items, i => i.Title == "Slippers");
    }

    [Fact]
    public void J16_CreateMyOwnChecklist()
    {
        using var app = OpenChecklists();
        app.Do("do AddChecklistCommand");
        app.Do("do ValidateInputCommand");
        Assert.False(app.Vm<CreateUcChecklistViewModel>().IsButtonValid); // no name yet

        app.Do("set NewChecklistTitle Names to pick");
        app.Do("do ValidateInputCommand");
        app.Do("do CreateNewUserChecklistCommand");
        Assert.Equal("ChecklistsMainView", app.Page);
        // The new list follows the two lists the session starts with, at index 2, and is stored
        // with TemplateId 0.
        Assert.Equal("Names to pick", app.Vm<ChecklistsMainViewModel>().CheckLists[2].Title);
        Assert.Contains(app.Store.Families[app.Member.FamilyId].Checklists, l => l.Title == "Names to pick" && l.TemplateId == 0);
    }

    [Fact]
    public void J17_RenameAndDeleteMyListAndResetATemplateList()
    {
        using var app = OpenChecklists();
        var lists = app.Store.Families[app.Member.FamilyId].Checklists;
        app.Do("do AddChecklistCommand");
        app.Do("set NewChecklistTitle Names");
        app.Do("do CreateNewUserChecklistCommand");
        app.Do("do OpenChecklistCommand CheckLists[2]");
        app.Do("type Add New Item Lisa");
        app.Do("do CreateNewTaskCommand");
        app.Do("do MakeChangesToChecklistCommand");
        app.Do("type Name Of List Baby names");
        app.Do("do SaveCommand");
        // lists[2] is read from the store, so the new name must have been saved to the backend.
        Assert.Equal("Baby names", lists[2].Title);
        // The header title is read on the UI thread from the single TmTitleView in the current
        // page's visual tree.
        var header = app.Host.Run(() => ((IVisualTreeElement)app.Host.CurrentPage).GetVisualTreeDescendants().OfType<EvriLia.Maui.Controls.TmTitleView>().Single().TitleText);
        Assert.Equal(("Baby names", "0 of 1 tasks completed"), (header, app.Vm<ChecklistTasksViewModel>().ChecklistTaskDoneStatus));
        app.Do("do MakeChangesToChecklistCommand");
        app.Do("do RemoveChecklistCommand");
        app.Do("answer Delete");
        Assert.Equal("ChecklistsMainView", app.Page);
        // Deleting leaves the two lists the session started with.
        Assert.Equal(2, lists.Count);

        app.Do("do OpenChecklistCommand CheckLists[0]");
        app.Do("do ChecklistItemSelectCommand ChecklistItems[0]");
        app.Do("do MakeChangesToChecklistCommand");
        app.Do("do ResetToTcChecklistCommand");
        app.Do("answer Ok");
        Assert.Equal("ChecklistsMainView", app.Page);
        // Resetting the template list clears the tick made just before.
        Assert.DoesNotContain(lists[0].Items, i => i.Done);
    }
}
