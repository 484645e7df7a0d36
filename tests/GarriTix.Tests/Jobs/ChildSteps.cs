// A step the stage, checklist and growth tests share: a born child.
using ClubApi;
using EvriLia.Shared.Helpers;
using GarriTix.Services;
using GarriTix.Tests.App;
using Microsoft.Maui.Controls;

namespace GarriTix.Tests.Jobs;

public static class ChildSteps
{
    // A child born months ago with (months after birth, kg, cm) measurements, in the backend and in the app's member details.
    public static Kid AddChild(this AppSession app, string name, int months, params (int Months, double Kg, double Cm)[] measures)
    {
        var kid = new Kid { ChildId = app.Store.NewId(), ProfileId = app.Store.NewId(), Name = name, BirthDate = DateTime.Today.AddMonths(-months) };
        app.Store.Families[app.Member.FamilyId].Kids.Add(kid);
        foreach (var m in measures)
            app.Store.Measures.Add(new Measure { MeasureId = app.Store.NewId(), ChildId = kid.ChildId, Weight = m.Kg, Height = m.Cm, Date = kid.BirthDate.AddMonths(m.Months) });
        app.Ui(() => _ = ServiceHelper.GetService<IMemberService>().ReloadMemberDetails());
        return kid;
    }
}

// One logged-in app for a class of rule tests that need the app's own services.
public sealed class LoggedInApp : IDisposable
{
    public readonly AppSession App = AppSession.StartLoggedIn();
    public T Service<T>() => App.Host.Run(() => ServiceHelper.GetService<T>());
    public void Dispose() => App.Dispose();
}
